// Stand-in for 2D Toolkit: sprites (plain, sliced, clipped) keeping their collection, sprite name, colour, scale and size.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

    public tk2dSpriteCollectionData Collection;
    public string SpriteName;
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public bool FlipX;
    public bool FlipY;
    public int SortingOrder;

    // As tk2d's RequireComponent: a sprite is drawn by a MeshRenderer on its object.
    void Awake()
    {
        if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        Collection = newCollection;
        return SetSprite(spriteName);
    }

    public bool SetSprite(string spriteName)
    {
        SpriteName = spriteName;
        // Always true here; tk2d gives false for a sprite name its collection lacks.
        return true;
    }

    /// <summary>Unscaled size in pixels (= world units under tk2dCamera).</summary>
    protected virtual Vector2 MeshSize { get { return tk2dSpriteCollectionData.SpriteSize; } }

    protected virtual Anchor MeshAnchor { get { return Anchor.MiddleCenter; } }

    /// <summary>Local bounds of the mesh.</summary>
    public virtual Bounds GetBounds()
    {
        var size = new Vector3(MeshSize.x * Mathf.Abs(scale.x), MeshSize.y * Mathf.Abs(scale.y), 0);
        int column = (int)MeshAnchor % 3, row = (int)MeshAnchor / 3;
        return new Bounds(new Vector3((1 - column) * size.x * 0.5f, (1 - row) * size.y * 0.5f, 0), size);
    }

    public Bounds GetUntrimmedBounds()
    {
        // Same as GetBounds here, as these sprites carry no trimming.
        return GetBounds();
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Anchor anchor = Anchor.MiddleCenter;
    public Vector2 dimensions = tk2dSpriteCollectionData.SpriteSize;
    public float borderLeft = 0.2f;
    public float borderBottom = 0.2f;
    public float borderRight = 0.2f;
    public float borderTop = 0.2f;

    protected override Vector2 MeshSize { get { return dimensions; } }
    protected override Anchor MeshAnchor { get { return anchor; } }

    public void SetBorder(float left, float bottom, float right, float top)
    {
        borderLeft = left;
        borderBottom = bottom;
        borderRight = right;
        borderTop = top;
    }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    /// <summary>The shown part, in fractions of the sprite (0..1).</summary>
    public Rect ClipRect = new Rect(0, 0, 1, 1);

    public override Bounds GetBounds()
    {
        var full = base.GetBounds();
        var size = new Vector3(full.size.x * ClipRect.width, full.size.y * ClipRect.height, 0);
        var min = full.min + new Vector3(full.size.x * ClipRect.x, full.size.y * ClipRect.y, 0);
        return new Bounds(min + size * 0.5f, size);
    }
}
