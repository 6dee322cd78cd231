using System.Collections.Generic;
using System.Linq;
using Alpha;
using TouchScript;
using UnityEngine;
using Xunit;
using static Tests.Launch;

namespace Tests
{
    // The audience, the petition, the consul, the report and the turn, and the rules they rest on.
    public class AudienceTests
    {

        /// <summary>
        /// Only an object carrying a Dialog counts, so a panel or button of the same name does not
        /// make this true.
        /// </summary>
        static bool DialogOpen(string name) => EngineHost.AllObjects.Any(o => o.name == name && o.GetComponent<Dialog>() != null);

        static Factions Factions => GameSession.Current.Factions;

        /// <summary>
        /// Sorted, so the comparisons don't depend on the order the faction keeps its questions in.
        /// </summary>
        static int[] Ids(IEnumerable<Question> questions) => questions.Select(q => q.Id).OrderBy(id => id).ToArray();

        // A button of the dialog in front (dialogs are named after their title).
        static void TapDialog(string button)
        {
            // Only buttons whose parent carries a Dialog count, and Any stops at the first one the
            // tap takes, so at most one is tapped.
            Assert.True(Host.Game.FindAll(button).Where(o => o.transform.parent.GetComponent<Dialog>() != null).Any(Finger.Tap), "no dialog takes " + button);
            EngineHost.RunFrames(1);
        }

        // A new reign with every tutorial done, as a returning player's profile holds it. Help.Random is seeded so that
        // the hidden star and the chance of a follow-up fall the same way each run.
        static void StartReign(string dataPath)
        {
            Start(dataPath);
            Player.RealPlayer.SkipTutorial();
            SetRandom(new System.Random(1));
            Tap("Campaign");
            Wait(3);
        }

        // The faction's other questions were asked earlier in the reign: it asks this one.
        static void Ask(Faction faction, int questionId)
        {
            var questions = faction.Questions;
            // With a single question left, the draw that the tap triggers lands on it whatever the
            // generator gives.
            questions.Clear();
            questions.Add(DataBase.Instance.Questions.First(q => q.Id == questionId));
            Tap(faction.Name);
            // Four seconds carry past the splash (still up 1.5 s after the tap) to the petition.
            Wait(4);
        }

        // The player taps the tutor on, step by step, until he leaves.
        static void HearTutor()
        {
            // At most 40 steps of 0.5 s, so a tutor who never leaves fails the assert below
            // instead of hanging the run.
            for (int i = 0; i < 40 && Shown("Tutor"); i++)
            {
                Wait(0.5f);
                // A tap is sent only while TouchManager takes input; otherwise the step just
                // waits.
                if (TouchManager.Instance.enabled) Host.Game.Touch("Man", Finger.Tap);
            }
            Assert.False(Shown("Tutor"));
        }

        static void Answer(string button)
        {
            Tap("Question/" + button);
            Wait(4);
        }

        static void Next()
        {
            Tap("ContinueButton");
            Wait(4);
        }

        static void UseConsul()
        {
            Tap("CentralButton");
            Wait(1);
            TapDialog("YesButton");
            Wait(2);
        }

        [Fact]
        public void TappingFactionReceivesIt()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                string[] cards = Host.Game.FindAll("FractionsPanel").Single().GetComponentsInChildren<FactionButton>().Select(b => b.name).ToArray();
                // This is the card and report-table order; Factions[i], the consul hints and
                // answer deltas index otherwise (Clergy 0, People 2, Sages 4).
                Assert.Equal(new[] { "Nobles", "Clergy", "Sages", "People", "Rascals", "Army" }, cards);

                Tap("Sages");
                Wait(1.5f);
                Assert.Equal(GameSession.States.Splash, GameSession.Current.State);
                Assert.Equal("Sages", Text("Splash/Header"));
                Assert.False(Shown("FractionsPanel"));
                NoErrors();
            });
        }

        // Holding the hint turns every card's title into its reputation crosses (gold ones above 10).
        [Fact]
        public void HoldingHintShowsReputations()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Factions.Elite.Reputation = 12;
                Host.Game.Touch("RepHint", Finger.Press);
                Wait(1);
                foreach (FactionButton card in Host.Game.FindAll("FractionsPanel").Single().GetComponentsInChildren<FactionButton>())
                {
                    KSprite[] crosses = card.GetComponentsInChildren<KSprite>().Where(x => x.name == "x").ToArray();
                    // One cross per point up to 10; reputation above 10 shows as gold crosses
                    // instead.
                    Assert.Equal(System.Math.Min(card.Faction.Reputation, 10), crosses.Length);
                    // The Nobles' 12 gives 12 - 10 = 2 gold crosses; the others stay at or below
                    // 10.
                    Assert.Equal(card.Faction == Factions.Elite ? 2 : 0, crosses.Count(x => x.Color == Palette.DarkGold));
                    Assert.False(card.Label.gameObject.activeInHierarchy);
                }

                Host.Game.Touch("RepHint", Finger.Release);
                Wait(1);
                Assert.Equal("Nobles", Text("Nobles/TitleBack/Label"));
                Assert.False(Shown("RepRoot"));
                NoErrors();
            });
        }

        [Fact]
        public void PetitionFollowsSplash()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Clergy, 1001);
                Assert.Equal(GameSession.States.Question, GameSession.Current.State);
                Assert.Equal("Clergy", Text("Question/Title"));
                Assert.Equal(LangLibrary.GetText("Question.1001"), Text("Question/Text"));
                Assert.Equal("Yes\nCost: 200.000", Text("Question/YesButton/Label"));
                // Six advisers at the start of a reign; UseConsul leaves 5.
                Assert.Equal("6", Text("CentralButton/StatusBack/StatusText")); // the consul is at hand
                // Hearing a faction counts one audience with it.
                Assert.Equal(1, Player.RealPlayer.GetAudienceCount(Factions.Clergy));
                NoErrors();
            });
        }

        // A cost and a profit; reputations move by the answer's deltas. With this seed the star sits behind
        // the No of the second petition.
        [Fact]
        public void AnswerMovesMoneyAndReputations()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Clergy, 1001);
                Answer("YesButton");
                // 100 000 for the turn plus the 200 000 cost shown on the Yes button.
                Assert.Equal(-100000 - 200000, GameSession.Current.Fee);
                // Every faction starts at 7; Clergy (index 0) +2 gives 9, People (index 2) +1
                // gives 8.
                Assert.Equal(new[] { 9, 7, 8, 7, 7, 7 }, Enumerable.Range(0, 6).Select(i => Factions[i].Reputation).ToArray());
                // A reign starts with 100 star coins; no star sat behind this Yes.
                Assert.Equal(100, Player.RealPlayer.StarCoins);
                Next();

                Ask(Factions.People, 1021);
                Assert.Equal("No\nProfit: 100.000", Text("Question/NoButton/Label"));
                Answer("NoButton");
                // Next reset the fee to -100 000 for the new turn; the 100 000 profit brings it to
                // 0.
                Assert.Equal(0, GameSession.Current.Fee);
                Assert.Equal(8 - 2, Factions.People.Reputation);
                Assert.Equal(7 + 1, Factions.Elite.Reputation);
                // 100 + 1 for the hidden star behind this No.
                Assert.Equal(101, Player.RealPlayer.StarCoins);
                NoErrors();
            });
        }

        // Torquemada's first visit unlocks him for the gallery and gives 3 star coins.
        [Fact]
        public void FirstMeetingUnlocksGuest()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Clergy, 1149);
                Wait(2);
                Assert.True(DialogOpen("NpcDialog"));
                Assert.Equal("Torquemada", Text("NpcDialog/TitleBack/Title"));
                Assert.Equal("+3", Text("NpcDialog/Crystals/Count"));
                // 100 star coins to start plus the 3 shown as "+3".
                Assert.Equal(103, Player.RealPlayer.StarCoins);
                // The icon's sprite name is the guest's number, the one GetNpcUnlocked takes
                // below.
                Assert.Equal("16", Host.Game.FindAll("Question/Icon").Single().GetComponent<KSprite>().SpriteName);
                TapDialog("OkButton");
                Wait(1);
                Assert.True(Player.RealPlayer.GetNpcUnlocked(16));
                Assert.False(DialogOpen("NpcDialog"));
                NoErrors();
            });
        }

        // 1012's Yes changes nobody's favour and always leads to 1013, asked at once.
        [Fact]
        public void FollowUpAskedAtOnce()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Army, 1012);
                Tap("Question/YesButton");
                // Six seconds: the follow-up's splash and petition come straight after the answer,
                // with no report between.
                Wait(6);
                Assert.Equal(GameSession.States.Question, GameSession.Current.State);
                Assert.Equal(LangLibrary.GetText("Question.1013"), Text("Question/Text"));
                // Asked at once, the follow-up is not left planned for a later turn.
                Assert.Equal(0, GameSession.Current.PlannedQuestionId);
                // Still the first turn: the follow-up does not start a new one.
                Assert.Equal(1, GameSession.Current.Turns);
                NoErrors();
            });
        }

        // 1043's Yes moves the Sages, so its follow-up 1044 (drawn at 50%: this seed draws it) waits for the next turn.
        [Fact]
        public void FollowUpAfterReportComesNextTurn()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Sages, 1043);
                Answer("YesButton");
                Assert.Equal(GameSession.States.Report, GameSession.Current.State);
                // The follow-up is kept planned across the report until the next turn start asks
                // it.
                Assert.Equal(1044, GameSession.Current.PlannedQuestionId);
                Next();
                // Two more seconds for the planned petition's splash to pass after the turn start.
                Wait(2);
                Assert.Equal(2, GameSession.Current.Turns);
                Assert.Equal(LangLibrary.GetText("Question.1044"), Text("Question/Text"));
                NoErrors();
            });
        }

        // The adviser shows the gains of each answer and spares the faction the loss.
        [Fact]
        public void ConsulShowsGainsAndSparesLoss()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Clergy, 1001);
                UseConsul();
                Assert.Equal(5, Player.RealPlayer.Consul);
                Assert.Equal(1, Player.RealPlayer.ConsulUsed);
                Assert.Equal("+2", Text("YesButton/ConsulHint/0/RepBack/Text")); // Clergy
                Assert.Equal("+1", Text("YesButton/ConsulHint/2/RepBack/Text")); // People
                Assert.Equal("+1", Text("NoButton/ConsulHint/4/RepBack/Text")); // Sages; not the Clergy's -2
                Assert.True(Shown("NoButton/Star")); // the hidden star is shown too
                // The star was shown by the consul, so saving now credits it (100 → 101) and
                // stores the petition with its coin spent.
                GameSession.Current.Save(); // a save while it shows pays it out, and the saved petition holds it no more
                Assert.Equal(101, Player.RealPlayer.StarCoins);
                var saved = new GameSession();
                Assert.True(Storage.Load(saved, GameSession.FILE_NAME));
                // 0 in "Coin" means the saved petition no longer holds a star to pay out.
                Assert.Equal((byte)0, saved.StateValues["Coin"].Value);

                Answer("NoButton"); // -2 Clergy, +1 Sages
                // Clergy stays at its starting 7: the consul left out the -2 for this answer.
                Assert.Equal(7, Factions.Clergy.Reputation);
                Assert.Equal(8, Factions.Sages.Reputation);
                Assert.Equal(101, Player.RealPlayer.StarCoins); // paid once
                // the petition itself keeps its loss for the next time it is asked
                Assert.Equal(new[] { -2, 0, 0, 0, 1, 0 }, DataBase.Instance.Questions.First(q => q.Id == 1001).Negative.Reputation);
                NoErrors();
            });
        }

        // In the first reign, after the question and report tutorials, the answers wait for the adviser.
        [Fact]
        public void ConsulTutorialUnlocksAnswers()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Player.RealPlayer.IsConsulTutorial = true;
                Ask(Factions.Clergy, 1001);
                Assert.Equal(LangLibrary.GetText("Tutorial.Consul"), Text("Tutor/Cloud/Text"));
                HearTutor(); // then his hand points at the adviser
                Assert.True(Shown("Hand"));
                // Before the adviser is used, tapping an answer leaves the petition up.
                Tap("Question/YesButton");
                Wait(1);
                Assert.Equal(GameSession.States.Question, GameSession.Current.State);

                UseConsul();
                Assert.False(Player.RealPlayer.IsConsulTutorial);
                Assert.True(Shown("YesButton/ConsulHint"));
                Assert.Equal(LangLibrary.GetText("Tutorial.ConsulYay"), Text("Tutor/Cloud/Text"));
                HearTutor();
                Answer("YesButton");
                Assert.Equal(GameSession.States.Report, GameSession.Current.State);
                NoErrors();
            });
        }

        // With no adviser left, 100 star coins buy 10, and the first is offered at once.
        [Fact]
        public void StarCoinsBuyConsuls()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                // With no adviser left, the central button opens the shop instead of the "Ask an
                // adviser?" dialog.
                Player.RealPlayer.Consul = 0;
                Ask(Factions.Clergy, 1001);
                Tap("CentralButton");
                Wait(1);
                Assert.True(DialogOpen("Advisers"));
                Assert.Equal("100", Text("PurchaseButton/Label"));
                TapDialog("PurchaseButton");
                Wait(1);
                // The pack costs all 100 coins a reign starts with.
                Assert.Equal(0, Player.RealPlayer.StarCoins);
                Assert.Equal(10, Player.RealPlayer.Consul);
                // Dialogs are named after their title, so this is the adviser offer coming back
                // right after the purchase.
                Assert.True(DialogOpen("Ask an adviser?"));
                NoErrors();
            });
        }

        // The report shows the fee and each change; Next opens the next audience, where the faction heard waits.
        [Fact]
        public void ReportThenNextTurn()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Clergy, 1001);
                Answer("YesButton");
                Assert.Equal("Report", Text("Report/Title"));
                // Money is shown with a dot between thousands: -300 000 reads "-300.000".
                Assert.Equal("-300.000", Text("Header/TitleBack/Fee"));
                string[] changes = Enumerable.Range(0, 6).Select(i => Text("Table/" + i + "/Changes")).ToArray();
                Assert.Equal(new[] { "0", "+2", "0", "+1", "0", "0" }, changes); // Nobles, Clergy, Sages, People, Rascals, Army

                Next();
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                // A faction heard this turn shows a timer, and tapping it leaves the audience as
                // it was.
                Assert.Equal("Timer", Host.Game.FindAll("Clergy/Icon").Single().GetComponent<KSprite>().SpriteName);
                Tap("Clergy");
                Wait(1);
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                NoErrors();
            });
        }

        [Fact]
        public void HoldingReportRowShowsName()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Clergy, 1001);
                Answer("YesButton");
                Host.Game.Touch("Table/3", Finger.Press);
                Wait(1);
                // Row 3 of the report is the People, in card order.
                Assert.Equal("People", Text("Table/3/Name"));
                Assert.False(Shown("Table/3/XPanel"));
                Host.Game.Touch("Table/3", Finger.Release);
                Wait(1);
                Assert.False(Shown("Table/3/Name"));
                Assert.True(Shown("Table/3/XPanel"));
                NoErrors();
            });
        }

        [Fact]
        public void HintButtonExplainsReputation()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Clergy, 1001);
                Answer("YesButton");
                Tap("HintButton");
                Wait(1);
                string cloud = string.Join("|", Host.Game.FindAll("Header/Cloud").Single().GetComponentsInChildren<TextLabel>().Select(t => t.Text));
                for (int i = 1; i <= 4; i++)
                    Assert.Contains(LangLibrary.GetText("Tutorial.RepHint" + i).Split('{')[0], cloud);
                // The value of one gold cross, as in the fee below.
                Assert.Contains("X = 20.000", cloud);
                Tap("Header/Cloud");
                Wait(1);
                Assert.False(Shown("Header/Cloud"));
                NoErrors();
            });
        }

        // The fee: 100 000 a turn, the answer's cost, +20 000 for each gold cross above 10, -30 000 for each
        // jailed faction; the next turn adds it to the treasury and counts the jail down.
        [Fact]
        public void NextTurnPaysFee()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Factions.Elite.Reputation = 12;
                Factions.People.Jailed = 2;
                Ask(Factions.Clergy, 1001);
                Answer("YesButton");
                // 100 000 for the turn, 200 000 for the Yes, +2 × 20 000 for the Nobles' two gold
                // crosses, -30 000 for the jailed People: -290 000.
                Assert.Equal(-100000 - 200000 + 40000 - 30000, GameSession.Current.Fee);
                Assert.Equal("-290.000", Text("Header/TitleBack/Fee"));
                Next();
                Assert.Equal(2, GameSession.Current.Turns);
                // A reign starts with 1 500 000; the turn start adds the -290 000 fee.
                Assert.Equal(1500000 - 290000, GameSession.Current.Money);
                // The new turn's fee begins at the 100 000 a turn costs.
                Assert.Equal(-100000, GameSession.Current.Fee);
                Assert.Equal("1.210.000", Text("Money/Text"));
                // Jail counts down by one at each turn start: 2 → 1.
                Assert.Equal(1, Factions.People.Jailed);
                // After the first turn start every faction's popular passion stands at 1.
                Assert.All(Enumerable.Range(0, 6), i => Assert.Equal(1, Factions[i].PopularPassion));
                NoErrors();
            });
        }

        // In the midst of a turn, the market opens over the report, and closing it leaves the report as it was.
        [Fact]
        public void StarCoinCounterOpensMarket()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Clergy, 1001);
                Answer("YesButton");
                Tap("Coins/Icon");
                Wait(1);
                Assert.True(Shown("BlackMarketDialog"));
                Tap("BlackMarketDialog/Back/CloseButton");
                Wait(1);
                Assert.False(Shown("BlackMarketDialog"));
                Assert.Equal(GameSession.States.Report, GameSession.Current.State);
                Next();
                Assert.Equal(2, GameSession.Current.Turns);
                NoErrors();
            });
        }

        // From a petition, the exit dialog's green button (labelled "No") plays on; its red one ("Yes") ends the reign.
        [Fact]
        public void BackKeyOrMenuEndsReign()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Ask(Factions.Clergy, 1001);
                Back();
                Wait(1);
                Assert.Equal("No", Text("ExitGameDialog/YesButton/Label"));
                // The dialog's YesButton is the green one labelled "No": it closes the dialog and
                // play goes on.
                TapDialog("YesButton");
                Wait(1);
                Assert.False(DialogOpen("ExitGameDialog"));
                Assert.Equal(GameSession.States.Question, GameSession.Current.State);

                Tap("MenuButton");
                Wait(1);
                // Tapping the switch mutes sound effects at once, before the dialog is closed.
                Tap("ExitGameDialog/Highlight/AudioControl/SFX"); // its sound switch
                Assert.True(SoundManager.Instance.MuteSfx);
                TapDialog("NoButton");
                Wait(3);
                Assert.Equal(GameSession.States.Result, GameSession.Current.State);
                Assert.False(Shown("Question"));
                NoErrors();
            });
        }

        // A faction asks only its own common, open questions, none twice until all are asked, even after a relaunch.
        [Fact]
        public void FactionsAskTheirOwnQuestions()
        {
            // Both runs share one data path, so the second starts from what the first left on
            // disk.
            var dir = NewDataPath();
            Run(AskOnceAndPause, dir);
            Run(AskedQuestionLeftOutAfterRelaunch, dir);
        }

        static void AskOnceAndPause(string dataPath)
        {
            StartReign(dataPath);
            // Every question in the database, across all factions.
            Assert.Equal(26, DataBase.Instance.Questions.Count);
            Assert.Equal(new[] { 1001, 1048, 1149 }, Ids(Factions.Clergy.Questions));
            Assert.Equal(new[] { 1011, 1012, 1338 }, Ids(Factions.Army.Questions)); // not the hidden 1013 nor the plot 1902
            Assert.Equal(new[] { 1902 }, Ids(Factions.Army.PlotQuestions));

            Tap("Clergy");
            Wait(4);
            // Exactly one question is removed after the first audience: the one now shown.
            int asked = GameSession.Current.RemovedQuestions.Single();
            Assert.Equal(LangLibrary.GetText("Question." + asked), Text("Question/Text"));
            Assert.Equal(2, Factions.Clergy.Questions.Count);
            Assert.DoesNotContain(asked, Ids(Factions.Clergy.Questions));
            // The reign is paused with the petition up; the relaunch below finds it there with
            // that question still left out.
            EngineHost.Pause(true);
        }

        static void AskedQuestionLeftOutAfterRelaunch(string dataPath)
        {
            Start(dataPath);
            Wait(4);
            Assert.Equal(GameSession.States.Question, GameSession.Current.State);
            Assert.Equal(2, Factions.Clergy.Questions.Count);
            // Once the list is emptied, Questions holds all three again.
            Factions.Clergy.Questions.Clear(); // all asked: the faction asks them all again
            Assert.Equal(new[] { 1001, 1048, 1149 }, Ids(Factions.Clergy.Questions));
            NoErrors();
        }

        // Every draw falls on the last choice.
        class LastDraw : System.Random
        {
            /// <summary>
            /// Only this overload is fixed; draws through the other overloads still come from the
            /// base generator.
            /// </summary>
            public override int Next(int minValue, int maxValue) => maxValue - 1;
        }

        // A faction's draw reaches the last of its questions, and of its plot questions, while others remain.
        [Fact]
        public void DrawReachesLastQuestion()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                SetRandom(new LastDraw());
                Question last = Factions.Clergy.Questions.Last();
                Tap("Clergy");
                Wait(4);
                Assert.Equal(LangLibrary.GetText(last.Text), Text("Question/Text"));
                Factions.Army.PlotQuestions.Add(Factions.Clergy.PlotQuestions[0]);
                // 1901 is the Clergy's first plot question, now after 1902 in the Army's list, so
                // the last draw picks it.
                Assert.Equal(1901, QuestionControl.GetFactionPlotQuestion(Factions.Army).Id);
                NoErrors();
            });
        }

        // The central button hidden, then shown with the type it had, flips back in.
        [Fact]
        public void CentralButtonShownAgainAfterHide()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                CentralButton button = Gameplay.Instance.CentralButton;
                button.Hide();
                Wait(1);
                button.Show(CentralButton.Types.Stuff);
                Wait(2);
                // A scale of 1 means the flip back in has finished.
                Assert.Equal(1, button.transform.localScale.x);
                Assert.Equal("BrokerButton", Sprite("CentralButton"));
                NoErrors();
            });
        }

        // Reputation stays within 0..20; a jailed faction's doesn't move.
        [Fact]
        public void ReputationBounds()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Factions.Clergy.Reputation = 25;
                Assert.Equal(20, Factions.Clergy.Reputation);
                Factions.Clergy.Reputation = -3;
                Assert.Equal(0, Factions.Clergy.Reputation);

                Factions.People.Jailed = 2;
                Factions.People.Reputation = 9;
                Assert.Equal(7, Factions.People.Reputation);
            });
        }

        // The Alpha action system through a KSprite: a move, then a fade, then a call, over frames of 1/60 s.
        [Fact]
        public void SpriteRunsActionSequence()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                var sprite = new GameObject("Probe").AddComponent<KSprite>();
                sprite.Load("Atlases/Gameplay/Gameplay", "X");
                sprite.transform.position = new Vector3(10, 20, 0);
                sprite.Color = Color.white;
                int calls = 0;
                sprite.RunAction(new ActionSequence(
                    new ActionPositionBy(new Vector3(100, -50, 0), 0.5f),
                    new ActionOpacityTo(0, 0.5f),
                    new ActionCallFunc(target => calls++)));

                // 15 frames at 1/60 s is 0.25 s, half the move: x 10 + 50 = 60, y 20 - 25 = -5.
                EngineHost.RunFrames(15);
                Assert.Equal(60, sprite.transform.position.x, 1);
                Assert.Equal(-5, sprite.transform.position.y, 1);
                // The fade waits for the move to end, so opacity is untouched yet.
                Assert.Equal(1, sprite.Color.a, 3);
                EngineHost.RunFrames(15);
                // After 0.5 s the move has ended exactly at (10 + 100, 20 - 50).
                Assert.Equal(new Vector3(110, -30, 0), sprite.transform.position);
                EngineHost.RunFrames(15);
                // Halfway through the fade; the KSprite's colour and its sprite's colour move
                // together.
                Assert.Equal(0.5f, sprite.Color.a, 2);
                Assert.Equal(0.5f, sprite.Sprite.color.a, 2);
                Assert.Equal(0, calls);
                // The rest of the fade and one frame more: opacity reaches 0 and the call has run.
                EngineHost.RunFrames(16);
                Assert.Equal(0, sprite.Color.a);
                Assert.Equal(1, calls);
                EngineHost.RunFrames(30);
                // The sequence ends after the call: it runs only once and nothing moves
                // afterwards.
                Assert.Equal(1, calls);
                Assert.Equal(new Vector3(110, -30, 0), sprite.transform.position);
                NoErrors();
            });
        }
    }
}
