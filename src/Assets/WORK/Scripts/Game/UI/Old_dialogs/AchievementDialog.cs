/*
 * Builds the popup shown when an achievement is earned: a framed icon and title, the achievement
 * card, a share button and a star-reward badge. Create calls the base Load for sound and close
 * handling, then the achievement Load lays out every child under Back. The reward is credited
 * through the puff animation started when the dialog finishes opening, and sharing captures a
 * screenshot of the card area.
 */
using Alpha;
using static Alpha.Player;
using UnityEngine;
using ralnoBex.Social;

public class AchievementDialog:PopupDialog
{
	public KSprite Highlight;
	public AchievementView Achievement;
	public SocialButton ShareButton;


	KSprite _crystals;

	public static AchievementDialog Create(Achievement achievement, DialogHandler result)
	{
		var dialog = new GameObject("NewAchievement").AddComponent<AchievementDialog>();
		// The base overload runs first with the achievement sound; the achievement overload then
		// uses Back and CloseButton.
		dialog.Load(null, null, null, true, result, "Audio/SFX/achievement", true);
		dialog.Load(achievement);
		return dialog;
	}


	public void Load(Achievement achievement)
	{
		var back = (KSlicedSprite)Back;
		back.SetBorder(0.1f, 0.13592233f, 0.1f, 0.46879333f);
		back.Size = new Vector2(588, 650);

		Art = new GameObject("Icon").AddComponent<KSprite>();
		Art.transform.parent = Back.transform;
		Art.gameObject.layer = LAYER;
		Art.Load("Atlases/Dialogs/Dialogs", "AchievementIcon");

		Title = new GameObject("Title").AddComponent<KText>();
		Title.gameObject.layer = LAYER;
		Title.transform.parent = Back.transform;
		Title.FontPath = "Fonts/OfficinaSerifC-Bold";
		Title.FontSize = 40;
		Title.Color = Color.white;
		Title.Text = LangLibrary.GetText("NewAchievement.Title");
		Title.Load();

		// Icon and title share the row at y 237, each offset by the other's width so the pair sits
		// around the centre; Title.Load must come first for its Size to be known.
		Art.transform.localPosition = new Vector3(Title.Size.x * -0.5f - 45f, 237f, -0.1f);
		Title.transform.localPosition = new Vector3(Art.Size.x * 0.5f - 55f, 237f, -2f);

		Highlight = new GameObject("AchievementBack").AddComponent<KSprite>();
		Highlight.transform.parent = Back.transform;
		Highlight.gameObject.layer = LAYER;
		Highlight.transform.localPosition = new Vector3(0, 83f, -0.1f);
		Highlight.Color = Palette.DarkDialogRed;
		Highlight.Load("Atlases/Dialogs/Dialogs", "Highlight");

		Achievement = new GameObject("AchievementView").AddComponent<AchievementView>();
		Achievement.Layer = LAYER;
		Achievement.transform.parent = Highlight.transform;
		Achievement.transform.localPosition = new Vector3(0, 0, -0.1f);
		Achievement.Load(achievement, Highlight.Size * 0.85f);


		ShareButton = new GameObject("ShareButton").AddComponent<SocialButton>();
		ShareButton.Layer = LAYER;
		ShareButton.transform.parent = Back.transform;
		ShareButton.transform.localPosition = new Vector3(0, -190f, -0.1f);
		ShareButton.CollectionPath = "Atlases/Dialogs/Dialogs";
		ShareButton.NormalSpritePath = "BlueButton";
		ShareButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		ShareButton.FontSize = 40;
		ShareButton.TextColor = Palette.Darkness;
		ShareButton.Text = LangLibrary.GetText("Game.Share");
		ShareButton.OnPressed += OnShare;
		ShareButton.Load();

		LoadCloseButton(Palette.DarkRed);

		var coinsAtlasPath = "Atlases/Quest/Quest"; 
		_crystals = new GameObject("Crystals").AddComponent<KSprite>();
		_crystals.transform.parent = Back.transform;
		_crystals.Layer = LAYER;
		_crystals.transform.localPosition = new Vector3(0, -80, -0.1f);
		// Scores of 40 or more use the larger bundle sprite and push the count label to x 75
		// instead of 54; a score of 40 shows tokensBundle2 with "+40".
		_crystals.Load(coinsAtlasPath, achievement.Score >= 40 ? "tokensBundle2" : "tokensBundle1");

		var t = new GameObject("Count").AddComponent<KText>();
		t.gameObject.layer = LAYER;
		t.transform.parent = _crystals.transform;
		t.transform.localPosition = new Vector3(achievement.Score >= 40 ? 75 : 54, 0, -4f);
		t.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		t.FontPath = "Fonts/RALXB";
		t.FontSize = 42;
		t.Color = Palette.Blue;
		t.Text = achievement.Score.ToString("+0");
		t.Load();

		// Dialog raises OnOpened once after the open animation and then clears it, so the puff and
		// the StarCoins increase handed to MoneyPuff.Show are set up a single time.
		OnOpened += (sender, e) =>
		{
			MoneyPuff.Show(MoneyPuff.Types.Crystals, achievement.Score, _crystals.transform.position.Translate(0, 0, -5), 
				Gameplay.Instance.CoinsPosition, 0f ,
				() => RealPlayer.StarCoins += achievement.Score, LAYER);
		};
	}

	void OnShare(object sender, System.EventArgs e)
	{
           // The close button is hidden and the share button held waiting until the screenshot
           // callback restores both.
           ShareButton.Waiting = true;
        CloseButton.gameObject.SetActive(false);

		var area = new Rect();
		// The capture rectangle is centred on Highlight in world units; a 400-wide card at x 0
		// gives xMin -200 and xMax 200.
		area.xMin = Highlight.transform.position.x - Highlight.Size.x / 2;
		area.yMin = Highlight.transform.position.y - Highlight.Size.y / 2;
		area.xMax = Highlight.transform.position.x + Highlight.Size.x / 2;
		area.yMax = Highlight.transform.position.y + Highlight.Size.y / 2;

		string message = string.Format(LangLibrary.GetText("Share.Achievement"), LangLibrary.GetText(Achievement.Achievement.Caption));
                message += "\n" + uxAssembly.Instance.GetApplicationHttpUrl();

		SceneController.Instance.TakeScreenshot(ViewType.World, area, (tex) =>
		{
			CloseButton.gameObject.SetActive(true);
			ShareUtil.Instance.Share(message, tex);
            ShareButton.Waiting = false;
		});
	}
}
