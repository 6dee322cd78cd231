/*
 * Builds an audience header: a text label, a localized title child above it and a background
 * sprite child, then fades the group in from transparent to black. The Color override passes every
 * alpha change to both children, so the fades in AnimateIn and AnimateOut move all three pieces
 * together.
 */
using System;
using UnityEngine;
using Alpha;

public class ConsulHeader : KText
{
	private KText _title;
	private KSprite _back;

	public override void Load()
	{
		FontPath = "Fonts/OfficinaSerifC-Bold";
		FontSize = 34;

		MaxWidth = Help.ScreenSize.x * 0.9f;

		// Uses the base setter because the override touches _back and _title, which are still null
		// at this point.
		base.Color = Color.black;

		_title = new GameObject("Title").AddComponent<KText>();
		_title.transform.parent = transform;
		_title.transform.localPosition = new Vector3(0, 115, 0);
		_title.FontPath = "Fonts/OfficinaSerifC-Bold";
		_title.FontSize = 44;
		_title.Text = LangLibrary.GetText("Action.Audience");
		_title.Color = Palette.AlmostBlack;
		_title.Load();

		_back = new GameObject("ConsulIcon").AddComponent<KSprite>();
		_back.transform.parent = gameObject.transform;
		_back.transform.localPosition = new Vector3(0, 0, 1.8f);
		_back.Load("Atlases/Gameplay/Gameplay", "AudienceHeader");

		base.Load();
		AnimateIn();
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
			
			// Only the alpha is passed down, so each child keeps its own RGB.
			_back.Color = Help.SetOpacity(_back.Color, value.a);
			_title.Color = Help.SetOpacity(_title.Color, value.a);
		}
	}

	private void AnimateIn()
	{
		Color = new Color(0, 0, 0, 0);
		RunAction(new ActionColorTo(Color.black, 0.5f));
	}

	public void AnimateOut()
	{
		RunAction(new ActionColorTo(new Color(0, 0, 0, 0), 0.3f));
	}
}
