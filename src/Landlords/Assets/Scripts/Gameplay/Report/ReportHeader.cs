/*
 * Shows the running fee as a counter on a header sprite. The counter is gold when positive, red
 * when negative and near-black at zero, with a "+ " prefix on positive amounts. It is created with
 * the fee from before the report, and Value is then set as bonuses and costs are counted. The
 * header's size is that of its background sprite.
 */
using System;
using Alpha;
using UnityEngine;

public class ReportHeader : KGUI
{
    private KSprite _titleBack;

    private KCounterText _fee;

    private Alpha.Action _colorAction;

    public int Value
    {
        get
        {
            return _fee.Value;
        }
        set
        {
            // Recolours only when the sign class changes, stopping any running fade first; e.g.
            // 120 to -30 turns red, while 120 to 50 stays gold.
            if (_fee.Value > 0 && value <= 0 || _fee.Value < 0 && value >= 0 || _fee.Value == 0 && value != 0)
            {
                if (_colorAction != null)
                {
                    _fee.StopAction(_colorAction);
                }
                // Cleared when the fade ends, so a finished action is not stopped later.
                _colorAction = Animations.ApplyColor(_fee, value > 0 ? Palette.DarkGold : value < 0 ? Palette.Red : Palette.AlmostBlack, 0f, null, () => _colorAction = null);
            }

            _fee.ChangeValue(value);
        }
    }

    public override void Load()
    {
        throw new NotSupportedException("ReportHeader: Loading without parameters not supported!");
    }

    public void Load(int value)
    {
        // Title
        _titleBack = new GameObject("TitleBack").AddComponent<KSprite>();
        _titleBack.transform.parent = transform;
        _titleBack.transform.localPosition = new Vector3(0, 0, 0);
        _titleBack.Load("Atlases/Gameplay/Gameplay", "ReportHeader");

        _fee = new GameObject("Fee").AddComponent<KCounterText>();
        _fee.transform.parent = _titleBack.transform;
        _fee.Color = value > 0 ? Palette.DarkGold : value < 0 ? Palette.Red : Palette.AlmostBlack;
        _fee.FontPath = "Fonts/RALXB";
        _fee.FontSize = 42;
        _fee.Formatter = Formatter;
        _fee.Value = value;
        _fee.Load();
        _fee.transform.localPosition = new Vector3(0f, 5f, -4f);
        _isLoaded = true;
    }

    private static string Formatter(int value)
    {
        return value > 0 ? "+ " + Help.FormatMoney(value) : Help.FormatMoney(value);
    }

    public void AnimateIn(float delay)
    {
        Animations.HorizontalFlipIn(this, delay);
    }

    public void AnimateOut(float delay)
    {
        Animations.HorizontalFlipOut(this, delay);
    }

    public override Vector2 Size
    {
        get
        {
            return _titleBack.Size;
        }
    }
}
