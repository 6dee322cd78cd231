/*
 * Modal wait dialog created through Create. It first shows a please-wait text and a spinner, with
 * a hidden Ok button. SetDialogResult swaps in a success or cancel message, hides the spinner and
 * reveals the button. Pressing the button closes the dialog with the answer stored by
 * SetDialogResult, which reaches the handler passed to Create.
 */
using System;
using UnityEngine;

public class WaitingDialog : BaseAnimationDialog
{
	private KSlicedSprite _back;

	private KText _text;

	private UIWaitingIndicator _indicator;

	private KSpriteButton _button;

	public static WaitingDialog Create(DialogHandler result)
	{
		WaitingDialog waitingDialog = new GameObject("WaitingDialog").AddComponent<WaitingDialog>();
		waitingDialog.Load(result);
		return waitingDialog;
	}

	private void Load(DialogHandler result)
	{
		_back = new GameObject("Back").AddComponent<KSlicedSprite>();
		_back.Layer = LAYER;
		_back.transform.parent = base.transform;
		_back.transform.localPosition = Vector3.zero;
		_back.Load("Atlases/Dialogs/Dialogs", "Back");
		_back.Size = new Vector2(588f, 450f);
		_text = new GameObject("Test").AddComponent<KText>();
		_text.gameObject.layer = LAYER;
		_text.FontPath = "Fonts/OfficinaSerifC-Bold";
		_text.FontSize = 30;
		_text.MaxWidth = Size.x * 0.9f;
		_text.Color = Palette.AlmostBlack;
		_text.Text = LangLibrary.GetText("IAP.PleaseWait");
		_text.Load();
		_text.transform.parent = base.transform;
		_text.transform.localPosition = new Vector3(0f, 50f, -0.1f);
		_indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
		_indicator.transform.parent = base.transform;
		_indicator.transform.localPosition = new Vector3(0f, -60f, -0.1f);
		_indicator.transform.localScale = new Vector3(1f, 1f, 1f);
		_indicator.LayerId = LAYER;
		_indicator.Color = Palette.AlmostBlack;
		_button = new GameObject("ResetHintsButton").AddComponent<KSpriteButton>();
		_button.transform.parent = base.transform;
		// 150 above the bottom edge of the 450-high back, so y is -225 + 150 = -75.
		_button.transform.localPosition = new Vector3(0f, -_back.Size.y * 0.5f + 150f, -0.1f);
		_button.CollectionPath = "Atlases/Dialogs/Dialogs";
		_button.NormalSpritePath = "GreenButton";
		_button.FontPath = "Fonts/OfficinaSerifC-Bold";
		_button.FontSize = 30;
		_button.Text = "Ok";
		_button.TextColor = Palette.AlmostBlack;
		_button.Load();
		_button.Layer = LAYER;
		// Stays hidden until SetDialogResult has a result to confirm.
		_button.gameObject.SetActive(false);
		_button.OnPressed += delegate
		{
			InvokeClosing(DefaultCloseAnswer);
		};
		base.Load();
		OnCloseHandler += result;
	}

	/// <summary>
	/// While the indicator exists, no back-button action is returned.
	/// </summary>
	public override Action OnBackButtonPressed
	{
		get
		{
			return (_indicator == null) ? base.OnBackButtonPressed : null;
		}
	}

	public void SetDialogResult(DialogResult result)
	{
		// Returns early before Load, when there is no indicator.
		if (_indicator == null)
		{
			return;
		}
		// Stored so the Ok button closes with this answer. Ok shows the success text, and every
		// other result shows the cancel text.
		DefaultCloseAnswer = result;
		if (result == DialogResult.Ok)
		{
			_text.Text = LangLibrary.GetText("Market.RestoreSuccess");
		}
		else
		{
			_text.Text = LangLibrary.GetText("IAP.TransactionCanceled");
		}
		_indicator.gameObject.SetActive(false);
		_button.gameObject.SetActive(true);
	}
}
