/*
 * Builds a popup with two localized buttons on Back, green Yes at x 130 and red No at x -130,
 * closing it with a positive or negative result through OnCloseHandler. Create runs the base Load
 * with the content first, since this Load parents both buttons to Back.
 */
using Alpha;
using UnityEngine;

public class YesNoDialog : PopupDialog
{
	public KSlicedButton YesButton;
	public KSlicedButton NoButton;

	public static YesNoDialog Create(string title, string text, string art, bool isRed, DialogHandler result,
			                  string openSfx = null)
    {
		var dialog = new GameObject(title).AddComponent<YesNoDialog>();
		dialog.Load(title, text, art, isRed, result, openSfx);
		dialog.Load();
        
        
        return dialog;
    }

	public override void Load()
    {
        YesButton = new GameObject("YesButton").AddComponent<KSlicedButton>();
        YesButton.Layer = LAYER;
        YesButton.transform.parent = Back.transform;
        YesButton.transform.localPosition = new Vector3(130, -263, -0.1f);
        YesButton.CollectionPath = "Atlases/Dialogs/Dialogs";
        YesButton.NormalSpritePath = "GreenButton";
        YesButton.FontPath = "Fonts/OfficinaSerifC-Bold";        
        YesButton.FontSize = 40;
        YesButton.TextColor = Palette.Darkness;
        YesButton.Text = LangLibrary.GetText("Dialog.Yes");
		YesButton.OnPressed += (object sender, System.EventArgs e) => OnCloseHandler(DialogResult.Positive);
        YesButton.Load();
        // Size is assigned after Load, and both buttons share SMALL_BUTTON_SIZE at mirrored
        // positions.
        YesButton.Size = SMALL_BUTTON_SIZE;
        
        NoButton = new GameObject("NoButton").AddComponent<KSlicedButton>();
        NoButton.Layer = LAYER;
        NoButton.transform.parent = Back.transform;
        NoButton.transform.localPosition = new Vector3(-130, -263, -0.1f);
        NoButton.CollectionPath = "Atlases/Dialogs/Dialogs";
        NoButton.NormalSpritePath = "RedButton";
        NoButton.FontPath = "Fonts/OfficinaSerifC-Bold";        
        NoButton.FontSize = 40;
        NoButton.TextColor = Color.white;
        NoButton.Text = LangLibrary.GetText("Dialog.No");
		NoButton.OnPressed += (object sender, System.EventArgs e) => OnCloseHandler(DialogResult.Negative);
        NoButton.Load();
        NoButton.Size = SMALL_BUTTON_SIZE;
    }
}
