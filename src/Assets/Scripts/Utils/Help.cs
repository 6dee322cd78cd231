/*
 * Shared static helpers for the game scene. The static constructor reads the tk2d camera once and
 * caches screen geometry that the mist and layout helpers use afterwards. The game-flow methods
 * all work on GameSession.Current and Gameplay.Instance: they show a dialog, set the session
 * State, and have the dialog callback spawn a report control under Gameplay. EndGame and ResetGame
 * also update player totals, while the formatting and extension helpers stand alone. The static
 * constructor reaches SceneController.Instance through Camera, so first use of Help needs that
 * controller to exist.
 */
using System;
using System.Globalization;
using Alpha;
using SmartLocalization;
using UnityEngine;
using Random = System.Random;

public static class Help
{
    private static Random _random;
    private static tk2dCamera _camera;

    /// <summary>
    /// Runs once, on first access to Help. Every value it caches comes from Camera, so later
    /// changes to resolution or extents are not seen.
    /// </summary>
    static Help()
    {
        _screenSize = new Vector3(
            Camera.nativeResolutionWidth,
            Camera.nativeResolutionHeight
            );

        _screenCenter = new Vector3(
            Camera.nativeResolutionWidth / 2,
            Camera.nativeResolutionHeight / 2
            );

        _targetScreenMax = new Vector3(
                Camera.ScreenExtents.xMax,
                Camera.ScreenExtents.yMax
                );

        _targetScreenZero =
            new Vector3(
                Camera.ScreenExtents.x,
                Camera.ScreenExtents.y
                );

        // Derived values are built from the ones above, so this order matters. For example, native
        // width 1024 and target extents x from -56 to 1080 give TargetScreenSize.x 1136,
        // ScreenZeroPoint.x (1136-1024)*0.5 = 56, and TargetScreenCenter.x 512 + (-56) = 456.
        _targetScreenSize = TargetScreenMax - TargetScreenZero;
        _targetScreenCenter = ScreenCenter + new Vector3(TargetScreenZero.x, 0, 0);
        _screenZeroPoint = (TargetScreenSize - ScreenSize) * 0.5f;

        // Ratio of target extents to native resolution per axis; z stays 0.
        _targetScreenScale = new Vector3(
            TargetScreenSize.x / ScreenSize.x, 
            TargetScreenSize.y / ScreenSize.y);

        TouchAreaMinSize = new Vector2(90, 90);
        // Groups digits in threes with a dot, so 1234567 formats as "1.234.567".
        MoneyFormat = new NumberFormatInfo
        {
            NumberGroupSizes = new[] { 3 },
            NumberGroupSeparator = "."
        };
    }

    /// <summary>
    /// Lazily creates one shared generator that every random choice in this class uses.
    /// </summary>
    public static Random Random
    {
        get
        {
            if (_random == null)
                _random = new Random();

            return _random;
        }
    }

    public static tk2dCamera Camera
    {
        get
        {
            // Unity's bool conversion is false for a destroyed object as well as null, so the
            // camera is fetched again after the old one is destroyed.
            if (!_camera)
                _camera = SceneController.Instance.tk2dCamera;

            return _camera;
        }
    }

    private static Vector3 _screenSize;
    public static Vector3 ScreenSize
    {
        get { return _screenSize; }
    }

    private static Vector3 _screenCenter;
    public static Vector3 ScreenCenter
    {
        get { return _screenCenter; }
    }

    private static Vector3 _targetScreenMax;
    public static Vector3 TargetScreenMax
    {
        get { return _targetScreenMax; }
    }

    private static Vector3 _targetScreenZero;
    public static Vector3 TargetScreenZero
    {
        get { return _targetScreenZero; }
    }

    private static Vector3 _targetScreenSize;
    public static Vector3 TargetScreenSize
    {
        get { return _targetScreenSize; }
    }

    private static Vector3 _targetScreenCenter;
    public static Vector3 TargetScreenCenter
    {
        get { return _targetScreenCenter; }
    }

    private static Vector3 _screenZeroPoint;
    public static Vector3 ScreenZeroPoint
    {
        get { return _screenZeroPoint; }
    }

    private static Vector3 _targetScreenScale;
    public static Vector3 TargetScreenScale
    {
        get
        {
            return _targetScreenScale;
        }
    }

    public static readonly Vector2 TouchAreaMinSize;

    private static Texture2D _tex;

    /// <summary>
    /// Builds a one-pixel opaque white texture on first call and returns that same cached instance
    /// afterwards.
    /// </summary>
    public static Texture2D GetTexture()
    {
        if (_tex == null)
        {
            _tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);

            var color = new Color(1, 1, 1, 1);

            _tex.SetPixel(0, 0, color);
            _tex.SetPixel(0, 1, color);
            _tex.SetPixel(1, 0, color);
            _tex.SetPixel(1, 1, color);
            _tex.Apply(false);
        }

        return _tex;
    }

    public static NumberFormatInfo MoneyFormat;

    /// <summary>
    /// Values of 10,000,000 or more are shown in whole millions with a "KK" suffix, truncated by
    /// integer division: 12,345,678 gives "12KK". Smaller values, including negatives, get full dot
    /// grouping.
    /// </summary>
    public static string FormatMoney(int money)
    {
        if (money >= 10000000) // 10 million
            return (money / 1000000).ToString("N0", MoneyFormat) + "KK";

        return money.ToString("N0", MoneyFormat);
    }

    /// <summary>
    /// Color is a struct, so this returns a modified copy and leaves the caller's variable
    /// unchanged.
    /// </summary>
    public static Color SetOpacity(this Color c, float a)
    {
        c.a = a;
        return c;
    }

    /// <summary>
    /// Works on a copy of the vector and returns the shifted value.
    /// </summary>
    public static Vector3 Translate(this Vector3 vector, float dx, float dy, float dz)
    {
        vector.x += dx;
        vector.y += dy;
        vector.z += dz;

        return vector;
    }

    /// <summary>
    /// Charges the session fee to both the session and the lifetime totals before tearing down the
    /// gameplay UI. Results are shown only after RootControl finishes closing; if there is no
    /// RootControl, they are shown at once.
    /// </summary>
    public static void EndGame(string ending = null)
    {
        GameSession.Current.MoneySpend += GameSession.Current.Fee;
        Alpha.Player.RealPlayer.TotalMoneySpend += GameSession.Current.Fee;

        Gameplay.Instance.HideGui();
        BackButtonHelper.Instance.Free(Gameplay.Instance);
        Gameplay.Instance.HideCastle();

        if (Gameplay.Instance.RootControl != null)
        {
            Gameplay.Instance.RootControl.Close(delegate{
                ShowResult(ending);
            });
        }
        else
        {
            ShowResult(ending);
        }
    }

    private static void ShowResult(string ending)
    {
        Gameplay.Instance.StopCataclysmEffect(2f);
        Gameplay.Instance.StopWarEffect();

        // Keeps the record of turns survived; only a higher value replaces it.
        if (Alpha.Player.RealPlayer.LongestRule < GameSession.Current.Turns)
            Alpha.Player.RealPlayer.LongestRule = GameSession.Current.Turns;

        var resultObject = new GameObject("ResultControl");
        resultObject.transform.parent = Gameplay.Instance.transform;

        resultObject.AddComponent<ResultControl>().Load(ending);
    }

    /// <summary>
    /// The handler ignores which button was pressed and opens a war report with a fixed six-entry
    /// reputation array. State is set right after the dialog is queued, not when the player
    /// answers.
    /// </summary>
    public static void ShowWarVictoryDialog()
    {
        SceneController.Instance.DialogsPool.ShowDialog(Dialogs.WarVictory(
            delegate(DialogResult res) 
            {
                Gameplay.Instance.CentralButton.Hide();

                var report = new GameObject("Report").AddComponent<ReportControl>();
                report.transform.parent = Gameplay.Instance.transform;
                report.Load(new Answer { Reputation = new [] { 1, 0, 1, 1, 1, 1 } }, true);
            }));

        GameSession.Current.State = GameSession.States.WarVictory;
    }

    /// <summary>
    /// When who is negative, a random index from 0 to 4 is chosen. Any result other than Yes counts
    /// as a decline.
    /// </summary>
    public static void ShowPassionDialog(Faction faction, int who = -1)
    {
        if (who < 0)
            who = Random.Next(5);

        SceneController.Instance.DialogsPool.ShowDialog(Dialogs.PopularPassion(faction, delegate(DialogResult res)
        {
            if (res == DialogResult.Yes)
            {
                SoundManager.Instance.PlaySfx(Audio.AcceptPassionSfx, true);
                OpenPassionResult(faction, true);
                Alpha.Player.RealPlayer.PopularPassionsAccepted++;
            }
            else 
            {
                SoundManager.Instance.PlaySfx(Audio.DeclinePassionSfx, true);
                OpenPassionResult(faction, false);
                Alpha.Player.RealPlayer.PopularPassionsDeclined++;
            }
        }, who));

        GameSession.Current.State = GameSession.States.Passion;
        // Records the faction id and the chosen index in the session alongside the Passion state.
        GameSession.Current.AddValue("Faction", faction.Id);
        GameSession.Current.AddValue("Who", who);
    }

    public static void ShowWarDialog()
    {
        SceneController.Instance.DialogsPool.ShowDialog(Dialogs.StartWar(delegate(DialogResult res) 
        {
            Gameplay.Instance.StartWar();
        }));

        GameSession.Current.State = GameSession.States.War;
    }

    /// <summary>
    /// Marks the session's cataclysm active. When isPlague is null, a coin flip picks plague or
    /// wildfire. Only plague sets Parameter to 1; wildfire leaves it as it was.
    /// </summary>
    public static void ShowCataclysmDialog(bool? isPlague = null)
    {
        var cat = GameSession.Current.Disasters.Cataclysm;
        cat.IsActive = true;

        if (isPlague == null)
            isPlague = Random.NextDouble() > 0.5;
        
        if (isPlague.Value)
        {
            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Plague(CataclysmHandler));
            cat.Parameter = 1;
        }
        else
        {
            SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Wildfire(CataclysmHandler));
        }

        Gameplay.Instance.StartCataclysmEffect(isPlague.Value);
        GameSession.Current.State = GameSession.States.Cataclysm;
        GameSession.Current.AddValue("IsPlague", isPlague);
    }

    /// <summary>
    /// Shared by both cataclysm dialogs: whatever the answer, it hides the central button and opens
    /// the cataclysm report.
    /// </summary>
    private static void CataclysmHandler(DialogResult res) 
    {
        Gameplay.Instance.CentralButton.Hide();

        var report = new GameObject("Report").AddComponent<ReportControl>();
        report.transform.parent = Gameplay.Instance.transform;
        report.LoadCataclysm();
    }

    private static void OpenPassionResult(Faction faction, bool isPositive)
    {
        var answer = GetPassionAnswer(isPositive);

        var report = new GameObject("Report").AddComponent<ReportControl>();
        report.transform.parent = Gameplay.Instance.transform;
        report.LoadPassion(faction, answer, isPositive);

        Gameplay.Instance.CentralButton.Hide();
    }

    /// <summary>
    /// Leaderboard submission and the optional new session happen only when a session exists.
    /// Session achievements are reset in every case.
    /// </summary>
    public static void ResetGame(bool startNew = true)
    {
        if (GameSession.Current != null) 
        {
            ralnoBex.GameCenter.uxGameCenter.Instance.Leaderboards.SetScore(
                uxAssembly.Instance.LeaderboardID_Turns,
                Alpha.Player.RealPlayer.LongestRule);

            ralnoBex.GameCenter.uxGameCenter.Instance.Synchronize();

            if (startNew)
            {
                GameSession.Current = new GameSession();
                GameSession.Current.Fee = GameConst.DEFAULT_FEE;
            }
        }

        AchievementProgress.ResetSessionAchievements();
    }

    /// <summary>
    /// Null or empty marks are ignored. A new mark replaces the current one if the current mark
    /// localizes to empty text; otherwise it replaces it with 50% odds. The log line is written
    /// either way.
    /// </summary>
    public static void SaveMark(string mark)
    {
        if (mark == null || mark == string.Empty)
            return;

        if (string.IsNullOrEmpty(LangLibrary.GetText(GameSession.Current.Mark)) || Random.NextDouble() > 0.5)
            GameSession.Current.Mark = mark;

        Debug.Log(string.Format("Saving new mark: \"{0}\"", LangLibrary.GetText(mark)));
    }

    private static Vector2? _crossSize;

    /// <summary>
    /// Measures the "X" sprite once by loading a temporary sprite, then destroying it; later calls
    /// return the cached size.
    /// </summary>
    public static Vector2 ReportCrossSize
    {
        get
        {
            if (_crossSize == null)
            {
                var sp = new GameObject("X").AddComponent<KSprite>();
                sp.Load("Atlases/Gameplay/Gameplay", "X");

                _crossSize = sp.Size;
                UnityEngine.Object.Destroy(sp.gameObject);
            }

            return _crossSize.Value;
        }
    }

    /// <summary>
    /// Builds a fog mesh 200 units larger than the target screen, centred at z -9, then animates it
    /// toward the target size minus 100 by 250 over 1.5 seconds. The callback runs only after that
    /// animation ends.
    /// </summary>
    public static ShurikenMesh GenerateMist(Color color, System.Action callBack)
    {
        var fog = new GameObject("Fog").AddComponent<ShurikenMesh>();
        fog.transform.parent = Gameplay.Instance.transform;

        fog.ScreenWidth = TargetScreenSize.x + TargetScreenZero.x;
        fog.ScreenHeight = TargetScreenSize.y;

        fog.Build(new Vector3(ScreenCenter.x, ScreenCenter.y, -9), TargetScreenSize + new Vector3(200f, 200f), color, 100f);
        fog.GetComponent<MeshRenderer>().sortingOrder = 3;

        fog.RunAction(
            new ActionSequence(
                new ShurikenMesh.ActionMoveTo(new Vector3(ScreenCenter.x, ScreenCenter.y, -9), 
                    TargetScreenSize - new Vector3(100f, 250f, 0f), 1.5f, 250, 0.5f),
                new ActionCallFunc(delegate{ if (callBack != null) callBack(); })
                )
            );

        return fog;
    }

    /// <summary>
    /// Expands the fog to the native screen size plus 200 and destroys it afterwards; the duration
    /// is 1.5/speed, so speed 2 takes 0.75 seconds.
    /// </summary>
    public static void DispelMist(ShurikenMesh fog, float speed = 1f)
    {
        fog.RunAction(
            new ActionSequence(
                new ShurikenMesh.ActionMoveTo(new Vector3(ScreenCenter.x, ScreenCenter.y, -9),
                ScreenSize + new Vector3(200f, 200f), 1.5f / speed),
                new ActionCallFunc(delegate{ UnityEngine.Object.Destroy(fog.gameObject); })
                )
            );
    }

    public static KText ShowMoneyBonus(int value, Transform parent, Vector3 position, 
        TextLabel.VerticalAlignment vert = TextLabel.VerticalAlignment.Top, 
        TextLabel.HorizontalAlignment hor = TextLabel.HorizontalAlignment.Left)
    {
        var bonus = new GameObject("Bonus").AddComponent<KText>();

        bonus.VerticalAlignment = vert;
        bonus.HorizontalAlignment = hor;
        bonus.FontPath = "Fonts/RALXB";
        bonus.FontSize = 58;

        bonus.Text = FormatMoney(value);
        bonus.transform.parent = parent;
        bonus.transform.position = position;

        // Zero counts as negative here: it gets no plus sign, soft red, and a 20-unit shift to the
        // right.
        if (value > 0)
        {
            bonus.Text = "+" + bonus.Text;
            bonus.Color = Palette.GoldBright;
        }
        else
        {
            bonus.transform.Translate(20f, 0f, 0f);
            bonus.Color = Palette.SoftRed;
        }

        // Starts at zero scale so the label grows to full size over 0.3 seconds.
        bonus.transform.localScale = new Vector3(0f, 0f, 0f);
        bonus.RunAction(new ActionEaseExponentialIn(new ActionScaleTo(1f, 0.3f)));

        Animations.FlyAway(bonus, 1f, 
            delegate {
                // Income is added only for positive amounts, when the first fly-away callback
                // fires; the second callback destroys the label.
                if (value > 0)
                    Alpha.Player.RealPlayer.TotalMoneyIncome += value;
                
                SoundManager.Instance.PlaySfx(Audio.MoneyBonusSfx, false);
            }, 
            delegate {
                UnityEngine.Object.Destroy(bonus.gameObject);
            }
        );

        return bonus;
    }

    /// <summary>
    /// Returns six equal reputation entries: +1 each when accepted, -2 each when declined.
    /// </summary>
    public static Answer GetPassionAnswer(bool isPositive)
    {
        if (isPositive)
            return new Answer {
                Reputation = new [] { 1, 1, 1, 1, 1, 1 }
            };

        return new Answer {
            Reputation = new [] { -2, -2, -2, -2, -2, -2 }
        };
    }

    /// <summary>
    /// Opens the platform URL for the paid app id.
    /// </summary>
    public static void GetFullVersion()
    {
        var url = uxAssembly.Instance.GetApplicationHttpUrl(uxAssembly.Instance.PaidAppID);
        Debug.Log(string.Format("Request from url: {0}", url));

        Application.OpenURL(url);
    }
}
