/*
 * Runs the main game screen. Start builds the background, a top panel with money, coins and turn
 * counters, and the menu and central buttons. It then either opens a new audience or rebuilds the
 * screen from the State saved in GameSession.Current. StartNextTurn handles each turn: it collects
 * the fee, updates disorders and music, and runs CheckLoseConditions. It then shows the castle or
 * calls StartAudience, which tries disorders, random disasters, passions, due answer results and
 * planned questions in turn, and only then falls back to a new faction panel. Flags track the war
 * and cataclysm effects, so a repeated start call does nothing, and most methods read and change
 * GameSession.Current and RealPlayer directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using ralnoBex.Ads;
using TouchScript.Gestures;
using static Alpha.Player;

/// <summary>
/// Registered with BackButtonHelper as an IBackCatcher, so the device back button reaches
/// OnBackButtonPressed; other code reaches this screen through the static Instance.
/// </summary>
public class Gameplay : UnityObject, IBackCatcher
{
    /// <summary>
    /// Remembers the last music theme requested, so UpdateMusic calls PlayMusic only when the theme
    /// changes instead of restarting the track every turn.
    /// </summary>
    public enum BGM
    {
        Default,
        Warning,
        War,
        Cataclysm,
        Prayers
    }

    private const float BACK_ALPHA = 0.95f;

    public KSlicedSprite TopPanel, Back;
    public IGameState RootControl;
    public QuestControl QuestControl;
    public KSprite QuestButtonStar;
    public CentralButton CentralButton;
    public BGM Bgm;

    /// <summary>
    /// Assigned in Awake, so other components can use it from their own Start methods; if more than
    /// one Gameplay wakes, the last one is kept.
    /// </summary>
    public static Gameplay Instance;

    private Counter _money, _coins;
    private TurnsCounter _turns;

    private KSpriteButton _menuButton;
    private Fire _fire;
    private Clouds _clouds;
    private ShurikenMesh _fog;
    private CastleScreen _castle;

    private KSpriteButton _optionalButton;

    /// <summary>
    /// Holds the control being built while a saved state loads, so the catch in Start can destroy a
    /// half-built control; Start clears it in its finally block, and StartAudience also assigns it.
    /// </summary>
    private KGUI _loading;
    private bool _isFire;
    private bool _isClouds;
    /// <summary>
    /// Guards HideTopPanel and ShowTopPanel, so a second call in the same direction does not queue
    /// another slide action.
    /// </summary>
    private bool _topPanelHidden;
    private FallingBombsEffect _bombShadows;
    private bool _isBombing;
    /// <summary>
    /// Turn on which the last rewarded video paid out; starting at -2 lets the button appear once
    /// the current turn is at least the delay constant minus two.
    /// </summary>
    private int _lastVungleTurn = -2;

    public Vector3 CoinsPosition
    {
        get
        {
            return _coins.transform.position;
        }
    }

    public Vector3 MoneyPosition
    {
        get
        {
            return _money.transform.position;
        }
    }

    public Vector3 TurnsPosition
    {
        get
        {
            return _turns.transform.position;
        }
    }

    /// <summary>
    /// True outside the main tutorial, when enough turns have passed since the last reward and a
    /// video is available; with a delay of 3 and a reward taken on turn 5, the button may return
    /// from turn 8.
    /// </summary>
    public bool IsAbleToShowVungle
    {
        get
        {
            return !RealPlayer.IsMainTutorial && _lastVungleTurn <= GameSession.Current.Turns - GameConst.VUNGLE_TURNS_DELAY && AdHelper.HasRewardedVideo;
        }
    }

    /// <summary>
    /// Publishes the singleton before any Start runs.
    /// </summary>
    public void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        // Centres the root object so that children placed with absolute screen coordinates line up
        // with it.
        gameObject.transform.position = Help.ScreenCenter;

        Back = gameObject.AddComponent<KSlicedSprite>();
        Back.transform.parent = transform;
        // Pushed back on z so the background draws behind the panels and buttons, which sit at
        // negative z.
        Back.transform.position = Help.Translate(Help.ScreenCenter, 0, 0, 5);
        Back.Load("Atlases/Gameplay/Gameplay", "Background");
        Back.Size = Help.TargetScreenSize;
        // The slice border is 352 pixels expressed as a fraction of screen width; on a
        // 1408-pixel-wide screen that is 0.25, giving borders at 0.25 and 0.75.
        var borderWidth = 352f / Help.ScreenSize.x;
        Back.SetBorder(borderWidth, 0.5f, 1 - borderWidth, 0.5f);

        TopPanel = new GameObject("TopPanel").AddComponent<KSlicedSprite>();
        TopPanel.transform.parent = transform;
        // The panel is anchored lower-left and is 117 high; its bottom edge sits 57 below the
        // counters' y line and 10 in from the left, and 20 is trimmed from the width to leave the
        // same margin on the right.
        TopPanel.transform.position = new Vector3(Help.TargetScreenZero.x + 10f, Help.TargetScreenMax.y - GameConst.GUI_TOP - 57, -3f);
        TopPanel.Load("Atlases/Gameplay/Gameplay", "TopPanel");
        TopPanel.Anchor = tk2dBaseSprite.Anchor.LowerLeft;
        TopPanel.Size = new Vector2(Help.TargetScreenSize.x - 20f, 117);
        TopPanel.SetBorder(0.3f, 0, 0.3f, 0);
        TopPanel.ActionsLocalMode = true;

        _money = new GameObject("Money").AddComponent<Counter>();
        // The counters are parented to the top panel, so they move with it when it slides out or
        // back.
        _money.transform.parent = TopPanel.transform;
        _money.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.13f, Help.TargetScreenMax.y - GameConst.GUI_TOP, -4f);
        _money.Load<MoneyUpdater>(Palette.AlmostBlack, "MoneyIcon");

        _coins = new GameObject("Coins").AddComponent<Counter>();
        _coins.transform.parent = TopPanel.transform;
        _coins.transform.position = new Vector3(Help.ScreenCenter.x + 40f, Help.TargetScreenMax.y - GameConst.GUI_TOP, -4f);
        _coins.Load<CoinsUpdater>(Palette.Blue, "CoinsIcon");

        // A 450 by 80 collider, offset to the left, makes the tap area of the coins icon much
        // larger than the icon itself.
        var collider = _coins.Icon.gameObject.AddComponent<BoxCollider2D>();
        collider.offset = new Vector2(-100, 5);
        collider.size = new Vector2(450, 80);

        var tapGesture = _coins.Icon.gameObject.AddComponent<TapGesture>();
        tapGesture.StateChanged += (object sender, GestureStateChangeEventArgs e) =>
        {
            // StateChanged fires for every gesture transition; only Ended counts as a finished
            // tap, so the black market dialog opens once per tap.
            if (e.State != Gesture.GestureState.Ended)
                return;

            SceneController.Instance.DialogsPool.ShowDialog(BlackMarketDialog.Create());
        };

        _turns = new GameObject("Turns").AddComponent<TurnsCounter>();
        _turns.transform.parent = TopPanel.transform;
        _turns.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.865f, Help.TargetScreenMax.y - GameConst.GUI_TOP, -4f);
        _turns.Load();

        _menuButton = new GameObject("MenuButton").AddComponent<KSpriteButton>();
        _menuButton.transform.parent = transform;
        _menuButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _menuButton.NormalSpritePath = "MenuButton";
        _menuButton.Load();
        _menuButton.transform.position = new Vector3(Help.TargetScreenZero.x, GameConst.GUI_BOTTOM, -3f);
        // The menu button and the back button both go through GoBack, so both ask the same exit
        // question.
        _menuButton.OnPressed += (object sender, System.EventArgs e) =>
        {
            GoBack();
        };

        CentralButton = new GameObject("CentralButton").AddComponent<CentralButton>();
        CentralButton.transform.parent = transform;
        CentralButton.NativePosition(0.5f, GameConst.GUI_BOTTOM, -3f);
        CentralButton.Load();
        // The central button starts with an x scale of zero, so it is collapsed until something
        // scales it back.
        CentralButton.transform.localScale = new Vector3(0, 1, 1);

        // A security bought earlier in this session is shown again on the turns counter.
        if (GameSession.Current.SecurityBought)
        {
            _turns.LoadSecurity();
        }

        QuestManager.Instance.RefreshQuest();
        FacebookHelper.RequestScores();
        SoundManager.Instance.PlayMusic("Audio/BGM/MyMajesty_ThemeNormal");

        BackButtonHelper.Instance.Add(this);

        // With no session, or one still at the main menu, a fresh audience starts; any other state
        // is restored by LoadSave.
        if (GameSession.Current == null || GameSession.Current.State == GameSession.States.MainMenu)
        {
            StartAudience();
        }
        else
        {
            try
            {
                LoadSave();
            }
            catch (System.Exception)
            {
                // If restoring fails, the partly built control in _loading is destroyed and the
                // player gets a fresh audience with the GUI shown and the central button set to
                // its Stuff type.
                Debug.LogError("Can't load old game state. Loading audience instead...");

                if (_loading != null)
                    Destroy(_loading.gameObject);

                ShowGui();
                StartAudience();

                CentralButton.SetType(CentralButton.Types.Stuff);
            }
            finally
            {
                // Cleared whether or not restoring worked, so the reference does not outlive this
                // load attempt.
                _loading = null;
            }
        }

        // During the consul tutorial the central button stays hidden unless a question screen is
        // the root control.
        if (RealPlayer.IsConsulTutorial && (RootControl as QuestionControl) == null)
            CentralButton.Hide();

        // The bottom banner ad is shown only to players who have not bought ad removal.
        if (!RealPlayer.IsNoAdsPurchased)
            uxAppodeal.Instance.ShowBanner(AppodealBannerAnchor.Bottom);
    }

    /// <summary>
    /// Restarts any ongoing war or cataclysm effect first, matches the music to them, and then
    /// recreates the control for the saved State; a cataclysm parameter of 1 selects the plague
    /// look.
    /// </summary>
    private void LoadSave()
    {
        if (GameSession.Current.Disasters.War.IsActive)
        {
            StartWarEffect();
        }

        var cataclysm = GameSession.Current.Disasters.Cataclysm;
        if (cataclysm.IsActive)
        {
            StartCataclysmEffect(cataclysm.Parameter == 1);
        }

        UpdateMusic();

        // A game that was already lost reopens on its defeat screen; the Result state skips this
        // check and goes straight to its ResultControl.
        if (GameSession.Current.State != GameSession.States.Result && CheckLoseConditions())
            return;

        // Controls built here are stored in _loading so Start can destroy them if LoadState
        // throws; a State with no case here leaves only the GUI on screen.
        switch (GameSession.Current.State)
        {
            case GameSession.States.Audience:
                {
                    StartAudience(GameSession.Current);
                    break;
                }
            case GameSession.States.Question:
                {
                    var control = new GameObject("Question").AddComponent<QuestionControl>();
                    _loading = control;
                    control.transform.parent = transform;
                    control.LoadState(GameSession.Current);
                    break;
                }
            case GameSession.States.Report:
                {
                    CentralButton.Hide();
                    var control = new GameObject("Report").AddComponent<ReportControl>();
                    _loading = control;
                    control.transform.parent = transform;
                    control.LoadState(GameSession.Current);
                    break;
                }
            case GameSession.States.BrokersBoard:
                {
                    var control = new GameObject("BrokersBoard").AddComponent<BrokersBoard>();
                    _loading = control;
                    control.transform.parent = transform;
                    control.LoadState(GameSession.Current);
                    break;
                }
            case GameSession.States.Statue:
                {
                    ShowCastle(GameSession.Current.NeedToCheckEvents, false);
                    break;
                }
            case GameSession.States.Gallery:
                {
                    ShowGallery();
                    break;
                }
            case GameSession.States.Result:
                {
                    HideGui();
                    var control = new GameObject("ResultControl").AddComponent<ResultControl>();
                    _loading = control;
                    control.transform.parent = transform;
                    control.LoadState(GameSession.Current);
                    break;
                }
            case GameSession.States.Passion:
                {
                    // StateValues stores the faction index and the Who value under string keys;
                    // both are cast back to int for the passion dialog.
                    var faction = GameSession.Current.Factions[(int)GameSession.Current.StateValues["Faction"].Value];
                    var who = (int)GameSession.Current.StateValues["Who"].Value;
                    Help.ShowPassionDialog(faction, who);
                    break;
                }
            case GameSession.States.War:
                {
                    Help.ShowWarDialog();
                    break;
                }
            case GameSession.States.Cataclysm:
                {
                    var isPlague = (bool)GameSession.Current.StateValues["IsPlague"].Value;
                    Help.ShowCataclysmDialog(isPlague);
                    break;
                }
            case GameSession.States.WarVictory:
                {
                    Help.ShowWarVictoryDialog();
                    break;
                }
            case GameSession.States.Splash:
                {
                    // A session saved at the splash resumes through StartNextTurn with goThrough
                    // set, which skips turn counting, the fee and disorder updates and only runs
                    // the lose check and the choice between castle and audience.
                    StartNextTurn(true);
                    break;
                }
        }
    }

    public void LoadSecurity()
    {
        _turns.LoadSecurity();
    }

    /// <summary>
    /// Does nothing if an optional button already exists; the security button and the
    /// rewarded-video button share _optionalButton, so at most one of them is on screen.
    /// </summary>
    public void ShowSecurityButton()
    {
        if (_optionalButton != null)
            return;

        _optionalButton = new GameObject("BuySecurity").AddComponent<KSpriteButton>();
        _optionalButton.transform.parent = transform;
        _optionalButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _optionalButton.TextColor = Color.black;
        _optionalButton.FontPath = "Fonts/OfficinaSerifC-Bold";
        _optionalButton.FontSize = 23;
        _optionalButton.NormalSpritePath = "BuySecurity";
        _optionalButton.NormalColor = Color.white;
        _optionalButton.Text = LangLibrary.GetText("Security.BuyTitle");
        _optionalButton.transform.position = _money.transform.position + new Vector3(130, -50, 0);
        _optionalButton.Load();

        _optionalButton.Label.MaxWidth = 170;
        _optionalButton.Label.Label.SpacingY = 2;
        _optionalButton.Label.transform.localPosition = new Vector3(-33, -3, -0.1f);
        _optionalButton.OnPressed += (object sender, System.EventArgs e) =>
        {
            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.BuySecurity(res =>
            {
                // Any answer other than Positive leaves the button in place, so the player can
                // press it again.
                if (res != DialogResult.Positive)
                    return;

                // Disabled first, so further presses are ignored while the button fades out over
                // two seconds before it is destroyed.
                _optionalButton.State = KButton.States.Disabled;

                GameSession.Current.SecurityBought = true;
                RealPlayer.SecurityHired++;
                _turns.LoadSecurity();

                AchievementProgress.IncreaseBy(Achievements.Untouchable, 1);

                Animations.FadeOut(_optionalButton, 0f, 2f, () =>
                {
                    Destroy(_optionalButton.gameObject);
                });
            }));
        };
        AudioClip clip = SoundManager.Instance.GetClip("Audio/SFX/security_button");
        Animations.DropDown(_optionalButton, 1f, callBack: null, action: null, sfx: clip);

        // The buy-security tutorial step is queued only once, because its flag is cleared when the
        // step is added; it is held back while AttemptTutorial is set.
        if (RealPlayer.BuySecurityTutorial && !RealPlayer.AttemptTutorial)
        {
            RealPlayer.BuySecurityTutorial = false;
            TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.BuySecurity"), LangLibrary.GetTutorial("mm_tutorial_21"));
        }
    }

    /// <summary>
    /// Returns true only when it creates a rewarded-video button; ad-free players, the tutorial,
    /// the turn delay, a missing video or an existing optional button all make it return false.
    /// </summary>
    public bool ShowVungleButtonIfAble()
    {
        if (RealPlayer.IsNoAdsPurchased || !IsAbleToShowVungle || _optionalButton != null)
            return false;

        _optionalButton = new GameObject("Vungle").AddComponent<KSpriteButton>();
        _optionalButton.transform.parent = transform;
        _optionalButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _optionalButton.TextColor = Color.black;
        _optionalButton.FontPath = "Fonts/OfficinaSerifC-Bold";
        _optionalButton.FontSize = 32;
        _optionalButton.NormalSpritePath = "LaunchVungle";
        _optionalButton.NormalColor = Color.white;
        _optionalButton.Text = "+" + Help.FormatMoney(GameConst.VUNGLE_BONUS);
        _optionalButton.transform.position = _money.transform.position + new Vector3(100, -50, 0);
        _optionalButton.Load();

        _optionalButton.Label.transform.localPosition = new Vector3(-33, -3, -0.1f);
        _optionalButton.OnPressed += (object sender, System.EventArgs e) =>
        {
            AdHelper.ShowRewardedVideo(res =>
            {
                if (res)
                {
                    // Only a finished video pays out; recording the turn restarts the delay
                    // checked by IsAbleToShowVungle, and the button removes itself after the bonus
                    // animation starts.
                    _lastVungleTurn = GameSession.Current.Turns;
                    GameSession.Current.Money += GameConst.VUNGLE_BONUS;
                    Help.ShowMoneyBonus(GameConst.VUNGLE_BONUS, _money.transform, _optionalButton.transform.position - new Vector3(0, 55, 0));
                    DestroyAdditionalButton();
                }
            });
        };

        Animations.FadeIn(_optionalButton, 1f, 1.2f);

        return true;
    }

    /// <summary>
    /// With adsOnly set, a security button is left alone and only the rewarded-video button, found
    /// by its GameObject name, fades out. The field keeps pointing at the button until Destroy
    /// runs, so no new optional button can be made during the fade; afterwards Unity's null check
    /// treats the destroyed object as null.
    /// </summary>
    public void DestroyAdditionalButton(bool adsOnly = false)
    {
        if (_optionalButton != null)
        {
            if (!adsOnly || _optionalButton.name == "Vungle")
            {
                Animations.FadeOut(_optionalButton, 0f, 1.2f, () =>
                {
                    Destroy(_optionalButton.gameObject);
                });
            }
        }
    }

    /// <summary>
    /// Undoes a bought security: clears the session flag, removes it from the turns counter, and
    /// records the loss in player stats and the StoneWall achievement.
    /// </summary>
    public void KillSecurity()
    {
        GameSession.Current.SecurityBought = false;
        _turns.KillSecurity();
        RealPlayer.SecurityKilled++;
        AchievementProgress.IncreaseBy(Achievements.StoneWall, 1);
    }

    /// <summary>
    /// With checkEvents set, disorders, random disasters and passions are tried in that order, and
    /// the first one that fires ends the call. Due answer results and planned questions are tried
    /// next; only when none fires is a faction panel built, restored from session if one is given.
    /// </summary>
    public void StartAudience(GameSession session = null, bool checkEvents = false)
    {
        if (checkEvents)
        {
            // Short-circuit order matters here: a disorder splash stops CheckRandomEvents from
            // ageing disaster counters this turn, and either one stops the passion check.
            if (CheckDisorders() || CheckRandomEvents() || CheckPassions())
                return;
        }

        if (CheckAnswerResults() || CheckPlannedQuestion())
            return;

        var control = new GameObject("FractionsPanel").AddComponent<AudienceFactions>();
        _loading = control;
        control.transform.parent = transform;
        control.NativePosition(0.5f, 0.46f, -0.5f);
        if (session != null)
            control.LoadState(session);
        else
            control.Load();

        // The rewarded-video button is offered each time the faction panel opens; it is refused
        // while another optional button is still on screen.
        ShowVungleButtonIfAble();

        // Touch is turned off for the tutorial coroutine, which waits one second before queueing
        // its steps.
        if (RealPlayer.IsMainTutorial)
        {
            SceneController.Instance.TouchEnabled = false;
            StartCoroutine(ShowMainTutorial(1f));
        }
    }

    /// <summary>
    /// Shows at most one answer result per call: the first entry whose InvokeTurn has come is
    /// turned into news, removed and reported, and later entries wait for later calls.
    /// </summary>
    public bool CheckAnswerResults()
    {
        if (GameSession.Current.AnswerResults.Count == 0)
            return false;

        for (var i = 0; i < GameSession.Current.AnswerResults.Count; i++)
        {
            // An entry for a later turn is skipped, not removed; on turn 7 an entry with
            // InvokeTurn 9 stays in the list.
            if (GameSession.Current.Turns < GameSession.Current.AnswerResults[i].InvokeTurn)
                continue;

            GameSession.Current.ResetFee();

            var control = new GameObject("Report").AddComponent<ReportControl>();
            control.transform.parent = transform.parent;
            control.LoadNews(GameSession.Current.AnswerResults[i].ConvertToAnswer());

            CentralButton.Hide();
            // The entry is removed just before returning, so the loop index is never used after
            // the list shrinks.
            GameSession.Current.AnswerResults.RemoveAt(i);

            return true;
        }

        return false;
    }

    /// <summary>
    /// The planned id is cleared before the lookup, so an id that matches no question is dropped
    /// rather than tried again.
    /// </summary>
    public bool CheckPlannedQuestion(bool isActiveConsul = false)
    {
        if (GameSession.Current.PlannedQuestionId <= 0)
            return false;

        var question = DataBase.Instance.Questions.Where(q => q.Id == GameSession.Current.PlannedQuestionId).FirstOrDefault();
        GameSession.Current.PlannedQuestionId = 0;

        // Question is a value type, so FirstOrDefault gives a default with Id 0 when nothing
        // matches; that is how a missing question is caught.
        if (question.Id == 0)
            return false;

        ShowSplash(GameSession.Current.Factions[question.FactionId], question: question, isActiveConsul: isActiveConsul);
        return true;
    }

    /// <summary>
    /// Turns touch off and opens a splash for the faction; the icon, question and consul flag go on
    /// to Splash.Create, and a default Question value is passed when no question is given.
    /// </summary>
    public void ShowSplash(Faction faction, KSprite icon = null, Question question = new Question(), bool isActiveConsul = false)
    {
        SceneController.Instance.TouchEnabled = false;

        var splash = new GameObject("Splash").AddComponent<Splash>();
        splash.transform.parent = transform;
        splash.NativePosition(0.5f, 0.55f, -0.5f);
        splash.Create(faction, icon, question, isActiveConsul);
    }

    /// <summary>
    /// Ages active disasters, then may roll a new one; returns true when a dialog has taken the
    /// screen, either a war victory or the start of a war or cataclysm.
    /// </summary>
    public bool CheckRandomEvents()
    {
        bool warEnded = false;

        // Деятельность
        for (var i = 0; i < GameSession.Current.Disasters.Length; i++)
        {
            if (!GameSession.Current.Disasters[i].IsActive)
                continue;

            // Every active disaster loses a turn on each call, before its type-specific handling.
            GameSession.Current.Disasters[i].TurnsLeft--;

            switch (GameSession.Current.Disasters[i].Type)
            {
                case Disaster.Types.War:
                    {
                        // An army reputation of 10 or more ends the war in victory; the victory
                        // dialog takes the screen and no new disaster is rolled in this call.
                        if (GameSession.Current.Factions.Army.Reputation >= 10)
                        {
                            EndWar();
                            Help.ShowWarVictoryDialog();
                            warEnded = true;
                        }
                        break;
                    }
                case Disaster.Types.Cataclysm:
                    {
                        // A cataclysm runs until TurnsLeft reaches 0; this continue moves on to
                        // the next disaster, not just out of the switch.
                        if (GameSession.Current.Disasters[i].TurnsLeft > 0)
                            continue;

                        StopCataclysmEffect();
                        GameSession.Current.Disasters.CompleteEvent(Disaster.Types.Cataclysm);
                        break;
                    }
            }
        }
        if (warEnded)
            return true;

        // Старт
        for (byte i = 0; i < GameSession.Current.Disasters.Length; i++)
        {
            // Each inactive disaster that is available on this turn must first use up its
            // SafeZone: the post-decrement compares the old value, so a positive SafeZone skips
            // the roll while it counts down.
            var disaster = GameSession.Current.Disasters[i];

            if (disaster.IsActive)
                continue;
            if (GameSession.Current.Turns < disaster.AvailableFromTurn)
                continue;
            if (disaster.SafeZone-- > 0f)
                continue;
            // After the decrement SafeZone is negative, so the chance is ChanceToRoll plus
            // ChanceIncreasing for each step below zero; with 0.1 and 0.05 and SafeZone now at -2,
            // the roll succeeds when NextDouble is at most 0.2.
            if (Help.Random.NextDouble() > disaster.ChanceToRoll - disaster.SafeZone * disaster.ChanceIncreasing)
                continue;

            // Only the first disaster that rolls successfully starts; its dialog is shown and the
            // method returns.
            switch (disaster.Type)
            {
                case Disaster.Types.War:
                    Help.ShowWarDialog();
                    return true;
                case Disaster.Types.Cataclysm:
                    Help.ShowCataclysmDialog();
                    AchievementProgress.IncreaseBy(Achievements.Armageddon, 1);
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Creates the mist once, coloured for plague or fire, and parents it here in its creation
    /// callback; it then adds clouds for plague or fire otherwise.
    /// </summary>
    public void StartCataclysmEffect(bool isPlague)
    {
        if (_fog == null)
        {
            _fog = Help.GenerateMist(isPlague ? Palette.PlagueFog : Palette.FireFog, () =>
            {
                _fog.transform.parent = transform;
            });
        }

        if (isPlague)
        {
            StartClouds();
        }
        else
        {
            StartFire();
        }
    }

    /// <summary>
    /// Dispels the mist and stops whichever of fire or clouds is running; speed reaches only the
    /// mist and the fire.
    /// </summary>
    public void StopCataclysmEffect(float speed = 1f)
    {
        if (_fog != null)
        {
            Help.DispelMist(_fog, speed);
            _fog = null;
        }

        if (_isFire)
        {
            _isFire = false;
            _fire.StopEffect(speed);
        }
        else if (_isClouds)
        {
            _isClouds = false;
            _clouds.StopEffect();
        }
    }

    /// <summary>
    /// _isFire makes repeated calls do nothing; the fire prefab is created on first use and reused
    /// by later starts.
    /// </summary>
    public void StartFire()
    {
        if (_isFire)
            return;

        _isFire = true;

        if (_fire == null)
        {
            _fire = Instantiate(Resources.Load<GameObject>("Particles/Fire")).GetComponent<Fire>();

            _fire.transform.parent = transform;
            // For ad-free players, who have no bottom banner, the fire sits 30 units lower; it is
            // also moved 9 units toward negative z.
            _fire.transform.Translate(0f, Alpha.Player.RealPlayer.IsNoAdsPurchased ? -30 : 0, -9f);
            // Sorting orders put smoke at 4, sparkles at 5 and flames at 6, so flames draw over
            // sparkles and sparkles over smoke.
            _fire.Particle.GetComponent<Renderer>().sortingOrder = 6;
            _fire.Smoke.GetComponent<Renderer>().sortingOrder = 4;
            _fire.Sparkles.GetComponent<Renderer>().sortingOrder = 5;
        }

        _fire.StartEffect();
    }

    /// <summary>
    /// Same pattern as StartFire: _isClouds blocks repeats, the prefab is created once, and both
    /// cloud halves draw at sorting order 4.
    /// </summary>
    public void StartClouds()
    {
        if (_isClouds)
            return;

        _isClouds = true;

        if (_clouds == null)
        {
            _clouds = Instantiate(Resources.Load<GameObject>("Particles/Clouds")).GetComponent<Clouds>();

            _clouds.transform.parent = transform;
            _clouds.Left.GetComponent<Renderer>().sortingOrder = 4;
            _clouds.Right.GetComponent<Renderer>().sortingOrder = 4;
        }

        _clouds.StartEffect();
    }

    /// <summary>
    /// With sameTurn set, jail and disorder counters are not aged, but disorders whose faction's
    /// reputation has recovered are still cleared.
    /// </summary>
    public void UpdateDisorders(bool sameTurn = false)
    {
        for (var i = 0; i < GameSession.Current.Factions.Length; i++)
        {
            var faction = GameSession.Current.Factions[i];

            // Jailed drops every new turn, even for factions without a disorder, and can go below
            // zero; CheckPassions only considers factions whose Jailed is negative.
            if (!sameTurn)
                faction.Jailed--;

            if (faction.ActiveDisorder == null)
                continue;

            // During a war the army's disorder is frozen: it is neither aged nor cleared.
            if (GameSession.Current.Disasters.War.IsActive && faction == GameSession.Current.Factions.Army)
                continue;

            if (!sameTurn)
                faction.ActiveDisorder.TurnsLeft--;

            switch (faction.ActiveDisorder.Type)
            {
                case Disorder.Types.Plot:
                    {
                        // A plot or revolution ends once reputation reaches the safe zone; plots
                        // also count toward player stats and two achievements, and continue moves
                        // straight to the next faction.
                        if (faction.Reputation >= GameConst.REPUTATION_SAFE_ZONE)
                        {
                            AchievementProgress.IncreaseBy(Achievements.Plots, 1);
                            AchievementProgress.IncreaseBy(Achievements.Conqueror, 1);
                            RealPlayer.PlotsRemoved++;
                            faction.ActiveDisorder = null;
                            continue;
                        }
                        break;
                    }
                case Disorder.Types.Revolution:
                    {
                        if (faction.Reputation >= GameConst.REPUTATION_SAFE_ZONE)
                        {
                            faction.ActiveDisorder = null;
                            continue;
                        }
                        break;
                    }
                case Disorder.Types.Attempt:
                    {
                        // An attempt expires once TurnsLeft falls below zero and is counted as
                        // avoided; the end-of-attempt tutorial step is queued only the first time.
                        if (faction.ActiveDisorder.TurnsLeft < 0)
                        {
                            faction.ActiveDisorder = null;
                            RealPlayer.AttemptsAvoided++;
                            AchievementProgress.IncreaseBy(Achievements.Immortal, 1);

                            if (RealPlayer.EndAttemptTutorial)
                            {
                                RealPlayer.EndAttemptTutorial = false;
                                TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.AttemptEnd"), LangLibrary.GetTutorial("mm_tutorial_20"));
                            }

                            continue;
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Starts new disorders, replaces finished ones with their aftermath and collects factions
    /// whose disorder is due. If any are due, one is shown on a splash and true is returned;
    /// otherwise it returns false.
    /// </summary>
    public bool CheckDisorders()
    {
        List<Faction> disorderedFactions = new List<Faction>();

        for (var i = 0; i < GameSession.Current.Factions.Length; i++)
        {
            var faction = GameSession.Current.Factions[i];

            // During a war the army neither gains nor triggers disorders here.
            if (GameSession.Current.Disasters.War.IsActive && faction == GameSession.Current.Factions.Army)
                continue;

            // A faction with no disorder gets an attempt if it was jailed at least twice and its
            // jail time has run out; otherwise a low reputation gives a plot or a revolution, each
            // with even odds.
            if (faction.ActiveDisorder == null)
            {
                // Проверяем последствия арестов
                if (faction.JailedCounter >= 2 && faction.Jailed <= 0)
                {
                    faction.ActiveDisorder = new Disorder(Disorder.Types.Attempt);
                    // Resetting the counter stops the same arrests from starting another attempt.
                    faction.JailedCounter = 0;
                }
                // Проверяем недовольство
                else if (faction.Reputation <= GameConst.REPUTATION_WARNING_LEVEL && Help.Random.Next(2) == 0)
                    faction.ActiveDisorder = new Disorder(Disorder.Types.Plot);
                else if (faction.Reputation <= GameConst.REPUTATION_WARNING_LEVEL)
                {
                    faction.PopularPassion = 0;
                    faction.ActiveDisorder = new Disorder(Disorder.Types.Revolution);
                    // The revolution countdown equals the reputation, but is at least 1: a
                    // reputation of 3 gives 3 turns, and 0 or less gives 1.
                    faction.ActiveDisorder.TurnsLeft = faction.Reputation < 1 ? 1 : faction.Reputation;
                    GameSession.Current.RedFactionsCount++;
                }
            }
            else if (faction.ActiveDisorder.DisorderHappened)
            {
                // A disorder that has already happened is replaced by its Aftermath type if one is
                // set; without one it stays as it is.
                if (faction.ActiveDisorder.Aftermath != null)
                    faction.ActiveDisorder = new Disorder(faction.ActiveDisorder.Aftermath.Value);
            }
            else if (faction.ActiveDisorder.TurnsLeft <= 0 && !faction.ActiveDisorder.ManualTrigger)
            {
                // A disorder is due when its countdown has reached zero and it does not need a
                // manual trigger.
                disorderedFactions.Add(faction);
            }
        }

        if (disorderedFactions.Count == 0)
            return false;

        // With one due faction the index is 0 and no random draw is made; with three, Next(0, 3)
        // picks 0, 1 or 2.
        int factionIndex = disorderedFactions.Count - 1;
        if (factionIndex > 0)
            factionIndex = Help.Random.Next(0, disorderedFactions.Count);

        // Only plots add to the session and lifetime plot totals here.
        if (disorderedFactions[factionIndex].ActiveDisorder.Type == Disorder.Types.Plot)
        {
            GameSession.Current.PlotsCount++;
            Alpha.Player.RealPlayer.TotalPlotsCount++;
        }

        GameSession.Current.LastAudienceFaction = null; //ФИКС РЕПУТАЦИИ
        ShowSplash(disorderedFactions[factionIndex]);

        return true;
    }

    /// <summary>
    /// Slides the panel up with an ease-back; ShowTopPanel uses the same x and a y 138 units lower
    /// with a bounce, and each does nothing when the panel is already in that position.
    /// </summary>
    public void HideTopPanel()
    {
        if (_topPanelHidden)
            return;

        TopPanel.RunAction(new ActionEaseBackIn(new ActionPositionTo(-Help.TargetScreenCenter.x, Help.ScreenCenter.y - GameConst.GUI_TOP + 75, -3f, .4f)));
        _topPanelHidden = true;
    }

    public void ShowTopPanel()
    {
        if (!_topPanelHidden)
            return;

        TopPanel.RunAction(new ActionEaseBounceOut(new ActionPositionTo(-Help.TargetScreenCenter.x, Help.ScreenCenter.y - GameConst.GUI_TOP - 63, -3f, 0.7f)));
        _topPanelHidden = false;
    }

    /// <summary>
    /// Used for full-screen controls such as the result screen: hides the top panel, fades and
    /// disables the menu button, and hides the central, quest and optional buttons.
    /// </summary>
    public void HideGui()
    {
        HideTopPanel();

        _menuButton.RunAction(new ActionColorTo(Palette.WhiteTransparent, .5f));
        _menuButton.State = KButton.States.Disabled;

        CentralButton.Hide();
        QuestControl.Instance.HideButton();
        DestroyAdditionalButton();
    }

    /// <summary>
    /// Reverses HideGui, except that an optional button destroyed by HideGui is not created again.
    /// </summary>
    public void ShowGui()
    {
        ShowTopPanel();

        _menuButton.RunAction(new ActionColorTo(Palette.MiddleGray, .5f));
        _menuButton.State = KButton.States.Normal;

        CentralButton.Show(false);
        QuestControl.Instance.ShowButton();
    }

    /// <summary>
    /// Moves the bottom buttons back to GUI_BOTTOM on y, keeping their x and z; the quest button
    /// and, when the root control is a faction panel, its hint are fixed too.
    /// </summary>
    public void FixGUI()
    {
        _menuButton.transform.position = new Vector3(_menuButton.transform.position.x, GameConst.GUI_BOTTOM, _menuButton.transform.position.z);

        CentralButton.transform.position = new Vector3(CentralButton.transform.position.x, GameConst.GUI_BOTTOM, CentralButton.transform.position.z);
        CentralButton.CastleButton.transform.position = new Vector3(CentralButton.CastleButton.transform.position.x, GameConst.GUI_BOTTOM, CentralButton.CastleButton.transform.position.z);
        CentralButton.GalleryButton.transform.position = new Vector3(CentralButton.GalleryButton.transform.position.x, GameConst.GUI_BOTTOM, CentralButton.GalleryButton.transform.position.z);

        QuestControl.Instance.FixButtonPosition();

        if (null == RootControl)
            return;

        var control = RootControl as AudienceFactions;

        if (null == control)
            return;

        control.FixHintPosition();
    }

    /// <summary>
    /// goThrough skips all turn bookkeeping and only decides what comes next. skippedByNews keeps
    /// the turn number and passion counters but still collects the fee, updates disorders without
    /// ageing them, and skips the castle.
    /// </summary>
    public void StartNextTurn(bool goThrough = false, bool skippedByNews = false)
    {
        // The fee is saved before it is added and reset, so the sound at the end matches the
        // amount just collected.
        int fee = GameSession.Current.Fee;
        if (!goThrough)
        {
            if (!skippedByNews)
            {
                GameSession.Current.Turns++;
                RealPlayer.TotalTurns++;
                _turns.IncreaseEffect();

                // Each faction's passion counter grows every turn; reputations above 10, and those
                // at or below the warning level, are recorded in player history.
                for (int i = 0; i < GameSession.Current.Factions.Length; i++)
                {
                    GameSession.Current.Factions[i].PopularPassion++;

                    if (GameSession.Current.Factions[i].Reputation > 10)
                    {
                        RealPlayer.SetWasGold(GameSession.Current.Factions[i]);
                    }
                    if (GameSession.Current.Factions[i].Reputation <= GameConst.REPUTATION_WARNING_LEVEL)
                    {
                        RealPlayer.SetWasRed(GameSession.Current.Factions[i]);
                    }
                }
            }

            // This turn's fee goes into money, then the session fee is reset and set back to
            // DEFAULT_FEE for the next turn.
            GameSession.Current.Money += GameSession.Current.Fee;
            GameSession.Current.ResetFee();
            GameSession.Current.Fee = GameConst.DEFAULT_FEE;

            // Disorders are updated before CheckLoseConditions, which reads their types and
            // countdowns.
            UpdateDisorders(skippedByNews);
            UpdateMusic();
        }

        // A lost game leaves the screen to its defeat or buy-money dialog; otherwise play goes on
        // to the castle or an audience.
        if (!CheckLoseConditions(skippedByNews))
        {
            CheckCastleAndStartAudience(skippedByNews);
        }

        // The money sound and the per-turn achievements apply only to real turn advances; a zero
        // fee plays no sound.
        if (!goThrough)
        {
            if (fee < 0)
                SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_decrease");
            else if (fee > 0)
                SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_increase");

            AchievementProgress.IncreaseBy(Achievements.Monarch, 1);
            AchievementProgress.IncreaseBy(Achievements.Patriot, 1);
        }
    }

    public void CheckCastleAndStartAudience(bool skippedByNews = false)
    {
        // The castle appears on every STEP-th turn up to MAX_TURNS unless the turn came from news;
        // with a step of 5, turns 5, 10 and 15 show it, and other turns go straight to an audience
        // with event checks.
        if (GameSession.Current.Turns <= Castle.MAX_TURNS && GameSession.Current.Turns % Castle.STEP == 0 && !skippedByNews)
        {
            ShowCastle(true, true);
        }
        else
        {
            StartAudience(checkEvents: true);
        }
    }

    public void ShowGallery()
    {
        var gallery = new GameObject("NpcGallery").AddComponent<GalleryControl>();
        gallery.transform.parent = transform;
        gallery.transform.position = Help.ScreenCenter + new Vector3(0, 20);
        gallery.Load();
    }

    /// <summary>
    /// Sets the session to the Statue state and stores checkEvents on the session, so a reload can
    /// pass the same value back here.
    /// </summary>
    public void ShowCastle(bool checkEvents, bool animate = false)
    {
        GameSession.Current.State = GameSession.States.Statue;

        if (_castle == null)
        {
            _castle = new GameObject("CastleScreen").AddComponent<CastleScreen>();
            _castle.Load(animate);
        }

        // Touch comes back only after the castle has animated in; the statue tutorial step is
        // queued while its flag is set, and the flag is cleared when that step completes.
        _castle.AnimateIn(() =>
        {
            _castle.UpdateLevel(animate);
			
			if (RealPlayer.StatueTutorial)
			{
	            TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Statue"), LangLibrary.GetTutorial("mm_tutorial_28"), () =>
	            {
	                RealPlayer.StatueTutorial = false;
	            });
			}
			
            SceneController.Instance.TouchEnabled = true;
        });

        // With RootControl cleared, the back button handler and FixGUI treat no control as active.
        RootControl = null;

        CentralButton.SetType(CentralButton.Types.Audience);
        GameSession.Current.NeedToCheckEvents = checkEvents;
        // Setting Bgm to Prayers makes the next UpdateMusic, such as the one in HideCastle, see a
        // mismatch and switch to the right theme.
        Bgm = BGM.Prayers;
        SoundManager.Instance.PlayMusic("Audio/BGM/MyMajesty_theme_Keep");
    }

    /// <summary>
    /// _castle stays set until the out animation finishes and destroys it, while the music switches
    /// back at once.
    /// </summary>
    public void HideCastle()
    {
        if (_castle == null)
            return;

        _castle.AnimateOut(() =>
        {
            Destroy(_castle.gameObject);
            _castle = null;
        });

        UpdateMusic();
    }

    /// <summary>
    /// Picks factions whose passion counter has reached the threshold, that have no disorder and a
    /// negative jail counter, skipping the army during war. Each picked faction's counter is reset,
    /// and if any were picked, one of them at random gets the passion dialog.
    /// </summary>
    private bool CheckPassions()
    {
        List<Faction> passionatedFactions = null;

        for (var i = 0; i < GameSession.Current.Factions.Length; i++)
        {
            var faction = GameSession.Current.Factions[i];

            if (faction.PopularPassion < GameConst.TURNS_TO_POPULAR_PASSION)
                continue;
            if (faction.ActiveDisorder != null)
                continue;
            if (faction.Jailed >= 0)
                continue;
            if (faction.Id == GameSession.Current.Factions.Army.Id && GameSession.Current.Disasters.War.IsActive)
                continue;

            if (passionatedFactions == null)
            {
                passionatedFactions = new List<Faction>();
            }
            passionatedFactions.Add(faction);

            faction.PopularPassion = 0;
            GameSession.Current.LastAudienceFaction = null; //ФИКС РЕПУТАЦИИ
        }

        if (passionatedFactions != null)
        {
            int randomFaction = 0;
            if (passionatedFactions.Count > 1)
            {
                randomFaction = Help.Random.Next(passionatedFactions.Count);
            }
            // After a passion every faction's counter drops by the rollback and is clamped at
            // zero; with a rollback of 3, a counter of 2 becomes 0 and 7 becomes 4.
            GameSession.Current.Factions.ForEach(f =>
            {
                f.PopularPassion -= GameConst.POPULAR_PASSION_ROLLBACK;
                if (f.PopularPassion < 0)
                {
                    f.PopularPassion = 0;
                }
            });
            Faction faction = passionatedFactions[randomFaction];
            Help.ShowPassionDialog(faction);
            RealPlayer.PopularPassions++;

            AchievementProgress.IncreaseBy(Achievements.TrueLeader, 1);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Stops at the first faction that ends the game or forces a disorder scene: a reputation at or
    /// above REPUTATION_MAX_TWICE opens the overflow report, and an attempt with low reputation or
    /// a due plot that has not yet happened opens a splash.
    /// </summary>
    private bool CheckFactionsFatals()
    {
        for (int i = 0; i < GameSession.Current.Factions.Length; i++)
        {
            var faction = GameSession.Current.Factions[i];

            if (faction.Reputation >= GameConst.REPUTATION_MAX_TWICE)
            {
                CentralButton.Hide();
                var control = new GameObject("Report").AddComponent<ReportControl>();
                control.transform.parent = transform;
                // The overflow report takes the faction's position in Factions.ORDER, not its
                // array index, so the index is mapped through IndexOf.
                control.LoadOverflow(System.Array.IndexOf(Factions.ORDER, i), GameSession.Current);
                return true;
            }

            if (faction.ActiveDisorder == null)
                continue;

            if (faction.ActiveDisorder.Type == Disorder.Types.Attempt && faction.Reputation <= GameConst.REPUTATION_WARNING_LEVEL ||
                faction.ActiveDisorder.Type == Disorder.Types.Plot && faction.ActiveDisorder.TurnsLeft <= 0 && !faction.ActiveDisorder.DisorderHappened)
            {
                ShowSplash(faction);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks faction fatals, a lost war and then money, in that order; the first that fires shows
    /// its screen and returns true. skippedByNews is passed on, so a player who buys money
    /// continues as StartNextTurn would have.
    /// </summary>
    private bool CheckLoseConditions(bool skippedByNews = false)
    {
        //Фракции
        if (CheckFactionsFatals())
        {
            return true;
        }

        // The war is lost when the army's reputation falls to 0 or below; the war defeat and
        // game-over dialogs are both shown through the dialog pool.
        if (GameSession.Current.Disasters.War.IsActive && GameSession.Current.Factions.Army.Reputation <= 0)
        {
            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.WarDefeat(null));
            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.GameOver(true, GameEnding.WarLost));
            RealPlayer.WarsDefeated++;
            return true;
        }

        //Деньги
        if (GameSession.Current.Money <= 0)
        {
            // The offer covers the debt: the balance divided by the negated MONEY_FOR_STARS in
            // integer division, plus one. With a constant of 100, a balance of -250 gives 2 + 1 =
            // 3 and buying adds 300, leaving 50; a balance of exactly 0 gives 1.
            int multiplier = GameSession.Current.Money / -GameConst.MONEY_FOR_STARS + 1;
            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.BuyMoney(multiplier, res =>
            {
                if (res == DialogResult.Positive)
                {
                    GameSession.Current.Money += GameConst.MONEY_FOR_STARS * multiplier;
                    CheckCastleAndStartAudience(skippedByNews);
                }
                else
                {
                    // Declining ends the game; the first time, the you-can-earn tutorial step
                    // comes first and the game-over dialog opens when that step completes.
                    if (RealPlayer.YouCanEarnTutorial)
                    {
                        TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.YouCanEarn"), LangLibrary.GetTutorial("mm_tutorial_24"), () =>
                        {
                            RealPlayer.YouCanEarnTutorial = false;
                            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.GameOver(true, GameEnding.NotEnoughMoney));
                        });
                    }
                    else
                    {
                        SceneController.Instance.DialogsPool.ShowDialog(Dialogs.GameOver(true, GameEnding.NotEnoughMoney));
                    }
                }
            }));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Opens the war report with the central button hidden and starts the bombing effect.
    /// </summary>
    public void StartWar()
    {
        CentralButton.Hide();
        var control = new GameObject("Report").AddComponent<ReportControl>();
        control.transform.parent = transform;
        control.LoadWar();

        StartWarEffect();
    }

    /// <summary>
    /// _isBombing blocks repeats; the effect object is created once and after that only switched on
    /// and off through EmissionEnabled.
    /// </summary>
    public void StartWarEffect()
    {
        if (_isBombing)
            return;

        _isBombing = true;

        if (_bombShadows == null)
        {
            _bombShadows = new GameObject("FallingBombsEffect").AddComponent<FallingBombsEffect>();
            _bombShadows.transform.parent = transform;
            // The parent's local position is subtracted so the emitter sits half its emission
            // width along x and one bomb height above the top of the target screen, not shifted by
            // this object's own position.
            _bombShadows.transform.localPosition = new Vector3(_bombShadows.EmissionWidth * .5f - _bombShadows.transform.parent.localPosition.x, Help.TargetScreenMax.y + _bombShadows.BombSize.y - _bombShadows.transform.parent.localPosition.y, -11);
        }

        _bombShadows.EmissionEnabled = true;
    }

    /// <summary>
    /// Completes the war in the session, resets the army's passion counter, records the victory and
    /// stops the bombing.
    /// </summary>
    public void EndWar()
    {
        GameSession.Current.Disasters.CompleteEvent(Disaster.Types.War);
        GameSession.Current.Factions.Army.PopularPassion = 0;
        RealPlayer.WarsVictored++;
        AchievementProgress.IncreaseBy(Achievements.Victory, 1);

        StopWarEffect();
    }

    /// <summary>
    /// Only stops emission; the effect object is kept for a later StartWarEffect.
    /// </summary>
    public void StopWarEffect()
    {
        if (!_isBombing)
            return;

        _isBombing = false;
        _bombShadows.EmissionEnabled = false;
    }

    /// <summary>
    /// Chooses music by priority: war, then cataclysm, then any faction at or below the warning
    /// reputation, then the default theme. PlayMusic is called only when the choice differs from
    /// Bgm.
    /// </summary>
    public void UpdateMusic()
    {
        if (GameSession.Current.Disasters.War.IsActive)
        {
            if (Bgm != BGM.War)
            {
                Bgm = BGM.War;
                SoundManager.Instance.PlayMusic("Audio/BGM/MyMajesty_ThemeWar");
            }
            return;
        }
        if (GameSession.Current.Disasters.Cataclysm.IsActive)
        {
            if (Bgm != BGM.Cataclysm)
            {
                Bgm = BGM.Cataclysm;
                SoundManager.Instance.PlayMusic("Audio/BGM/MyMajesty_ThemeDisaster");
            }
            return;
        }
        for (int i = 0; i < GameSession.Current.Factions.Length; i++)
        {
            if (GameSession.Current.Factions[i].Reputation <= GameConst.REPUTATION_WARNING_LEVEL)
            {
                if (Bgm != BGM.Warning)
                {
                    Bgm = BGM.Warning;
                    SoundManager.Instance.PlayMusic("Audio/BGM/MyMajesty_ThemeWarning");
                }
                return;
            }
        }
        if (Bgm != BGM.Default)
        {
            Bgm = BGM.Default;
            SoundManager.Instance.PlayMusic("Audio/BGM/MyMajesty_ThemeNormal");
        }
    }

    /// <summary>
    /// Disables the faction panel buttons at once, waits the given delay, then queues the tutorial
    /// steps, keeping the menu button disabled until the first step completes; RootControl must be
    /// an AudienceFactions when this runs.
    /// </summary>
    private IEnumerator ShowMainTutorial(float delay)
    {
        (RootControl as AudienceFactions).DisableAllButtons();

        yield return new WaitForSeconds(delay);
        _menuButton.State = KButton.States.Disabled;

        TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Welcome"), LangLibrary.GetTutorial("mm_tutorial_01"), () =>
        {
            _menuButton.State = KButton.States.Normal;
        });

        TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.About"), LangLibrary.GetTutorial("mm_tutorial_02"));
        // The money and turns steps point at spots offset from their counters.
        TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Money"), LangLibrary.GetTutorial("mm_tutorial_03"), null, _money.transform.position + new Vector3(100, -20, 0));
        TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Turns"), LangLibrary.GetTutorial("mm_tutorial_04"), null, _turns.transform.position + new Vector3(-10, -20, 0));
        // The buttons come back when the fractions step completes, so the player can follow the
        // final audience step.
        TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Fractions"), LangLibrary.GetTutorial("mm_tutorial_05"), EndTutorialAction);
        // Completing the audience step ends the main tutorial and removes the tutorial hand when
        // the faction preview closes; the step points at a spot to the left of and below this
        // object's centre.
        TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Audience"), LangLibrary.GetTutorial("mm_tutorial_06"), () =>
        {
            RealPlayer.IsMainTutorial = false;
            (RootControl as AudienceFactions).OnPreviewClose += () =>
            {
                Animations.DestroyHand(TutorialHand.Instance);
            };
        }, transform.position - new Vector3(160, 190));
    }

    /// <summary>
    /// Builds a new delegate on each read; when run, it enables the buttons of whatever
    /// AudienceFactions is RootControl at that time.
    /// </summary>
    private System.Action EndTutorialAction
    {
        get
        {
            return new System.Action(() =>
            {
                (RootControl as AudienceFactions).EnableAllButtons();
            });
        }
    }

    /// <summary>
    /// Asks for confirmation; only a Negative answer leaves, removing any tutorial hand before
    /// ending the game.
    /// </summary>
    private void GoBack()
    {
        SceneController.Instance.DialogsPool.ShowDialog(Dialogs.ExitGame(res =>
        {
            if (res == DialogResult.Negative)
            {
                if (TutorialHand.Instance != null)
                {
                    Animations.DestroyHand(TutorialHand.Instance);
                }
                Help.EndGame();
            }
        }));
    }

    #region IBackCatcher implementation

    /// <summary>
    /// Returns a new delegate on each read; a back press is ignored while the root control reports
    /// itself locked, and otherwise asks to exit like the menu button does; a non-null RootControl
    /// must be a KGUI.
    /// </summary>
    public System.Action OnBackButtonPressed
    {
        get
        {
            return new System.Action(() =>
            {
                if (RootControl != null && (RootControl as KGUI).IsLocked)
                    return;

                GoBack();
            });
        }
    }

    #endregion
}
