/*
 * Shows a result message with an OK button. The title key depends on delayed. When delayed and
 * cost is non-zero, a coloured money line is added and the title, text and button are moved apart
 * to fit it. OK closes with Positive, which reaches the caller's handler added at the end of Load.
 */
using UnityEngine;

public class FunTextDialog : BaseAnimationDialog
{
	private KSprite _back;

	private KText _title;

	private KText _text;

	private KSlicedButton _okButton;

	public static FunTextDialog Create(string text, bool delayed, int cost, DialogHandler result)
	{
		FunTextDialog funTextDialog = new GameObject("AnswerResult").AddComponent<FunTextDialog>();
		funTextDialog.Load(text, delayed, cost, result);
		
		return funTextDialog;
	}

	private void Load(string text, bool delayed, int cost, DialogHandler result)
	{
		_back = gameObject.AddComponent<KSprite>();
		_back.Layer = LAYER;
		_back.transform.parent = transform;
		_back.transform.localPosition = new Vector3(0f, 0f, 0f);
		_back.Load("Atlases/Dialogs/Dialogs", "AnswerResult");
		_title = new GameObject("Title").AddComponent<KText>();
		_title.gameObject.layer = LAYER;
		_title.transform.parent = _back.transform;
		_title.transform.localPosition = new Vector3(0f, 145f, -2f);
		_title.FontPath = "Fonts/OfficinaSerifC-Bold";
		_title.FontSize = 42;
		_title.Color = Palette.Darkness;
		// A delayed result uses "AnswerResult.DelayedTitle" and an immediate one
		// "AnswerResult.Title".
		_title.Text = LangLibrary.GetText(delayed ? "AnswerResult.DelayedTitle" : "AnswerResult.Title");
		_title.Load();
		_text = new GameObject("Text").AddComponent<KText>();
		_text.gameObject.layer = LAYER;
		_text.transform.parent = _back.transform;
		_text.transform.localPosition = new Vector3(0f, -5f, -2f);
		_text.FontPath = "Fonts/OfficinaSerifC-Bold";
		_text.FontSize = 32;
		_text.Color = Palette.Darkness;
		_text.Text = text;
		_text.MaxWidth = _back.Size.x * 0.75f;
		_text.Load();
		_okButton = new GameObject("OkButton").AddComponent<KSlicedButton>();
		_okButton.Layer = LAYER;
		_okButton.transform.localPosition = new Vector3(0f, -175f, -0.1f);
		_okButton.transform.parent = _back.transform;
		_okButton.CollectionPath = "Atlases/Dialogs/Dialogs";
		_okButton.NormalSpritePath = "GreenButton";
		_okButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		_okButton.FontSize = 40;
		_okButton.TextColor = Palette.Darkness;
		_okButton.Text = LangLibrary.GetText("Dialog.Ok");
		_okButton.OnPressed += delegate
		{
			OnCloseHandler(DialogResult.Positive);
		};
		_okButton.Load();
		_okButton.Size = PopupDialog.SMALL_BUTTON_SIZE;
		// The money line is shown only for delayed results that changed money; cost 0 keeps the
		// plain layout.
		if (delayed && cost != 0)
		{
			// These shifts move the title and text up and the button down, leaving a gap for the
			// money line at y -100.
			_title.transform.Translate(0f, 40f, 0f);
			_text.transform.Translate(0f, 45f, 0f);
			_okButton.transform.Translate(0f, -20f, 0f);
			KText kText = new GameObject("Money").AddComponent<KText>();
			kText.transform.parent = _back.transform;
			kText.transform.localPosition = new Vector3(0f, -100f, -4f);
			kText.Layer = LAYER;
			kText.FontPath = "Fonts/RALXB";
			kText.FontSize = 48;
			// The sign is flipped for display: cost -500 gives "+" plus FormatMoney(500) in
			// DarkGold, and cost 300 gives FormatMoney(-300) in Red with no added prefix.
			kText.Text = string.Format("{0}{1}", (cost < 0) ? "+" : string.Empty, Help.FormatMoney(-cost));
			kText.Color = ((cost < 0) ? Palette.DarkGold : Palette.Red);
			kText.Load();
		}

		// Hooked before the dialog can be pressed, so OK's close reaches the caller.
		OnCloseHandler += result;
		openSfx = SoundManager.Instance.GetClip("Audio/SFX/screen_report_appear");
		Load();
	}
}
