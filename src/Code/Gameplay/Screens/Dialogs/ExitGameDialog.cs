/*
 * Exit confirmation dialog that also holds an audio settings control. Create runs the base Load
 * with the body text and no title, then the Load override, which builds the title, a highlight
 * strip and an AudioControl parented under the strip. The button labels are crossed as in
 * Dialogs.FbLogout, and a plain close answers Cancel.
 */
using UnityEngine;

public class ExitGameDialog : YesNoDialog
{
	public KSprite Highlight;

	private AudioControl SoundSettings;

	public static ExitGameDialog Create(DialogHandler result)
	{
		ExitGameDialog exitGameDialog = new GameObject("ExitGameDialog").AddComponent<ExitGameDialog>();
		// The title is null here because the override builds its own title text.
		exitGameDialog.Load(null, LangLibrary.GetText("Exit.Text"), null, isRed: false, result, null);
		// The override must run after the base setup, since it uses Back, Text and the buttons.
		exitGameDialog.Load();
		
		return exitGameDialog;
	}

	public override void Load()
	{
		base.Load();
		DefaultCloseAnswer = DialogResult.Cancel;
		Title = new GameObject("Title").AddComponent<KText>();
		Title.gameObject.layer = LAYER;
		Title.transform.parent = Back.transform;
		Title.FontPath = "Fonts/OfficinaSerifC-Bold";
		Title.FontSize = 40;
		Title.Color = Palette.AlmostBlack;
		Title.Text = LangLibrary.GetText("Exit.Title");
		Title.transform.localPosition = new Vector3(0f, 285f, -2f);
		Title.Load();
		Highlight = new GameObject("Highlight").AddComponent<KSprite>();
		Highlight.transform.parent = Back.transform;
		Highlight.gameObject.layer = LAYER;
		Highlight.transform.localPosition = new Vector3(0f, 120f, -0.1f);
		Highlight.Color = Palette.DarkBack;
		Highlight.Load("Atlases/Dialogs/Dialogs", "Highlight");
		SoundSettings = AudioControl.Create("Atlases/Dialogs/Dialogs");
		// Parented to Highlight and placed 0.1 nearer the camera, so it sits on the strip and
		// moves with it.
		SoundSettings.transform.parent = Highlight.transform;
		SoundSettings.Layer = LAYER;
		SoundSettings.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		YesButton.Text = LangLibrary.GetText("Dialog.No");
		NoButton.Text = LangLibrary.GetText("Dialog.Yes");
		// Raises the body text 10 units to make room under the title.
		Text.transform.Translate(0f, 10f, 0f);
	}
}
