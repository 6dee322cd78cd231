/*
 * Interval actions that tween an IActionTarget's scale, colour, opacity, position and rotation. In
 * Start each action reads the target's current value and works out its end value once, through an
 * overridable Goal or Delta. The By, Random and DropTo variants change only that step or the path.
 * Each Update then sets the value linearly from the start value by t. The start and end are taken
 * when the action starts, not when it is built, so the same action object moves from wherever the
 * target is at that moment.
 */
using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// Flags, so axes can be combined; All is 7, which selects every axis.
    /// </summary>
    [System.Flags]
    public enum Axes
    {
        X = 1,
        Y = 2,
        Z = 4,
        All = X | Y | Z
    }

    public class ActionScaleTo : ActionInterval
    {
        private readonly Vector3 _scale;
        private readonly Axes _axes;
        private Vector3 _from;
        private Vector3 _to;

        public ActionScaleTo(Vector3 scale, float duration, Axes axes = Axes.All) : base(duration)
        {
            _scale = scale;
            _axes = axes;
        }

        public ActionScaleTo(float scale, float duration, Axes axes = Axes.All)
            : this(new Vector3(scale, scale, scale), duration, axes)
        {
        }

        // Scales X and Y only.
        public ActionScaleTo(float x, float y, float duration, Axes axes = Axes.All)
            : this(new Vector3(x, y, 0), duration, axes & (Axes.X | Axes.Y))
        {
        }

        /// <summary>
        /// Called once from Start with the start scale; ActionScaleBy overrides it to work out the
        /// goal from that scale.
        /// </summary>
        protected virtual Vector3 Goal(Vector3 from)
        {
            return _scale;
        }

        protected override void Start()
        {
            _from = Target.Scale;
            Vector3 goal = Goal(_from);
            // An axis that is not selected keeps its start value. Example: with axes X|Y, from
            // (2,2,2) and goal (4,4,0), _to is (4,4,2), so the zero Z from the X/Y constructor
            // never takes effect.
            _to = new Vector3(
                (_axes & Axes.X) != 0 ? goal.x : _from.x,
                (_axes & Axes.Y) != 0 ? goal.y : _from.y,
                (_axes & Axes.Z) != 0 ? goal.z : _from.z);
        }

        protected override void Update(float t)
        {
            // Linear: t of 0 gives _from, 1 gives _to and 0.5 gives the midpoint.
            Target.Scale = _from + (_to - _from) * t;
        }
    }

    // Grows the scale by adding delta to the selected axes.
    public class ActionScaleBy : ActionScaleTo
    {
        private readonly float _delta;

        public ActionScaleBy(float delta, float duration, Axes axes = Axes.All) : base(Vector3.zero, duration, axes)
        {
            _delta = delta;
        }

        protected override Vector3 Goal(Vector3 from)
        {
            // The stored scale is ignored, and delta is added to every axis before Start masks the
            // axes. Example: start (1,1,1) with delta 0.5 gives (1.5,1.5,1.5).
            return from + new Vector3(_delta, _delta, _delta);
        }
    }

    public class ActionColorTo : ActionInterval
    {
        private readonly Color _to;
        private Color _from;

        public ActionColorTo(Color color, float duration) : base(duration)
        {
            _to = color;
        }

        protected override void Start()
        {
            _from = Target.Color;
        }

        protected override void Update(float t)
        {
            // All four channels are interpolated, alpha included.
            Target.Color = _from + (_to - _from) * t;
        }
    }

    public class ActionOpacityTo : ActionInterval
    {
        private readonly float _to;
        private float _from;

        public ActionOpacityTo(float opacity, float duration) : base(duration)
        {
            _to = opacity;
        }

        protected override void Start()
        {
            _from = Target.Color.a;
        }

        protected override void Update(float t)
        {
            // The colour is read again on each update and only its alpha is written back, so RGB
            // changes made meanwhile are kept.
            Color color = Target.Color;
            color.a = _from + (_to - _from) * t;
            Target.Color = color;
        }
    }

    public class ActionPositionTo : ActionInterval
    {
        private readonly Vector3 _position;
        /// <summary>
        /// Protected so that ActionPositionDropTo can bend the path between the same two points.
        /// </summary>
        protected Vector3 From;
        protected Vector3 To;

        public ActionPositionTo(Vector3 position, float duration) : base(duration)
        {
            _position = position;
        }

        public ActionPositionTo(float x, float y, float z, float duration) : this(new Vector3(x, y, z), duration)
        {
        }

        protected virtual Vector3 Goal(Vector3 from)
        {
            return _position;
        }

        protected override void Start()
        {
            From = Target.Position;
            To = Goal(From);
        }

        protected override void Update(float t)
        {
            Target.Position = From + (To - From) * t;
        }
    }

    // Moves by delta from where the target is when the action starts.
    public class ActionPositionBy : ActionPositionTo
    {
        public ActionPositionBy(Vector3 delta, float duration) : base(delta, duration)
        {
        }

        public ActionPositionBy(float x, float y, float z, float duration) : base(new Vector3(x, y, z), duration)
        {
        }

        protected override Vector3 Goal(Vector3 from)
        {
            // The base goal holds the delta passed in. Example: from (10,0,0) with delta (5,5,0)
            // gives (15,5,0).
            return from + base.Goal(from);
        }
    }

    // Moves to a random point within rangeX by rangeY around center (the depth stays).
    public class ActionPositionRandom : ActionPositionTo
    {
        private readonly float _rangeX;
        private readonly float _rangeY;

        public ActionPositionRandom(Vector3 center, float rangeX, float rangeY, float duration) : base(center, duration)
        {
            _rangeX = rangeX;
            _rangeY = rangeY;
        }

        protected override Vector3 Goal(Vector3 from)
        {
            Vector3 center = base.Goal(from);
            // Example: centre (100,200) with rangeX 10 puts x anywhere from 90 to 110, while z
            // stays at the start depth.
            return new Vector3(center.x + Random.Range(-_rangeX, _rangeX), center.y + Random.Range(-_rangeY, _rangeY), from.z);
        }
    }

    // Flies to position along an arc above the straight path, dropping onto the goal;
    // half way the rise is arc times a quarter of the distance.
    public class ActionPositionDropTo : ActionPositionTo
    {
        private readonly float _arc;

        public ActionPositionDropTo(Vector3 position, float duration, float arc) : base(position, duration)
        {
            _arc = arc;
        }

        protected override void Update(float t)
        {
            // t·(1−t) is 0 at both ends, so the flight starts and lands exactly on From and To;
            // the rise is highest at t of 0.5.
            float rise = _arc * (To - From).magnitude * t * (1 - t);
            Target.Position = From + (To - From) * t + new Vector3(0, rise, 0);
        }
    }

    public class ActionRotateTo : ActionInterval
    {
        private readonly Vector3 _angles;
        private Vector3 _from;
        private Vector3 _delta;

        public ActionRotateTo(Vector3 angles, float duration) : base(duration)
        {
            _angles = angles;
        }

        /// <summary>
        /// By default each axis turns the short way to the target angle.
        /// </summary>
        protected virtual Vector3 Delta(Vector3 from)
        {
            return new Vector3(Shortest(_angles.x - from.x), Shortest(_angles.y - from.y), Shortest(_angles.z - from.z));
        }

        private static float Shortest(float degrees)
        {
            // The remainder keeps the sign, so the value lies between −360 and 360 before it is
            // wrapped. Example: target 350 from 10 gives 340, then −20; target 10 from 350 gives
            // −340, then 20.
            degrees %= 360;
            if (degrees > 180) degrees -= 360;
            if (degrees < -180) degrees += 360;
            return degrees;
        }

        protected override void Start()
        {
            _from = Target.Rotation;
            _delta = Delta(_from);
        }

        protected override void Update(float t)
        {
            Target.Rotation = _from + _delta * t;
        }
    }

    public class ActionRotateBy : ActionRotateTo
    {
        private readonly Vector3 _delta;

        public ActionRotateBy(Vector3 angles, float duration) : base(angles, duration)
        {
            _delta = angles;
        }

        /// <summary>
        /// The angles are used as given with no wrapping, so 720 turns the target twice.
        /// </summary>
        protected override Vector3 Delta(Vector3 from)
        {
            return _delta;
        }
    }
}
