/*
 * Simple button that flips itself horizontally when pressed, unless IsManualFlip is set, and
 * passes only its alpha on to the label.
 */
using UnityEngine;

public class KFullwidthButton : KSimpleButton
{
	public bool IsManualFlip;

	public override void Load()
	{
		base.Load();
		OnPressed += delegate
		{
			if (!IsManualFlip)
			{
				Animations.HorizontalFlip(this, null);
			}
		};
	}

	public override Color Color
	{
		get
		{
			// Reading or writing Color before loading forces Load, so _sprite exists.
			if (!_isLoaded)
			{
				Load();
			}
			return _sprite.Color;
		}
		set
		{
			if (!_isLoaded)
			{
				Load();
			}
			_sprite.Color = value;
			if (Label != null)
			{
				Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
			}
		}
	}
}
