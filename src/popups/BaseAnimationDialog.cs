/*
 * Gives a dialog a horizontal slide-and-scale transition. Each method plays a window sound, eases
 * scale and position over 0.5 seconds, then hands control to the base Dialog handler.
 * FastAnimateOut is the exception: it calls the base first and destroys the object itself once the
 * slide ends. Slide offsets are 0.6 of the target screen width.
 */
using Alpha;
using UnityEngine;

public class BaseAnimationDialog : Dialog
{
	/// <summary>
	/// Set on the first open call and reused by later ones; closeSfx works the same way for
	/// AnimateOut.
	/// </summary>
	protected AudioClip openSfx;
	protected AudioClip closeSfx;

	protected override void Awake()
	{
		base.Awake();
		ActionsLocalMode = true;
	}

	public override void AnimateIn()
	{
		if (openSfx == null)
		{
			openSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");
		}

        SoundManager.Instance.PlaySfx(openSfx, true);


		// Starts flattened to zero width, 0.6 screen widths left of centre (for example -600 on a
		// 1000-wide target), then eases to full size at the origin.
		transform.localScale = new Vector3(0, 1, 1);
		transform.localPosition = new Vector3(Help.TargetScreenSize.x * -0.6f, 0, 0);
		this.RunAction(new ActionSequence(
			new ActionEaseExponentialInOut(new ActionUnion(
				new ActionScaleTo(1f, 0.5f, Axes.All),
				new ActionPositionTo(Vector3.zero, 0.5f))),
			new ActionCallFunc((IActionTarget arg) =>
				                   {
					// The base opening logic runs only after the tween completes.
					base.AnimateIn();
				})));
	}


	public override void FastAnimateIn()
	{
		if (openSfx == null)
		{
			openSfx = SoundManager.Instance.GetClip("Audio/SFX/window_open");
		}

        SoundManager.Instance.PlaySfx(openSfx, true);


		transform.localScale = new Vector3(0, 1, 1);
		// Enters from the right instead, with the same 0.5 second timing.
		transform.localPosition = new Vector3(Help.TargetScreenSize.x * 0.6f, 0, 0);
		this.RunAction(new ActionSequence(
			new ActionEaseExponentialInOut(new ActionUnion(
				new ActionScaleTo(1f, 0.5f, Axes.All),
				new ActionPositionTo(Vector3.zero, 0.5f))),
			new ActionCallFunc((IActionTarget arg) =>
				                   {
					base.FastAnimateIn();
				})));
    }
    
	public override void AnimateOut(Dialog.CloseBehavior afterClose = Dialog.CloseBehavior.Destroy)
	{
		if (closeSfx == null)
		{
			closeSfx = SoundManager.Instance.GetClip("Audio/SFX/window_close");
		}
        SoundManager.Instance.PlaySfx(closeSfx, true);

        
		this.RunAction(new ActionSequence(
			new ActionEaseExponentialInOut(new ActionUnion(
				new ActionScaleTo(0f, 1f, 0.5f, Axes.All),
				new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * 0.6f, 0, 0), 0.5f))),
			new ActionCallFunc((IActionTarget arg) =>
				                   {
					base.AnimateOut(afterClose);
				})));
	}

	public override void FastAnimateOut(Dialog.CloseBehavior afterClose = Dialog.CloseBehavior.Destroy)
	{
		// The base is told JustShowNext straight away, whatever afterClose is, so the next dialog
		// can appear while this one slides left. The final callback then destroys it.
		base.FastAnimateOut(Dialog.CloseBehavior.JustShowNext);
		this.RunAction(new ActionSequence(
			new ActionEaseExponentialInOut(new ActionUnion(
				new ActionScaleTo(0f, 1f, 0.5f, Axes.All),
				new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * -0.6f, 0, 0), 0.5f))),
			new ActionCallFunc((IActionTarget arg) =>
				                   {
					Destroy(gameObject);
				})));
	}
}
