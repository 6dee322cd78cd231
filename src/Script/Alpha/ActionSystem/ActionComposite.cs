/*
 * Composite actions that drive other finite actions as one: a sequence running them end to end, a
 * union running them together, plus a pure delay, a one-time callback and a destroy step. The
 * composites receive a normalised time from ActionFiniteTime.Step and turn it back into seconds to
 * give each child its own normalised time. Children are started with the composite's target when
 * they are reached in a sequence, or all at once in a union.
 */
using UnityEngine;

namespace Alpha
{
    // Runs its actions one after another.
    public class ActionSequence : ActionInterval
    {
        private readonly ActionFiniteTime[] _actions;
        private int _index;
        private bool _currentStarted;
        private float _currentStart;

        /// <summary>
        /// Duration is the sum of the children's, e.g. 0.4 + 1.5 + 0.3 + 0 = 2.2 s for
        /// BrokerPresent's gift.
        /// </summary>
        public ActionSequence(params ActionFiniteTime[] actions) : base(0)
        {
            _actions = actions;
            foreach (var action in actions) Duration += action.Duration;
        }

        protected override void Start()
        {
            _index = 0;
            _currentStarted = false;
            _currentStart = 0;
        }

        protected override void Update(float t)
        {
            // Walks forward from the current child, finishing each one whose window has passed, so
            // a long frame still sets every skipped child to 1 (running zero-length ones) before
            // moving on.
            float time = t * Duration;
            while (_index < _actions.Length)
            {
                var action = _actions[_index];
                if (!_currentStarted)
                {
                    action.StartWithTarget(Target);
                    _currentStarted = true;
                }
                bool last = _index == _actions.Length - 1;
                float local = action.Duration > 0 ? (time - _currentStart) / action.Duration : 1;
                // At the sequence's end, float rounding must not leave the current child short of
                // 1.
                if (t >= 1 && local < 1) local = 1;
                // The last child takes whatever local time remains, so an ease that drives the
                // sequence past 1 is passed on to it instead of ending the loop.
                if (local < 1 || last)
                {
                    action.SetTime(local);
                    return;
                }
                action.SetTime(1);
                _currentStart += action.Duration;
                _index++;
                _currentStarted = false;
            }
        }
    }

    // Runs its actions side by side; it lasts as long as the longest.
    public class ActionUnion : ActionInterval
    {
        private readonly ActionFiniteTime[] _actions;

        public ActionUnion(params ActionFiniteTime[] actions) : base(0)
        {
            _actions = actions;
            foreach (var action in actions) Duration = Mathf.Max(Duration, action.Duration);
        }

        protected override void Start()
        {
            foreach (var action in _actions) action.StartWithTarget(Target);
        }

        protected override void Update(float t)
        {
            foreach (var action in _actions)
            {
                // Children as long as the union share its time; shorter ones run faster and then
                // hold at 1, e.g. in a 2 s union a 0.5 s child is at 0.1 · 2 / 0.5 = 0.4 when t =
                // 0.1.
                if (action.Duration >= Duration) action.SetTime(t);
                else action.SetTime(action.Duration > 0 ? Mathf.Min(1, t * Duration / action.Duration) : 1);
            }
        }
    }

    public class ActionDelay : ActionInterval
    {
        public ActionDelay(float duration) : base(duration)
        {
        }
    }

    // Calls its function once, when reached.
    public class ActionCallFunc : ActionFiniteTime
    {
        private readonly System.Action<IActionTarget> _func;
        private bool _called;

        public ActionCallFunc(System.Action<IActionTarget> func) : base(0)
        {
            _func = func;
        }

        protected override void Start()
        {
            _called = false;
        }

        protected override void Update(float t)
        {
            // A zero-length child can be set to 1 on several frames by a sequence or union; the
            // flag keeps the call to once per start.
            if (_called) return;
            _called = true;
            _func(Target);
        }
    }

    public class ActionDestroy : ActionFiniteTime
    {
        private readonly GameObject _gameObject;

        public ActionDestroy(GameObject gameObject) : base(0)
        {
            _gameObject = gameObject;
        }

        protected override void Update(float t)
        {
            Object.Destroy(_gameObject);
        }
    }
}
