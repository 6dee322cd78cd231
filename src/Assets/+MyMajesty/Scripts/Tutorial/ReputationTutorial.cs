/*
 * Builds the reputation tutorial hint: four localized lines stacked in a panel, where the second
 * line gets a red "XXX" beside it and the third gets the gold cross bonus inserted and a gold "X =
 * bonus" beside it. The panel is wrapped in a dark talk cloud at the given position, and the cloud
 * is started animating before it is returned.
 */
using System;
using ralnoBex.Delegates;
using UnityEngine;

public class ReputationTutorial : TalkCloud
{
    public ReputationTutorial()
    {
    }
    
    public static TalkCloud Create(GameObject parent, Vector3 localPosition)
    {
        StackPanel _stack = new GameObject("Panel").AddComponent<StackPanel>();
        _stack.SortingOrder = 3;
        _stack.Offset = 30;
        _stack.Margin = 15;
        _stack.Load();
        
        // Runs i from 1 to 4, for the keys Tutorial.RepHint1 to Tutorial.RepHint4.
        for (int i = 1; i < 5; i++)
        {
            KText _text = new GameObject("Text").AddComponent<KText>();
            _text.FontPath = "Fonts/OfficinaSerifC-Bold";
            _text.Text = LangLibrary.GetText("Tutorial.RepHint" + i);
            if (i == 3)
                _text.Text = String.Format(Help.MoneyFormat, _text.Text, GameConst.GOLD_CROSS_BONUS);
            _text.Color = Color.white;
            _text.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
            _text.VerticalAlignment = TextLabel.VerticalAlignment.Center;
            _text.FontSize = 30;
            _text.MaxWidth = (int)(Help.TargetScreenSize.x * 0.65f);
            _text.Load();
            if (i == 2)
            {
                StackPanel _warningHint = new GameObject("WarningHint").AddComponent<StackPanel>();
                _warningHint.Offset = 15;
                _warningHint.SortingOrder = 3;
                _warningHint.AddChild(_text);
                KText _xs = new GameObject("xs").AddComponent<KText>();
                _xs.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
                _xs.VerticalAlignment = TextLabel.VerticalAlignment.Center;
                _xs.FontSize = 40;
                _xs.FontPath = "Fonts/OfficinaSerifC-Bold";
                _xs.Color = Palette.Red;
                _xs.Text = String.Empty;
                
                // Appends "X" three times, giving "XXX".
                for (int j = 0; j < 3; j++)
                    _xs.Text += "X";
                _xs.Load();
                _warningHint.AddChild(_xs);
                _warningHint.Sort();
                _stack.AddChild(_warningHint);
            }
            else if (i == 3)
            {
                StackPanel _warningHint = new GameObject("WarningHint").AddComponent<StackPanel>();
                _warningHint.Offset = 15;
                _warningHint.SortingOrder = 3;
                _warningHint.AddChild(_text);
                KText _xs = new GameObject("xs").AddComponent<KText>();
                _xs.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
                _xs.VerticalAlignment = TextLabel.VerticalAlignment.Center;
                _xs.FontSize = 40;
                _xs.FontPath = "Fonts/OfficinaSerifC-Bold";
                _xs.Color = Palette.Gold;
                _xs.Text = String.Format(Help.MoneyFormat, "X = {0:N0}", GameConst.GOLD_CROSS_BONUS);
                _xs.Load();
                _warningHint.AddChild(_xs);
                _warningHint.Sort();
                _stack.AddChild(_warningHint);
            }
            else _stack.AddChild(_text);
        }
        
        _stack.Sort();
        
        // The cloud uses the upper-left anchor, so localPosition sets its top-left corner.
        TalkCloud _cloud = TalkCloud.Create(parent, _stack, localPosition,
                                            atlas:"Atlases/Gameplay/Gameplay",
                                            sprite:"Cloud",
                                            cloudColor:Palette.Darkness,
                                            anchor:tk2dBaseSprite.Anchor.UpperLeft);
        
        _cloud.AnimateIn(null);
        
        return _cloud;
    }
}
