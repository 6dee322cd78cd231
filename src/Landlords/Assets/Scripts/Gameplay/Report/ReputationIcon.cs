/*
 * Shows one faction's icon with a coloured back plate and a sliding badge holding its reputation
 * change, which is clamped to zero or more. The plate colour previews the faction's reputation
 * after the change. ShowReputation slides the badge up and HideReputation slides it back. Setting
 * Color passes its alpha to every child, so the icon fades as one.
 */
using System;
using Alpha;
using UnityEngine;
using Action = System.Action;

public class ReputationIcon : KSprite
{
    public const int SIZE = 90;

    private KSprite _back;

    private KSprite _repBack;

    private KText _text;

    public override void Load()
    {
        throw new NotSupportedException("Loading ReputationIcon without parameters doesn't supported!");
    }

    public void Load(Faction faction, int reputation, bool isShade)
    {
        // Negative changes are shown as 0.
        reputation = reputation < 0 ? 0 : reputation;
        transform.Translate(0, 0, -0.1f);
        base.Load("Atlases/Gameplay/Gameplay", faction.KeyName);
        SetInnerScale(0.45f, 0.45f);

        _back = new GameObject("Back").AddComponent<KSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = new Vector3(0f, 0f, 0.1f);
        _back.Load("Atlases/Gameplay/Gameplay", "ConsulFactionHint");

        // Color
        _back.Color = faction.Reputation + reputation > 10 ? Palette.DarkGold
            : faction.Reputation + reputation <= GameConst.REPUTATION_WARNING_LEVEL ? Palette.DarkRed : Palette.NeutralRep;
        // The plate colour uses the reputation after the clamped change: above 10 it is gold, at
        // or below the warning level dark red, otherwise neutral; e.g. 9 with +3 is 12, so gold.
        // isShade lightens each channel by 0.05.
        if (isShade)
        {
            _back.Color = new Color(_back.Color.r + 0.05f, _back.Color.g + 0.05f,
                _back.Color.b + 0.05f, _back.Color.a);
        }

        _repBack = new GameObject("RepBack").AddComponent<KSprite>();
        _repBack.transform.parent = transform;
        _repBack.transform.localPosition = new Vector3(0f, 0f, 0.2f);
        _repBack.Load("Atlases/Gameplay/Gameplay", "ConsulRepHint");
        // Teal for no change, green for a gain.
        _repBack.Color = reputation == 0 ? Palette.Teal : Palette.MoneyGreen;
        _repBack.ActionsLocalMode = true;

        _text = new GameObject("Text").AddComponent<KText>();
        _text.transform.parent = _repBack.transform;
        _text.transform.localPosition = new Vector3(0, 24, -0.1f);
        _text.FontPath = "Fonts/RALXB";
        _text.Color = Palette.AlmostBlack;
        _text.FontSize = 30;
        // The "+0" format writes a gain of 3 as "+3".
        _text.Text = reputation == 0 ? "0" : reputation.ToString("+0");
    }

    public void ShowReputation()
    {
        // Slides the badge up to y = 36 in local space, since ActionsLocalMode is set.
        _repBack.RunAction(new ActionEaseExponentialOut(new ActionPositionTo(0f, 36f, 0.2f, 0.4f)));
    }

    public void HideReputation(float delay, Action callback)
    {
        // After delay the badge slides back to y = 0, then callback runs if one is given.
        _repBack.RunAction(new ActionSequence(
            new ActionDelay(delay),
            new ActionEaseExponentialIn(new ActionPositionTo(0f, 0f, 0.2f, 0.3f)),
            new ActionCallFunc(fu =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                })));
    }

    public override Vector2 Size
    {
        get
        {
            return _back.Size;
        }
    }

    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;
            // Children are null-checked because Color can be set before Load creates them; only
            // their alpha follows, so they keep their own colours.
            if (_back != null)
            {
                _back.Color = Help.SetOpacity(_back.Color, value.a);
            }
            if (_repBack != null)
            {
                _repBack.Color = Help.SetOpacity(_repBack.Color, value.a);
            }
            if (_text != null)
            {
                _text.Color = Help.SetOpacity(_text.Color, value.a);
            }
        }
    }
}
