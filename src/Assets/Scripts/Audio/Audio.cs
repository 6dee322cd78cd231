/*
 * Holds the asset identifiers the game uses for sound: background music and sound-effect paths as
 * constants, two properties that pick a random variant on each read, and tutorial voice-line
 * names. BGM and SFX entries are full paths under "Audio/". Tutorial entries are bare names, which
 * LangLibrary.GetTutorial places under "Audio/Tutorial/<language>/". Both random properties depend
 * on Help.Random, and the castle shout also depends on the player's voice language.
 */
using UnityEngine;

public static class Audio
{
    /// <summary>
    /// Music tracks are kept as path strings rather than loaded clips, so moving or renaming an
    /// asset under Audio/BGM means changing the string here as well.
    /// </summary>
    public const string MainMenuBgm = "Audio/BGM/MyMajesty_Main_v5";
    public const string ReputationWarningBgm = "Audio/BGM/MyMajesty_ThemeWarning";
    public const string MainBackBgm = "Audio/BGM/MyMajesty_ThemeNormal";
    public const string WarBgm = "Audio/BGM/MyMajesty_ThemeWar";
    public const string CataclysmBgm = "Audio/BGM/MyMajesty_ThemeDisaster";
    public const string CastlePrayersBgm = "Audio/BGM/MyMajesty_theme_Keep";

    /// <summary>
    /// One-shot effects live under Audio/SFX; constant names describe the game moment while file
    /// names often differ, so match assets by the string, not by the constant's name.
    /// </summary>
    public const string PlayButtonSfx = "Audio/SFX/ui_click_play";
    public const string GetAchievementSfx = "Audio/SFX/achievement";
    public const string YesButtonSfx = "Audio/SFX/ui_decision_accept";
    public const string NoButtonSfx = "Audio/SFX/ui_decision_deny";
    public const string ButtonSfx = "Audio/SFX/ui_click";
    public const string QuestionSfx = "Audio/SFX/ui_decision_window_appear";
    public const string BuyMoneySfx = "Audio/SFX/ui_buy";
    public const string ReputationUpSfx = "Audio/SFX/ui_x_appear";
    public const string ReputationDownSfx = "Audio/SFX/ui_gray_x";
    public const string ReputationWarningSfx = "Audio/SFX/reputation_fall";
    public const string ReputationSafeSfx = "Audio/SFX/reputation_grow";
    public const string ReputationGoldSfx = "Audio/SFX/reputation_grow_gold";
    public const string PlotSfx = "Audio/SFX/event_conspiracy";
    public const string AttemptSfx = "Audio/SFX/event_attempt";
    public const string FlipTargetSfx = "Audio/SFX/ui_icon_big_fold";
    public const string ReportOpenSfx = "Audio/SFX/ui_stats_window_appear";
    public const string ReportCloseSfx = "Audio/SFX/ui_stats_window_disappear";
    public const string ConsulSfx = "Audio/SFX/use_hint";
    public const string MoneyDecreaseSfx = "Audio/SFX/ui_money_decrease";
    public const string MoneyIncreaseSfx = "Audio/SFX/ui_money_increase";
    public const string MoneyBonusSfx = "Audio/SFX/ui_digit_bonus";
    public const string SplashInSfx = "Audio/SFX/ui_stripes_in";
    public const string SplashOutSfx = "Audio/SFX/ui_stripes_out";
    public const string SetJailSfx = "Audio/SFX/ui_faction_in_jail";
    public const string FactionInJailSfx = "Audio/SFX/ui_faction_jail_click";
    public const string NotAvailableSfx = "Audio/SFX/ui_can_not_select";
    public const string StartWarSfx = "Audio/SFX/event_war_start";
    public const string WarVictorySfx = "Audio/SFX/event_war_won";
    public const string WarDefeatSfx = "Audio/SFX/event_war_lost";
    public const string StartPassionSfx = "Audio/SFX/crowd_demonstration";
    public const string AcceptPassionSfx = "Audio/SFX/crowd_cheer";
    public const string DeclinePassionSfx = "Audio/SFX/event_protest";
    /// <summary>
    /// Overflow and explode are separate paths, so each stage of a faction blowing up plays its own
    /// file.
    /// </summary>
    public const string ReputationOverflowSfx = "Audio/SFX/ui_faction_pre_explode";
    public const string ReputationExplodeSfx = "Audio/SFX/ui_faction_explode";
    public const string AttemptWarningSfx = "Audio/SFX/ui_faction_threat";
    public const string ShieldCreatedSfx = "Audio/SFX/ui_shield_appear";
    public const string ShieldDestroyedSfx = "Audio/SFX/ui_shield_destroyed";
    public const string CataclysmEventSfx = "Audio/SFX/event_disaster";
    public const string PlagueEventSfx = "Audio/SFX/event_epidemic";
    /// <summary>
    /// Open and close form a pair, in the same in/out style as SplashInSfx and SplashOutSfx above.
    /// </summary>
    public const string DialogAnimationInSfx = "Audio/SFX/window_open";
    public const string DialogAnimationOutSfx = "Audio/SFX/window_close";
    public const string ShopDialogSfx = "Audio/SFX/click_shop";
    public const string BuyStarsSfx = "Audio/SFX/ui_buy_star";
    public const string SecurityButtonSfx = "Audio/SFX/security_button";
    public const string QuestCompletedSfx = "Audio/SFX/task_completed";
    public const string CastleBuildSfx = "Audio/SFX/construction";
    public const string CastleBuildFinishedSfx = "Audio/SFX/construction_finished";
    public const string HistoricalFigureSfx = "Audio/SFX/historic_figure_appear";
    public const string FunTextSfx = "Audio/SFX/screen_report_appear";

    /// <summary>
    /// Built on every read instead of stored, so two reads in a row can return different fold
    /// variants; keep the value in a local if one call site needs the same clip twice.
    /// </summary>
    public static string FlipSfx
    {
        get
        {
            // The variant number from Help.Random.Next(1, 4) is appended directly, giving a path
            // such as "Audio/SFX/ui_icon_fold2".
            return "Audio/SFX/ui_icon_fold" + Help.Random.Next(1, 4);
        }
    }

    /// <summary>
    /// Also recomputed on each read; the folder name is the voice language, which GetVoiceLanguage
    /// reduces to "ru" or "en".
    /// </summary>
    public static string CastleShoutSfx
    {
        get
        {
            // The "00" format pads the random number to two digits, so 7 with an English voice
            // gives "Audio/SFX/castle_shouts/en/castle_shout (07)".
            return string.Format("Audio/SFX/castle_shouts/{0}/castle_shout ({1})", LangLibrary.GetVoiceLanguage(), Help.Random.Next(1, 63).ToString("00"));
        }
    }

    /// <summary>
    /// Tutorial voice lines are file names only; LangLibrary.GetTutorial adds the prefix, so
    /// TutorialWelcome with a Russian voice resolves to "Audio/Tutorial/ru/mm_tutorial_01". Unlike
    /// the constants above, these must not include a path.
    /// </summary>
    public const string TutorialWelcome = "mm_tutorial_01";
    public const string TutorialAbout = "mm_tutorial_02";
    public const string TutorialMoney = "mm_tutorial_03";
    public const string TutorialTurns = "mm_tutorial_04";
    public const string TutorialFactions = "mm_tutorial_05";
    public const string TutorialAudience = "mm_tutorial_06";
    public const string TutorialQuestion = "mm_tutorial_07";
    public const string TutorialReport = "mm_tutorial_08";
    public const string TutorialSecondAudience = "mm_tutorial_09";
    public const string TutorialConsul = "mm_tutorial_10";
    public const string TutorialConsulYay = "mm_tutorial_11";
    public const string TutorialGoldCross = "mm_tutorial_12";
    public const string TutorialWarning = "mm_tutorial_13";
    public const string TutorialPlot = "mm_tutorial_14";
    public const string TutorialThatIsAll = "mm_tutorial_15";
    public const string TutorialJail = "mm_tutorial_16";
    public const string TutorialQuests = "mm_tutorial_17";
    public const string TutorialOverflow = "mm_tutorial_18";
    public const string TutorialAttempt = "mm_tutorial_19";
    public const string TutorialAttemptEnd = "mm_tutorial_20";
    public const string TutorialBuySecurity = "mm_tutorial_21";
    public const string TutorialPassion = "mm_tutorial_22";
    public const string TutorialWar = "mm_tutorial_23";
    public const string TutorialYouCanEarn = "mm_tutorial_24";
    public const string TutorialPlague = "mm_tutorial_25";
    public const string TutorialBrokersBoard = "mm_tutorial_27";
    public const string TutorialStatue = "mm_tutorial_28";
    public const string TutorialNotification = "mm_tutorial_29";
    public const string TutorialWildfire = "mm_tutorial_30";
    public const string TutorialBrokersUpgrade = "mm_tutorial_31";
    public const string TutorialNpc = "mm_tutorial_32";
}
