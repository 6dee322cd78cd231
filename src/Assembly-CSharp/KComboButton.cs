/*
 * Icon button that latches down. A press only moves Normal to Pressed, and a release plays the
 * click without returning to Normal. Any change into Pressed after loading starts a 0.2 horizontal
 * bounce.
 */
using Alpha;
using UnityEngine;

public class KComboButton : KIconButton
{
	public override void Load()
	{
		base.Load();
		// A state set to Pressed before loading gets the pressed tint here.
		if (State == KButton.States.Pressed)
		{
			_sprite.Color = PressedColor;
		}
	}

	protected override void OnPress()
	{
		if (State == KButton.States.Normal)
		{
			State = KButton.States.Pressed;
		}
	}

	public override KButton.States State
	{
		get
		{
			return base.State;
		}
		set
		{
			base.State = value;
			if (_isLoaded && State == KButton.States.Pressed)
			{
				Animations.XBounce(this, 0.2f);
			}
		}
	}

	protected override void OnUnpress()
	{
		SoundManager.Instance.PlaySfx((ClickSfx == null) ? KButton.ClickDefaultSfx : ClickSfx, false);
	}
}
