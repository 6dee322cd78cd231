using Alpha;
using UnityEngine;

// A quad shaded from Color1 (centre) to Color2 (edge): the dialogs' backdrop.
// Nothing is drawn: it keeps the gradient's settings; its Color's alpha is Opacity.
public class RadialGradient : KGUI
{
    public Vector2 ContentSize { get; set; }
    public bool Proportional { get; set; }
    public Color Color1 { get; set; }
    public Color Color2 { get; set; }
    public float Opacity { get; set; } = 1f;
    public float UvShift { get; set; }
    public float UvSpread { get; set; }

    public override Color Color
    {
        get { return new Color(1f, 1f, 1f, Opacity); }
        set { Opacity = value.a; }
    }

    // Rebuilds the mesh from the settings: with no renderer there is nothing to rebuild.
    public void UpdateView()
    {
    }

    // Moves the gradient's UvShift to a value.
    public class ActionUvShiftTo : ActionInterval
    {
        private readonly float _to;
        private float _from;
        private RadialGradient _gradient;

        public ActionUvShiftTo(float uvShift, float duration) : base(duration)
        {
            _to = uvShift;
        }

        protected override void Start()
        {
            _gradient = (RadialGradient)Target;
            _from = _gradient.UvShift;
        }

        protected override void Update(float t)
        {
            _gradient.UvShift = _from + (_to - _from) * t;
        }
    }
}
