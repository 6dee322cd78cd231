// Stand-in for TouchScript's input: a finger put on a named object by host/ and the tests.
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;

namespace TouchScript
{
    public static class Finger
    {
        /// <summary>Press then release: the press, release and tap gestures of the object and its parents.</summary>
        public static bool Tap(GameObject target) { return Touch(target, true, true); }

        public static bool Press(GameObject target) { return Touch(target, true, false); }

        public static bool Release(GameObject target) { return Touch(target, false, true); }

        /// <summary>A quick swipe across the object by a screen vector: the flick gestures of the object and its parents.</summary>
        public static bool Flick(GameObject target, Vector2 screenVector)
        {
            if (!Reachable(target))
                return false;
            bool taken = false;
            for (var transform = target.transform; transform != null; transform = transform.parent)
                foreach (var flick in transform.GetComponents<FlickGesture>())
                    if (Live(flick))
                        taken |= flick.Flick(screenVector);
            return taken;
        }

        /// <summary>A finger dragged from the object by a screen vector: the pan gestures of the object and its parents.</summary>
        public static bool Pan(GameObject target, Vector2 screenVector)
        {
            if (!Reachable(target))
                return false;
            Camera camera = Camera.main;
            Vector2 from = camera != null ? camera.WorldToScreenPoint(target.transform.position) : target.transform.position;
            bool taken = false;
            for (var transform = target.transform; transform != null; transform = transform.parent)
                foreach (var pan in transform.GetComponents<Gestures.Simple.SimplePanGesture>())
                    if (Live(pan))
                        taken |= pan.Pan(from, from + screenVector);
            return taken;
        }

        /// <summary>False when touches are off, the object is inactive, or no gesture takes the touch.</summary>
        static bool Touch(GameObject target, bool press, bool release)
        {
            if (!Reachable(target))
                return false;
            var gestures = new List<Gesture>();
            for (var transform = target.transform; transform != null; transform = transform.parent)
                gestures.AddRange(transform.GetComponents<Gesture>());
            Camera camera = Camera.main;
            Vector2 position = camera != null ? camera.WorldToScreenPoint(target.transform.position) : target.transform.position;
            bool taken = false;
            if (press)
                foreach (var gesture in gestures)
                    if (Live(gesture))
                        taken |= gesture.TouchBegan(position);
            if (release)
                foreach (var gesture in gestures.OrderBy(gesture => gesture is TapGesture ? 1 : 0))
                    if (Live(gesture))
                        taken |= gesture.TouchEnded(position);
            return taken;
        }

        static bool Reachable(GameObject target)
        {
            return TouchManager.Instance.enabled && target != null && target.activeInHierarchy && !Covered(target);
        }

        // A layer before the object's own (the dialogs' modal camera) takes the touch where its collider spans the screen;
        // so does an object in front of it (a lower z, the tutor) whose collider spans the screen, its own parents and children aside.
        static bool Covered(GameObject target)
        {
            foreach (var layer in TouchManager.Instance.Layers)
            {
                if (layer == null || !layer.enabled || !layer.gameObject.activeInHierarchy)
                    continue;
                if (Within(target.transform, layer.transform))
                    return false;
                var collider = layer.GetComponent<Collider2D>();
                if (collider != null && collider.enabled)
                    return true;
            }
            foreach (var collider in Object.FindObjectsOfType<BoxCollider2D>())
            {
                Transform overlay = collider.transform;
                if (collider.enabled && overlay.position.z < target.transform.position.z
                    && Mathf.Abs(collider.size.x * overlay.lossyScale.x) >= Screen.width && Mathf.Abs(collider.size.y * overlay.lossyScale.y) >= Screen.height
                    && !Within(target.transform, overlay) && !Within(overlay, target.transform))
                    return true;
            }
            return false;
        }

        static bool Within(Transform transform, Transform ancestor)
        {
            for (; transform != null; transform = transform.parent)
                if (transform == ancestor)
                    return true;
            return false;
        }

        static bool Live(Gesture gesture)
        {
            return gesture != null && gesture.enabled && gesture.gameObject.activeInHierarchy;
        }
    }
}
