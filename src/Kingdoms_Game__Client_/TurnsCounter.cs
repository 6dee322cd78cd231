/*
 * A turns counter built on Counter with a dark gold turns icon, plus an optional security shield.
 * LoadSecurity adds a shield sprite next to the icon, plays the increase effect and shrinks the
 * icon to 0.6. KillSecurity fades and destroys the shield and scales the icon back to 1.
 * IncreaseEffect pulses the counter and spawns a short-lived second TurnsCounter that drifts and
 * fades.
 */
using UnityEngine;
using Alpha;
using System;

using Object = UnityEngine.Object;

public class TurnsCounter : Counter 
{
   private KSprite _shield;

	public override void Load()
	{	
        Load<TurnsUpdater>(Palette.DarkGold, "TurnsIcon");
	}
	
	public void LoadSecurity()
	{
		_shield = new GameObject("Left").AddComponent<KSprite>();
		_shield.transform.parent = Icon.transform.parent;
		_shield.transform.localPosition = Icon.transform.localPosition + new Vector3(0f, 0f, 0.1f);
		_shield.Load("Atlases/Gameplay/Gameplay", "SecurityShield");

		Animations.Shield(_shield, 0.5f);

		IncreaseEffect();
			
		// 1.70158 is the usual back-easing overshoot, which makes the icon dip slightly past 0.6
		// before it settles.
		Icon.RunAction(new ActionEaseBackOut(new ActionScaleTo(0.6f, 0.5f, Axes.All), 1.70158f));
        SoundManager.Instance.PlaySfx("Audio/SFX/ui_shield_appear");
	}
	
	public void KillSecurity()
	{
        // Without a live shield, for example after a second call, this returns and does nothing.
        if (_shield == null)
        {
            return;
        }

		_shield.RunAction(new ActionSequence(new ActionColorTo(Palette.WhiteTransparent, 0.5f), new ActionDestroy(_shield.gameObject)));
		// The field is cleared at once, so the Color setter stops touching the shield while its
		// fade runs.
		_shield = null;
		Icon.RunAction(new ActionEaseBackOut(new ActionScaleTo(1f, 0.5f, Axes.All), 1.70158f));

        SoundManager.Instance.PlaySfx("Audio/SFX/ui_shield_destroyed");
	}
	
	public void IncreaseEffect()
	{
		RunAction(new ActionSequence(
		               	new ActionScaleBy(0.2f, 0.5f, Axes.All),
		               	new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.5f, Axes.All))
		               )
		         );

        // The ghost copy is parented to this counter at the same world position, moved 20 along x,
        // and destroyed when FadeOnCam completes.
        var turns = new GameObject("TurnsEffect").AddComponent<TurnsCounter>();
        turns.transform.parent = gameObject.transform;
        turns.transform.position = transform.position;
        turns.Load();

        turns.RunAction(new ActionPositionBy(20, 0, 0, 0.5f));
        Animations.FadeOnCam(turns, delegate
        {
            Object.Destroy(turns.gameObject);
        });
	}

    public override Color Color
    {
        set
        {
            // Only the alpha is applied to the text, the icon and the shield if there is one. The
            // getter returns the text colour.
            _text.Color = Help.SetOpacity(_text.Color, value.a);
            Icon.Color = Help.SetOpacity(Icon.Color, value.a);

            if (_shield != null)
            {
                _shield.Color = Help.SetOpacity(_shield.Color, value.a);
            }
        }

        get { return _text.Color; }
    }
}
