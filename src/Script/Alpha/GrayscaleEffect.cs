using UnityEngine;

namespace Alpha
{
    // The camera effect that greys the scene behind dialogs: 1 is full colour, 0 grey. Nothing is drawn here.
    public class GrayscaleEffect : MonoBehaviour
    {
        public float saturation = 1;
    }
}
