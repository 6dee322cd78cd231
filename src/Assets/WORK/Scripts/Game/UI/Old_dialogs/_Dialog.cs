/*
 * Base for popup dialogs that tracks opening and closing, turns touch off while closing and back
 * on when opening ends, and decides after close whether to hide, show the next pooled dialog or
 * destroy itself.
 */
using UnityEngine;
using System;

public class Dialog : KGUI, IBackCatcher
{
	protected bool isOpening = true;
	protected bool isClosing = false;

	public DialogHandler OnCloseHandler;
	public DialogResult DefaultCloseAnswer = DialogResult.Cancel;
	public Action Callback;
	public EventHandler OnOpened;

	public const int LAYER = 8;
	public const int ORDER = 1;

	protected virtual void Awake()
	{
		// InvokeClosing and the back button both go through OnCloseHandler, so this subscription
		// is what starts the close animation.
		OnCloseHandler += OnClosing;
	}

	public enum CloseBehavior
	{
		Destroy,
		Hide,
		JustShowNext,
	}

	protected virtual void OnClosing(DialogResult result)
	{
		isClosing = true;
			Alpha.SceneController.Instance.TouchEnabled = false;

		DialogsPoolEffects.Hide();

		if (Alpha.SceneController.Instance.DialogsPool.IsBackAction)
			FastAnimateOut();
		else
			AnimateOut();
	}

	public virtual void AnimateIn() => PostAnimateIn();
	public virtual void FastAnimateIn() => PostAnimateIn();

	void PostAnimateIn()
	{
        OnOpened?.Invoke(this, EventArgs.Empty);
        OnOpened = null;

		isOpening = false;
		Alpha.SceneController.Instance.TouchEnabled = true;
	}

	public virtual void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy) => PostAnimateOut(afterClose);
	public virtual void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy) => PostAnimateOut(afterClose);

	void PostAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        switch (afterClose)
		{
			case CloseBehavior.Hide: Visible = false; break;
			case CloseBehavior.JustShowNext: BackButtonHelper.Instance.Free(this); Alpha.SceneController.Instance.DialogsPool.ShowNext(true); break;
			// Callback runs before the next pooled dialog is shown and before the object is
			// destroyed.
			case CloseBehavior.Destroy:
			{
				BackButtonHelper.Instance.Free(this);

				Callback?.Invoke();
				Alpha.SceneController.Instance.DialogsPool.ShowNext();
				Destroy(gameObject);
			}
			break;
		}
	}

	public void InvokeClosing(DialogResult res)
	{
		OnCloseHandler(res);
	}

	public virtual Action OnBackButtonPressed
	{
		get
		{
			// While opening or closing no action is returned, so a back press during an animation
			// is ignored.
			return isClosing || isOpening ? null : new Action(() => { OnCloseHandler(DefaultCloseAnswer); });
		}
	}
}
