/*
 * Tests that drive the game through the Launch helpers and check its session behaviour: the tutor,
 * saving on pause, resuming after relaunch, loading config from the web, host commands, the back
 * key, reminders and recovery from damaged saves. Several tests pass one data folder from
 * NewDataPath to successive Run calls, so each later run starts from the files the earlier one
 * left, which is how a relaunch is simulated. Where the dealt petitions matter, runs seed the
 * random source with 2 so every run plays the same reign. WaitUntil advances the engine frame by
 * frame, counting sixty frames per second.
 */
using System;
using System.IO;
using System.Linq;
using Alpha;
using AndroidPlugins;
using UnityEngine;
using Xunit;
using static Tests.Launch;

namespace Tests
{
    // The session: tutor, autosave, continue after relaunch, remote config, back key, reminders, in-game menu.
    public class SessionTests
    {
        /// <summary>
        /// The on-screen objects that Pointed measures against the hand; on equal distances the
        /// earlier name here wins, because OrderBy is stable.
        /// </summary>
        static readonly string[] Factions = { "Nobles", "Clergy", "Sages", "People", "Rascals", "Army" };

        // A new reign with every tutorial already done, as a returning player's profile holds it.
        static void StartReignWithoutTutorials(string dataPath)
        {
            Start(dataPath);
            SetRandom(new System.Random(2));
            // The tutorial is skipped before Campaign is tapped, so the reign opens straight at
            // the faction choice with no tutor.
            Player.RealPlayer.SkipTutorial();
            Tap("Campaign");
            Wait(3);
        }

        [Fact]
        public void TutorGuidesFirstReignToTheEnd()
        {
            var dir = NewDataPath();
            // Both runs use dir, so the second sees the session and profile the first saved when
            // it paused.
            Run(FollowTutor, dir);
            Run(TutorDoneAfterRelaunch, dir);
        }

        // Runs frames until the condition holds (at most the given seconds).
        static void WaitUntil(Func<bool> condition, float seconds)
        {
            // The limit is seconds times sixty frames, e.g. 5 s allows 300 frames; the loop stops
            // early once the condition holds.
            for (int frame = 0; frame < seconds * 60 && !condition(); frame++)
                EngineHost.Frame();
            // The condition is evaluated once more here, so a condition with side effects runs
            // again after the loop.
            Assert.True(condition(), "still waiting after " + seconds + " s");
        }

        static string Pointed()
        {
            Vector3 hand = TutorialHand.Instance.transform.position;
            // Picks the faction whose object lies nearest the tutorial hand; Single throws if a
            // name matches no object or several.
            return Factions.OrderBy(name => (Host.Game.FindAll(name).Single().transform.position - hand).magnitude).First();
        }

        static void FollowTutor(string dataPath)
        {
            Start(dataPath);
            SetRandom(new System.Random(2));
            Tap("Campaign");
            // The tutor's lines in the order he speaks them; each pass waits for the localized
            // text "Tutorial." + key and for touch to be enabled before tapping him.
            foreach (string key in new[] { "Welcome", "About", "Money", "Turns", "Fractions", "Audience" })
            {
                // The player taps the tutor once his words are up.
                WaitUntil(() => Shown("Tutor/Cloud/Text") && Text("Tutor/Cloud/Text") == LangLibrary.GetText("Tutorial." + key)
                    && TouchScript.TouchManager.Instance.enabled, 5);
                if (key == "About")
                    Host.Game.Touch("Nobles", TouchScript.Finger.Tap); // the factions are locked while he speaks
                if (key == "Audience") // the hand points at a faction; the tutor in front takes a tap on it while he speaks
                    Assert.False(Host.Game.Touch(Pointed(), TouchScript.Finger.Tap));
                Tap("Man");
            }
            // After the last line the tutor leaves, the reign is in Audience and the main tutorial
            // flag is cleared.
            Wait(2);
            Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
            Assert.False(Shown("Tutor"));
            Assert.False(Player.RealPlayer.IsMainTutorial);

            // The player taps the faction that the hand points at and hears its petition.
            Tap(Pointed());
            Wait(4);
            Assert.Equal(GameSession.States.Question, GameSession.Current.State);
            Assert.False(Shown("Hand"));

            // He asks for an answer: the player taps him and answers as he starts to leave; the report's tutor comes, then Next opens.
            WaitUntil(() => Shown("Tutor/Cloud/Text") && Text("Tutor/Cloud/Text") == LangLibrary.GetText("Tutorial.Question")
                && TouchScript.TouchManager.Instance.enabled, 5);
            Tap("Man");
            bool answered = false;
            // Taps No every frame for up to one second until a tap is taken; the || keeps the flag
            // true afterwards, so WaitUntil's final check does not tap again.
            WaitUntil(() => answered = answered || Host.Game.Touch("Question/NoButton", TouchScript.Finger.Tap), 1);
            Assert.True(Shown("Tutor"));
            WaitUntil(() => Screen().Contains(LangLibrary.GetText("Tutorial.Report")), 5);
            WaitUntil(() => Sprite("ContinueButton") == "NextButton", 15);
            // Pausing writes the session and profile, as PauseSavesSessionAndProfile checks; the
            // relaunch run depends on that save.
            EngineHost.Pause(true);
            NoErrors();
        }

        static void TutorDoneAfterRelaunch(string dataPath)
        {
            Start(dataPath);
            Assert.False(Player.RealPlayer.IsMainTutorial);
            // The relaunch resumes at the report screen where the paused run stopped, and the
            // tutor does not start over.
            Assert.Equal(GameSession.States.Report, GameSession.Current.State);
            Assert.DoesNotContain(LangLibrary.GetText("Tutorial.Welcome"), Screen());
            NoErrors();
        }

        [Fact]
        public void PauseSavesSessionAndProfile()
        {
            Run(dataPath =>
            {
                StartReignWithoutTutorials(dataPath);
                // A non-default reputation set before pausing, so the assertion below proves the
                // save carries live values.
                GameSession.Current.Factions.Army.Reputation = 9;
                // Starting the reign alone writes no session file; only the pause below should
                // create it.
                Assert.False(File.Exists(Path.Combine(dataPath, "session.dat")));
                EngineHost.Pause(true);
                EngineHost.RunFrames(1);

                var saved = new GameSession();
                Assert.True(Storage.Load(saved, GameSession.FILE_NAME));
                Assert.Equal(GameSession.States.Audience, saved.State);
                Assert.Equal(GameSession.Current.Money, saved.Money);
                Assert.Equal(9, saved.Factions.Army.Reputation);
                var profile = new DataTree();
                Assert.True(Storage.Load(profile, Player.FILE_NAME));
                // The default is true, so a missing key fails the assertion just as a true value
                // would.
                Assert.False(profile.GetBoolean("Player.IsMainTutorial", true));
                Assert.True(profile.GetInt64("Player.InGameTicks", 0) > 0);
                NoErrors();
            });
        }

        [Fact]
        public void RelaunchContinuesReign()
        {
            var dir = NewDataPath();
            Run(PlayOneTurnAndQuit, dir);
            Run(ContinueReign, dir);
        }

        static string Snapshot()
        {
            GameSession session = GameSession.Current;
            // Joins the state as a number, money, turns, fee and then each faction's reputation in
            // index order, e.g. "state,money,turns,fee,r0,r1,…,r5" for six factions, so one string
            // comparison covers the whole reign.
            return string.Join(",", new[] { (int)session.State, session.Money, session.Turns, session.Fee }
                .Concat(Enumerable.Range(0, session.Factions.Length).Select(i => session.Factions[i].Reputation)));
        }

        static void PlayOneTurnAndQuit(string dataPath)
        {
            StartReignWithoutTutorials(dataPath);
            Tap("Nobles");
            Wait(4);
            Tap("YesButton");
            Wait(4);
            Tap("ContinueButton");
            Wait(4);
            // One full turn (petition, Yes, Continue) moves the counter from 1 to 2.
            Assert.Equal(2, GameSession.Current.Turns);
            Tap("Clergy");
            Wait(4);
            Assert.Equal(GameSession.States.Question, GameSession.Current.State);
            // Quits through the host command while a petition is open, then records what the
            // relaunch must show.
            Host.Game.Run("quit");
            File.WriteAllText(Path.Combine(dataPath, "expected.txt"), Snapshot() + Text("Gameplay/Question/Text"));
            NoErrors();
        }

        static void ContinueReign(string dataPath)
        {
            Start(dataPath);
            // The relaunch goes straight back into the reign, skipping the main menu.
            Assert.False(Shown("MainMenu"));
            // The same snapshot plus the same petition text proves the open question itself was
            // restored.
            Assert.Equal(File.ReadAllText(Path.Combine(dataPath, "expected.txt")), Snapshot() + Text("Gameplay/Question/Text"));
            Assert.Equal("2", Text("Gameplay/TopPanel/Turns/Text"));
            NoErrors();
        }

        [Fact]
        public void ConfigUpdatedFromTheWebAndCached()
        {
            var dir = NewDataPath();
            // Three runs share one folder: the shipped config with nothing cached, then a newer
            // package from the web, then that package from the cache alone.
            Run(ShippedConfigUsed, dir);
            Run(WebConfigLoaded, dir);
            Run(CachedConfigUsed, dir);
        }

        static void ShippedConfigUsed(string dataPath)
        {
            Start(dataPath);
            // Version 1 and the values 8 and 12 are what the game ships with.
            Assert.Equal(1, AppConfigurator.Instance.Config.GetVersion("gameconfig"));
            Assert.Equal(8, GameConfig.StagedInterstitialMin);
            Assert.Equal(12, GameConfig.StagedInterstitialMax);
            Assert.False(File.Exists(Path.Combine(dataPath, "appconfig.dat")), "nothing came from the network, nothing is cached");
            NoErrors();
        }

        // The config server (a folder of this machine, as host/'s --web gives it) lists a newer gameconfig package.
        static void WebConfigLoaded(string dataPath)
        {
            // The index names a gameconfig package of version 4 stored as file gameconfig4, which
            // overrides the two interstitial limits.
            string server = Path.Combine(dataPath, "web", "appconfdata.example", "mymajesty");
            Directory.CreateDirectory(server);
            File.WriteAllText(Path.Combine(server, "index.json"), "{\"packages\": [{\"service\": \"gameconfig\", \"name\": \"gameconfig4\", \"version\": 4}]}");
            File.WriteAllText(Path.Combine(server, "gameconfig4"), "{\"stagedInterstitialMin\": 3, \"stagedInterstitialMax\": 5}");
            // Set before Start so the config fetch at launch reads from this folder.
            WWW.WebFolder = Path.Combine(dataPath, "web");
            Start(dataPath);
            Assert.Equal(4, AppConfigurator.Instance.Config.GetVersion("gameconfig"));
            Assert.Equal(3, GameConfig.StagedInterstitialMin);
            Assert.True(File.Exists(Path.Combine(dataPath, "appconfig.dat")));
            NoErrors();
        }

        static void CachedConfigUsed(string dataPath)
        {
            Start(dataPath);
            Assert.Equal(4, AppConfigurator.Instance.Config.GetVersion("gameconfig"));
            Assert.Equal(3, GameConfig.StagedInterstitialMin);
            // The maximum, never checked in the web run, must also come back from the cache as 5.
            Assert.Equal(5, GameConfig.StagedInterstitialMax);
            NoErrors();
        }

        // host/'s typed commands: a wait or a swipe without its numbers gets the usage, and the game plays on.
        [Fact]
        public void HostRefusesCommandsWithoutNumbers()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                // Each refused command returns its usage line: "soon" is not a number of seconds,
                // and "left" is not a DX.
                Assert.Equal("usage: wait SECONDS\n", Host.Game.Run("wait soon"));
                Assert.Equal("usage: flick NAME DX DY\n", Host.Game.Run("flick Campaign"));
                Assert.Equal("usage: pan NAME DX DY\n", Host.Game.Run("pan Campaign left 3"));
                // A well-formed command returns an empty string.
                Assert.Equal("", Host.Game.Run("tap Campaign"));
                NoErrors();
            });
        }

        [Fact]
        public void BackKeyActsEverywhere()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                Tap("Campaign");
                WaitUntil(() => Shown("Tutor/Cloud/Text"), 5);
                // The first Back skips Welcome; 1.6 s later About is shown.
                Back();
                Wait(1.6f);
                Assert.Equal(LangLibrary.GetText("Tutorial.About"), Text("Tutor/Cloud/Text"));
                // Five more Backs pass About, Money, Turns, Fractions and Audience, which
                // dismisses the tutor.
                for (int i = 0; i < 5; i++)
                {
                    Back();
                    Wait(2);
                }
                Assert.False(Shown("Tutor"));
                // With no tutor left, Back opens the exit dialog; the next Back closes it and
                // leaves the reign in Audience.
                Back();
                Wait(1);
                Assert.True(Shown("ExitGameDialog"));
                Back();
                Wait(2);
                Assert.False(Shown("ExitGameDialog"));
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                NoErrors();
            });
        }

        [Fact]
        public void RemindersScheduledOnPauseClearedOnResume()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                // The plugin instance is taken before pausing so its scheduled list can be read
                // after the pause and again after the resume.
                var notifications = AndroidPlugin.Instance<LocalNotificationsPlugin>();
                EngineHost.Pause(true);
                EngineHost.RunFrames(1);
                Assert.Equal(LangLibrary.GetText("Notify.Quest"), notifications.Scheduled.Single(n => n.Key == "Notify.Quest").Text);
                LocalNotification daily = notifications.Scheduled.Single(n => n.Key == "Notify.Daily");
                Assert.Equal(LangLibrary.GetText("Notify.Daily"), daily.Text);
                DateTime local = daily.DateUtc.ToLocalTime();
                // The daily reminder falls at 21:00 local time, at most one day ahead.
                Assert.Equal(21, local.Hour);
                Assert.InRange(local - DateTime.Now, TimeSpan.Zero, TimeSpan.FromDays(1));
                // This reminder's key is "brokersboard", while its text comes from
                // Notify.BrokersFull.
                Assert.Equal(LangLibrary.GetText("Notify.BrokersFull"), notifications.Scheduled.Single(n => n.Key == "brokersboard").Text);

                EngineHost.Pause(false);
                EngineHost.RunFrames(1);
                // Resuming clears every scheduled reminder, not only the three checked above.
                Assert.Empty(notifications.Scheduled);
                NoErrors();
            });
        }

        // The rules they rest on.

        // A save cut short falls back to the previous save (session_old.dat); with none sound, the main menu and a fresh session.
        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, false, true)]
        [InlineData(true, true, false)]
        public void CorruptSessionFallsBack(bool keepOld, bool corruptOld, bool continues)
        {
            // Cases: no old save gives the main menu; an intact old save resumes at turn 5; a cut
            // old save gives the main menu.
            var dir = NewDataPath();
            Run(SaveTwice, dir);
            string current = Path.Combine(dir, "session.dat"), old = Path.Combine(dir, "session_old.dat");
            Cut(current);
            if (!keepOld) File.Delete(old);
            if (corruptOld) Cut(old);
            if (continues) Run(ContinuesFromOldSave, dir);
            else Run(BackAtMainMenu, dir);
        }

        static void Cut(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            // Keeps the first half of the bytes, e.g. a 200-byte file becomes 100 bytes.
            File.WriteAllBytes(file, bytes.Take(bytes.Length / 2).ToArray());
        }

        /// <summary>
        /// The first pause saves turn 5, the resume lets a second pause save turn 6, and the turn-5
        /// save then becomes session_old.dat, which ContinuesFromOldSave expects.
        /// </summary>
        static void SaveTwice(string dataPath)
        {
            StartReignWithoutTutorials(dataPath);
            GameSession.Current.Turns = 5;
            EngineHost.Pause(true);
            EngineHost.Pause(false);
            GameSession.Current.Turns = 6;
            EngineHost.Pause(true);
        }

        static void ContinuesFromOldSave(string dataPath)
        {
            Start(dataPath);
            Assert.True(Shown("Gameplay/FractionsPanel"));
            Assert.Equal(5, GameSession.Current.Turns);
            NoErrors();
        }

        static void BackAtMainMenu(string dataPath)
        {
            Start(dataPath);
            Assert.True(Shown("MainMenu/MenuPage/Campaign"));
            Assert.False(Shown("Gameplay"));
            Assert.Equal(GameSession.States.MainMenu, GameSession.Current.State);
            // The turn and fee asserted here are those of a fresh session, proving nothing was
            // taken from the damaged files.
            Assert.Equal(1, GameSession.Current.Turns);
            Assert.Equal(-100000, GameSession.Current.Fee);
            NoErrors();
        }

        [Fact]
        public void ProfileSavedOnlyOnceLoaded()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                Player.RealPlayer.StarCoins = 321;
                Player.RealPlayer.IsQuestTutorial = false;
                Player.RealPlayer.SaveToFile();
                string file = Path.Combine(dataPath, "player.dat");
                byte[] saved = File.ReadAllBytes(file);

                // A profile not yet read from the file must not overwrite it with defaults.
                Player.RealPlayer = new Player();
                Player.RealPlayer.StarCoins = 5;
                Player.RealPlayer.SaveToFile(force: true);
                Assert.Equal(saved, File.ReadAllBytes(file));

                Player.RealPlayer = new Player();
                // Loading restores the values saved earlier, both the star coins and the quest
                // tutorial flag.
                Player.RealPlayer.LoadFromFile();
                Assert.Equal(321, Player.RealPlayer.StarCoins);
                Assert.False(Player.RealPlayer.IsQuestTutorial);
                NoErrors();
            });
        }

        class Catcher : IBackCatcher
        {
            public int Caught;
            public bool Ignores;
            /// <summary>
            /// When Ignores is set the getter returns null instead of an action; otherwise each
            /// read builds a new delegate that counts the call.
            /// </summary>
            public System.Action OnBackButtonPressed { get { return Ignores ? null : () => Caught++; } }
        }

        [Fact]
        public void BackKeyGoesToMostRecentCatcher()
        {
            Run(dataPath =>
            {
                EngineHost.Reset(dataPath);
                Catcher first = new Catcher(), second = new Catcher(), stranger = new Catcher();
                BackButtonHelper.Instance.Add(first);
                BackButtonHelper.Instance.Add(second);
                Back();
                // Back goes only to the most recently added catcher.
                Assert.Equal((0, 1), (first.Caught, second.Caught));

                // Freeing a catcher that was never added raises no error; adding first again puts
                // it on top.
                BackButtonHelper.Instance.Free(stranger);
                BackButtonHelper.Instance.Add(first);
                Back();
                Assert.Equal((1, 1), (first.Caught, second.Caught));

                first.Ignores = true;
                // A top catcher that returns no action still takes the Back, so the one below it
                // is not called.
                Back();
                Assert.Equal((1, 1), (first.Caught, second.Caught));

                BackButtonHelper.Instance.Free(first);
                // Once first is freed, second is on top again; stranger was never added and is
                // never called.
                Back();
                Assert.Equal((1, 2), (first.Caught, second.Caught));
                Assert.Equal(0, stranger.Caught);
                NoErrors();
            });
        }
    }
}
