using UnityEngine;

// A centred solid-colour quad. Nothing is drawn: it keeps its size and colour.
public class RectMesh : MonoBehaviour
{
    public virtual int SortingOrder { get; set; }
    public Vector2 Size { get; set; }
    public Color Color { get; set; } = Color.white;

    public void Build(Vector3 size, Color color)
    {
        Size = size;
        Color = color;
    }
}
