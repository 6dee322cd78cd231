/*
 * Builds the main menu's front page. It lays out a centred row of icon buttons (achievements,
 * statistics, an optional rate button and options), a column with the logo, the title and the
 * campaign play button, and a social login button, then hides the ad banner. The rate button
 * exists only while the player has not rated the app, and the same check sets the icon count used
 * to centre the row. After the enter transition the widgets bubble in with staggered delays and
 * the logo runs a bounce-and-tilt sequence. Login changes reach the page through
 * MMPage.UpdateFbStatus, which calls the overrides that add or remove a badge on the social
 * button.
 */
using System;
using System.Collections;

using UnityEngine;

using Alpha;
using ralnoBex.Ads;

public class MMGeneralPage : MMPage
{
	KSprite _logo;
	KSprite _name;
	KSpriteButton _btnAchievements;
	KSpriteButton _btnRate;
	KSpriteButton _btnStatistic;
	KSpriteButton _btnOptions;
	KSpriteButton _btnCampaign;
	KSpriteButton _btnFb;


	public MMGeneralPage()
	{}

	void Awake()
	{
		// There is one icon fewer when the rate button is omitted, which keeps the row centred.
		int iconCount = Player.RealPlayer.IsApplicationRated ? 3 : 4;
		float iconOffset = 120;

		Vector3 pos;
		// The row starts at its left end. With 4 icons 120 apart, the first x is centre − 180 and
		// the others follow at −60, +60 and +180; with 3 icons they are at −120, 0 and +120.
		pos.x = Help.ScreenCenter.x - (iconCount - 1) * iconOffset * 0.5f;
		pos.y = _guiTopLevel;
		pos.z = 0;

		_btnAchievements = new GameObject("AchievementsButton").AddComponent<KSpriteButton>();
		_btnAchievements.transform.parent = transform;
		_btnAchievements.transform.localPosition = pos;
		_btnAchievements.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnAchievements.NormalSpritePath = "Achievements";
		_btnAchievements.NormalColor = Color.white;
		_btnAchievements.Load();
        _btnAchievements.OnPressed += delegate(object sender, System.EventArgs e)
        {
			_mm.SwitchToPage(MainMenuPages.Achievements);
        };

		// Each button placed advances x by one slot. The rate block advances it only when that
		// button is created.
		pos.x += iconOffset;

		_btnStatistic = new GameObject("StatisticButton").AddComponent<KSpriteButton>();
		_btnStatistic.transform.parent = transform;
		_btnStatistic.transform.localPosition = pos;
		_btnStatistic.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnStatistic.NormalSpritePath = "Stats";
		_btnStatistic.NormalColor = Color.white;
		_btnStatistic.Load();
		_btnStatistic.OnPressed += delegate(object sender, System.EventArgs e)
		{
			_mm.SwitchToPage(MainMenuPages.Statistic);
		};

		pos.x += iconOffset;
		
		if (!Player.RealPlayer.IsApplicationRated)
		{
			_btnRate = new GameObject("RateButton").AddComponent<KSpriteButton>();
			_btnRate.transform.parent = transform;
			_btnRate.transform.localPosition = pos;
			_btnRate.CollectionPath = "Atlases/MainMenu/MainMenu";
			_btnRate.NormalSpritePath = "Rate";
			_btnRate.Load();
			_btnRate.OnPressed += delegate(object sender, System.EventArgs e)
			{
				Application.OpenURL(uxAssembly.Instance.GetRateAndReviewUrl(null));
			};

			pos.x += iconOffset;
		}

		_btnOptions = new GameObject("OptionsButton").AddComponent<KSpriteButton>();
		_btnOptions.transform.parent = transform;
		_btnOptions.transform.localPosition = pos;
		_btnOptions.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnOptions.NormalSpritePath = "Settings";
		_btnOptions.NormalColor = Color.white;
		_btnOptions.Load();
        _btnOptions.OnPressed += delegate(object sender, System.EventArgs e)
        {
			_mm.SwitchToPage(MainMenuPages.Options);
        };
		
		// The logo, title and play button share the screen's centre x. The logo sits at y 800,
		// nudged forward in z.
		pos.x = Help.ScreenCenter.x;
		pos.y = 800;

		_logo = new GameObject("Logo").AddComponent<KSprite>();
		_logo.transform.parent = transform;
		_logo.transform.localPosition = Help.Translate(pos, 0, 0, -0.10f);
		_logo.Load("Atlases/MainMenu/MainMenu", "Logo");

		_name = new GameObject("Name").AddComponent<KSprite>();
		_name.Load("Atlases/MainMenu/MainMenu", "Title");
		_name.transform.parent = transform;
		// The title goes 240 below the logo (y 560), and the play button 200 below the title (y
		// 360).
		pos = _logo.transform.localPosition;
		pos.y -= 240;
		_name.transform.localPosition = pos;

		pos.y -= 200;
		_btnCampaign = new GameObject("Campaign").AddComponent<KSpriteButton>();
		_btnCampaign.transform.parent = transform;
		_btnCampaign.transform.localPosition = Help.Translate(pos, 0, 0, -0.1f);
		_btnCampaign.FontPath = "Fonts/OfficinaSerifC-Bold";
		_btnCampaign.FontSize = 70;
		_btnCampaign.TextColor = Color.black;
		_btnCampaign.Text = LangLibrary.GetText("MainMenu.Campaign"); 
		_btnCampaign.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnCampaign.NormalSpritePath = "PlayButton";
		_btnCampaign.Load();
        _btnCampaign.OnPressed += delegate(object sender, System.EventArgs args)
        {
			// The button is disabled before StartGame so that a second press during the scene
			// switch cannot start the game again.
			_btnCampaign.State = KButton.States.Disabled;
			StartGame();
        };

		_btnFb = new GameObject("Fb").AddComponent<KSpriteButton>();
		_btnFb.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnFb.NormalSpritePath = "Fb1";
		_btnFb.NormalColor = Color.white;
		_btnFb.PressedColor = Palette.Teal;
		_btnFb.Load();
		_btnFb.transform.parent = transform;
		_btnFb.transform.localPosition = new Vector3(Help.ScreenCenter.x, 160, -0.2f);
		_btnFb.OnPressed += OnFbButtonPressed;
		// force applies the current login state even when the static cached flag already matches,
		// so the badge matches the state at once and without animation.
		UpdateFbStatus(false, true);
		
		// The banner is hidden through uxAppodeal whenever this page is built.
		uxAppodeal.Instance.HideBanner();
	}

	#region Static
	/// <summary>
	/// Stops the music, plays the play-click sound, resets the game and switches to the Gameplay
	/// scene with a leftward linear transition. It is static, so the options page also calls it
	/// after resetting hints.
	/// </summary>
	static public void StartGame()
	{
		SoundManager.Instance.StopMusic();
		SoundManager.Instance.PlaySfx("Audio/SFX/ui_click_play", false);

		Help.ResetGame(true);

		SceneTranslatorManager.Instance.SwitchScene("Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
	}
	#endregion

	protected internal override void OnEnterTransitionComplete(bool effect)
	{
		if (effect)
		{
			// t is incremented before each use, so the row bubbles at 0.5, 0.6, 0.7 (and 0.8 if
			// the rate button exists). The column resets to the same base: logo 0.5, title 0.6,
			// play 0.7, social 0.8.
			float t = 0.4f;
			if (_btnAchievements != null)
			{
				Animations.MMBubble(_btnAchievements, t += 0.1f);
			}

			if (_btnRate != null)
			{
				Animations.MMBubble(_btnRate, t += 0.1f);
			}

			// The statistics and options buttons are always created in Awake, so they need no null
			// check, unlike the rate button.
			Animations.MMBubble(_btnStatistic, t += 0.1f);

			Animations.MMBubble(_btnOptions, t += 0.1f);

			t = 0.4f;
			Animations.MMBubble(_logo, t += 0.1f);
			Animations.MMBubble(_name, t += 0.1f);
			Animations.MMBubble(_btnCampaign, t += 0.1f);
			Animations.MMBubble(_btnFb, t += 0.1f);
		}

		// This runs whether or not effect is set. After a delay of 20, the logo bounces to y 743
		// while keeping its current x. It then eases to (367, 743) while rotating to 348 degrees
		// about z over 0.6.
		_logo.RunAction(
			new ActionSequence(
				new ActionDelay(20),
		        new ActionEaseBounceOut(new ActionPositionTo(_logo.transform.position.x, 743, -2, 0.4f)),
		        new ActionEaseExponentialOut(
			        new ActionUnion(
				        new ActionPositionTo(367, 743, -2, 0.6f),
				        new ActionRotateTo(new Vector3(0, 0, 348), 0.6f)
			        )
		        )
	        )
		);


		// The base call re-enables touch input once the page is in place.
		base.OnEnterTransitionComplete(effect);
	}

	IEnumerator ShowCrossPromo()
	{
		yield return new WaitForSeconds(2);

		while (QuestControl.Instance.ContentVisible)
		{
			yield return new WaitForSeconds(2);
		}

		if (!Player.RealPlayer.EnabledMyMajestyPromo) yield break;

		bool questButtonVisible = QuestControl.Instance.ButtonVisible;
		if (questButtonVisible)
		{
			QuestControl.Instance.HideButton(true);
		}

		Vector3 p = new Vector3(Help.TargetScreenMax.x, 0, -2);

		KSprite back = new GameObject("PromoBack").AddComponent<KSprite>();
		back.Load("Atlases/MainMenu/MainMenu", "PromoBack");
		back.transform.parent = transform;
		back.transform.localPosition = p;
		back.Scale = Vector3.zero;
		back.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.5f)));

		yield return new WaitForSeconds(0.5f);

		KSpriteButton btn = new GameObject("MyMajesty").AddComponent<KSpriteButton>();
		btn.CollectionPath = "Atlases/MainMenu/MainMenu";
		btn.NormalSpritePath = "MyMajesty";
		btn.NormalColor = Color.white;
		btn.Load();
		btn.transform.parent = transform;
		btn.transform.localScale = new Vector3(0, 0, 0);
		btn.transform.localPosition =  Help.Translate(p, 0, 0, -0.1f);
		btn.RunAction(new ActionEaseElasticOut(new ActionScaleTo(1f, 0.5f), (float)Math.PI * 0.25f));

		btn.OnPressed += delegate(object sender, System.EventArgs args)
		{
			Player.RealPlayer.EnabledMyMajestyPromo = false;
			Application.OpenURL(uxAssembly.Instance.GetApplicationHttpUrl("com.ixlaria.mymajesty"));

			btn.StopAllActions();
            btn.State = KButton.States.Disabled;
            btn.RunAction( new ActionSequence(new ActionEaseExponentialIn(new ActionScaleTo(0f, 0.5f)), new ActionDestroy(btn.gameObject)) );
			back.RunAction( new ActionSequence(new ActionEaseExponentialIn(new ActionScaleTo(0f, 0.5f)), new ActionDestroy(back.gameObject)) );

			if (questButtonVisible)
			{
				QuestControl.Instance.ShowButton(true);
			}
		};
	}

    /// <summary>
    /// Back on the front page quits the application instead of navigating to another page.
    /// </summary>
    protected internal override void OnBackButtonPressed(MainMenuController mm)
    {
        Application.Quit();
    }
    
    /// <summary>
    /// Adds a "Connected" badge as a child named "V", 54 below the social button. OnFbLoggedOut
    /// finds it by that name.
    /// </summary>
    protected override void OnFbLoggedIn(bool animate)
    {
        KSprite v = new GameObject("V").AddComponent<KSprite>();
        v.transform.parent = _btnFb.transform;
        v.transform.localPosition = new Vector3(0, -54, -1);
        v.Load("Atlases/MainMenu/MainMenu", "Connected");
        if (animate)
        {
            Animations.DropDown(v, 0);
        }
    }

    protected override void OnFbLoggedOut(bool animate)
    {
        // There is no badge if none was added, for example on the forced first call while logged
        // out, so nothing is removed.
        Transform t = _btnFb.transform.FindChild("V");
        if (t == null)
        {
            return;
        }

        var v = t.GetComponent<KSprite>();
        
        if (animate)
        {
            // When animated, the badge fades out and is destroyed in the completion callback.
            Animations.FadeOut(v, 0, 2, () => { UnityEngine.Object.Destroy(v.gameObject); }, 0);
        }
        else
        {
            UnityEngine.Object.Destroy(v.gameObject);
        }
    }
}
