/*
 * Drives the game through UI taps, timed waits and reads of texts, sprites and shown objects, and
 * writes session and faction state directly between those steps to force each turn-start event.
 * BeginReign, Hear and Next make up the common path: start a reign, answer a faction so the report
 * is up, set the trigger state, then tap Next so the turn start runs. A few tests call the
 * Gameplay.Instance checks directly, without the UI. Session and Profile read the shared current
 * session and real player. SetRandom swaps the random source so rolls come out the same on every
 * run.
 */
using System.Linq;
using Alpha;
using UnityEngine;
using Xunit;
using static Tests.Launch;

namespace Tests
{
    // The turn engine's events: the state that triggers one is set while a report is up, then "Next" runs the turn start.
    public class EventsTests
    {
        /// <summary>
        /// A property, not a stored field, so each use reads whatever GameSession.Current is at
        /// that moment rather than a session captured earlier.
        /// </summary>
        static GameSession Session => GameSession.Current;
        static Player Profile => Player.RealPlayer;

        // Every roll of chance succeeds.
        class CertainRandom : System.Random
        {
            /// <summary>
            /// Only NextDouble is overridden. System.Random's Next overloads draw through the
            /// protected Sample method, so integer draws still come from the base generator.
            /// </summary>
            public override double NextDouble() => 0;
        }

        // Hands out the given draws of Next(n) in turn.
        class Draws : System.Random
        {
            /// <summary>
            /// Pending draws, consumed front first; once all are used, Dequeue throws
            /// InvalidOperationException, so code that draws more often than expected fails loudly.
            /// </summary>
            readonly System.Collections.Generic.Queue<int> _draws;
            public Draws(params int[] draws) { _draws = new System.Collections.Generic.Queue<int>(draws); }
            /// <summary>
            /// maxValue is ignored, so a queued draw is returned even if it lies outside
            /// 0..maxValue-1. NextDouble and the other overloads fall through to the base
            /// generator.
            /// </summary>
            public override int Next(int maxValue) => _draws.Dequeue();
        }

        // A new reign with every tutorial done and every guest met (no guest's dialog comes first).
        static void BeginReign(string dataPath)
        {
            Start(dataPath);
            // A fixed seed makes every later roll repeat from run to run; tests needing a
            // particular outcome replace it afterwards.
            SetRandom(new System.Random(9));
            Profile.SkipTutorial();
            // Guests are numbered 1 to 25 here; each is marked met on the player profile before
            // the campaign opens.
            for (int person = 1; person <= 25; person++)
                Profile.SetNpcUnlocked(person);
            // The waits throughout give each screen's transition time to finish before the next
            // tap or read.
            Tap("Campaign");
            Wait(3);
        }

        // Hears a faction and gives an answer: the turn's report is up.
        static void Hear(string faction, string answer = "NoButton")
        {
            Tap(faction);
            Wait(4);
            // The answer is the name of a button under the Question object; callers pass
            // "NoButton" by default or "YesButton".
            Tap("Question/" + answer);
            Wait(4);
        }

        // "Next" on the report: the next turn starts (a splash shown then is up from 1 s to 3 s after).
        static void Next(float seconds = 4)
        {
            // Callers that must read a splash pass 1.5 s to land inside its 1–3 s window, then
            // Wait(3) more, for 4.5 s in all, to get past it.
            Tap("ContinueButton");
            Wait(seconds);
        }

        /// <summary>
        /// Copies the six factions' reputations, in the order of the Factions indexer, into a new
        /// array, so a snapshot taken before an action can be compared element by element with one
        /// taken after.
        /// </summary>
        static int[] Reputations() => Enumerable.Range(0, 6).Select(i => Session.Factions[i].Reputation).ToArray();

        static void AssertGameOver(string ending)
        {
            // The ending's name must match both the art sprite and the localized "Ending." text.
            Assert.Equal(ending, Sprite("GameOver/Art"));
            Assert.Equal(LangLibrary.GetText("Ending." + ending), Text("GameOver/Text"));
        }

        [Fact]
        public void PassionGrantedRaisesEveryone()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Hear("Nobles");
                // Only the People's counter is raised, but the grant and the reset both reach all
                // six factions.
                Session.Factions.People.PopularPassion = 13;
                Next();
                // Taken after Next, when the passion question is up, so only the answer's own
                // change is measured.
                int[] before = Reputations();
                Tap("Popular passion/YesButton");
                Wait(4);
                Assert.Equal(before.Select(r => r + 1), Reputations());
                Assert.Equal(Enumerable.Repeat("+1", 6), Enumerable.Range(0, 6).Select(i => Text("Report/Table/" + i + "/Changes")));
                Assert.Equal(1, Profile.PopularPassionsAccepted);
                // Every faction's passion counter is back to 0, not just the one that triggered
                // the question.
                Assert.All(Enumerable.Range(0, 6), i => Assert.Equal(0, Session.Factions[i].PopularPassion));
                NoErrors();
            });
        }

        [Fact]
        public void PassionRefusedAngersEveryone()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Hear("Nobles");
                // Here the Sages trigger the question; a refusal costs each of the six factions 2.
                Session.Factions.Sages.PopularPassion = 13;
                Next();
                int[] before = Reputations();
                Tap("Popular passion/NoButton");
                Wait(4);
                Assert.Equal(before.Select(r => r - 2), Reputations());
                Assert.Equal(1, Profile.PopularPassionsDeclined);
                NoErrors();
            });
        }

        [Fact]
        public void RevolutionCountsDownToGameOver()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Hear("Nobles");
                // At reputation 1 the Clergy is red; the seeded roll makes it revolt, and a
                // revolt's countdown equals its reputation, so the panel shows 1 and the next turn
                // start ends the reign.
                Session.Factions.Clergy.Reputation = 1;
                Next();
                Assert.Equal(Disorder.Types.Revolution, Session.Factions.Clergy.ActiveDisorder.Type);
                Assert.Equal("1", Text("FractionsPanel/Clergy/Disorder"));
                Assert.Equal("Audio/BGM/MyMajesty_ThemeWarning", SoundManager.Instance.CurrentMusic);
                Hear("Army");
                // The countdown runs out at this turn start: the red-zone splash shows first, and
                // the game-over screen follows once it has gone.
                Next(1.5f);
                Assert.Equal("RedZoneClergy", Sprite("Splash/Icon"));
                Wait(3);
                AssertGameOver("RedZoneClergy");
                NoErrors();
            });
        }

        // A plot that ripens this turn.
        static void RipenPlot(string dataPath)
        {
            BeginReign(dataPath);
            Hear("Nobles");
            Faction clergy = Session.Factions.Clergy;
            // Reputation 3 keeps the Clergy red, and a plot with one turn left ripens at the
            // coming turn start.
            clergy.Reputation = 3;
            clergy.ActiveDisorder = new Disorder(Disorder.Types.Plot) { TurnsLeft = 1 };
            Next(1.5f);
            Assert.Equal(LangLibrary.GetText("Action.Plot"), Text("Splash/Header"));
            Assert.Equal("Delation", Sprite("Splash/Icon"));
            Wait(3);
            Assert.Equal(LangLibrary.GetText("Plot.Question"), Text("Question/Text"));
            // The Yes answer carries the jail mark, so accepting jails the plotters.
            Assert.True(Shown("Question/YesButton/Jail"));
        }

        [Fact]
        public void PlotJailsPlotters()
        {
            Run(dataPath =>
            {
                RipenPlot(dataPath);
                int[] before = Reputations();
                Tap("Question/YesButton");
                Wait(4);
                Faction clergy = Session.Factions.Clergy;
                Assert.Null(clergy.ActiveDisorder);
                // Jailing sets the Clergy to the fixed jailed reputation and counts one jail both
                // for the faction and for the player.
                Assert.Equal(GameConst.JAILED_REPUTATION, clergy.Reputation);
                Assert.Equal(new[] { 1, 1 }, new[] { clergy.JailedCounter, Profile.TotalJails });
                // The Clergy is index 0; each of the other five factions loses 1.
                Assert.Equal(before.Skip(1).Select(r => r - 1), Reputations().Skip(1));
                Next();
                // One turn start after jailing, the jail term reads 3, and the panel shows the
                // same number.
                Assert.Equal(3, clergy.Jailed);
                Assert.Equal("3", Text("FractionsPanel/Clergy/Disorder"));
                NoErrors();
            });
        }

        [Fact]
        public void PlotBribedInTheRedTurnsToRevolution()
        {
            Run(dataPath =>
            {
                RipenPlot(dataPath);
                int money = Session.Money;
                Tap("Question/NoButton");
                Wait(4);
                // Bribing lifts the Clergy to 6, out of the red; it is pushed back to 3 so that,
                // with the plot bribed, the next turn start turns it into a revolution.
                Assert.Equal(6, Session.Factions.Clergy.Reputation);
                Assert.Equal(1, Profile.TotalBribes);
                Session.Factions.Clergy.Reputation = 3;
                Next();
                Assert.Equal(Disorder.Types.Revolution, Session.Factions.Clergy.ActiveDisorder.Type);
                // The asserts expect the treasury to drop by 300,000 plus 100,000 between the
                // bribe and the end of the next turn start.
                Assert.Equal(money - 300000 - 100000, Session.Money);
                Assert.Equal(GameSession.States.Audience, Session.State);
                NoErrors();
            });
        }

        // The Clergy leaves jail a second time and sends an assassin, who strikes once the Clergy is in the red zone.
        static void SendAssassin(string dataPath, bool hireGuards)
        {
            BeginReign(dataPath);
            Hear("Nobles");
            // Two jails already counted and one turn left, so the jail ends at this turn start and
            // the twice-jailed faction sends an assassin.
            Session.Factions.Clergy.JailedCounter = 2;
            Session.Factions.Clergy.Jailed = 1;
            Next();
            Assert.Equal(Disorder.Types.Attempt, Session.Factions.Clergy.ActiveDisorder.Type);
            Assert.Equal("AttemptIcon", Sprite("FractionsPanel/Clergy/Status"));
            if (hireGuards)
            {
                // Guards cost 50 star coins, taken from the player profile, not from the reign's
                // treasury.
                int stars = Profile.StarCoins;
                Tap("BuySecurity");
                Wait(2);
                Tap("PurchaseButton");
                Wait(3);
                Assert.True(Session.SecurityBought);
                Assert.Equal(stars - 50, Profile.StarCoins);
            }
            Hear("Army");
            // The assassin strikes only once the Clergy is red, so it is set to 3 just before the
            // turn start.
            Session.Factions.Clergy.Reputation = 3;
            Next(1.5f);
            Assert.Equal(LangLibrary.GetText("Action.Attempt"), Text("Splash/Header"));
            Wait(3);
        }

        [Fact]
        public void AssassinKillsUnguardedKing()
        {
            Run(dataPath =>
            {
                SendAssassin(dataPath, false);
                AssertGameOver("Assassination");
                NoErrors();
            });
        }

        [Fact]
        public void GuardsStopAssassin()
        {
            Run(dataPath =>
            {
                SendAssassin(dataPath, true);
                Assert.False(Shown("GameOver"));
                // The guards are used up by stopping the assassin; the flag is cleared and one
                // kill is counted.
                Assert.False(Session.SecurityBought);
                Assert.Equal(1, Profile.SecurityKilled);
                Assert.Equal(4, Session.Turns);
                // The Clergy keeps a disorder after the failed attempt, but of another type.
                Assert.NotEqual(Disorder.Types.Attempt, Session.Factions.Clergy.ActiveDisorder.Type);
                Assert.True(Shown("CentralButton"));
                NoErrors();
            });
        }

        [Fact]
        public void WarIsDeclaredFoughtAndWon()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Hear("Nobles");
                // Turn 25 with the safe zone far below zero makes the war roll certain; the Army's
                // jail ends at the same turn start.
                Session.Turns = 25;
                Session.Disasters.War.SafeZone = -100; // the war's chance has risen past certainty
                Session.Factions.Army.Jailed = 1; // its jail ends as the war comes
                Next();
                Tap("War/OkButton");
                Wait(5);
                Assert.True(Session.Disasters.War.IsActive);
                // Declaring war leaves the Army at reputation 5.
                Assert.Equal(5, Session.Factions.Army.Reputation);
                // The Army's row (the last) turns into the war row; the others stay.
                Assert.True(Shown("Report/Table/WarMilitary"));
                Assert.Equal("People", Sprite("Report/Table/3/Icon"));
                Assert.False(Shown("Report/Table/5"));
                Next();
                Assert.Equal("Audio/BGM/MyMajesty_ThemeWar", SoundManager.Instance.CurrentMusic);
                Session.Save(); // read back a turn later, the war was not declared this turn
                var saved = new GameSession();
                Assert.True(Storage.Load(saved, GameSession.FILE_NAME));
                Assert.True(saved.Disasters.War.IsActive);
                Assert.NotEqual(Session.Turns, saved.Disasters.War.FirstTurn);
                Hear("Clergy");
                // At war the turn's fee is 100,000 plus 200,000, both charged.
                Assert.Equal(-100000 - 200000, Session.Fee);
                // 10 is the war cap, and reaching it at a turn start wins the war.
                Session.Factions.Army.Reputation = 10;
                int[] before = Reputations();
                Next();
                Assert.False(Session.Disasters.War.IsActive);
                Assert.Equal(1, Profile.WarsVictored);
                Tap("Victory/OkButton");
                Wait(4);
                // After victory, every faction but index 1 gains 1.
                Assert.Equal(new[] { 1, 0, 1, 1, 1, 1 }, Reputations().Zip(before, (a, b) => a - b));
                NoErrors();
            });
        }

        [Fact]
        public void WarLostEndsReign()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Hear("Nobles");
                // Both a lost war (Army at 0) and an empty treasury are set up; the defeat is
                // reported and the empty-treasury offer never shows.
                Session.Disasters.War.IsActive = true;
                Session.Factions.Army.Reputation = 0;
                Session.Money = 0;
                Next();
                Assert.Equal(1, Profile.WarsDefeated);
                Tap("Defeat/OkButton");
                Wait(3);
                AssertGameOver("WarLost");
                Assert.False(Shown("No gold")); // a lost war comes before an empty treasury
                NoErrors();
            });
        }

        // From turn 15 a cataclysm may strike; its chance has risen past certainty.
        static void StrikeCataclysm(string dataPath, int seed)
        {
            BeginReign(dataPath);
            Hear("Nobles");
            Session.Turns = 15;
            // The safe zone far below zero makes the strike certain from turn 15; Sages at 13
            // gives a gold reputation to cut.
            Session.Disasters.Cataclysm.SafeZone = -100;
            Session.Factions.Sages.Reputation = 13;
            SetRandom(new System.Random(seed)); // picks plague or wildfire
            Next();
            Assert.Equal(GameSession.States.Cataclysm, Session.State);
            Assert.True(Session.Disasters.Cataclysm.IsActive);
        }

        [Fact]
        public void PlagueStrikes()
        {
            Run(dataPath =>
            {
                StrikeCataclysm(dataPath, 3);
                // Parameter 1 is the plague; seed 1 gives 0, the wildfire.
                Assert.Equal(1, Session.Disasters.Cataclysm.Parameter);
                Assert.True(Shown("Clouds(Clone)"));
                int[] before = Reputations();
                Tap("Plague/OkButton");
                Wait(4);
                Assert.Equal(1, Profile.Plagues);
                // Every faction loses one; a gold reputation is first cut to 10.
                Assert.Equal(before.Select(r => System.Math.Min(r, 10) - 1), Reputations());
                Next();
                Assert.Equal("Audio/BGM/MyMajesty_ThemeDisaster", SoundManager.Instance.CurrentMusic);
                NoErrors();
            });
        }

        [Fact]
        public void WildfireStrikes()
        {
            Run(dataPath =>
            {
                StrikeCataclysm(dataPath, 1);
                Assert.Equal(0, Session.Disasters.Cataclysm.Parameter);
                Assert.True(Shown("Fire(Clone)"));
                Tap("Wildfire/OkButton");
                Wait(4);
                Assert.Equal(1, Profile.Wildfires);
                // After the wildfire the game returns to the report rather than starting a turn.
                Assert.Equal(GameSession.States.Report, Session.State);
                NoErrors();
            });
        }

        [Fact]
        public void AnswerThatOverpowersFactionEndsReign()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                // Elite at 19; the Yes answer to the Nobles raises it to the doubled maximum, and
                // an achievement popup and the answer's outcome must be closed before the verdict.
                Session.Factions.Elite.Reputation = 19;
                Hear("Nobles", "YesButton");
                Tap("NewAchievement/CloseButton"); // Adored
                Wait(2);
                Tap("AnswerResult/OkButton"); // this answer tells its outcome first
                // Seven seconds cover the faction's overpowering sequence and the game-over
                // screen.
                Wait(7);
                Assert.Equal(GameConst.REPUTATION_MAX_TWICE, Session.Factions.Elite.Reputation);
                AssertGameOver("OverpoweredElite");
                NoErrors();
            });
        }

        // The treasury is empty at the turn start: the player is offered gold for star coins.
        static void EmptyTreasury(string dataPath)
        {
            BeginReign(dataPath);
            Hear("Nobles");
            Session.Money = 0;
            Next();
            // The offer shows its gold bonus with dots as thousands separators.
            Assert.Equal("+1.000.000", Text("No gold/Art/Bonus"));
        }

        [Fact]
        public void StarCoinsBuyGold()
        {
            Run(dataPath =>
            {
                EmptyTreasury(dataPath);
                int stars = Profile.StarCoins;
                Tap("No gold/PurchaseButton");
                Wait(3);
                Assert.Equal(stars - 50, Profile.StarCoins);
                // The asserts expect a million gold less 100,000 once the audience begins.
                Assert.Equal(1000000 - 100000, Session.Money);
                Assert.Equal(GameSession.States.Audience, Session.State);
                NoErrors();
            });
        }

        [Fact]
        public void RefusingGoldEndsReign()
        {
            Run(dataPath =>
            {
                EmptyTreasury(dataPath);
                Tap("No gold/CloseButton");
                Wait(3);
                // Only the prefix of the art name is checked.
                Assert.StartsWith("NoMoney", Sprite("GameOver/Art"));
                NoErrors();
            });
        }

        [Fact]
        public void NewsOfAnEarlierAnswerArrives()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                // Seed 2 picks the seed-grain question, whose Yes answer queues exactly one
                // delayed result; Single throws if there are none or several.
                SetRandom(new System.Random(2)); // the People ask for seed grain (news follows for sure)
                Hear("People", "YesButton");
                AnswerResult news = Session.AnswerResults.Single();
                // Moving the turn count to one before the news is due makes the next turn start
                // deliver it.
                Session.Turns = news.InvokeTurn - 1; // the news is due at the next turn
                int people = Session.Factions.People.Reputation;
                Next();
                Assert.Equal(LangLibrary.GetText("AnswerResult.DelayedTitle"), Text("AnswerResult/Title"));
                // The news raises the People by 1 before its OK is tapped.
                Assert.Equal(people + 1, Session.Factions.People.Reputation);
                int turns = Session.Turns, money = Session.Money;
                Tap("AnswerResult/OkButton");
                Wait(4);
                Next();
                Assert.Empty(Session.AnswerResults);
                // After the news and Next, the queue is empty, the turn count stays the same and
                // the treasury has gained 250,000.
                Assert.Equal(new[] { turns, money + 250000 }, new[] { Session.Turns, Session.Money });
                NoErrors();
            });
        }

        // Turn-start countdowns: a plot or revolution ends at reputation 4, below that it counts on; a run-out attempt
        // is avoided; jail counts down; the Army's disorder waits out a war; a same-turn pass (after news) counts nothing.
        [Fact]
        public void DisordersCountDownAtTurnStart()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Factions f = Session.Factions;
                f.Clergy.Reputation = 4;
                f.Clergy.ActiveDisorder = new Disorder(Disorder.Types.Plot);
                f.People.Reputation = 4;
                f.People.ActiveDisorder = new Disorder(Disorder.Types.Revolution);
                f.Rascals.Reputation = 3;
                f.Rascals.ActiveDisorder = new Disorder(Disorder.Types.Revolution) { TurnsLeft = 3 };
                f.Elite.ActiveDisorder = new Disorder(Disorder.Types.Attempt) { TurnsLeft = 0 };
                f.Sages.Jailed = 2;
                Session.Disasters.War.IsActive = true;
                f.Army.Reputation = 2;
                f.Army.ActiveDisorder = new Disorder(Disorder.Types.Revolution) { TurnsLeft = 2 };
                // Called directly. Traced: the Clergy and People at 4 end their disorders, the
                // Elite's run-out attempt is avoided, the Rascals go from 3 to 2, the Sages' jail
                // from 2 to 1, and the Army at war stays at 2.
                Gameplay.Instance.UpdateDisorders();
                Assert.All(new[] { f.Clergy, f.People, f.Elite }, ended => Assert.Null(ended.ActiveDisorder));
                Assert.Equal(new[] { 1, 1 }, new[] { Profile.PlotsRemoved, Profile.AttemptsAvoided });
                Assert.Equal(new[] { 2, 1, 2 }, new[] { f.Rascals.ActiveDisorder.TurnsLeft, f.Sages.Jailed, f.Army.ActiveDisorder.TurnsLeft });
                // The true argument marks a same-turn pass; every countdown keeps its value.
                Gameplay.Instance.UpdateDisorders(true);
                Assert.Equal(new[] { 2, 1 }, new[] { f.Rascals.ActiveDisorder.TurnsLeft, f.Sages.Jailed });
                NoErrors();
            });
        }

        // New disorders: a red faction plots or revolts at even odds, a revolt in as many turns as its reputation (at least 1);
        // one jailed twice sends an assassin once out; a bribed plot becomes a revolution; the Army is left alone at war.
        [Fact]
        public void DisordersBreakOut()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Factions f = Session.Factions;
                f.Clergy.Reputation = 0;
                f.People.Reputation = 3;
                f.Sages.JailedCounter = 2;
                f.Sages.Jailed = 0;
                f.Elite.JailedCounter = 2;
                f.Elite.Jailed = 2;
                f.Rascals.ActiveDisorder = new Disorder(Disorder.Types.Plot) { DisorderHappened = true };
                Session.Disasters.War.IsActive = true;
                f.Army.Reputation = 2;
                // Two draws are queued; the asserts expect the Clergy to revolt and the People to
                // plot, so a change in the number or order of draws shows up below or as a throw
                // from the emptied queue.
                SetRandom(new Draws(1, 0));
                // CheckDisorders returns false here, though several disorders start.
                Assert.False(Gameplay.Instance.CheckDisorders());
                // The Clergy at 0 revolts in one turn, the floor of the countdown.
                Assert.Equal(1, f.Clergy.ActiveDisorder.TurnsLeft);
                Assert.Equal(Disorder.Types.Plot, f.People.ActiveDisorder.Type);
                Assert.Equal(GameConst.DISORDER_TURNS, f.People.ActiveDisorder.TurnsLeft);
                Assert.Equal(1, Session.RedFactionsCount);
                Assert.Equal(Disorder.Types.Attempt, f.Sages.ActiveDisorder.Type);
                // An assassin sent on release resets the jail count to 0.
                Assert.Equal(0, f.Sages.JailedCounter);
                // The Elite, still jailed with two turns left, gets no disorder.
                Assert.Null(f.Elite.ActiveDisorder);
                Assert.Equal(Disorder.Types.Revolution, f.Rascals.ActiveDisorder.Type);
                Assert.Null(f.Army.ActiveDisorder);
                NoErrors();
            });
        }

        // A faction grown too strong takes the crown at the turn start; that comes before a lost war or an empty treasury.
        [Fact]
        public void OverpoweredFactionComesBeforeWarAndTreasury()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Hear("Nobles");
                // The Sages are at the doubled maximum while a lost war and an empty treasury are
                // also set up.
                Session.Factions.Sages.Reputation = GameConst.REPUTATION_MAX_TWICE;
                Session.Disasters.War.IsActive = true;
                Session.Factions.Army.Reputation = 0;
                Session.Money = 0;
                // Eight seconds let the row blow up and the verdict appear.
                Next(8); // the faction's row blows up, then the verdict
                AssertGameOver("OverpoweredSages");
                Assert.False(Shown("Defeat") || Shown("No gold"));
                NoErrors();
            });
        }

        // At war the Army's reputation stops at 10; the war is won at 10 at a turn start (not 9), leaving a safe zone.
        [Fact]
        public void WarIsWonAtTen()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Session.Disasters.War.IsActive = true;
                Faction army = Session.Factions.Army;
                army.Reputation = 9;
                // At 9 the war goes on; CheckRandomEvents returns false when nothing happens.
                Assert.False(Gameplay.Instance.CheckRandomEvents());
                Assert.True(Session.Disasters.War.IsActive);
                // Writing 15 reads back 10 while the war lasts.
                army.Reputation = 15;
                Assert.Equal(10, army.Reputation);
                Assert.True(Gameplay.Instance.CheckRandomEvents());
                Assert.False(Session.Disasters.War.IsActive);
                // Winning resets the war's safe zone to the standard events safe zone.
                Assert.Equal(GameConst.EVENTS_SAFE_ZONE, Session.Disasters.War.SafeZone);
                NoErrors();
            });
        }

        // A cataclysm lasts 5 turn starts; then, though every roll would strike, none comes for 10 (its last included).
        [Fact]
        public void CataclysmPassesThenSafeZoneHolds()
        {
            Run(dataPath =>
            {
                BeginReign(dataPath);
                Session.Turns = 20;
                Session.Disasters.Cataclysm.IsActive = true;
                // Every chance roll now succeeds, so only the active cataclysm and the safe zone
                // hold strikes back.
                SetRandom(new CertainRandom());
                // Calls 1–5 find the cataclysm active and report nothing new; the safe zone counts
                // from the 5th call.
                for (int turn = 1; turn <= 5; turn++)
                {
                    Assert.True(Session.Disasters.Cataclysm.IsActive);
                    Assert.False(Gameplay.Instance.CheckRandomEvents());
                }
                // Calls 6–14 complete the ten calls without a strike (5th through 14th), so the
                // 15th call strikes again.
                for (int turn = 1; turn <= 9; turn++)
                    Assert.False(Gameplay.Instance.CheckRandomEvents());
                Assert.False(Session.Disasters.Cataclysm.IsActive);
                Assert.True(Gameplay.Instance.CheckRandomEvents());
                Assert.True(Session.Disasters.Cataclysm.IsActive);
                NoErrors();
            });
        }
    }
}
