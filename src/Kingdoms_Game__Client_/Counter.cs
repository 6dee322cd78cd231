/*
 * Pairs a left-aligned counter text with an icon sprite placed to its left. Callers must use the
 * generic Load, which also adds a component of type T to the text object, because the plain Load
 * throws. The Color override changes only the alpha of both parts and keeps their RGB.
 */
using System;
using UnityEngine;

public class Counter : KGUI
{
    protected KCounterText _text;
    public KSprite Icon;

    private const int OFFSET = 7;

    public override void Load()
    {
        throw new NotSupportedException("Loading Counter without parameters doesn't supported!");
    }

    public void Load<T>(Color textColor, string iconName)
        where T:MonoBehaviour
    {
        _text = new GameObject("Text").AddComponent<KCounterText>();
        _text.transform.parent = transform;
        _text.transform.localPosition = new Vector3(0, 8, -4);
        _text.FontPath = "Fonts/RALXB";
        _text.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _text.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _text.FontSize = 40;
        _text.Color = textColor;
        _text.Load();

        Icon = new GameObject("Icon").AddComponent<KSprite>();
        Icon.transform.parent = gameObject.transform;
        Icon.Load("Atlases/Gameplay/Gameplay", iconName);
        // Moves the icon left of the text origin by half its width plus OFFSET; with a sprite 40
        // wide, x = 40 * -0.5 - 7 = -27.
        Icon.transform.localPosition = new Vector3( Icon.Size.x * -.5f - OFFSET,  5, 0);
        _text.gameObject.AddComponent<T>();

        base.Load();
    }

    public override Color Color
    {
        set
        {
            _text.Color = new Color(
                _text.Color.r,
                _text.Color.g,
                _text.Color.b,
                value.a
            );

            Icon.Color = new Color(
                Icon.Color.r,
                Icon.Color.g,
                Icon.Color.b,
                value.a
            );
        }

        // Returns the text's color, so the RGB comes from the textColor passed to Load.
        get
        {
            return _text.Color;
        }
    }
}
