/*
 * Builds and runs the end-of-game result screen: a title, the ending art, turn and money stats,
 * the reputation mark and the again, menu and share buttons, all animated in one after another.
 * When the last flip-in ends, a row of four portraits is built, filled from Facebook scores when
 * the player is logged in and otherwise from random bundled portraits. Every way of leaving the
 * screen goes through OnClose, which may show a full-version dialog before the scene switch.
 * ResultParameter lays out one icon and value pair, and the ending name is saved so a restored
 * session shows the same art.
 */
using System;
using System.Collections.Generic;
using Alpha;
using Facebook.Unity;
using ralnoBex;
using ralnoBex.Ads;
using ralnoBex.GameCenter;
using ralnoBex.Social;
using UnityEngine;
using Action = System.Action;

public class ResultControl : KGUI, IGameState, IBackCatcher
{
    private KText _title;
    private KSprite _art;
    private ResultParameter _turns, _money;
    private KSprite _markBack;
    private KText _mark;
	private StackPanel _friends;
    private StackPanel _buttons;
    private SocialButton _shareButton;
    private KSpriteButton _againButton, _menuButton;
    private Rect _scrRect;

    /// <summary>
    /// Sprite name of the ending art inside the Endings atlas; it is also what SaveState stores.
    /// </summary>
    private string _ending;
    
    /// <summary>
    /// Every read returns a new delegate that behaves like the menu button: it closes through
    /// OnClose and then goes to the main menu.
    /// </summary>
    public Action OnBackButtonPressed
    {
		get 
		{ 
			return () => 
			{
				OnClose(() => 
				        {
							GoToMainMenu();
				        });
			};
		}
    }

	public override void Load()
    {
        Load(null);
    }

    /// <summary>
    /// A null or empty ending picks a random one; the sub-controls must be created before base.Load
    /// and AnimateIn, because the animations and the later friends row use all of them.
    /// </summary>
    public void Load(string ending)
    {
        GameSession.Current.State = GameSession.States.Result;
        
        BackButtonHelper.Instance.Add(this);
        
        if (string.IsNullOrEmpty(ending))
        {
            // Next(7) gives 0 to 6 and "00" pads it, so the name runs from NoMoney00 to NoMoney06.
            ending = "NoMoney" + Help.Random.Next(7).ToString("00");
        }
        
        _ending = ending;
        
        Player _player = Player.RealPlayer;
        // Keeps the best turn count of any single session; for example, 12 stored and 15 played
        // gives 15.
        if (_player.MaxTurnsInOneSession < GameSession.Current.Turns)
            _player.MaxTurnsInOneSession = GameSession.Current.Turns;
        
        // The Facebook score is raised and submitted only when the longest rule beats the stored
        // score, so a worse game never lowers it.
        if (FacebookHelper.User != null && Player.RealPlayer.LongestRule > FacebookHelper.User.Score)
        {
			FacebookHelper.User.Score = Player.RealPlayer.LongestRule;
			FacebookHelper.SubmitScores();
        }

        // Moves the whole screen to the screen centre, slightly forward in z; the children below
        // are placed relative to it.
        transform.Translate(Help.ScreenCenter.x, Help.ScreenCenter.y, -0.2f);

        LoadTitle();

        LoadArt();

        LoadStats();

        LoadRulerReputation();

        LoadButtons();
		
		base.Load();
		AnimateIn();

        Gameplay.Instance.RootControl = this;
        
        GameSession.Current.State = GameSession.States.Result;
        
        // Saves after the session and Facebook values above have been updated, so the file holds
        // them.
        Player.RealPlayer.SaveToFile();

        uxGameCenter.Instance.Leaderboards.SetScore(uxAssembly.Instance.LeaderboardID_Turns, Player.RealPlayer.LongestRule);
        uxGameCenter.Instance.Synchronize();

        uxAppodeal.Instance.HideBanner();
    }

	/// <summary>
	/// Builds the four-portrait row below the mark, then moves the upper controls up and the
	/// buttons down by 30 to make room for it, and flips the portraits in after them.
	/// </summary>
	void CheckFbFriends()
    {
		_friends = new GameObject("Friends").AddComponent<StackPanel>();
		_friends.transform.parent = this.transform;
		_friends.transform.localPosition = new Vector3(0, -220, -1);
		_friends.Orientation = Orientation.Horizontal;
        _friends.Offset = 35;
        _friends.Load();

        bool containsUser = false;
		List<FBUserData> leaders = FacebookHelper.Leaders;
        List<int> used = new List<int>();
        // Slot where the player's own portrait goes; it stays 3, the last slot, unless there are
        // no leaders and more than 10 turns were played, which picks slot 0 to 2 at random.
        int myId = 3;
        FBUserData fakeOne = null;

        if (leaders == null)
        {
            if (GameSession.Current.Turns > 10)
                myId = Help.Random.Next(3);
        }
        else if (leaders.Count < 4)
        {
            int trueId = leaders.FindIndex((usr) => FacebookHelper.User.Id == usr.Id);

            // A fake rival is added when the player is first with a score under 50 (otherwise with
            // a one-in-two chance), or when the player is not first and their score differs from
            // the entry above.
            if ((trueId == 0 && (leaders[trueId].Score < 50 || Help.Random.NextDouble() < 0.5)) 
                || (trueId != 0 && leaders[trueId].Score != leaders[trueId - 1].Score))
            {
                // The fake rival's portrait number goes first into used, so no random portrait
                // below repeats it.
                used.Add(Help.Random.Next(8));

                int fakeScore = 0;

                // Between the player and the entry above it is the midpoint, for example 30 and 40
                // give 35; when the player is first it is 10% more, for example 100 gives 110.
                if (trueId > 0)
                    fakeScore = leaders[trueId].Score + (leaders[trueId - 1].Score - leaders[trueId].Score) / 2;
                else
                    fakeScore = (int)(leaders[trueId].Score * 1.1f);

                // Small or close scores round down to the player's own, for example 5 * 1.1 = 5.5
                // truncates to 5, so this lifts it to 6 and keeps the fake one strictly ahead.
                if (fakeScore <= leaders[trueId].Score)
                    fakeScore = leaders[trueId].Score + 1;

                fakeOne = new FBUserData("FakeOne") 
                    { 
                        Score = fakeScore, 
                        Picture = Resources.Load<Texture2D>("Leaders/" + used[0].ToString("00")) 
                    };

                // Inserting at the player's index puts the fake one directly ahead of the player
                // in the list.
                leaders.Insert(trueId, fakeOne);
            }
        }

        for (int i = 0; i < 4; i++)
        {
            FriendControl _friend = new GameObject(i.ToString()).AddComponent<FriendControl>();
            // containsUser is set only when the player turned up in an earlier slot of leaders,
            // which keeps their portrait from appearing twice.
            if (i == myId && !containsUser)
            {
                if (FacebookHelper.User != null)
                {
                    if (FacebookHelper.User.Picture != null)
                        _friend.Load(FacebookHelper.User.Picture, FacebookHelper.User.Score, false, false);
                    else
                        _friend.Load(null, FacebookHelper.User.Score, true, false);
                }
                else
                {
                    _friend.Load(null, GameSession.Current.Turns, true, i == 0);
                }
            }
			else if (leaders == null || leaders.Count <= i)
            {
                // Portrait numbers come from 0 to 7 and are redrawn until unused; at most five are
                // ever taken, so the loop ends.
                int rndSr;

                do
                {
                    rndSr = Help.Random.Next(8);
                }
                while (used.Contains(rndSr));

                used.Add(rndSr);

                // With no leaders the first random score is Turns * 1.33 + 3, plus 10 when Turns
                // is 10 or less: 20 turns give 29 and 5 turns give 19; each later random score is
                // 90% of the previous portrait's, so 29 is followed by 26.
                _friend.Load(Resources.Load<Texture2D>("Leaders/" + rndSr.ToString("00")), 
                    leaders == null && i == 0 ? (int)(GameSession.Current.Turns * 1.33f + (GameSession.Current.Turns > 10 ? 0 : 10) + 3) : (int)((_friends[i - 1] as FriendControl).Turns * 0.9f), 
                    false, 
                    i == 0);
            }
            else 
            {
                if (leaders[i] == FacebookHelper.User)
                    containsUser = true;

                _friend.Load(leaders[i].Picture, leaders[i].Score, true, i == 0);
            }

            _friends.AddChild(_friend);
        }

        _friends.Sort();

        // The fake entry is taken out of leaders again once the row is built.
        if (fakeOne != null)
            leaders.Remove(fakeOne);

        // ShiftUI adds 0.1 and returns it, so delays run title 0.1, art 0.2, money and turns 0.3,
        // mark 0.4, again 0.5, menu and share 0.6; money, menu and share drop the return value and
        // so share the next call's delay.
        float delay = 0f;
        delay = ShiftUI(_title, 30, delay);
        delay = ShiftUI(_art, 30, delay);
        ShiftUI(_money, 30, delay);
        delay = ShiftUI(_turns, 30, delay);
        delay = ShiftUI(_markBack, 30, delay);
        delay = ShiftUI(_againButton, -30, delay);
        ShiftUI(_menuButton, -30, delay);
        ShiftUI(_shareButton, -30, delay);

        // Portraits follow the last button, at 0.7, 0.8, 0.9 and 1.0 seconds.
        for (int i = 0; i < _friends.ChildsCount; i++)
        {
            (_friends[i] as FriendControl).AnimateIn(delay += 0.1f);
        }
    }

    /// <summary>
    /// Runs a 0.5-second exponential ease-out move by shiftBy on y after the given delay plus 0.1,
    /// and returns that increased delay so calls can be chained.
    /// </summary>
    float ShiftUI(KGUI control, float shiftBy, float delay)
    {
        control.RunAction(
            new ActionSequence(
            new ActionDelay(delay += 0.1f),
            new ActionEaseExponentialOut(
                new ActionPositionBy(0, shiftBy, 0, 0.5f)
            )));
        return delay;
    }

    private void LoadTitle()
    {
        _title = new GameObject ("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.transform.localPosition = new Vector3(0, 465, -2);
        _title.ActionsLocalMode = true;
        _title.FontPath = "Fonts/OfficinaSerifC-Bold";
        _title.FontSize = 50;
        _title.Color = Palette.AlmostBlack;
        _title.Text = LangLibrary.GetText("Result.Title");
        _title.Load();
    }

    private void LoadArt()
    {
        _art = new GameObject ("Art").AddComponent<KSprite>();
        _art.transform.parent = transform;
        _art.transform.localPosition = new Vector3(0, 60, -0.1f);
        _art.ActionsLocalMode = true;
        _art.Load("Atlases/Endings/Endings", _ending);
    }

    private void LoadStats()
    {
        _turns = new GameObject("Turns").AddComponent<ResultParameter>();
        _turns.transform.parent = transform;
        _turns.ActionsLocalMode = true;
        _turns.Load("TurnsIcon", GameSession.Current.Turns.ToString(), Palette.DarkDialogRed);

        _money = new GameObject("Money").AddComponent<ResultParameter>();
        _money.transform.parent = transform;
        _money.ActionsLocalMode = true;
        _money.Load("MoneyIcon", GameSession.Current.MoneySpend.ToString("N0", Help.MoneyFormat), Palette.AlmostBlack);
        // Each stat is offset by half of the other's width plus 15, so the pair is centred with a
        // 30 gap; for widths 100 and 200 the turns sit at -115 and the money at 65, spanning -165
        // to 165.
        _turns.transform.localPosition = new Vector3(_money.Size.x * -0.5f - 15f, 20f, -0.1f);
        _money.transform.localPosition = new Vector3(_turns.Size.x * 0.5f + 15f, 20f, -0.1f);
    }

    private void LoadRulerReputation()
    {
        _markBack = new GameObject("MarkBack").AddComponent<KSprite>();
        _markBack.transform.parent = transform;
        _markBack.transform.localPosition = new Vector3(0, -90, -0.1f);
        _markBack.ActionsLocalMode = true;
        _markBack.Load("Atlases/Gameplay/Gameplay", "AudienceHeader");
        _mark = new GameObject("Mark").AddComponent<KText>();
        _mark.transform.parent = _markBack.transform;
        _mark.transform.localPosition = new Vector3(0, 0, -2);
        _mark.Text = LangLibrary.GetText(GameSession.Current.Mark);
        _mark.Color = Palette.AlmostBlack;
        _mark.FontPath = "Fonts/OfficinaSerifC-Bold";
        _mark.FontSize = 28;
        // Limits the mark text to 80% of the screen width.
        _mark.MaxWidth = (int)(Help.ScreenSize.x * 0.8f);
        _mark.Load();
    }

    private void LoadButtons()
    {
        _buttons = new GameObject("Buttons").AddComponent<StackPanel>();
        _buttons.transform.parent = transform;
        _buttons.transform.localPosition = new Vector3(0, -400, -0.1f);
        _buttons.Offset = 20;
        _buttons.Load();

        _againButton = new GameObject("AgainButton").AddComponent<KSpriteButton>();
        _againButton.ActionsLocalMode = true;
        _againButton.TextColor = Palette.Darkness;
        _againButton.Text = LangLibrary.GetText("Result.Again");
        _againButton.FontPath = "Fonts/OfficinaSerifC-Bold";
        _againButton.FontSize = 35;
        _againButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _againButton.NormalSpritePath = "GreenButton";
        _againButton.Load();
        _againButton.OnPressed += (sender, e) =>
            {
                OnClose(
                    () =>
                    {
                        SoundManager.Instance.PlaySfx("Audio/SFX/ui_click_play");

                        QuestControl.Instance.ShowButton();

                        Help.ResetGame(true);

                        SceneTranslatorManager.Instance.SwitchScene("Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
                    });
            };
        _buttons.AddChild(_againButton);

        _menuButton = new GameObject("HomeButton").AddComponent<KSpriteButton>();
        _menuButton.ActionsLocalMode = true;
        _menuButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _menuButton.NormalSpritePath = "ExitButton";
        _menuButton.Load();
        _menuButton.OnPressed += (sender, e) => 
            {
                OnClose(
                    () =>
                    {
                        GoToMainMenu();
                    });
            };
        _buttons.AddChild(_menuButton);

        _shareButton = new GameObject("Share").AddComponent<SocialButton>();
        // The share button is not added to the buttons panel, so Sort leaves it alone and it is
        // placed by hand after the sort.
        _shareButton.transform.parent = _menuButton.transform.parent;
        _shareButton.ActionsLocalMode = true;
        _shareButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _shareButton.NormalSpritePath = "ShareButton";
        _shareButton.Load();
        _shareButton.OnPressed += (object sender, EventArgs args) =>
            {
                // Waiting disables the button until the screenshot callback turns it off again.
                _shareButton.Waiting = true;
                // The capture spans the screen width less 2 on each side, and from just below the
                // lowest shown element (the mark, or the friends row once built) up to the top of
                // the title, with extra margin.
                if (_friends == null)
                    _scrRect = new Rect(2, _markBack.transform.position.y - _markBack.Size.y * 0.5f - 30, Help.ScreenSize.x - 4, _title.transform.position.y - _markBack.transform.position.y + (_title.Size.y + _markBack.Size.y) * 0.5f + 60);
                else
                    _scrRect = new Rect(2, _friends.transform.position.y - _friends.Size.y * 0.5f - 20, Help.ScreenSize.x - 4, _title.transform.position.y - _friends.transform.position.y + (_title.Size.y + _friends.Size.y) * 0.5f + 45);

                SceneController.Instance.TakeScreenshot(ViewType.World, _scrRect, (texture) =>
                        {
                            int turns = GameSession.Current.Turns;
                            // The share text is the plural form that fits the turn count,
                            // formatted with that count, then a new line and the application URL.
                            string text = String.Format(LangLibrary.GetNumeral(turns, "Share.Result"), turns);
                            text += "\n" + uxAssembly.Instance.GetApplicationGlobalHTTPUrl();

                            ShareUtil.Instance.Share(text, texture);
                            _shareButton.Waiting = false;
                        });
            };
        
        _buttons.Sort();

        // Both sides move by half the other's width plus 15, so the pair ends up with a 30 gap;
        // with two widths of 100 the centres sit 130 apart.
        _shareButton.transform.localPosition = _menuButton.transform.localPosition + new Vector3(_menuButton.Size.x * 0.5f + 15, 0, 0);
        _menuButton.transform.localPosition += new Vector3(_shareButton.Size.x * -0.5f - 15, 0, 0);
    }

    /// <summary>
    /// Each element flips in 0.1 seconds after the one before: title 0.1, art fades from
    /// transparent to white at 0.2 over 0.6 seconds, turns 0.3, money 0.4, mark 0.5, then each
    /// panel button, then the share button.
    /// </summary>
    private void AnimateIn()
    {
        float delay = 0;
        Animations.HorizontalFlipIn(_title, delay+=0.1f, null);
        _art.Color = Palette.WhiteTransparent;
        _art.RunAction(
            new ActionSequence(
                new ActionDelay(delay+=0.1f),
                new ActionColorTo( Color.white, 0.6f)));
        Animations.HorizontalFlipIn(_turns, delay+=0.1f, null);
        Animations.HorizontalFlipIn(_money, delay+=0.1f, null);
        Animations.HorizontalFlipIn(_markBack, delay += 0.1f, null);
        for (int i = 0; i < _buttons.ChildsCount; i++) 
        {
            Animations.HorizontalFlipIn(_buttons[i], delay+=0.1f, null, _buttons[i].Scale.x);
        }
        // The friends row is built only when the share button's flip-in finishes, after Facebook
        // scores have arrived when the player is logged in.
        Animations.HorizontalFlipIn(_shareButton, delay+=0.1f, 
        	() =>
            {
				if (FB.IsLoggedIn)
				{
					FacebookHelper.RequestScores(CheckFbFriends);
				}
                else
                {
                    CheckFbFriends();
                }
            });
    }
    
    private void GoToMainMenu()
    {
		SoundManager.Instance.PlayMusic("Audio/BGM/MyMajesty_Main_v5");
        SceneTranslatorManager.Instance.SwitchScene("MainMenu", new LinearSceneTranslator(LinearSceneTranslator.Type.Right));
    }

    /// <summary>
    /// Disables all three buttons first, so a second press or the back button cannot start another
    /// close while the dialog or scene switch is under way.
    /// </summary>
    private void OnClose(Action closeAction)
    {
        _menuButton.State = KButton.States.Disabled;
        _againButton.State = KButton.States.Disabled;
        _shareButton.State = KButton.States.Disabled;
        
        BackButtonHelper.Instance.Free(this);

        // For players without the no-ads purchase, every second game shows the full-version dialog
        // first, and closeAction runs from its result; for example, 2 games played shows it, 3
        // does not.
        if (!Player.RealPlayer.IsNoAdsPurchased && Player.RealPlayer.GamesPlayed > 0 && Player.RealPlayer.GamesPlayed % 2 == 0)
        {
            SceneController.Instance.DialogsPool.ShowDialog(
                Dialogs.FullVersion((res) => 
                                    {
                                        if (res == DialogResult.OK)
                                            AdHelper.DisableFreeVersionAds();

                                        closeAction();
                                    }));
        }
        else
        {
            closeAction();
        }
        // The counter goes up after the check, so this close counts toward the next one.
        Player.RealPlayer.GamesPlayed++;
    }
    
    /// <summary>
    /// Clears Gameplay's root control only if it still points to this screen, so a newer root is
    /// left in place.
    /// </summary>
    public override void Close(Action callBack)
    {
        if (Gameplay.Instance.RootControl == this)
        {
            Gameplay.Instance.RootControl = null;
        }
        
        base.Close(callBack);
    }

    #region IGameState implementation

    /// <summary>
    /// Only the ending name is stored; everything else on the screen is rebuilt from the current
    /// session in Load.
    /// </summary>
    public void SaveState(GameSession session)
    {
        session.AddValue("Ending", _ending);
    }

    /// <summary>
    /// Assumes an "Ending" value was saved by SaveState; passing it to Load restores the same
    /// ending art.
    /// </summary>
    public void LoadState(GameSession session)
    {
        string ending = (string)session.StateValues["Ending"].Value;
        
        Load(ending);
    }
    #endregion
}

/// <summary>
/// Shows an icon with a text value beside it as one control; it must be set up with the
/// three-argument Load, and Size is valid only after that.
/// </summary>
public class ResultParameter : KGUI
{
    private const float MARGIN = 5;

    private KSprite _icon;
    private KText _label;

    /// <summary>
    /// Passes the sorting order on to the icon and label once they exist, so both draw with the
    /// parent.
    /// </summary>
    public override int SortingOrder
    {
        get { return base.SortingOrder; }
        set
        {
            base.SortingOrder = value;
            if (_icon != null)
                _icon.SortingOrder = value;
            if (_label != null)
                _label.SortingOrder = value;
        }
    }

    /// <summary>
    /// Sets the Unity layer on this object and on the icon and label directly.
    /// </summary>
    public override int Layer
    {
        get { return base.Layer; }
        set
        {
            this.gameObject.layer = value;
            if (_icon != null)
                _icon.gameObject.layer = value;
            if (_label != null)
                _label.gameObject.layer = value;
        }
    }

    public override void Load()
    {
        throw new NotImplementedException("Loading ResultParameter without parameters doesn't supported!");
    }

    public void Load(string icon, string label, Color color)
    {
        _icon = new GameObject("Icon").AddComponent<KSprite>();
        _icon.transform.parent = this.gameObject.transform;
        _icon.gameObject.layer = this.gameObject.layer;
        _icon.SortingOrder = this.SortingOrder;
        _icon.Load("Atlases/Gameplay/Gameplay", icon);
        
        _label = new GameObject ("Label").AddComponent<KText>();
        _label.transform.parent = this.transform;
        _label.gameObject.layer = this.gameObject.layer;
        _label.SortingOrder = this.SortingOrder;
        _label.FontSize = 50;
        _label.FontPath = "Fonts/RALXB";
        _label.Text = label;
        _label.Color = color;
        _label.Load ();
        
        // Each part is offset by half of the other's width plus MARGIN, so the pair is centred
        // with a 10 gap and the label sits MARGIN higher.
        _label.transform.localPosition = new Vector3(_icon.Size.x * 0.5f + MARGIN, MARGIN, 0);
        _icon.transform.localPosition = new Vector3(_label.Size.x * -0.5f - MARGIN, 0, 0);

        base.Load();
    }

    /// <summary>
    /// Width is the sum of both widths plus MARGIN, and height is the taller of the two.
    /// </summary>
    public override Vector2 Size
    {
        get 
        {
            return new Vector2(_label.Size.x + _icon.Size.x + MARGIN, Mathf.Max(_icon.Size.y, _label.Size.y));
        }
        set
        {
            throw new NotImplementedException("You can not set the size of ResultParameter!");
        }
    }

}
