/*
 * Builds the main menu's statistics page. It has a header, an icon and a back button that returns
 * to the general page. Below them is one titled counter per statistic of the real player, laid out
 * in a vertical round carousel. LoadItem creates each counter and appends it to _items, and the
 * carousel receives the counters in that order. Update keeps only the first counter, the play
 * time, live by adding the running session's time to the stored total every frame.
 */
using System;
using System.Collections.Generic;
using ralnoBex.GameCenter;
using Alpha;
using UnityEngine;
using static Alpha.Player;
using ralnoBex;

public class MMStatisticPage : MMPage
{
    /// <summary>
    /// Counters in creation order; Update writes to index 0 as the play-time counter, so the "Time"
    /// item must stay the first LoadItem call.
    /// </summary>
    List<TitledCounter> _items = new List<TitledCounter>();

    void Awake()
    {
        // create header
        CreateHeader(LangLibrary.GetText("Stats.Title"));
        // page icon
        var pageIcon = new GameObject("PageIcon").AddComponent<KSprite>();
        pageIcon.transform.parent = this.transform;
        pageIcon.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiTopLevel);
        pageIcon.Load("Atlases/MainMenu/MainMenu", "Stats");
        // create back button
        CreateBackButton();
        BackButton.OnPressed += delegate { _mm.SwitchToPage(MainMenuPages.General); };
        // The carousel is centred vertically halfway between this line, 50 below the header, and
        // the fixed bottom line at 170.
        float headLevelBottomLine = _guiHeaderLevel - 50;
        float bottomLineLevel = 170;
        var cv = new GameObject("Scroll").AddComponent<CarrouselListBox>();
        var ss = new Vector2(Help.ScreenSize.x * 0.8f, 0);

        // Counts only entries that cast to Achievement and are gained, while the total shown
        // beside it is the whole collection Count, so for example 3 gained out of 12 reads "3 /
        // 12".
        int achiCount = 0;
        uxAchievementsCollection achis = uxGameCenter.Instance.Achievements;
        for (int i = 0; i < achis.Count; i++)
        {
            Achievement achi = achis[i] as Achievement;
            if(achi != null && achi.IsGained)
                achiCount++;
        }

        // Stored ticks only; hours come from TotalHours cast to int so they do not wrap at 24,
        // e.g. 90061 seconds gives "25:01:01".
        var played = new TimeSpan(Player.RealPlayer.InGameTicks);
        LoadItem("Time", LangLibrary.GetText("Stats.TimeSpend"), string.Format("{0}:{1:00}:{2:00}", (int)played.TotalHours, played.Minutes, played.Seconds));
        LoadItem("Sessions", LangLibrary.GetText("Stats.GamesPlayed"), Player.RealPlayer.GamesPlayed.ToString());
        LoadItem("Turns", LangLibrary.GetText("Stats.Turns"), Player.RealPlayer.TotalTurns.ToString());
        LoadItem("Turns", LangLibrary.GetText("Stats.LongestRule"), Player.RealPlayer.LongestRule.ToString());
        LoadItem("MoneySpend", LangLibrary.GetText("Stats.MoneySpend"), Help.FormatMoney(Player.RealPlayer.TotalMoneySpend));
        LoadItem("MoneyIncome", LangLibrary.GetText("Stats.MoneyIncome"), Help.FormatMoney(Player.RealPlayer.TotalMoneyIncome));
        LoadItem("Consul", LangLibrary.GetText("Stats.ConsulUsed"), Player.RealPlayer.ConsulUsed.ToString());
        LoadItem("Plots", LangLibrary.GetText("Stats.PlotsRemoved"), Player.RealPlayer.PlotsRemoved.ToString());
        LoadItem("Achievements", LangLibrary.GetText("Stats.AchievementsGained"), string.Format("{0} / {1}", achiCount, achis.Count));
        LoadItem("Audience", LangLibrary.GetText("Stats.Audience"), Player.RealPlayer.AllAudienceCount.ToString());
        LoadItem("GoldCross", LangLibrary.GetText("Stats.GoldCross"), Player.RealPlayer.GoldCrossGained.ToString());
        LoadItem("Jails", LangLibrary.GetText("Stats.FactionsJailed"), Player.RealPlayer.TotalJails.ToString());
        LoadItem("Bribes", LangLibrary.GetText("Stats.Bribes"), Player.RealPlayer.TotalBribes.ToString());
        LoadItem("Passions", LangLibrary.GetText("Stats.PassionsAccepted"), Player.RealPlayer.PopularPassionsAccepted.ToString());
        LoadItem("Passions", LangLibrary.GetText("Stats.PassionsDeclined"), Player.RealPlayer.PopularPassionsDeclined.ToString());
        LoadItem("SecurityHired", LangLibrary.GetText("Stats.SecurityHired"), Player.RealPlayer.SecurityHired.ToString());
        LoadItem("SecurityKilled", LangLibrary.GetText("Stats.SecurityKilled"), Player.RealPlayer.SecurityKilled.ToString());
        LoadItem("WarsVictored", LangLibrary.GetText("Stats.WarsVictored"), Player.RealPlayer.WarsVictored.ToString());
        LoadItem("WarsDefeated", LangLibrary.GetText("Stats.WarsDefeated"), Player.RealPlayer.WarsDefeated.ToString());
        LoadItem("Plagues", LangLibrary.GetText("Stats.Plagues"), Player.RealPlayer.Plagues.ToString());
        // The last counter is kept because its height sets the carousel spacing for every item.
        var tcd = LoadItem("Cataclysms", LangLibrary.GetText("Stats.Cataclysms"), Player.RealPlayer.Wildfires.ToString());

        cv.transform.parent = this.transform;
        cv.transform.localPosition = new Vector3(Help.ScreenCenter.x, bottomLineLevel + (headLevelBottomLine - bottomLineLevel) * 0.5f, -2);
        cv.Orientation = CarrouselMenu.ScrollOrientation.Vertical;
        cv.Style = CarrouselMenu.ScrollStyle.Round;
        // The step between items is one counter height plus 40 and the collider is 7.9 steps tall,
        // e.g. a counter 60 high gives steps of 100 and a touch area 790 high and 80% of the
        // screen width wide.
        cv.DistanceStep = tcd.Size.y + 40;
        cv.ScaleStep = 0.3f;
        ss = Help.ScreenSize * 0.8f;
        ss.y = cv.DistanceStep * 7.9f;
        cv.ColliderSize = ss;
        cv.AddChilds(_items.ToArray());
        cv.Load();
    }

    /// <summary>
    /// Creates a counter under the given GameObject name (names may repeat), colours the value
    /// yellow and the title white, loads it centred, sets the value text after Load and registers
    /// it in _items.
    /// </summary>
    private TitledCounter LoadItem(string name, string title, string value)
    {
        var cnt = new GameObject(name).AddComponent<TitledCounter>();
        cnt.TextColor = Palette.BrightYellow;
        cnt.TitleColor = Color.white;
        cnt.TitleText = title;
        cnt.Load(TextLabel.HorizontalAlignment.Center);
        cnt.Text = value;
        _items.Add(cnt);
        return cnt;
    }
    protected override void Update()
    {
        // Live play time is the stored ticks plus the ticks elapsed since the session started,
        // measured with SafeUtcNow, so the counter advances every frame while the page is open.
        var tsl = new TimeSpan(Player.RealPlayer.InGameTicks + (Player.RealPlayer.SafeUtcNow.Ticks - AppDelegate.SessionTicks));
        _items[0].Text = string.Format("{0}:{1:00}:{2:00}", (int)tsl.TotalHours, tsl.Minutes, tsl.Seconds);
        base.Update();
    }
	
}
