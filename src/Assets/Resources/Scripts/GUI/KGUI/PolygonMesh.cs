using UnityEngine;

// A filled convex polygon. Nothing is drawn: it keeps its outline and colour.
public class PolygonMesh : MonoBehaviour
{
    public Vector3[] Vertices { get; set; }
    public Color Color { get; set; } = Color.white;

    // Rebuilds the mesh from Vertices: with no renderer there is nothing to rebuild.
    public void UpdateView()
    {
    }
}
