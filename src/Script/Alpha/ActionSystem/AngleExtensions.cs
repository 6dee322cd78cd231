/*
 * Converts degrees to radians for int and float values by multiplying by Mathf.Deg2Rad.
 */
using UnityEngine;

namespace Alpha
{
    public static class AngleExtensions
    {
        public static float ToRad(this int degrees)
        {
            return degrees * Mathf.Deg2Rad;
        }

        public static float ToRadians(this float degrees)
        {
            return degrees * Mathf.Deg2Rad;
        }
    }
}
