/*
 * Lists five reasons for losing in a stacked panel and highlights the one matching the given
 * ending. The title, five reason rows and an OK button are added to a StackPanel, which Sort lays
 * out. The background is then sized from the panel's height. OK closes through InvokeClosing with
 * Positive, and the handler added at the start receives the result.
 */
using UnityEngine;

public class LostReasonDialog : BaseAnimationDialog
{
	private KSlicedSprite _back;

	private KText _title;

	private StackPanel _panel;

	private KSpriteButton _okButton;

	public void Load(GameEnding reason, DialogHandler result)
	{
		OnCloseHandler += result;
		_back = gameObject.AddComponent<KSlicedSprite>();
		_back.Layer = LAYER;
		_back.transform.parent = transform;
		_back.transform.localPosition = new Vector3(0f, 0f, 0f);
		_back.Load("Atlases/Dialogs/Dialogs", "Back");
		_panel = new GameObject("Panel").AddComponent<StackPanel>();
		_panel.transform.parent = _back.transform;
		_panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		// Offset 10 is the spacing the StackPanel places between its children.
		_panel.Offset = 10;
		_panel.Layer = LAYER;
		_title = new GameObject("Title").AddComponent<KText>();
		_title.FontPath = "Fonts/OfficinaSerifC-Bold";
		_title.FontSize = 40;
		_title.Color = Palette.Darkness;
		_title.Text = LangLibrary.GetText("Revolution.ReasonTitle");
		_title.Load();
		_panel.AddChild(_title, -1);
		// The count of 5 is fixed, so an ending whose int value is outside 0–4 highlights no row.
		for (int i = 0; i < 5; i++)
		{
			KSprite kSprite = new GameObject("Item" + i).AddComponent<KSprite>();
			// Example: a reason with int value 2 gives Item2 the "StorePanelVideo" sprite and
			// white text, and every other row "StorePanel" with AlmostBlack text.
			kSprite.Load("Atlases/Dialogs/Dialogs", ((int)reason == i) ? "StorePanelVideo" : "StorePanel");
			_panel.AddChild(kSprite, -1);
			KText kText = new GameObject("Text").AddComponent<KText>();
			kText.transform.parent = kSprite.transform;
			kText.Layer = LAYER;
			kText.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			kText.FontPath = "Fonts/OfficinaSerifC-Bold";
			kText.FontSize = 30;
			kText.Color = ((i == (int)reason) ? Color.white : Palette.AlmostBlack);
			kText.Text = LangLibrary.GetText("Revolution.Reason" + i);
			kText.MaxWidth = kSprite.Size.x * 0.9f;
			kText.Load();
		}
		_okButton = new GameObject("OkButton").AddComponent<KSpriteButton>();
		_okButton.Layer = LAYER;
		_okButton.transform.parent = _back.transform;
		_okButton.CollectionPath = "Atlases/Dialogs/Dialogs";
		_okButton.NormalSpritePath = "GreenButton";
		_okButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		_okButton.FontSize = 40;
		_okButton.TextColor = Palette.Darkness;
		_okButton.Text = "OK";
		_okButton.Load();
		_okButton.OnPressed += delegate
		{
			// Closes through InvokeClosing instead of calling OnCloseHandler directly.
			InvokeClosing(DialogResult.Positive);
		};
		_panel.AddChild(_okButton, -1);
		_panel.Sort();
		// These nudges come after Sort, so they add extra space above the title and below the
		// button.
		_title.transform.Translate(0f, 10f, 0f);
		_okButton.transform.Translate(0f, -10f, 0f);
		// Example: a panel 500 high gives a 588×600 background, 50 units of margin on each side.
		_back.Size = new Vector2(588f, _panel.Size.y + 100f);
	}
}
