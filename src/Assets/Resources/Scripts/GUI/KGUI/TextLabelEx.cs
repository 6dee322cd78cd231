using UnityEngine;

// A TextLabel whose glyphs are sheared to fit a skewed button.
public class TextLabelEx : TextLabel
{
    public Vector2 Skew { get; set; }
}
