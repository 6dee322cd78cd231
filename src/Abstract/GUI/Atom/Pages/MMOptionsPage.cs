/*
 * Builds the settings page. It has a header and icon, a back button to the general page, two
 * language buttons that share one selector sprite marking the current language, an audio control,
 * and a stack of social login, restore purchases and reset hints buttons. Picking a language
 * stores it on the player, switches LanguageManager and then calls UpdateText, which rewrites
 * every localized string the page owns. Restore shows a waiting dialog and sets its result from
 * the store's reply. Reset hints clears the tutorial and launches gameplay through
 * MMGeneralPage.StartGame. Login changes from MMPage swap the social button's label, flipping it
 * when animated.
 */
using System;

using UnityEngine;

using Alpha;
using Facebook.Unity;
using SmartLocalization;
using ralnoBex;
using ralnoBex.InAppPurchases;

public class MMOptionsPage : MMPage
{
	KText _title;
	AudioControl _audioControl;

	KSpriteButton _btnResetHints;
	KSpriteButton _btnRestoreIap;
	KSpriteButton _btnFb;
	
	KSprite _selectorSprite;
	
	public MMOptionsPage()
	{}
	
	void Awake()
	{
		// The header is kept in _title so that UpdateText can re-localize it.
		_title = CreateHeader(LangLibrary.GetText("Settings.Title"));  

        KSprite icon = new GameObject("PageIcon").AddComponent<KSprite>();
        icon.transform.parent = transform;
        icon.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiTopLevel, -1);
        icon.Load("Atlases/MainMenu/MainMenu", "Settings");
          
		CreateBackButton();
		BackButton.OnPressed += delegate(object sender, System.EventArgs e)
        {
            _mm.SwitchToPage(MainMenuPages.General);
        };

        float level = _guiHeaderLevel - 130;
        float fbButtonOffset = 200;

        #region LocalesControl
        _selectorSprite = new GameObject("CurrentLocale").AddComponent<KSprite>();
        _selectorSprite.Load("Atlases/MainMenu/MainMenu", "CurrentLocale");
        // The selector stays hidden until LangButton parents it under a language button.
        _selectorSprite.ActionsLocalMode = true;
        _selectorSprite.Visible = false;

        KSpriteButton lbRu = LangButton("ru", "ru");
        lbRu.transform.parent = transform;
        // Russian goes left and English right, each offset from the centre by 0.7 of its own
        // width.
        lbRu.transform.localPosition = new Vector3(Help.ScreenCenter.x - lbRu.Size.x * 0.70f, level, 0);
        
		KSpriteButton lbEn = LangButton("en", "en");
        lbEn.transform.parent = transform;
        lbEn.transform.localPosition = new Vector3(Help.ScreenCenter.x + lbEn.Size.x * 0.70f, level, 0);

        // The audio control goes 200 below the language row.
        level -= 200;
        #endregion

		#region AudioControl
		_audioControl = AudioControl.Create("Atlases/MainMenu/MainMenu", -1);
        _audioControl.transform.parent = transform;
        _audioControl.transform.localPosition = new Vector3(Help.ScreenCenter.x, level, -1);
		#endregion
		
		#region FB
		// The lower buttons stack upward from y 200. Each next button's y is the previous y plus
		// the previous button's height plus 20.
		_btnFb = new GameObject("FbButton").AddComponent<KSpriteButton>();
		_btnFb.transform.parent = transform;
		_btnFb.transform.localPosition = new Vector3(Help.ScreenCenter.x, fbButtonOffset, 0);
		_btnFb.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnFb.NormalSpritePath = "FacebookButton";
		_btnFb.FontPath = "Fonts/OfficinaSerifC-Bold";
		_btnFb.FontSize = 30;
		// The label starts empty; the forced UpdateFbStatus call below fills it with Login or
		// Logout.
		_btnFb.Text = string.Empty;
		_btnFb.Load();
		_btnFb.OnPressed += OnFbButtonPressed;
		// The label is shifted 15 to the right within the button.
		_btnFb.Label.transform.Translate(15, 0, 0);
		UpdateFbStatus(false, true);
		fbButtonOffset += _btnFb.Size.y + 20;
		#endregion
		
		#region IAP
		_btnRestoreIap = new GameObject("RestoreButton").AddComponent<KSpriteButton>();
		_btnRestoreIap.transform.parent = transform;
		_btnRestoreIap.transform.localPosition = new Vector3(Help.ScreenCenter.x, fbButtonOffset, 0);
		_btnRestoreIap.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnRestoreIap.NormalSpritePath = "GreenButton";
		_btnRestoreIap.FontPath = "Fonts/OfficinaSerifC-Bold";
		_btnRestoreIap.FontSize = 30;
		_btnRestoreIap.Text = LangLibrary.GetText("IAP.RestorePurchases");
		_btnRestoreIap.TextColor = Palette.AlmostBlack;
		_btnRestoreIap.Load();
		_btnRestoreIap.OnPressed += OnRestoreIapPressed;
		fbButtonOffset += _btnRestoreIap.Size.y + 20;
		#endregion
		
		#region ResetHints
		_btnResetHints = new GameObject("ResetHintsButton").AddComponent<KSpriteButton>();
		_btnResetHints.transform.parent = transform;
		_btnResetHints.transform.localPosition = new Vector3(Help.ScreenCenter.x, fbButtonOffset, 0);
		_btnResetHints.CollectionPath = "Atlases/MainMenu/MainMenu";
		_btnResetHints.NormalSpritePath = "RedButton";
		_btnResetHints.FontPath = "Fonts/OfficinaSerifC-Bold";
		_btnResetHints.FontSize = 30;
		_btnResetHints.Text = LangLibrary.GetText("Settings.ResetHints");
		_btnResetHints.TextColor = Color.white;
		_btnResetHints.Load();
		_btnResetHints.OnPressed += delegate(object sender, EventArgs e)
		{
			// Hides the quest button, resets the tutorial and immediately starts a new game,
			// leaving the menu.
			QuestControl.Instance.HideButton(true);
            Player.RealPlayer.ResetTutorial();
			
			MMGeneralPage.StartGame();
		};
		fbButtonOffset += _btnResetHints.Size.y + 20;
		#endregion

		// This must run after every button above exists, because UpdateText writes to all of them.
		UpdateText();
	}

    /// <summary>
    /// Creates a language button whose sprite is named after the locale. A press moves the shared
    /// selector onto it and applies the language. While the selector is still hidden, the first
    /// button whose language matches the player's gets it straight away, without animation.
    /// </summary>
    KSpriteButton LangButton(string locale, string language)
    {
        KSpriteButton button = new GameObject(locale).AddComponent<KSpriteButton>();
        button.CollectionPath = "Atlases/MainMenu/MainMenu";
        button.NormalSpritePath = locale;
        button.NormalColor = Color.white;
        button.Load();
        button.OnPressed += delegate(object sender, EventArgs args)
        {
            _selectorSprite.Visible = true;
            _selectorSprite.StopAllActions();
            
            // The selector is reparented first, so with ActionsLocalMode set the target (0, 0,
            // −0.1) is the new button's centre, slightly in front. It scales to 1 with an elastic
            // ease.
            _selectorSprite.transform.parent = button.transform;
            _selectorSprite.RunAction(new ActionEaseElasticOut(new ActionUnion(
                new ActionPositionTo(0f, 0f, -0.1f, 0.3f),
                new ActionScaleTo(1f, 0.3f)),
                (float)Math.PI * 0.25f));

			// The player setting and LanguageManager are both updated before UpdateText re-reads
			// the strings.
			Player.RealPlayer.Language = language;
            LanguageManager.Instance.ChangeLanguage(language);
            UpdateText();
        };

		if (!_selectorSprite.Visible && Player.RealPlayer.Language == language)
		{
			_selectorSprite.transform.parent = button.transform;
			_selectorSprite.transform.localPosition = new Vector3(0, 0, -0.1f);
			_selectorSprite.Visible = true;
		}

        return button;
    }

	void UpdateText()
	{
		string text = LangLibrary.GetText("Settings.Title");
		_title.Text = text[0].ToString().ToUpper() + text.Substring(1).ToLower(); // lenguage glawing is upper first leter and following lower
		_btnRestoreIap.Text = LangLibrary.GetText("IAP.RestorePurchases");
		_btnResetHints.Text = LangLibrary.GetText("Settings.ResetHints");
		// The label is picked from the live login state, so it stays correct after a language
		// change.
		_btnFb.Text = FB.IsLoggedIn ? LangLibrary.GetText("Settings.Logout") : LangLibrary.GetText("Settings.Login");
        _audioControl.UpdateText();
        UpdateBackButtonView();
		QuestControl.Instance.UpdateLocalization();
	}

	private void OnRestoreIapPressed(object sender, EventArgs e)
	{
		// The waiting dialog is shown at once. The restore callback later ends it with a Positive
		// or Negative result.
		WaitingDialog dlg = Dialogs.Waiting(null);
		SceneController.Instance.DialogsPool.ShowDialogImmediate(dlg);
		uxIapManager.Instance.RestorePurchases(
			(object sndr, IapEventArgs args) =>
			            	{
			            		if (args.IsSucceeded)
			            		{
			            			// The no-ads flag is set only if the restored products include
			            			// the no-ads product id. Other restored products do not change
			            			// any flag here.
			            			if (args.FindProduct(uxAssembly.Instance.IAP_NoAds.Id) != null)
			            			{
			            				Player.RealPlayer.IsNoAdsPurchased = true;
			            			}
			            			dlg.SetDialogResult(DialogResult.Positive);
			            		}
			            		else
			            		{
			            			dlg.SetDialogResult(DialogResult.Negative);
			            		}
			            	});
	}

	protected override void OnFbLoggedIn(bool animate)
	{
		if (animate)
		{
			// The button is disabled during the flip. The first callback swaps the text and the
			// second re-enables the button.
			_btnFb.State = KButton.States.Disabled;
			Animations.HorizontalFlip(_btnFb, 0, () => { _btnFb.Text = LangLibrary.GetText("Settings.Logout"); }, () => { _btnFb.State = KButton.States.Normal; });
		}
		else
		{
			_btnFb.Text = LangLibrary.GetText("Settings.Logout");
		}
	}

	protected override void OnFbLoggedOut(bool animate)
	{
		if (animate)
		{
			_btnFb.State = KButton.States.Disabled;
			Animations.HorizontalFlip(_btnFb, 0, () => { _btnFb.Text = LangLibrary.GetText("Settings.Login"); }, () => { _btnFb.State = KButton.States.Normal; });
		}
		else
		{
			_btnFb.Text = LangLibrary.GetText("Settings.Login");
		}
	}
}
