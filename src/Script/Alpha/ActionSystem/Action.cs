namespace Alpha
{
    // An action changes its target over time; the ActionManager steps it once a frame.
    public abstract class Action
    {
        public int Tag { get; set; }
        public IActionTarget Target { get; private set; }

        public abstract bool IsDone { get; }

        public virtual void StartWithTarget(IActionTarget target)
        {
            Target = target;
            Start();
        }

        // Called when the action begins (again, for a repeated one): read start values here.
        protected virtual void Start()
        {
        }

        public abstract void Step(float dt);
    }

    public abstract class ActionFiniteTime : Action
    {
        private float _elapsed;

        protected ActionFiniteTime(float duration)
        {
            Duration = duration;
        }

        public float Duration { get; protected set; }

        public override bool IsDone
        {
            get { return _elapsed >= Duration; }
        }

        public override void StartWithTarget(IActionTarget target)
        {
            _elapsed = 0;
            base.StartWithTarget(target);
        }

        public override void Step(float dt)
        {
            _elapsed += dt;
            if (_elapsed > Duration - 0.0001f) _elapsed = Duration; // frame times don't add up exactly
            SetTime(Duration > 0 ? _elapsed / Duration : 1);
        }

        // Moves the action to normalised time t (0 at the start, 1 at the end; eases may go beyond).
        public void SetTime(float t)
        {
            Update(t);
        }

        protected virtual void Update(float t)
        {
        }
    }

    public abstract class ActionInterval : ActionFiniteTime
    {
        protected ActionInterval(float duration) : base(duration)
        {
        }
    }

    public class ActionRepeatForever : Action
    {
        private readonly ActionInterval _action;

        public ActionRepeatForever(ActionInterval action)
        {
            _action = action;
        }

        public override bool IsDone
        {
            get { return false; }
        }

        protected override void Start()
        {
            _action.StartWithTarget(Target);
        }

        public override void Step(float dt)
        {
            _action.Step(dt);
            if (_action.IsDone) _action.StartWithTarget(Target);
        }
    }
}
