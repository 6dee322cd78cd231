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

#pragma warning disable CS0067
        public event EventHandler<EventArgs> Flicked;
#pragma warning restore CS0067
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
    }
}
