using Alpha;
using UnityEngine;

// A fog of particle-like puffs filling the band between the screen's edges and an area.
// Nothing is drawn: it keeps the area (Centre, Area) that the puffs surround.
public class ShurikenMesh : ActionObject
{
    public float ScreenWidth { get; set; }
    public float ScreenHeight { get; set; }
    public Vector3 Centre { get; set; }
    public Vector3 Area { get; set; }
    public float Density { get; set; }

    void Awake()
    {
        gameObject.AddComponent<MeshRenderer>();
    }

    public void Build(Vector3 centre, Vector3 area, Color color, float density)
    {
        Centre = centre;
        Area = area;
        Color = color;
        Density = density;
    }

    // Moves the puffs so that they surround the given area.
    public class ActionMoveTo : ActionInterval
    {
        private readonly Vector3 _centre;
        private readonly Vector3 _area;
        private ShurikenMesh _mesh;
        private Vector3 _fromCentre;
        private Vector3 _fromArea;

        // depth and spread shape each puff's path (how far in, how staggered): not modelled.
        public ActionMoveTo(Vector3 centre, Vector3 area, float duration, float depth = 0, float spread = 0) : base(duration)
        {
            _centre = centre;
            _area = area;
        }

        protected override void Start()
        {
            _mesh = (ShurikenMesh)Target;
            _fromCentre = _mesh.Centre;
            _fromArea = _mesh.Area;
        }

        protected override void Update(float t)
        {
            _mesh.Centre = _fromCentre + (_centre - _fromCentre) * t;
            _mesh.Area = _fromArea + (_area - _fromArea) * t;
        }
    }
}
