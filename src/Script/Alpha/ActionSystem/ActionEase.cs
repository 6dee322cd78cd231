/*
 * Easing wrappers: each runs an inner interval action over the same duration, passing it a
 * reshaped normalised time. Ease maps t in [0, 1] to a curve that starts near 0 and ends near 1;
 * the back and elastic curves leave that range on the way, so the inner action overshoots. The
 * wrapper starts the inner action with its own target and forces exactly 1 at the end, so every
 * curve finishes on the inner action's end state.
 */
using UnityEngine;

namespace Alpha
{
    // Runs the inner action with its normalised time remapped by Ease.
    public abstract class ActionEase : ActionInterval
    {
        private readonly ActionInterval _action;

        protected ActionEase(ActionInterval action) : base(action.Duration)
        {
            _action = action;
        }

        protected abstract float Ease(float t);

        protected override void Start()
        {
            _action.StartWithTarget(Target);
        }

        protected override void Update(float t)
        {
            // Forcing 1 matters for curves that stop just short: exponential out gives 1 − 2^−10 ≈
            // 0.999 at t = 1.
            _action.SetTime(t >= 1 ? 1 : Ease(t));
        }
    }

    public class ActionEaseExponentialIn : ActionEase
    {
        public ActionEaseExponentialIn(ActionInterval action) : base(action)
        {
        }

        protected override float Ease(float t)
        {
            // 2^(10(t − 1)) is 2^−10 ≈ 0.001 at t = 0, not 0, so t = 0 is pinned to 0; at t = 0.5
            // it is 2^−5 ≈ 0.031, a very slow start.
            return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
        }
    }

    public class ActionEaseExponentialOut : ActionEase
    {
        public ActionEaseExponentialOut(ActionInterval action) : base(action)
        {
        }

        protected override float Ease(float t)
        {
            // Rises fast: 0.5 at t = 0.1 and about 0.969 at t = 0.5.
            return 1 - Mathf.Pow(2, -10 * t);
        }
    }

    public class ActionEaseExponentialInOut : ActionEase
    {
        public ActionEaseExponentialInOut(ActionInterval action) : base(action)
        {
        }

        protected override float Ease(float t)
        {
            if (t <= 0) return 0;
            // Two exponential halves meeting at 0.5 when t = 0.5; t = 0.25 gives 0.5 · 2^−5 ≈
            // 0.016.
            if (t < 0.5f) return 0.5f * Mathf.Pow(2, 10 * (2 * t - 1));
            return 1 - 0.5f * Mathf.Pow(2, -10 * (2 * t - 1));
        }
    }

    public class ActionEaseSinIn : ActionEase
    {
        public ActionEaseSinIn(ActionInterval action) : base(action)
        {
        }

        protected override float Ease(float t)
        {
            // Quarter cosine: slow start, about 0.293 at t = 0.5.
            return 1 - Mathf.Cos(t * Mathf.PI * 0.5f);
        }
    }

    public class ActionEaseSinOut : ActionEase
    {
        public ActionEaseSinOut(ActionInterval action) : base(action)
        {
        }

        protected override float Ease(float t)
        {
            // Quarter sine: fast start, about 0.707 at t = 0.5.
            return Mathf.Sin(t * Mathf.PI * 0.5f);
        }
    }

    public class ActionEaseBackIn : ActionEase
    {
        private readonly float _overshoot;

        /// <summary>
        /// The overshoot makes the curve dip below 0 before rising; with the default it bottoms out
        /// at about −0.1 near t = 0.42.
        /// </summary>
        public ActionEaseBackIn(ActionInterval action, float overshoot = 1.70158f) : base(action)
        {
            _overshoot = overshoot;
        }

        protected override float Ease(float t)
        {
            return t * t * ((_overshoot + 1) * t - _overshoot);
        }
    }

    public class ActionEaseBackOut : ActionEase
    {
        private readonly float _overshoot;

        public ActionEaseBackOut(ActionInterval action, float overshoot = 1.70158f) : base(action)
        {
            _overshoot = overshoot;
        }

        protected override float Ease(float t)
        {
            // Shifting t by −1 mirrors back in: the curve passes 1 by about 0.1 with the default
            // overshoot, then settles at 1, which is how BrokerPresent's gift grows a little past
            // full size.
            t -= 1;
            return t * t * ((_overshoot + 1) * t + _overshoot) + 1;
        }
    }

    public class ActionEaseBounceOut : ActionEase
    {
        public ActionEaseBounceOut(ActionInterval action) : base(action)
        {
        }

        protected override float Ease(float t)
        {
            // Since 7.5625 = 2.75², the first arc rises from 0 to 1 at t = 1/2.75 ≈ 0.364; each
            // later arc falls from 1 to a low point (0.75, 0.9375, 0.984375) at its centre and
            // climbs back to 1, like bounces of shrinking height.
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    // The period (in the units of t) sets how fast it swings; its sign does not matter.
    public class ActionEaseElasticIn : ActionEase
    {
        private readonly float _period;

        public ActionEaseElasticIn(ActionInterval action, float period = 0.3f) : base(action)
        {
            _period = period;
        }

        protected override float Ease(float t)
        {
            if (t <= 0) return 0;
            // Shifting by a quarter period puts the sine at −1 when t = 1, so the curve ends at
            // exactly 1; before that it swings with a size doubling every 0.1 of t, about three
            // swings for the default 0.3.
            float s = _period / 4;
            return -Mathf.Pow(2, 10 * (t - 1)) * Mathf.Sin((t - 1 - s) * Mathf.PI * 2 / _period);
        }
    }

    public class ActionEaseElasticOut : ActionEase
    {
        private readonly float _period;

        public ActionEaseElasticOut(ActionInterval action, float period = 0.3f) : base(action)
        {
            _period = period;
        }

        protected override float Ease(float t)
        {
            if (t <= 0) return 0;
            float s = _period / 4;
            // The quarter-period shift puts the sine at −1 when t = 0, so the curve starts at 0,
            // then swings around 1 with a size halving every 0.1 of t.
            return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - s) * Mathf.PI * 2 / _period) + 1;
        }
    }
}
