/*
 * Text label drawn over a background rectangle; Load must run before Size is read, because Size
 * reports the rectangle rather than the text.
 */
using UnityEngine;

public class TextTile : KText
{
    RectMesh _back;
    public float MinHeight = 100.0f;
    public float Width = Help.TargetScreenSize.x * 0.9f;
    public Color BackColor = Color.white;

    public override void Load()
    {
        // Set before base.Load so the text wraps inside the background with a margin on each side.
        MaxWidth = Width * 0.85f;
        base.Load();
        Vector3 s = base.Size;
        _back = new GameObject("Back").AddComponent<RectMesh>();
        _back.transform.parent = transform;
        _back.transform.localPosition = new Vector3(0, 0, 0.1f);
        // Adds 40 units of padding to the text height: text 50 tall gives max(100, 90) = 100.
        _back.Build(new Vector3(Width, Mathf.Max(MinHeight, s.y + 40.0f), 0.0f), BackColor);
    }

    public override Vector2 Size
    {
        get
        {
            return _back.Size;
        }
    }
}
