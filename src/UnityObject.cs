/*
 * Base behaviour whose transform property caches the first base.transform lookup and returns it
 * afterward.
 */
using UnityEngine;

public class UnityObject : MonoBehaviour
{
    new public Transform transform
    {
        get
        {
            if (_transform == null)
            {
                _transform = base.transform;
            }
            return _transform;
        }
    }

    Transform _transform;
}
