/*
 * Builds a popup with one localized OK button whose press closes it with a positive result. Create
 * runs the base Load with the content first, since this Load parents the button to Back.
 */
using Alpha;
using UnityEngine;

public class OkDialog : PopupDialog
{
	public KSpriteButton OkButton;
	
	public static OkDialog Create(string title, string text, string art, bool isRed, DialogHandler result,
			                  string openSfx = null)
    {
		var dialog = new GameObject(title).AddComponent<OkDialog>();
		dialog.Load(title, text, art, isRed, result, openSfx);
		dialog.Load();
		return dialog;
    }

	public override void Load()
    {
		OkButton = new GameObject("OkButton").AddComponent<KSpriteButton>();
		OkButton.Layer = LAYER;
		OkButton.transform.localPosition = new Vector3(0, -260f, -0.1f);
		OkButton.transform.parent = Back.transform;
		OkButton.CollectionPath = "Atlases/Dialogs/Dialogs";
		OkButton.NormalSpritePath = "GreenButton";
		OkButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		OkButton.FontSize = 40;
		OkButton.TextColor = Palette.Darkness;
		OkButton.Text = LangLibrary.GetText("Dialog.Ok");
		OkButton.OnPressed += (object sender, System.EventArgs e) => OnCloseHandler(DialogResult.Positive);
		OkButton.Load();
    }
}
