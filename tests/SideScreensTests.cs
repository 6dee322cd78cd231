/*
 * End-to-end xUnit tests that drive the game through the Tests.Launch host (Start, Tap, Wait,
 * Text, Sprite, Shown, Back) and check the quest panel, hired guards, the castle, the guest
 * gallery and the brokers against UI text, player fields and session state. Every fact runs its
 * steps inside Run with a data path. The relaunch facts make two Run calls on one NewDataPath: the
 * first ends by pausing the engine, and the second starts again from that path to check what was
 * kept. The helpers skip tutorials, seed Help.Random with SEED and, for quests, seed Unity's
 * Random with 11 before the campaign opens, so the petitions and the first quest are repeatable.
 */
using System;
using System.Linq;
using Alpha;
using UnityEngine;
using Xunit;
using static Tests.Launch;

namespace Tests
{
    // The side screens: hiring guards, the castle, the gallery of famous guests, the brokers, the quests.
    public class SideScreensTests
    {
        /// <summary>
        /// Fed to SetRandom in StartProfile; another value changes the Help.Random draws, so
        /// PlayTurn could meet a different petition.
        /// </summary>
        const int SEED = 2;

        // A new reign with every tutorial already done, as a returning player's profile holds it.
        static void StartReign(string dataPath)
        {
            StartProfile(dataPath);
            Tap("Campaign");
            // Lets the campaign finish opening before callers tap or read anything on its screens.
            Wait(3);
        }

        // A faction asks one of its petitions drawn with Help.Random: a fixed draw makes the nobles ask a plain one
        // (not 1033, whose answer shows a story that the turn would have to close first).
        static void StartProfile(string dataPath)
        {
            Start(dataPath);
            // Seeded after Start and before the campaign is tapped, so the draws made once the
            // reign begins follow SEED.
            SetRandom(new System.Random(SEED));
            Player.RealPlayer.SkipTutorial();
        }

        // One audience: the faction's petition answered Yes, then the report.
        static void PlayTurn(string faction)
        {
            Tap(faction);
            Wait(4);
            Tap("YesButton");
            Wait(4);
            Tap("ContinueButton");
            // Callers assert right after this, so the report must be closed and its effects
            // settled by the last wait.
            Wait(4);
        }

        static bool Flick(string nameOrPath, Vector2 vector)
        {
            // Returns the bool from Host.Game.Touch, which the gallery test asserts on: true while
            // the target can be touched, false once the gallery has closed.
            return Host.Game.Touch(nameOrPath, target => TouchScript.Finger.Flick(target, vector));
        }

        // Quests.All[18] is SayYes ("Say Yes 50 times", 20 star coins): Unity's Random seeded 11 draws it first.
        static void StartReignWithQuestSayYes(string dataPath)
        {
            StartProfile(dataPath);
            // Seeded before the campaign opens so the quest drawn when the reign starts comes from
            // this state; the Assert.Same below stops the quest tests from running on any other
            // quest.
            UnityEngine.Random.InitState(11);
            Tap("Campaign");
            Wait(3);
            Assert.Same(Quests.SayYes, QuestManager.Instance.CurrentQuest);
        }

        [Fact]
        public void CheckCurrentQuest()
        {
            Run(dataPath =>
            {
                StartReignWithQuestSayYes(dataPath);
                // Set after SkipTutorial so that this first opening of the panel plays the quest
                // tutorial.
                Player.RealPlayer.IsQuestTutorial = true;
                // The panel starts closed; only the button, a pan or a finished quest opens it.
                Assert.False(Shown("QuestControl/Back"));
                Tap("QuestButton");
                Wait(2);
                // The first opening: the tutor explains quests, then asks to allow reminders.
                foreach (string key in new[] { "Quests", "Notification" })
                {
                    Assert.Equal(LangLibrary.GetText("Tutorial." + key), Text("Tutor/Cloud/Text"));
                    Tap("Man");
                    Wait(2);
                }
                Assert.Equal("Say Yes 50 times.", Text("QuestControl/Back/Panel/Text"));
                Assert.Equal("0 / 50", Text("Panel/Progress"));
                Assert.Equal("+20", Text("RewardIcon/Reward"));
                Assert.Equal("tokensBundle1", Sprite("Panel/RewardIcon"));
                // A fresh quest lasts QuestManager.QUEST_TIME; a timer reading 23:59 means just
                // under a day is left.
                Assert.StartsWith("23:59:", Text("Panel/Timer"));

                Tap("QuestControl/Back");
                Wait(2);
                Assert.False(Shown("QuestControl/Back"), "a tap on the open panel closes it");
                Tap("QuestButton");
                Wait(2);
                Back();
                Wait(2);
                Assert.False(Shown("QuestControl/Back"), "the back key closes it");

                // The panel is also dragged in from the right edge, and back out.
                Assert.True(Host.Game.Touch("QuestButton", target => TouchScript.Finger.Pan(target, new Vector2(-200, 0))));
                Wait(2);
                Assert.True(Shown("QuestControl/Back"));
                Assert.True(Host.Game.Touch("QuestControl/Back", target => TouchScript.Finger.Pan(target, new Vector2(200, 0))));
                Wait(2);
                Assert.False(Shown("QuestControl/Back"));
                // Opening and closing the panel, in any of the three ways, leaves the session in
                // the audience.
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                NoErrors();
            });
        }

        [Fact]
        public void CompleteQuestAndCollectReward()
        {
            Run(dataPath =>
            {
                StartReignWithQuestSayYes(dataPath);
                // 49 Yes said since the quest came: the next one completes it.
                Player.RealPlayer.YesAnswers = 49;
                Tap("Nobles");
                Wait(4);
                Tap("YesButton");
                Wait(4);
                // Read after Yes and before Continue, because the 20 star coins are paid when the
                // report closes.
                int stars = Player.RealPlayer.StarCoins;
                Tap("ContinueButton");
                Wait(2);
                Assert.Equal(stars + 20, Player.RealPlayer.StarCoins);
                Assert.True(Shown("QuestControl/Back"), "the panel opens by itself");
                Assert.Equal("Done!", Text("Stamp/text"));
                Assert.Equal("50 / 50", Text("Panel/Progress"));

                // The stamped panel closes by itself after a few seconds and the quest is cleared.
                Wait(6);
                Assert.False(Shown("QuestControl/Back"));
                Assert.Null(QuestManager.Instance.CurrentQuest);
                // Clearing the quest pays nothing more: the coins stay at the first +20.
                Assert.Equal(stars + 20, Player.RealPlayer.StarCoins);
                Tap("QuestButton");
                Wait(2);
                Assert.Equal("A new quest will come soon.", Text("Panel/Text"));
                // After a completed quest the next one waits QuestManager.WAIT_TIME; a timer
                // starting 7:59 means just under eight hours are left.
                Assert.StartsWith("7:59:", Text("Panel/Timer"));
                NoErrors();
            });
        }

        static void Resume()
        {
            // Pauses for one frame and resumes for two, as when the app goes to the background and
            // comes back; the tests use it to make the quest manager look at NextQuestTime again.
            EngineHost.Pause(true);
            EngineHost.RunFrames(1);
            EngineHost.Pause(false);
            EngineHost.RunFrames(2);
        }

        static void AssertAbout(DateTime expected, DateTime actual)
        {
            // Allows 5 seconds either way, since the clock moves while frames run between setting
            // and reading a time.
            Assert.InRange(actual, expected.AddSeconds(-5), expected.AddSeconds(5));
        }

        [Fact]
        public void NewQuestOnlyOnceItsTimeHasCome()
        {
            Run(dataPath =>
            {
                StartReignWithQuestSayYes(dataPath);
                Player player = Player.RealPlayer;
                // A new quest sets the next one due QUEST_TIME from now, so resuming at once keeps
                // SayYes and shows no panel.
                AssertAbout(player.SafeUtcNow + QuestManager.QUEST_TIME, player.NextQuestTime);
                Resume();
                Assert.Same(Quests.SayYes, QuestManager.Instance.CurrentQuest);
                Assert.False(Shown("QuestControl/Back"));

                // A day later the player comes back: another quest, shown at once.
                player.NextQuestTime = player.SafeUtcNow.AddMinutes(-1);
                Resume();
                Quest quest = QuestManager.Instance.CurrentQuest;
                Assert.NotSame(Quests.SayYes, quest);
                AssertAbout(player.SafeUtcNow + QuestManager.QUEST_TIME, player.NextQuestTime);
                // The panel text is the quest's localized key formatted with its money-formatted
                // target value.
                Assert.Equal(string.Format(LangLibrary.GetText(quest.Key), Help.FormatMoney(quest.TargetValue)), Text("QuestControl/Back/Panel/Text"));
                NoErrors();
            });
        }

        [Fact]
        public void QuestProgressSurvivesRelaunch()
        {
            // Both runs share this folder, so the second reads the data the first left behind.
            var dir = NewDataPath();
            Run(AnswerYesAndLeave, dir);
            Run(QuestKeptAfterRelaunch, dir);
        }

        static void AnswerYesAndLeave(string dataPath)
        {
            StartReignWithQuestSayYes(dataPath);
            PlayTurn("Nobles");
            // One Yes since the quest came raises the count from 0 to 1.
            Assert.Equal(1, QuestManager.Instance.CurrentValue);
            // Pausing ends the first run, after which the second run relaunches from the same
            // folder.
            EngineHost.Pause(true);
            NoErrors();
        }

        static void QuestKeptAfterRelaunch(string dataPath)
        {
            Start(dataPath);
            QuestManager manager = QuestManager.Instance;
            Assert.Same(Quests.SayYes, manager.CurrentQuest);
            // Starting value 0, current 1 and target 50 all come back after the relaunch, so the
            // panel reads 1 / 50.
            Assert.Equal(new[] { 0, 1, 50 }, new[] { manager.StartingValue, manager.CurrentValue, manager.TargetValue });
            Tap("QuestButton");
            Wait(2);
            Assert.Equal("1 / 50", Text("Panel/Progress"));
            NoErrors();
        }

        [Fact]
        public void QuestRewardPaidOnce()
        {
            var dir = NewDataPath();
            Run(CompleteTwice, dir);
            Run(CompletedQuestNotRestored, dir);
        }

        static void CompleteTwice(string dataPath)
        {
            StartReignWithQuestSayYes(dataPath);
            Player player = Player.RealPlayer;
            int stars = player.StarCoins;
            // Set above the target of 50, so the quest counts as done on the first check.
            player.YesAnswers = 60;
            QuestManager.Instance.CheckQuest();
            QuestManager.Instance.CompleteQuest();
            // The extra CompleteQuest and CheckQuest after the first check must not pay again: the
            // assert expects one reward of 20 only.
            QuestManager.Instance.CheckQuest();
            Assert.Equal(stars + 20, player.StarCoins);
            // Completion sets the next quest WAIT_TIME ahead rather than QUEST_TIME.
            AssertAbout(player.SafeUtcNow + QuestManager.WAIT_TIME, player.NextQuestTime);
            EngineHost.Pause(true);
            NoErrors();
        }

        static void CompletedQuestNotRestored(string dataPath)
        {
            Start(dataPath);
            Assert.Null(QuestManager.Instance.CurrentQuest);
            // After the relaunch no quest is restored and the wait runs on: at most a minute of
            // WAIT_TIME may have passed.
            Assert.InRange(QuestManager.Instance.TimeLeft, QuestManager.WAIT_TIME - TimeSpan.FromMinutes(1), QuestManager.WAIT_TIME);
            NoErrors();
        }

        [Fact]
        public void HireSecurityWithStarCoins()
        {
            var dir = NewDataPath();
            Run(HireSecurity, dir);
            Run(SecurityKeptAfterRelaunch, dir);
        }

        static void HireSecurity(string dataPath)
        {
            StartReign(dataPath);
            // The rascals were jailed twice, as a saved reign could hold: the next turn they plot an assassination.
            GameSession.Current.Factions.Rascals.JailedCounter = 2;
            PlayTurn("Nobles");
            // With the counter at 2, the turn ends with the rascals plotting an attempt, which
            // brings up the offer to hire guards.
            Assert.Equal(Disorder.Types.Attempt, GameSession.Current.Factions.Rascals.ActiveDisorder.Type);
            Assert.Equal("Hire guards", Text("BuySecurity/Label"));
            int stars = Player.RealPlayer.StarCoins;

            Tap("BuySecurity");
            Wait(1);
            // The guards cost 50 star coins, shown on the purchase button.
            Assert.Equal("50", Text("PurchaseButton/Label"));
            Tap("PurchaseButton");
            Wait(3);
            Assert.True(GameSession.Current.SecurityBought);
            Assert.Equal(stars - 50, Player.RealPlayer.StarCoins);
            Assert.Equal(1, Player.RealPlayer.SecurityHired);
            // While guards stand, the left turns icon shows the shield and the offer is hidden.
            Assert.Equal("SecurityShield", Sprite("Turns/Left"));
            Assert.False(Shown("BuySecurity"));
            EngineHost.Pause(true);
            NoErrors();
        }

        static void SecurityKeptAfterRelaunch(string dataPath)
        {
            Start(dataPath);
            // SecurityBought, the shield icon and the hidden offer all come back after the
            // relaunch from the same folder.
            Assert.True(GameSession.Current.SecurityBought);
            Assert.Equal("SecurityShield", Sprite("Turns/Left"));
            Assert.False(Shown("BuySecurity"), "no offer while the guards stand");
            NoErrors();
        }

        [Fact]
        public void SecurityNeedsFiftyStarCoins()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                GameSession.Current.Factions.Rascals.JailedCounter = 2;
                PlayTurn("Nobles");
                // Set after the turn so that at purchase time the player is one coin short of the
                // price of 50.
                Player.RealPlayer.StarCoins = 49;
                Tap("BuySecurity");
                Wait(1);
                Tap("PurchaseButton");
                Wait(2);
                Assert.True(Shown("BlackMarketDialog"), "too few star coins lead to the black market");
                Assert.False(GameSession.Current.SecurityBought);
                // A failed purchase changes nothing: coins stay at 49 and no guards are hired.
                Assert.Equal(49, Player.RealPlayer.StarCoins);
                Assert.Equal(0, Player.RealPlayer.SecurityHired);
                NoErrors();
            });
        }

        [Fact]
        public void CastleGrowsEveryFifthTurn()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                // The turn played next makes it turn 5, the first castle turn, so the reign moves
                // to the Statue state at level 1.
                GameSession.Current.Turns = 4;
                PlayTurn("Nobles");
                Assert.Equal(GameSession.States.Statue, GameSession.Current.State);
                Assert.Equal("1", Text("CounterBack/Level"));
                Assert.True(Shown("Castle(Clone)/Castle1"));
                Assert.False(Shown("Castle(Clone)/Castle2"));
                // Only the first castle part is shown, and the puff effect sits under it as its
                // child.
                Assert.True(Shown("Castle1/CastlePuff(Clone)"), "the new part goes up in a puff");
                Assert.Equal("Audio/BGM/MyMajesty_theme_Keep", SoundManager.Instance.CurrentMusic);
                Assert.Equal("AudienceButton", Sprite("CentralButton"));

                Tap("CastleScreen/Back");
                // The third AudioSource on the sound manager carries the castle shout that leaving
                // the castle screen plays.
                AudioSource voice = SoundManager.Instance.GetComponents<AudioSource>()[2];
                Assert.StartsWith("castle_shout (", voice.clip.name);
                Assert.True(voice.isPlaying);

                Tap("CentralButton");
                Wait(3);
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                // The central button, showing the audience sprite, leads back to the audience and
                // hides the castle.
                Assert.False(Shown("CastleScreen"));

                // From the fifth turn on, the statue button beside the central one shows the castle again.
                Tap("CastleButton");
                Wait(3);
                Assert.Equal(GameSession.States.Statue, GameSession.Current.State);
                // Reopening the castle shows the same level, since no turn has passed.
                Assert.Equal("1", Text("CounterBack/Level"));
                Back();
                Wait(3);
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                Assert.False(Shown("CastleScreen"));
                NoErrors();
            });
        }

        // Castle.LEVEL: a level each 5 turns up to 32 (turn 160), then each 10 up to 44; the castle shows every STEP turns.
        [Fact]
        public void CastleLevelFromTurns()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                // Each row holds turns, expected level and expected step: 159/5 gives 31; 160
                // gives 32 with step 10; 280 gives 32 + (280 - 160)/10 = 44.
                var rows = new[] { new[] { 159, 31, 5 }, new[] { 160, 32, 10 }, new[] { 280, 44, 10 } };
                foreach (int[] row in rows)
                {
                    GameSession.Current.Turns = row[0];
                    Assert.Equal(row[1], Castle.LEVEL);
                    Assert.Equal(row[2], Castle.STEP);
                }
            });
        }

        [Fact]
        public void BrowseGallery()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                // Unlocks one guest only, so the counter reads 1/24 and locked guests show ??? as
                // their name.
                Player.RealPlayer.SetNpcUnlocked(6);
                Tap("GalleryButton");
                Wait(3);
                Assert.Equal(GameSession.States.Gallery, GameSession.Current.State);
                Assert.Equal("Famous guests", Text("NpcGallery/Title"));
                Assert.Equal("1/24", Text("NpcGallery/Counter"));
                Assert.Equal(24, Host.Game.FindAll("NpcGallery/Content").Single().transform.childCount);
                Assert.Equal("Galileo", Text("Person6/Name"));
                Assert.Equal("???", Text("Person1/Name"));
                // Pages count from 0, read from which dot carries the GalleryDot sprite.
                Assert.Equal(0, ActivePage());

                Tap("RightArrow");
                Wait(1);
                Assert.Equal(1, ActivePage());
                // A flick to the left turns one page forward, the same as the right arrow.
                Assert.True(Flick("Gameplay", new Vector2(-300, 0)));
                Wait(1);
                Assert.Equal(2, ActivePage());
                // A flick to the right with a small vertical part still turns one page back.
                Assert.True(Flick("Gameplay", new Vector2(300, 20)));
                Wait(1);
                Assert.Equal(1, ActivePage());

                Back();
                Wait(3);
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                Assert.False(Shown("NpcGallery"));
                // After Back no flick target is left to touch, so Flick returns false.
                Assert.False(Flick("Gameplay", new Vector2(-300, 0)), "the flick leaves with the gallery");
                NoErrors();
            });
        }

        static int ActivePage()
        {
            // FindIndex gives the position of the highlighted dot, or -1 when no dot has the
            // GalleryDot sprite.
            return Host.Game.FindAll("NpcGallery/dot").FindIndex(dot => dot.GetComponent<tk2dBaseSprite>().SpriteName == "GalleryDot");
        }

        [Fact]
        public void ReadPersonBiography()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Player.RealPlayer.SetNpcUnlocked(6);
                int stars = Player.RealPlayer.StarCoins;
                Tap("GalleryButton");
                Wait(3);

                // Touched directly, without checking the result, since the locked icon opens
                // nothing.
                Host.Game.Touch("Person1/Icon", TouchScript.Finger.Tap);
                Wait(1);
                Assert.False(Shown("NpcDialog"), "a locked guest has no biography");

                Tap("Person6/Icon");
                Wait(2);
                Assert.Equal("Galileo", Text("NpcDialog/TitleBack/Title"));
                Assert.Equal("He watched the stars.", Text("NpcDialog/Text"));
                // The art sprite is named by the guest's number, here 6.
                Assert.Equal("6", Sprite("NpcDialog/Art"));
                Tap("NpcDialog/OkButton");
                Wait(2);
                Assert.False(Shown("NpcDialog"));
                // Reading a biography costs no star coins.
                Assert.Equal(stars, Player.RealPlayer.StarCoins);
                NoErrors();
            });
        }

        [Fact]
        public void RunBrokersBoard()
        {
            Run(dataPath =>
            {
                StartProfile(dataPath);
                // The brokers were last visited a day ago, as a saved profile holds it: their storage is full.
                Player.RealPlayer.BrokerLastUse = Player.RealPlayer.SafeUtcNow.AddDays(-1);
                Tap("Campaign");
                Wait(3);
                Assert.True(Shown("CentralButton/FullStorage"));
                Tap("CentralButton");
                Wait(3);
                Assert.Equal(GameSession.States.BrokersBoard, GameSession.Current.State);
                // Amounts show dots between thousands; CollectValue strips them before parsing.
                Assert.Equal("Income: 25 a second\nCapacity: 500.000", Text("BrokersBoard/TitleBack/Stats"));
                Assert.Equal("500.000", Text("CollectValue"));
                int money = GameSession.Current.Money;

                Tap("CollectButton");
                Wait(3);
                Assert.Equal(money + 500000, GameSession.Current.Money);
                // Collecting empties the pile; it may have refilled by up to ten seconds of income
                // during the waits.
                Assert.InRange(CollectValue(), 0, 25 * 10);
                Assert.False(Shown("CentralButton/FullStorage"));

                Tap("BrokersBoard/Art");
                Wait(3);
                // A tap on the art adds 25, one second of the first level's income.
                Assert.Equal(money + 500025, GameSession.Current.Money);

                Tap("UpgradeButton");
                Wait(1);
                Assert.Equal("Level 2", Text("BrokerUpgrade/Title"));
                // The upgrade offer shows the next level's income and capacity, 35 a second and
                // 700K.
                Assert.Equal("35\n700K", Text("BrokerUpgrade/Highlight/NewStats"));
                Tap("BrokerUpgrade/PurchaseButton");
                Wait(2);
                Assert.Equal(1, Player.RealPlayer.BrokerLevel);
                // The upgrade to level 2 costs 2.000.000, taken from the treasury.
                Assert.Equal(money + 500025 - 2000000, GameSession.Current.Money);
                // BrokerLevel counts from 0, so level 1 is shown as 2.
                Assert.Equal("2", Text("BrokersBoard/TitleBack/LevelBack/Level"));
                Assert.Equal("Income: 35 a second\nCapacity: 700.000", Text("BrokersBoard/TitleBack/Stats"));

                Back();
                Wait(3);
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                NoErrors();
            });
        }

        // Beyond the tenth level each level adds 50 a second, 200.000 of storage and 5.000.000 to the upgrade price.
        [Fact]
        public void BrokersLevelsAndFullStorage()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                // Each row holds level, income, capacity and upgrade price; level 12 is three
                // levels past 9: 200 + 3 × 50 = 350, 2.000.000 + 3 × 200.000 = 2.600.000,
                // 15.000.000 + 3 × 5.000.000 = 30.000.000.
                var rows = new[] { new[] { 0, 25, 500000, 2000000 }, new[] { 9, 200, 2000000, 15000000 }, new[] { 12, 350, 2600000, 30000000 } };
                foreach (int[] row in rows)
                {
                    BrokersBoard.Level level = BrokersBoard.GetLevel(row[0]);
                    Assert.Equal(new[] { row[1], row[2], row[3] }, new[] { level.Income, level.Capacity, level.Upgrade });
                }

                // 1.000 short of the 500.000 that the first level stores: full 40 seconds after the last collection.
                Player player = Player.RealPlayer;
                // BrokerIncome is the amount already piled up at BrokerLastUse; 1.000 more at 25 a
                // second takes 40 seconds.
                player.BrokerIncome = 499000;
                player.BrokerLastUse = player.SafeUtcNow.AddSeconds(-30);
                // After 30 seconds the pile is 499.750, below 500.000.
                Assert.False(BrokersBoard.IsFull);
                player.BrokerLastUse = player.SafeUtcNow.AddSeconds(-41);
                // After 41 seconds the pile is 500.025, at or over the capacity, so it counts as
                // full.
                Assert.True(BrokersBoard.IsFull);
                player.BrokerLevel = 1;
                // Level 1 stores 700.000, so the same pile is no longer full.
                Assert.False(BrokersBoard.IsFull, "a bigger storage is not full yet");
            });
        }

        static int CollectValue()
        {
            // Removes the thousands dots, so 500.000 parses as 500000.
            return int.Parse(Text("CollectValue").Replace(".", ""));
        }

        // The pile grows by the level's income each second since the last collection; an upgrade keeps what has piled up.
        [Fact]
        public void BrokersUpgradeNeedsMoneyAndKeepsIncome()
        {
            Run(dataPath =>
            {
                StartProfile(dataPath);
                Player player = Player.RealPlayer;
                player.BrokerIncome = 400000;
                // 400.000 piled plus 1000 seconds at 25 gives 425.000 when the board opens, up to
                // ten seconds of income more.
                player.BrokerLastUse = player.SafeUtcNow.AddSeconds(-1000);
                Tap("Campaign");
                Wait(3);
                // One short of the 2.000.000 upgrade price, so the purchase below must fail.
                GameSession.Current.Money = 1999999;
                Tap("CentralButton");
                Wait(3);
                Assert.InRange(CollectValue(), 425000, 425000 + 25 * 10);

                Tap("UpgradeButton");
                Wait(1);
                Tap("BrokerUpgrade/PurchaseButton");
                Wait(2);
                Assert.Equal("No gold", Text("modalCamera(Clone)/No gold/TitleBack/Title"));
                Assert.Equal(0, player.BrokerLevel);
                // The failed purchase leaves the level at 0 and the treasury untouched, showing
                // the No gold dialog instead.
                Assert.Equal(1999999, GameSession.Current.Money);
                Tap("No gold/CloseButton");
                Wait(2);

                // Back to the upgrade offer, with the price in the treasury.
                GameSession.Current.Money = 2000000;
                Tap("BrokerUpgrade/PurchaseButton");
                Wait(2);
                Assert.Equal(1, player.BrokerLevel);
                // Exactly the price in the treasury buys the level and leaves 0.
                Assert.Equal(0, GameSession.Current.Money);
                // The pile of about 425.000 moves into BrokerIncome at the upgrade and is kept,
                // not lost.
                Assert.InRange(player.BrokerIncome, 425000, 425000 + 25 * 10);
                // From now on it grows at level 2's 35 a second, so at most ten seconds of that is
                // added.
                Assert.InRange(CollectValue(), player.BrokerIncome, player.BrokerIncome + 35 * 10);
                NoErrors();
            });
        }
    }
}
