// Stand-in for 2D Toolkit: sprite collections, blank placeholders in which every sprite name exists with one fixed size.
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
    public Vector3[] positions;
    public Vector2[] uvs;
    public int[] indices;
    public Material material;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    /// <summary>The size in pixels (= world units under tk2dCamera) of every sprite.</summary>
    public static readonly Vector2 SpriteSize = new Vector2(100f, 100f);

    public string assetName;

    /// <summary>A stable id above 0 for any name (0 is what callers take as "no such sprite").</summary>
    public int GetSpriteIdByName(string name)
    {
        uint hash = 2166136261;
        foreach (char c in name)
            hash = (hash ^ c) * 16777619;
        int id = (int)(hash & 0x7FFFFFFF);
        return id == 0 ? 1 : id;
    }

    public tk2dSpriteDefinition GetSpriteDefinition(string name)
    {
        float x = SpriteSize.x * 0.5f, y = SpriteSize.y * 0.5f;
        return new tk2dSpriteDefinition
        {
            name = name,
            positions = new[] { new Vector3(-x, -y, 0), new Vector3(x, -y, 0), new Vector3(-x, y, 0), new Vector3(x, y, 0) },
            uvs = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
            indices = new[] { 0, 3, 1, 2, 3, 0 }
        };
    }
}
