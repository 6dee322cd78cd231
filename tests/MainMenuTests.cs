using System.IO;
using System.Linq;
using Alpha;
using AndroidPlugins;
using Facebook.Unity;
using UnityEngine;
using Xunit;
using static Tests.Launch;

namespace Tests
{
    // The main menu and its Options, Achievements and Statistics pages.
    public class MainMenuTests
    {

        // A statistics row, scrolled into view or not.
        static string Row(string name)
        {
            // A name alone can match other objects, so only a row with a TitledCounter counts.
            // Single throws if there is none or more than one.
            return EngineHost.AllObjects.Single(o => o.name == name && o.GetComponent<TitledCounter>() != null).GetComponent<TextLabel>().Text;
        }

        static bool DialogOpen()
        {
            return EngineHost.AllObjects.Any(o => o.GetComponent<Dialog>() != null);
        }

        static void OpenPage(string button)
        {
            Tap(button);
            Wait(1);
        }

        [Fact]
        public void PlayStartsReign()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                Tap("Campaign");
                Wait(3);
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                string screen = Screen();
                foreach (string faction in new[] { "Nobles", "Clergy", "Sages", "People", "Rascals", "Army" })
                    Assert.Contains(faction, screen);
                NoErrors();
            });
        }

        // The stand-in cancels a log-in with no account; once an account exists, the tap signs in (a tick on the
        // button) and loads the friends' board, the player beside a friend with a score, and the logout dialog's "Yes"
        // (its red button) signs out.
        [Fact]
        public void FacebookButtonLogsInAndOut()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                Tap("Fb");
                Wait(3);
                Assert.False(FB.IsLoggedIn);
                Assert.False(Shown("Fb/V"));

                // Seeds the board: the friend signs in and posts a score of 30. Then 1001 becomes
                // the known account and is logged out, so the next tap logs in as 1001.
                FB.SignInForTests("1002", "token2", "Friend");
                FB.API("me/scores", HttpMethod.POST, null, new System.Collections.Generic.Dictionary<string, string> { { "score", "30" } });
                FB.SignInForTests("1001", "token");
                FB.LogOut();
                Wait(1);
                Tap("Fb"); // a second try after a cancelled one is taken
                Wait(3);
                Assert.True(FB.IsLoggedIn);
                Assert.True(Shown("Fb/V"));
                Assert.Equal("1001", FacebookHelper.User.Id);
                // The friend with a score of 30 ranks before the player, who has posted none.
                Assert.Equal(new[] { "1002", "1001" }, FacebookHelper.Leaders.Select(leader => leader.Id));

                Tap("Fb");
                Wait(1);
                // Checks that NoButton carries the "Yes" label before tapping it, so the tap
                // confirms the logout.
                Assert.Equal("Yes", Text("NoButton/Label"));
                Tap("NoButton");
                Wait(3);
                Assert.False(FB.IsLoggedIn);
                Assert.False(Shown("Fb/V"));
                NoErrors();
            });
        }

        [Fact]
        public void RateOpensStorePage()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                Tap("RateButton");
                // Exactly one URL may be opened: the array must match the whole list.
                Assert.Equal(new[] { "market://details?id=com.ixlaria.mymajesty" }, EngineHost.OpenedUrls);
                NoErrors();
            });
        }

        // Each page slides in with its header and its Back button leads home.
        [Fact]
        public void MenuIconsOpenPagesAndBackReturns()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                // Each pair is the button to tap and the header its page shows; the Options page
                // is headed "Settings".
                foreach (var page in new[] { new[] { "AchievementsButton", "Achievements" }, new[] { "StatisticButton", "Statistics" }, new[] { "OptionsButton", "Settings" } })
                {
                    OpenPage(page[0]);
                    Assert.Equal(page[1], Text("MenuPage/Header"));
                    Assert.False(Shown("Campaign"));
                    OpenPage("BackButton");
                    // The Play label shows the home page is back.
                    Assert.Equal("Play", Text("Campaign/Label"));
                }
                NoErrors();
            });
        }

        // On a page the back key goes home (a second press during the slide is ignored); at home it quits at once.
        [Fact]
        public void BackKeyQuitsFromHomePage()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                OpenPage("OptionsButton");
                Back();
                // This press comes during the slide and must be ignored; if it went through, the
                // app would quit here.
                Back();
                Wait(1);
                Assert.False(EngineHost.QuitRequested);
                Assert.True(Shown("Campaign"));
                // No Wait before the check: at home the quit is requested at once, with no confirm
                // dialog.
                Back();
                Assert.True(EngineHost.QuitRequested);
                Assert.False(DialogOpen());
                NoErrors();
            });
        }

        // The flag switches every text on the page, the home page follows, and the choice survives a relaunch.
        [Fact]
        public void LanguageFlagSwitchesTexts()
        {
            // Both launches share one folder. Statics start fresh in the second run, so only what
            // the first one saved can carry the language over.
            string dir = NewDataPath();
            Run(SwitchToRussian, dir);
            Run(StillRussian, dir);
        }

        static void SwitchToRussian(string dataPath)
        {
            Start(dataPath);
            // This test relies on the system language being English.
            Assert.Equal("en", Player.RealPlayer.Language); // the system language is English
            OpenPage("OptionsButton");
            Assert.True(Shown("en/CurrentLocale"));
            Tap("ru");
            Wait(1);
            Assert.True(Shown("ru/CurrentLocale"));
            Assert.Equal("Настройки", Text("MenuPage/Header"));
            Assert.Equal("Назад", Text("BackButton/Label"));
            Assert.Equal("Музыка", Text("Music/Label"));
            Assert.Equal("Войти", Text("FbButton/Label"));
            OpenPage("BackButton");
            Assert.Equal("Играть", Text("Campaign/Label"));
            Back(); // the back key at home quits the app
            NoErrors();
        }

        static void StillRussian(string dataPath)
        {
            Start(dataPath);
            Assert.Equal("ru", Player.RealPlayer.Language);
            Assert.Equal("Играть", Text("Campaign/Label"));
            NoErrors();
        }

        // Both buttons mute at once, show the off sprite, and the choice holds after a relaunch.
        [Fact]
        public void SoundButtonsMuteAndHoldAfterRelaunch()
        {
            string dir = NewDataPath();
            Run(MuteBoth, dir);
            Run(StillMuted, dir);
        }

        static void MuteBoth(string dataPath)
        {
            Start(dataPath);
            Assert.False(SoundManager.Instance.MuteSfx);
            Assert.False(SoundManager.Instance.MuteMusic);
            OpenPage("OptionsButton");
            Tap("SFX");
            Tap("Music");
            // Muting takes effect on the tap itself, with no Wait.
            Assert.True(SoundManager.Instance.MuteSfx);
            Assert.True(SoundManager.Instance.MuteMusic);
            Assert.Equal("SfxOff", Sprite("SFX"));
            Assert.Equal("BgmOff", Sprite("Music"));
            NoErrors();
        }

        static void StillMuted(string dataPath)
        {
            Start(dataPath);
            Assert.True(SoundManager.Instance.MuteSfx);
            Assert.True(SoundManager.Instance.MuteMusic);
            OpenPage("OptionsButton");
            Assert.Equal("SfxOff", Sprite("SFX"));
            Assert.Equal("BgmOff", Sprite("Music"));
            // Only Music is switched back; SFX stays muted.
            Tap("Music");
            Assert.False(SoundManager.Instance.MuteMusic);
            Assert.Equal("BgmOn", Sprite("Music"));
            NoErrors();
        }

        // The store owns nothing for this account: the dialog says restored, and No-Ads stays unbought.
        [Fact]
        public void RestorePurchasesFindsNothing()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                OpenPage("OptionsButton");
                Tap("RestoreButton");
                Wait(2);
                Assert.Equal("Purchases restored.", Text("WaitingDialog/Test"));
                Assert.False(Player.RealPlayer.IsNoAdsPurchased);
                // This is the dialog's own button of that name; tapping it closes the dialog and
                // stays on the Options page.
                Tap("WaitingDialog/ResetHintsButton");
                Wait(2);
                Assert.False(DialogOpen());
                Assert.Equal("Settings", Text("MenuPage/Header"));
                NoErrors();
            });
        }

        // A No-Ads bought earlier on this account comes back.
        [Fact]
        public void RestoreBringsBackOwnedNoAds()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                // Marks No-Ads as owned in the billing plugin before the restore asks for it.
                AndroidPlugin.Instance<GooglePlayBillingPlugin>().Owned.Add(uxAssembly.Instance.IAP_NoAds.Id);
                OpenPage("OptionsButton");
                Tap("RestoreButton");
                Wait(2);
                Assert.Equal("Purchases restored.", Text("WaitingDialog/Test"));
                Assert.True(Player.RealPlayer.IsNoAdsPurchased);
                NoErrors();
            });
        }

        // The Options button reads "Sign in" while logged out (a cancelled log-in keeps it), "Sign out" once signed in.
        [Fact]
        public void OptionsFacebookButtonFollowsLogin()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                OpenPage("OptionsButton");
                Assert.Equal("Sign in", Text("FbButton/Label"));
                Tap("FbButton");
                Wait(3);
                Assert.False(FB.IsLoggedIn);
                Assert.Equal("Sign in", Text("FbButton/Label"));

                FB.SignInForTests("1001", "token");
                // The button follows the sign-in by itself within the wait, without a tap.
                Wait(2);
                Assert.Equal("Sign out", Text("FbButton/Label"));
                Tap("FbButton");
                Wait(1);
                // NoButton is the logout dialog's "Yes".
                Tap("NoButton");
                Wait(3);
                Assert.False(FB.IsLoggedIn);
                Assert.Equal("Sign in", Text("FbButton/Label"));
                NoErrors();
            });
        }

        // A player past the tutorials gets them all back, the consul he spent in the consul tutorial, and a new reign.
        [Fact]
        public void ResetHintsStartsReignWithTutorials()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                Player.RealPlayer.SkipTutorial(); // as a veteran's saved profile holds
                // Counted after the skip, so the check below sees only what the reset returns.
                int consuls = Player.RealPlayer.Consul;
                OpenPage("OptionsButton");
                Tap("ResetHintsButton");
                Wait(3);
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                Assert.True(Player.RealPlayer.IsMainTutorial);
                Assert.True(Player.RealPlayer.IsConsulTutorial);
                Assert.True(Player.RealPlayer.NpcTutorial);
                Assert.Equal(consuls + 1, Player.RealPlayer.Consul);
                // A second reset while the consul tutorial is still pending must not give the
                // consul again.
                Player.RealPlayer.ResetTutorial(); // the consul tutorial is pending again: no second consul
                Assert.Equal(consuls + 1, Player.RealPlayer.Consul);
                NoErrors();
            });
        }

        // All 32 achievements are listed; a gained one shows its icon, the others the lock; descriptions carry the target.
        [Fact]
        public void AchievementsPageListsGainedAndLocked()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                // A count of 20 on this achievement is enough for it to show as gained.
                Player.RealPlayer.DataRoot.SetInt32("Achievement.ForTheSages", 20, true); // as a saved profile holds
                OpenPage("AchievementsButton");
                Assert.Equal(32, EngineHost.AllObjects.Count(o => o.GetComponent<AchievementView>() != null));
                Assert.Equal("ForTheSages", Sprite("ForTheSages/Icon"));
                Assert.Equal("locked", Sprite("SayNo/Icon"));
                Assert.Equal("Say no", Text("SayNo/Caption"));
                Assert.Equal("Say No 15 times in one reign.", Text("SayNo/Description"));
                NoErrors();
            });
        }

        // Google Play Games is not connected: its overlays don't come, and the game stays on the page, unharmed.
        [Fact]
        public void NativeAchievementsAndLeaderboardsWithoutGooglePlay()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                OpenPage("AchievementsButton");
                Tap("achv");
                Wait(1);
                Tap("lb");
                Wait(1);
                // Opening achievements again after the leaderboards checks that the first two taps
                // left nothing stuck.
                Tap("achv");
                Wait(1);
                Assert.Equal("", ralnoBex.GameCenter.uxGameCenter.Instance.PlayerNickname);
                Assert.False(DialogOpen());
                Assert.Empty(EngineHost.OpenedUrls);
                Assert.Equal("Achievements", Text("MenuPage/Header"));
                OpenPage("BackButton");
                Assert.True(Shown("Campaign"));
                NoErrors();
            });
        }

        // The rows read the Player's lifetime counters; time runs from the saved time plus this session.
        [Fact]
        public void StatisticsPageShowsLifetimeCounters()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                Player player = Player.RealPlayer; // as a saved profile holds
                player.GamesPlayed = 3;
                player.TotalTurns = 42;
                player.LongestRule = 17;
                // The saved time is 1 h 2 min 3 s. Start and OpenPage run about 4 s more, so the
                // row reads about 1:02:07. The pattern accepts 1:02:00 to 1:02:09.
                player.InGameTicks = new System.TimeSpan(1, 2, 3).Ticks;
                player.DataRoot.SetInt32("Achievement.ForTheSages", 20, true);
                OpenPage("StatisticButton");
                Assert.Matches(@"^1:02:0\d$", Text("Time"));
                Assert.Equal("3", Text("Sessions"));
                // Two rows share the name Turns: total turns first, then the longest rule.
                Assert.Equal(new[] { "42", "17" }, Host.Game.FindAll("Turns").Select(o => o.GetComponent<TextLabel>().Text));
                // One achievement gained out of the 32 listed.
                Assert.Equal("1 / 32", Row("Achievements"));
                NoErrors();
            });
        }
    }
}
