// Stand-in for TouchScript: gesture components raising StateChanged when a finger (see Finger) touches their object.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class GestureStateChangeEventArgs : EventArgs
    {
        public GestureStateChangeEventArgs(Gesture.GestureState state, Gesture.GestureState previousState)
        {
            State = state;
            PreviousState = previousState;
        }

        public Gesture.GestureState State { get; private set; }
        public Gesture.GestureState PreviousState { get; private set; }
    }

    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState { Possible, Began, Changed, Ended, Cancelled, Failed, Recognized = Ended }

        public event EventHandler<GestureStateChangeEventArgs> StateChanged;

        public GestureState State { get; private set; }
        public Vector2 ScreenPosition { get; private set; }
        public Vector2 PreviousScreenPosition { get; private set; }

        protected bool Pressed;

        /// <summary>A finger goes down on the object (or a child); true if this gesture takes it.</summary>
        internal virtual bool TouchBegan(Vector2 position)
        {
            PreviousScreenPosition = ScreenPosition = position;
            return false;
        }

        /// <summary>The finger is lifted; true if this gesture takes it.</summary>
        internal virtual bool TouchEnded(Vector2 position)
        {
            PreviousScreenPosition = ScreenPosition;
            ScreenPosition = position;
            return false;
        }

        /// <summary>A discrete gesture: Possible to Recognized (= Ended), then back to Possible.</summary>
        protected void Recognize()
        {
            SetState(GestureState.Recognized);
            State = GestureState.Possible;
        }

        protected void SetState(GestureState state)
        {
            var previous = State;
            State = state;
            if (StateChanged != null)
                StateChanged(this, new GestureStateChangeEventArgs(state, previous));
        }
    }

    public class PressGesture : Gesture
    {
        internal override bool TouchBegan(Vector2 position)
        {
            base.TouchBegan(position);
            Recognize();
            return true;
        }
    }

    public class ReleaseGesture : Gesture
    {
        internal override bool TouchBegan(Vector2 position)
        {
            base.TouchBegan(position);
            return Pressed = true;
        }

        internal override bool TouchEnded(Vector2 position)
        {
            base.TouchEnded(position);
            if (!Pressed)
                return false;
            Pressed = false;
            Recognize();
            return true;
        }
    }

    public class TapGesture : Gesture
    {
        float _pressTime;

        /// <summary>Longest press, in seconds, that still counts as a tap.</summary>
        public float TimeLimit { get; set; } = float.PositiveInfinity;

        internal override bool TouchBegan(Vector2 position)
        {
            base.TouchBegan(position);
            _pressTime = Time.time;
            return Pressed = true;
        }

        internal override bool TouchEnded(Vector2 position)
        {
            base.TouchEnded(position);
            if (!Pressed)
                return false;
            Pressed = false;
            // This stub checks only the time. TouchScript's tap also fails when the finger moves
            // beyond its distance limit, and it sets Failed where this stub raises no state
            // change.
            if (Time.time - _pressTime <= TimeLimit)
                Recognize();
            return true;
        }
    }

    public class FlickGesture : Gesture
    {
        public enum GestureDirection { Any, Horizontal, Vertical }

        public GestureDirection Direction { get; set; }
        public Vector2 ScreenFlickVector { get; private set; }

        public event EventHandler<EventArgs> Flicked;

        /// <summary>A quick swipe by the given screen vector; false if it goes against the gesture's direction.</summary>
        internal bool Flick(Vector2 vector)
        {
            float x = Mathf.Abs(vector.x), y = Mathf.Abs(vector.y);
            if (Direction == GestureDirection.Horizontal && x < y || Direction == GestureDirection.Vertical && y < x)
                return false;
            ScreenFlickVector = vector;
            Recognize();
            if (Flicked != null)
                Flicked(this, EventArgs.Empty);
            return true;
        }
    }

    public class PanGesture : Simple.SimplePanGesture
    {
    }
}

namespace TouchScript.Gestures.Simple
{
    public class SimplePanGesture : Gesture
    {
        public enum Axis { None, OnlyX, OnlyY }

        public Axis ThresholdAxis { get; set; }
        public Vector3 LocalDeltaPosition { get; private set; }
        public Vector3 WorldDeltaPosition { get; private set; }

        /// <summary>A finger put down at one screen point and dragged to another: Began, Changed, then Ended.</summary>
        internal bool Pan(Vector2 from, Vector2 to)
        {
            Camera camera = Camera.main;
            Vector3 worldFrom = camera != null ? camera.ScreenToWorldPoint(from) : (Vector3)from;
            Vector3 worldTo = camera != null ? camera.ScreenToWorldPoint(to) : (Vector3)to;
            TouchBegan(from);
            WorldDeltaPosition = LocalDeltaPosition = Vector3.zero;
            SetState(GestureState.Began);
            TouchEnded(to);
            WorldDeltaPosition = worldTo - worldFrom;
            LocalDeltaPosition = transform.InverseTransformPoint(worldTo) - transform.InverseTransformPoint(worldFrom);
            // In TouchScript, a pan raises Changed on each frame as the finger moves. This stub
            // raises Began, one Changed holding the whole drag, and then Ended, all in one call.
            SetState(GestureState.Changed);
            Recognize();
            return true;
        }
    }
}
