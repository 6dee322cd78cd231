using UnityEngine;

// The text renderer under KText. Nothing is drawn: it keeps the text and its look,
// and measures it plainly from the font size and the character count.
public class TextLabel : MonoBehaviour
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    public enum TextEffect
    {
        None,
        Outline
    }

    // Width of a character and height of a line, in font sizes.
    private const float CHAR_WIDTH = 0.5f;
    private const float LINE_HEIGHT = 1.2f;

    private string _text = "";
    private int _fontSize = 16;
    private int _spacingY;
    private int _maxWidth;
    private Vector2 _size;
    private bool _dirty = true;

    public Font Font { get; set; }
    public Color Color { get; set; } = Color.white;
    public HorizontalAlignment Horizontal { get; set; }
    public VerticalAlignment Vertical { get; set; }
    public int SortingOrder { get; set; }
    public TextEffect Effect { get; set; }
    public float OutlineSize { get; set; }
    public Color OutlineColor { get; set; } = Color.black;

    public string Text
    {
        get { return _text; }
        set { _text = value ?? ""; _dirty = true; }
    }

    public int FontSize
    {
        get { return _fontSize; }
        set { _fontSize = value; _dirty = true; }
    }

    public int SpacingY
    {
        get { return _spacingY; }
        set { _spacingY = value; _dirty = true; }
    }

    // Word-wrap width in pixels; 0 means no wrapping.
    public int MaxWidth
    {
        get { return _maxWidth; }
        set { _maxWidth = value; _dirty = true; }
    }

    public Vector2 Size
    {
        get { Update(); return _size; }
    }

    // Rebuilds the text's layout now, so Size is right at once.
    public void Update()
    {
        if (!_dirty)
            return;
        _dirty = false;
        if (_text.Length == 0)
        {
            _size = Vector2.zero;
            return;
        }

        float charWidth = _fontSize * CHAR_WIDTH;
        float width = 0;
        int lines = 0;
        foreach (string paragraph in _text.Split('\n'))
        {
            float line = 0;
            foreach (string word in paragraph.Split(' '))
            {
                float wordWidth = word.Length * charWidth;
                if (line > 0 && _maxWidth > 0 && line + charWidth + wordWidth > _maxWidth)
                {
                    width = Mathf.Max(width, line);
                    lines++;
                    line = wordWidth;
                }
                else
                {
                    line += (line > 0 ? charWidth : 0) + wordWidth;
                }
            }
            width = Mathf.Max(width, line);
            lines++;
        }
        _size = new Vector2(width, lines * _fontSize * LINE_HEIGHT + (lines - 1) * _spacingY);
    }
}
