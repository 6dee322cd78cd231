/*
 * Defines the game's fixed catalogue of quests as static Quest objects. Each quest pairs an Id,
 * reward, text key and target with two delegates: Preset prepares the shared
 * QuestManager.Instance, and Target writes its CurrentValue and calls CompleteQuest once the goal
 * is met. Most quests pass one RealPlayer counter to both Quest.StdPreset and Quest.StdTarget.
 * Faction quests instead recount reputations from GameSession.Current on every Target call. Target
 * compares against the manager's TargetValue, not the quest's, so that value must already match
 * the current quest when Target runs.
 */
using static Alpha.Player;
using SmartLocalization;
using UnityEngine;

public static class Quests {
    /// <summary>
    /// Progress is the number of factions with reputation above 10, counted only while Turns is 10
    /// or less; from turn 11 the count stays 0. For example, at turn 6 with reputations 12, 11, 14
    /// and 9 the count is 3, and with target 3 the quest completes.
    /// </summary>
    public static Quest FastGold = new Quest {
        Id          = 0,
        Reward      = 20,
        Key         = "Quest.FastGold",
        TargetValue = 3,
        Preset      = () => Quest.StdPreset(0),
        Target      = () => {
            // Reset before counting because Target recounts from scratch on every call; without it
            // the count would pile up across calls.
            QuestManager.Instance.CurrentValue = 0;
            if (GameSession.Current.Turns <= 10)
                GameSession.Current.Factions.ForEach(f => {
                    if (f.Reputation > 10) QuestManager.Instance.CurrentValue++;
                });
            // Uses >= so that more qualifying factions than needed still complete the quest.
            if (QuestManager.Instance.CurrentValue >= QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        },
    };

    /// <summary>
    /// Counter quest: Preset and Target both receive the same RealPlayer counter, here
    /// WarsVictored. RealPlayer comes from the static import of Alpha.Player.
    /// </summary>
    public static Quest Winner = new Quest {
        Id          = 1,
        Reward      = 30,
        Key         = "Quest.Winner",
        TargetValue = 5,
        Preset      = () => { Quest.StdPreset(RealPlayer.WarsVictored); },
        Target      = () => { Quest.StdTarget(RealPlayer.WarsVictored); },
    };
    /// <summary>
    /// Audience quests read RealPlayer's total audience count for one faction; this one needs 50
    /// for People, and the five after it need 30 each.
    /// </summary>
    public static Quest PeopleAudience50 = new Quest {
        Id          = 2,
        Reward      = 30,
        Key         = "Quest.PeopleAudience50",
        TargetValue = 50,
        Preset      = () => { Quest.StdPreset(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.People)); },
        Target      = () => { Quest.StdTarget(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.People)); },
    };

    public static Quest EliteAudience30 = new Quest {
        Id          = 3,
        Reward      = 20,
        Key         = "Quest.EliteAudience30",
        TargetValue = 30,
        Preset      = () => { Quest.StdPreset(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Elite)); },
        Target      = () => { Quest.StdTarget(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Elite)); },
    };

    public static Quest ClergyAudience30 = new Quest {
        Id          = 4,
        Reward      = 20,
        Key         = "Quest.ClergyAudience30",
        TargetValue = 30,
        Preset      = () => { Quest.StdPreset(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Clergy)); },
        Target      = () => { Quest.StdTarget(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Clergy)); },
    };

    public static Quest ArmyAudience30 = new Quest {
        Id          = 5,
        Reward      = 20,
        Key         = "Quest.ArmyAudience30",
        TargetValue = 30,
        Preset      = () => { Quest.StdPreset(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Army)); },
        Target      = () => { Quest.StdTarget(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Army)); },
    };

    public static Quest SagesAudience30 = new Quest {
        Id          = 6,
        Reward      = 20,
        Key         = "Quest.SagesAudience30",
        TargetValue = 30,
        Preset      = () => { Quest.StdPreset(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Sages)); },
        Target      = () => { Quest.StdTarget(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Sages)); },
    };

    public static Quest RascalsAudience30 = new Quest {
        Id          = 7,
        Reward      = 20,
        Key         = "Quest.RascalsAudience30",
        TargetValue = 30,
        Preset      = () => { Quest.StdPreset(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Rascals)); },
        Target      = () => { Quest.StdTarget(RealPlayer.GetTotalAudienceCount(GameSession.Current.Factions.Rascals)); },
    };

    /// <summary>
    /// Counts factions whose reputation is exactly 4. The pre-increment with == fires CompleteQuest
    /// at the moment the count reaches the target, and the return stops counting, so CurrentValue
    /// stays equal to the target.
    /// </summary>
    public static Quest NearMiss = new Quest {
        Id          = 8,
        Reward      = 20,
        Key         = "Quest.NearMiss",
        TargetValue = 3,
        Preset      = () => Quest.StdPreset(0),
        Target      = () => {
            QuestManager.Instance.CurrentValue = 0;
            for (var i = 0; i < GameSession.Current.Factions.Length; i++)
                if (GameSession.Current.Factions[i].Reputation == 4) {
                    if (++QuestManager.Instance.CurrentValue == QuestManager.Instance.TargetValue) {
                        QuestManager.Instance.CompleteQuest();
                        return;
                    }
                }
        }
    };

    /// <summary>
    /// Mirror of FastGold: it counts factions at reputation 3 or below, again only while Turns is
    /// 10 or less.
    /// </summary>
    public static Quest FastFail = new Quest {
        Id          = 9,
        Reward      = 20,
        Key         = "Quest.FastFail",
        TargetValue = 3,
        Preset      = () => Quest.StdPreset(0),
        Target      = () => {
            QuestManager.Instance.CurrentValue = 0;
            if (GameSession.Current.Turns <= 10)
                GameSession.Current.Factions.ForEach(f => {
                    if (f.Reputation <= 3) QuestManager.Instance.CurrentValue++;
                });
            if (QuestManager.Instance.CurrentValue >= QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        }
    };

    /// <summary>
    /// Progress is the highest amount by which any faction's reputation exceeds 10, floored at 0 by
    /// the reset start value. Completion needs a faction at exactly 10 + TargetValue, which is 19.
    /// For example, with reputations 14 and 19 the first faction sets progress to 4, and the second
    /// completes the quest and sets it to 9.
    /// </summary>
    public static Quest NinthGold = new Quest {
        Id          = 10,
        Reward      = 20,
        Key         = "Quest.NinthGold",
        TargetValue = 9,
        Preset      = () => Quest.StdPreset(0),
        Target      = () => {
            QuestManager.Instance.CurrentValue = 0;
            GameSession.Current.Factions.ForEach(
                f => {
                    // This is an exact match only: a faction at 21 takes the else branch and
                    // raises CurrentValue to 11 without completing. CompleteQuest runs once for
                    // each faction sitting at 19.
                    if (f.Reputation == 10 + QuestManager.Instance.TargetValue) {
                        QuestManager.Instance.CompleteQuest();
                        // Set after CompleteQuest so progress reads full. Later factions below 19
                        // cannot lower it, because the else branch keeps the maximum.
                        QuestManager.Instance.CurrentValue = QuestManager.Instance.TargetValue;
                    } else {
                        QuestManager.Instance.CurrentValue = Mathf.Max(QuestManager.Instance.CurrentValue,
                                                                       f.Reputation - 10);
                    }
                });
        }
    };

    /// <summary>
    /// Shares its Key with GoldRush and GoldenGod. All three track GoldCrossGained and differ only
    /// in TargetValue (20, 30, 50) and Reward.
    /// </summary>
    public static Quest UpTwoGold = new Quest {
        Id          = 11,
        Reward      = 20,
        Key         = "Quest.GoldRush",
        TargetValue = 20,
        Preset      = () => Quest.StdPreset(RealPlayer.GoldCrossGained),
        Target      = () => Quest.StdTarget(RealPlayer.GoldCrossGained),
    };

    /// <summary>
    /// Tracks TotalMoneyIncome against 5,000,000. Billionaire uses the same Key and counter with
    /// 10,000,000.
    /// </summary>
    public static Quest Millionaire = new Quest {
        Id          = 12,
        Reward      = 20,
        Key         = "Quest.Millionare",
        TargetValue = 5000000,
        Preset      = () => Quest.StdPreset(RealPlayer.TotalMoneyIncome),
        Target      = () => Quest.StdTarget(RealPlayer.TotalMoneyIncome),
    };

    public static Quest Billionaire = new Quest {
        Id          = 13,
        Reward      = 30,
        Key         = "Quest.Millionare",
        TargetValue = 10000000,
        Preset      = () => Quest.StdPreset(RealPlayer.TotalMoneyIncome),
        Target      = () => Quest.StdTarget(RealPlayer.TotalMoneyIncome),
    };

    /// <summary>
    /// Preset is given 0 while Target is given the live turn count, so progress follows
    /// GameSession.Current.Turns directly. Immortal shares this Key with a target of 90.
    /// </summary>
    public static Quest LongLife = new Quest {
        Id          = 14,
        Reward      = 30,
        Key         = "Quest.LongLife",
        TargetValue = 50,
        Preset      = () => Quest.StdPreset(0),
        Target      = () => Quest.StdTarget(GameSession.Current.Turns),
    };

    public static Quest Immortal = new Quest {
        Id          = 15,
        Reward      = 40,
        Key         = "Quest.LongLife",
        TargetValue = 90,
        Preset      = () => Quest.StdPreset(0),
        Target      = () => Quest.StdTarget(GameSession.Current.Turns),
    };

    /// <summary>
    /// Counter quests that follow the Winner pattern, in turn with TotalBribes, TotalJails,
    /// YesAnswers and NoAnswers.
    /// </summary>
    public static Quest Jobster = new Quest {
        Id          = 16,
        Reward      = 30,
        Key         = "Quest.Jobster",
        TargetValue = 15,
        Preset      = () => Quest.StdPreset(RealPlayer.TotalBribes),
        Target      = () => Quest.StdTarget(RealPlayer.TotalBribes),
    };

    public static Quest Oppressor = new Quest {
        Id          = 17,
        Reward      = 30,
        Key         = "Quest.Oppressor",
        TargetValue = 10,
        Preset      = () => Quest.StdPreset(RealPlayer.TotalJails),
        Target      = () => Quest.StdTarget(RealPlayer.TotalJails),
    };

    public static Quest SayYes = new Quest {
        Id          = 18,
        Reward      = 20,
        Key         = "Quest.SayYes",
        TargetValue = 50,
        Preset      = () => Quest.StdPreset(RealPlayer.YesAnswers),
        Target      = () => Quest.StdTarget(RealPlayer.YesAnswers),
    };

    public static Quest SayNo = new Quest {
        Id          = 19,
        Reward      = 20,
        Key         = "Quest.SayNo",
        TargetValue = 50,
        Preset      = () => Quest.StdPreset(RealPlayer.NoAnswers),
        Target      = () => Quest.StdTarget(RealPlayer.NoAnswers),
    };

    /// <summary>
    /// Progress is how far People reputation sits above 10, and the quest completes at 10 +
    /// TargetValue. For example, reputation 13 shows 3, 15 completes, and 7 shows 0. The five
    /// ForThe quests after it repeat this for one faction each.
    /// </summary>
    public static Quest ForThePeople = new Quest {
        Id          = 20,
        Reward      = 20,
        Key         = "Quest.ForThePeople",
        TargetValue = 5,
        Preset      = () => Quest.StdPreset(0),
        Target = () => {
            // Mathf.Max keeps progress from going negative when reputation is below 10.
            QuestManager.Instance.CurrentValue =
                Mathf.Max(0, GameSession.Current.Factions.People.Reputation - 10);
            // Compares the raw reputation against 10 + TargetValue, so the test matches the offset
            // used for progress above.
            if (GameSession.Current.Factions.People.Reputation >= 10 + QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        }
    };
    public static Quest ForTheElite = new Quest {
        Id          = 21,
        Reward      = 20,
        Key         = "Quest.ForTheElite",
        TargetValue = 5,
        Preset      = () => Quest.StdPreset(0),
        Target = () => {
            QuestManager.Instance.CurrentValue =
                Mathf.Max(0, GameSession.Current.Factions.Elite.Reputation - 10);
            if (GameSession.Current.Factions.Elite.Reputation >= 10 + QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        }
    };
    public static Quest ForTheSages = new Quest {
        Id          = 22,
        Reward      = 20,
        Key         = "Quest.ForTheSages",
        TargetValue = 5,
        Preset      = () => Quest.StdPreset(0),
        Target = () => {
            QuestManager.Instance.CurrentValue =
                Mathf.Max(0, GameSession.Current.Factions.Sages.Reputation - 10);
            if (GameSession.Current.Factions.Sages.Reputation >= 10 + QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        }
    };
    public static Quest ForTheArmy = new Quest {
        Id          = 23,
        Reward      = 20,
        Key         = "Quest.ForTheArmy",
        TargetValue = 5,
        Preset      = () => Quest.StdPreset(0),
        Target = () => {
            QuestManager.Instance.CurrentValue =
                Mathf.Max(0, GameSession.Current.Factions.Army.Reputation - 10);
            if (GameSession.Current.Factions.Army.Reputation >= 10 + QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        }
    };
    public static Quest ForTheClergy = new Quest {
        Id          = 24,
        Reward      = 20,
        Key         = "Quest.ForTheClergy",
        TargetValue = 5,
        Preset      = () => Quest.StdPreset(0),
        Target = () => {
            QuestManager.Instance.CurrentValue =
                Mathf.Max(0, GameSession.Current.Factions.Clergy.Reputation - 10);
            if (GameSession.Current.Factions.Clergy.Reputation >= 10 + QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        }
    };
    public static Quest ForTheRascals = new Quest {
        Id          = 25,
        Reward      = 20,
        Key         = "Quest.ForTheRascals",
        TargetValue = 5,
        Preset      = () => Quest.StdPreset(0),
        Target = () => {
            QuestManager.Instance.CurrentValue =
                Mathf.Max(0, GameSession.Current.Factions.Rascals.Reputation - 10);
            if (GameSession.Current.Factions.Rascals.Reputation >= 10 + QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        }
    };

    public static Quest GoldRush = new Quest {
        Id          = 26,
        Reward      = 30,
        Key         = "Quest.GoldRush",
        TargetValue = 30,
        Preset      = () => Quest.StdPreset(RealPlayer.GoldCrossGained),
        Target      = () => Quest.StdTarget(RealPlayer.GoldCrossGained),
    };

    public static Quest GoldenGod = new Quest {
        Id          = 27,
        Reward      = 40,
        Key         = "Quest.GoldRush",
        TargetValue = 50,
        Preset      = () => Quest.StdPreset(RealPlayer.GoldCrossGained),
        Target      = () => Quest.StdTarget(RealPlayer.GoldCrossGained),
    };

    /// <summary>
    /// Like FastFail but with no turn limit and a target of 4: it completes once four or more
    /// factions sit at reputation 3 or below.
    /// </summary>
    public static Quest RedZone = new Quest {
        Id          = 28,
        Reward      = 20,
        Key         = "Quest.RedZone",
        TargetValue = 4,
        Preset      = () => Quest.StdPreset(0),
        Target = () => {
            QuestManager.Instance.CurrentValue = 0;
            GameSession.Current.Factions.ForEach(f => {
                if (f.Reputation <= 3) QuestManager.Instance.CurrentValue++;
            });
            if (QuestManager.Instance.CurrentValue >= QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        }
    };

    /// <summary>
    /// Only jails gained while Turns is 10 or less can advance this quest. After that, every call
    /// sets CurrentValue back to StartingValue and skips StdTarget.
    /// </summary>
    public static Quest FastJailed = new Quest {
        Id          = 29,
        Reward      = 30,
        Key         = "Quest.FastJailed",
        TargetValue = 2,
        Preset      = () => Quest.StdPreset(RealPlayer.TotalJails),
        Target = () => {
            if (GameSession.Current.Turns > 10)
                QuestManager.Instance.CurrentValue = QuestManager.Instance.StartingValue;
            else
                Quest.StdTarget(RealPlayer.TotalJails);
        }
    };

    /// <summary>
    /// Counts factions with reputation above 10, with no turn limit, and completes at 3.
    /// </summary>
    public static Quest HalfLove = new Quest {
        Id          = 30,
        Reward      = 20,
        Key         = "Quest.HalfLove",
        TargetValue = 3,
        Preset = () => {
            // Sets up the manager by hand instead of through StdPreset: progress starts at 0, and
            // the manager's TargetValue is copied from the current quest so the Target body
            // compares against 3.
            QuestManager.Instance.StartingValue = 0;
            QuestManager.Instance.TargetValue   = QuestManager.Instance.CurrentQuest.TargetValue;
        },
        Target = () => {
            QuestManager.Instance.CurrentValue = 0;
            GameSession.Current.Factions.ForEach(f => {
                if (f.Reputation > 10) QuestManager.Instance.CurrentValue++;
            });
            if (QuestManager.Instance.CurrentValue >= QuestManager.Instance.TargetValue)
                QuestManager.Instance.CompleteQuest();
        }
    };

    /// <summary>
    /// Untouchable and UntouchableQueen share a Key and the AttemptsAvoided counter, needing 5 and
    /// 10.
    /// </summary>
    public static Quest Untouchable = new Quest {
        Id          = 31,
        Reward      = 30,
        Key         = "Quest.Untochable",
        TargetValue = 5,
        Preset      = () => Quest.StdPreset(RealPlayer.AttemptsAvoided),
        Target      = () => Quest.StdTarget(RealPlayer.AttemptsAvoided)
    };

    public static Quest UntouchableQueen = new Quest {
        Id          = 32,
        Reward      = 50,
        Key         = "Quest.Untochable",
        TargetValue = 10,
        Preset      = () => Quest.StdPreset(RealPlayer.AttemptsAvoided),
        Target      = () => Quest.StdTarget(RealPlayer.AttemptsAvoided)
    };
    /// <summary>
    /// Follows the counter pattern with SecurityKilled. Passion, Survivor, Plagues and Wildfire
    /// below do the same with their own counters.
    /// </summary>
    public static Quest Secure = new Quest {
        Id          = 33,
        Reward      = 40,
        Key         = "Quest.Secure",
        TargetValue = 10,
        Preset      = () => Quest.StdPreset(RealPlayer.SecurityKilled),
        Target      = () => Quest.StdTarget(RealPlayer.SecurityKilled)
    };
    
    public static Quest Passion = new Quest {
        Id          = 34,
        Reward      = 30,
        Key         = "Quest.Passion",
        TargetValue = 10,
        Preset      = () => Quest.StdPreset(RealPlayer.PopularPassions),
        Target      = () => Quest.StdTarget(RealPlayer.PopularPassions)
    };
    
    /// <summary>
    /// The only quest in this catalogue with OneSession set; Survivor tracks the same Catastrophes
    /// counter without it.
    /// </summary>
    public static Quest OneTimeSurvivor = new Quest {
        Id          = 35,
        Reward      = 30,
        Key         = "Quest.OneTimeSurvivor",
        TargetValue = 3,
        OneSession =  true,
        Preset      = () => Quest.StdPreset(RealPlayer.Catastrophes),
        Target      = () => Quest.StdTarget(RealPlayer.Catastrophes)
    };
    public static Quest Survivor = new Quest {
        Id          = 36,
        Reward      = 50,
        Key         = "Quest.Survivor",
        TargetValue = 5,
        Preset      = () => Quest.StdPreset(RealPlayer.Catastrophes),
        Target      = () => Quest.StdTarget(RealPlayer.Catastrophes)
    };
    public static Quest Plagues = new Quest {
        Id          = 37,
        Reward      = 60,
        Key         = "Quest.Plagues",
        TargetValue = 4,
        Preset      = () => Quest.StdPreset(RealPlayer.Plagues),
        Target      = () => Quest.StdTarget(RealPlayer.Plagues)
    };
    public static Quest Wildfire = new Quest {
        Id          = 38,
        Reward      = 60,
        Key         = "Quest.Wildfires",
        TargetValue = 4,
        Preset      = () => Quest.StdPreset(RealPlayer.Wildfires),
        Target      = () => Quest.StdTarget(RealPlayer.Wildfires)
    };

    /// <summary>
    /// Holds every quest, each at the index equal to its Id (0 to 38). Static fields initialize in
    /// text order, so this array must stay after the quests it lists, or it would hold nulls.
    /// </summary>
    public static Quest[] All = {
        FastGold, Winner, PeopleAudience50, EliteAudience30, ClergyAudience30, ArmyAudience30,
        SagesAudience30, RascalsAudience30, NearMiss, FastFail, NinthGold, UpTwoGold, Millionaire, Billionaire, LongLife, Immortal, Jobster,
        Oppressor, SayYes, SayNo, ForThePeople, ForTheElite, ForTheSages, ForTheArmy, ForTheClergy, ForTheRascals,
        GoldRush, GoldenGod, RedZone, FastJailed, HalfLove, Untouchable, UntouchableQueen, Secure, Passion, OneTimeSurvivor, Survivor, Plagues, Wildfire
    };
        
}
