/*
 * Extends a counter text with a smaller title label, which it creates as a child object. Load
 * styles the counter, creates and styles the title, then loads both. Until Load runs the title
 * does not exist, so Size, GetTitleHeight and the Color setter need Load first. SortingOrder and
 * Layer forward to the title only once it is loaded.
 */
using UnityEngine;
using Alpha;
using static Alpha.Player;

public class TitledCounter : KCounterText
{
    /// <summary>
    /// Vertical gap between the counter text and the title, used both for the title's position and
    /// in Size.
    /// </summary>
    const float V_OFFSET = 4.0f;
    KText _title;
    public string TitleText;
    public Color TextColor = Color.black;
    public Color TitleColor = Color.black;

    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }
        set
        {
            base.SortingOrder = value;
            if (_isLoaded) _title.SortingOrder = value;
        }
    }

    public override int Layer
    {
        get
        {
            return base.Layer;
        }
        set
        {
            base.Layer = value;
            if (_isLoaded) _title.Layer = value;
        }
    }

    public override void Load()
    {
        Load(TextLabel.HorizontalAlignment.Left);
    }

    /// <summary>
    /// Horizontal alignment h applies to both the counter and the title so they line up on the same
    /// edge.
    /// </summary>
    public void Load(TextLabel.HorizontalAlignment h)
    {
        HorizontalAlignment = h;
        VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
        FontSize = 47;
        FontPath = "Fonts/RALXB";
        base.Color = TextColor;
        Formatter = (x) => Help.FormatMoney(x);
        Value = Value;

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.transform.localPosition = new Vector3(0.0f, V_OFFSET, 0.0f);
        _title.HorizontalAlignment = h;
        _title.VerticalAlignment = TextLabel.VerticalAlignment.Top;
        _title.FontSize = 22;
        _title.FontPath = "Fonts/OfficinaSerifC-Bold";
        _title.Color = TitleColor;
        _title.Text = TitleText;

        base.Load();
        _title.Load();
    }

    public override Vector2 Size
    {
        get
        {
            Vector2 textSize = Label.Size;
            Vector2 titleSize = _title.Label.Size;
            // Width is the wider of the two labels; the height stacks both plus the gap. A 120 by
            // 50 text and an 80 by 24 title give 120 by 78.
            return new Vector2(System.Math.Max(textSize.x, titleSize.x), textSize.y + titleSize.y + V_OFFSET);
        }
    }

    public Vector3 InnerSize
    {
        get
        {
            return Label.Size;
        }
    }

    public float GetTitleHeight()
    {
        return _title.Label.Size.y;
    }

    public float GetTextHeight()
    {
        return Label.Size.y;
    }

    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            // Only the alpha of the given colour is used; the text and the title keep their own
            // RGB, so this fades both without recolouring them.
            base.Color = new Color(base.Color.r, base.Color.g, base.Color.b, value.a);
            _title.Color = new Color(_title.Color.r, _title.Color.g, _title.Color.b, value.a);
        }
    }
}
