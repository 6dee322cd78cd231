/*
 * Hooks the game into application lifecycle events. On init it loads the player and applies their
 * language and sound settings, registers achievements and the longest-rule leaderboard with their
 * change handlers, starts the game-service, purchase and ad SDKs, loads remote config, and
 * restores the game session and quest control. Returning to the foreground restarts session timing
 * and refreshes quests; going to the background adds the elapsed time to the player's total, saves
 * player and session, and schedules local notifications. SessionTicks is the clock shared by these
 * handlers.
 */
using System;
using UnityEngine;
using SmartLocalization;
using ralnoBex;
using ralnoBex.GameCenter;
using ralnoBex.Ads;
using ralnoBex.InAppPurchases;
using Alpha;

using Facebook.Unity;

public class AppDelegate : AppDelegateBase
{
	/// <summary>
	/// Start of the current foreground span, in ticks of the player's SafeUtcNow; read by
	/// ApplicationResignActive.
	/// </summary>
	public static long SessionTicks;
	/// <summary>
	/// OnInit
	/// </summary>
	protected internal override void
	ApplicationInit()
	{
		SessionTicks = Alpha.Player.RealPlayer.SafeUtcNow.Ticks;

		Application.targetFrameRate = 60;
		// Single touch only.
		Input.multiTouchEnabled = false;

		//Loading player data
		var player = Alpha.Player.RealPlayer;
		// Player data must be loaded before the language, sound and no-ads settings below are
		// read.
		player.LoadFromFile();
		LanguageManager.Instance.ChangeLanguage(Alpha.Player.RealPlayer.Language);
		SoundManager.Instance.MuteMusic = !player.MusicEnabled;
		SoundManager.Instance.MuteSfx = !player.SfxEnabled;
		// Default click sound for every KButton.
		KButton.ClickDefaultSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_click");
		
		uxAchievementsCollection achievements = uxGameCenter.Instance.Achievements;
		
		achievements.Add(new Achievement(Achievements.BudgetMaster, 5000000, 20, true));
		achievements.Add(new Achievement(Achievements.SayNo, 15, 10, true));
		achievements.Add(new Achievement(Achievements.ForTheSages, 20, 20));
		achievements.Add(new Achievement(Achievements.ForThePeople, 10, 20));
		achievements.Add(new Achievement(Achievements.Thinker, 500, 30));
		achievements.Add(new Achievement(Achievements.TrueLeader, 25, 20));
		achievements.Add(new Achievement(Achievements.Traitor, 1, 20, true));
		achievements.Add(new Achievement(Achievements.Adored, 1, 30));
		achievements.Add(new Achievement(Achievements.SorcerersApprentice, 20, 30));
		achievements.Add(new Achievement(Achievements.Plots, 10, 40, true));
		achievements.Add(new Achievement(Achievements.Performer, 10, 30));
		achievements.Add(new Achievement(Achievements.Untouchable, 25, 50));
		achievements.Add(new Achievement(Achievements.AllGold, Factions.ORDER.Length, 20));
		achievements.Add(new Achievement(Achievements.Tyran, Factions.ORDER.Length, 20));
		achievements.Add(new Achievement(Achievements.Explorer, 5, 20));
		achievements.Add(new Achievement(Achievements.Monarch, 30, 20, true));
		achievements.Add(new Achievement(Achievements.MasterBuilder, 1, 30));
		achievements.Add(new Achievement(Achievements.Punisher, 50, 30));
		achievements.Add(new Achievement(Achievements.StoneWall, 25, 60));
		achievements.Add(new Achievement(Achievements.XXX, 10, 40, true));
		achievements.Add(new Achievement(Achievements.Conqueror, 50, 40));
		achievements.Add(new Achievement(Achievements.Rich, 1500000, 20, true));
		achievements.Add(new Achievement(Achievements.Sommelier, 10, 40, false, new Int32[] {1048, 1057, 1072, 1089, 1097, 1113, 1142, 1176, 1183, 1184, 1185, 1214, 1341, 1632, 1692, 1749, -1048, -1057, -1072, -1089, -1097, -1113, -1142, -1176, -1183, -1184, -1185, -1214, -1341, -1632, -1692, -1749}));
		achievements.Add(new Achievement(Achievements.Inquisitor, 5, 40, false, new Int32[] {-1106, 1149, -1167, -1658, 1659}));
		achievements.Add(new Achievement(Achievements.ChiefArchitect, 1, 40));
		achievements.Add(new Achievement(Achievements.Victory, 10, 40));
		achievements.Add(new Achievement(Achievements.Armageddon, 5, 60, true));
		achievements.Add(new Achievement(Achievements.Anarchy, 20, 20));
		achievements.Add(new Achievement(Achievements.Collector, 20, 50));
		achievements.Add(new Achievement(Achievements.Immortal, 50, 40));
		achievements.Add(new Achievement(Achievements.SoRich, 50000000, 20));
		achievements.Add(new Achievement(Achievements.Patriot, 1000, 30));
		
		uxLeaderboardsCollection leaderboards = uxGameCenter.Instance.Leaderboards;
		
		// Seeded with the locally stored best, so the local value is the starting score.
		leaderboards.Add(new uxLeaderboard(uxAssembly.Instance.LeaderboardID_Turns, player.LongestRule));
		
		uxGameCenter.Instance.AchievementChanged += (uxAchievement achievement) =>
		{
			Achievement gcAchievement = (Achievement)achievement;
			// Converts fractional progress back to a count, truncating: progress 0.5 of a count of
			// 20 gives 10.
			gcAchievement.Value = (int)(gcAchievement.Progress * gcAchievement.Count);

			// Completion dialogs are suppressed while synchronizing, so achievements restored by a
			// sync do not pop up.
			if(!uxGameCenter.Instance.SynchronizationInProgress && achievement.Completed)
				SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Achievement(gcAchievement, null));
		};
		
		uxGameCenter.Instance.LeaderboardChanged += (uxLeaderboard leaderboard) => 
		{
			// Only raises the local record; a lower remote score is ignored.
			if(leaderboard.Id == uxAssembly.Instance.LeaderboardID_Turns && leaderboard.Score > player.LongestRule)
				player.LongestRule = (int)leaderboard.Score;
		};
		
		// The handlers above are attached before the SDK starts and synchronizes, so events raised
		// by that sync are caught.
		uxGameCenter.Instance.StartSdk();
		uxGameCenter.Instance.Synchronize();
		
		uxIapManager.Instance.AddVerifier(new uxIapLocalVerifier());
		uxIapManager.Instance.StartSdk();

		//hack for appodeal limited free banners
		if(player.IsNoAdsPurchased) 
		{
			// These flags must be set before the ad SDK is started below.
			uxAssembly.Instance.Appodeal.EnableBanner = false;
			uxAssembly.Instance.Appodeal.EnableInterstitial = false;
			uxAssembly.Instance.Appodeal.EnableSkippableVideo = false;
		}

		uxAppodeal.Instance.StartSdk();

		AppConfigurator appConfigurator = AppConfigurator.Instance;
		// Parents the configurator under the foundation object before Load runs.
		appConfigurator.transform.parent = uxFoundation.Instance.transform;

		appConfigurator.Load ();
		
		if(!player.IsQuestTutorial)
			LocalNotifications.Instance.Init();

		// User data and then scores are requested only if the player is already logged in once
		// init completes.
		FacebookHelper.Init (() => {
			if (FB.IsLoggedIn) {
				FacebookHelper.RequestUserData(() => {
					FacebookHelper.RequestScores();
				});
			}
		});

		GameSession.Current = new GameSession();
		// A session that fails to load starts fresh with the default fee.
		if (!GameSession.Current.Load()) 
			GameSession.Current.Fee = GameConst.DEFAULT_FEE;

		// Load quest control state
		QuestControl.Load();
	}
	
	
	/// <summary>
	/// OnQuit
	/// </summary>
	protected internal override void 
	ApplicationQuit()
	{
	}
	
	/// <summary>
	/// OnActive
	/// </summary>
	protected internal override void 
	ApplicationBecomeActive()
	{
		// Restarts session timing so the next resign counts only this foreground span.
		SessionTicks = Alpha.Player.RealPlayer.SafeUtcNow.Ticks;

		LocalNotifications.Instance.Clear();
		QuestManager.Instance.Update();
		
		// During the consul tutorial the quest button is hidden at once; otherwise a newly created
		// quest shows both the button and the quest panel, without animation.
		if (Alpha.Player.RealPlayer.IsConsulTutorial) 
			QuestControl.Instance.HideButtonImmediately();
		else if (QuestManager.Instance.NewQuestCreated) {
			QuestControl.Instance.ShowButton();
			QuestControl.Instance.Show(animate: false);
		}
	}
	
	/// <summary>
	/// OnResigned
	/// </summary>
	protected internal override void 
	ApplicationResignActive()
	{
		Alpha.Player player = Alpha.Player.RealPlayer;
		
		// Total play time grows by now minus SessionTicks.
		long sessionTime = player.InGameTicks + (Alpha.Player.RealPlayer.SafeUtcNow.Ticks - SessionTicks);
		player.InGameTicks = sessionTime;
		sessionTime = (long)new TimeSpan(sessionTime).TotalSeconds;
		player.SaveToFile();
		
		//Notifications
		GameSession.Current.Save ();
		
		DateTime current = player.SafeUtcNow;
		
		//Quest notification.
		LocalNotifications.Instance.ScheduleNotification(
			key: "Notify.Quest", 								//identifier for notifications wrapper;
			text: LangLibrary.GetText("Notify.Quest"),			//text of informing message;
			badge: 0, 											//don't show badge;
			notificationDate: player.NextQuestTime				//next quest time in local time zone;
		);
		
		//Daily notification at 21:00 local time, tomorrow if that hour has already passed.
		DateTime localCurrent = current.ToLocalTime ();
		// At 22:30 local this branch targets 21:00 tomorrow; at exactly 21:00 too, since the test
		// is >=. At 09:00 the else branch targets 21:00 today.
		if (localCurrent.Hour >= 21) {
			LocalNotifications.Instance.ScheduleNotification(
				key: "Notify.Daily",
				text: LangLibrary.GetText("Notify.Daily"),
				badge: 0,
				notificationDate: new DateTime (localCurrent.Year, localCurrent.Month, localCurrent.Day, 21, 0, 0, DateTimeKind.Local).AddDays(1)
				);
		} else {
			LocalNotifications.Instance.ScheduleNotification(
				key: "Notify.Daily",
				text: LangLibrary.GetText("Notify.Daily"),
				badge: 0,
				notificationDate: new DateTime (localCurrent.Year, localCurrent.Month, localCurrent.Day, 21, 0, 0, DateTimeKind.Local)
				);
		}

		//Brokers board notification
		BrokersBoard.Level level = BrokersBoard.GetLevel (player.BrokerLevel);
		// Seconds until the broker board fills: remaining capacity divided by the level's income
		// rate. Example: capacity 1000, stored income 400, rate 2 gives 300 s after BrokerLastUse.
		float time = (level.Capacity - player.BrokerIncome) / level.Income;
		
		if (time > 0) 
		{
			DateTime date = player.BrokerLastUse.AddSeconds (time);
			// Scheduled only while the fill time is still ahead; a full or overdue board gets no
			// notification.
			if (date > current) 
				LocalNotifications.Instance.ScheduleNotification ("brokersboard", LangLibrary.GetText ("Notify.BrokersFull"), 0, date);
		}
	}
}
