/*
 * Wraps the ad service for the game: interstitials (optionally delayed and staged), rewarded and
 * skippable videos, and the no-ads purchase. Each show call records the current music and effects
 * mute flags, mutes both, and restores the recorded flags in the ad's completion callback, so the
 * player's own mute choice survives the ad. Availability is checked through the Has properties
 * before anything is shown.
 */
using System;
using System.Collections;
using UnityEngine;

public static class AdHelper {
	/// <summary>
	/// Countdown of staged interstitial requests; -1 means no countdown is running and a new one is
	/// drawn on the next call.
	/// </summary>
	private static int step = -1;
	
	public static void ShowStagedInterstitial(float delay = 0) {
		if (Alpha.Player.RealPlayer.IsNoAdsPurchased || Alpha.Player.RealPlayer.IsMainTutorial || Alpha.Player.RealPlayer.IsQuestionTutorial ||
		     Alpha.Player.RealPlayer.IsSecondAudienceTutorial || Alpha.Player.RealPlayer.IsConsulTutorial)
			return;
		
		// The integer Random.Range excludes its maximum. Example: a draw of 3 makes this call
		// return (step 2), the next call return (1), and the third call show the ad (0) and reset
		// to -1. A draw of 1 shows at once.
		if (step == -1)
			step = UnityEngine.Random.Range(GameConfig.StagedInterstitialMin, GameConfig.StagedInterstitialMax);
		
		if (--step > 0)
			return;
		
		step = -1;
		
		ShowInterstitial(delay);
	}
	
	public static void ShowInterstitial(float delay = 0) {
		if (uxAssembly.Instance.CheatMode || Alpha.Player.RealPlayer.IsNoAdsPurchased)
			return;
		
		// A positive delay defers through a coroutine on the scene controller, which calls back
		// here with zero delay, so the cheat, no-ads and loaded checks run again when the delay
		// ends.
		if (delay > 0) 
			Alpha.SceneController.Instance.StartCoroutine (ShowInterstitialCoroutine (delay));
		else
		{
			// With nothing loaded the request is dropped, not queued.
			if (!HasInterstitial) 
				return;
				
			bool bgmMuted = SoundManager.Instance.MuteMusic;
			bool sfxMuted = SoundManager.Instance.MuteSfx;
			
			if (!bgmMuted)
				SoundManager.Instance.MuteMusic = true;
			if (!sfxMuted)
				SoundManager.Instance.MuteSfx = true;

			ralnoBex.Ads.uxAppodeal.Instance.ShowAd(ralnoBex.Ads.AppodealAdType.Interstitial, (sender, res) => {
				SoundManager.Instance.MuteMusic = bgmMuted;
				SoundManager.Instance.MuteSfx = sfxMuted;
			});
		}
	}

	private static IEnumerator ShowInterstitialCoroutine(float delay = 0) {
		yield return new WaitForSeconds (delay); 

		ShowInterstitial ();
	}
	
	public static bool HasInterstitial {
		get {
			return ralnoBex.Ads.uxAppodeal.Instance.IsLoaded(ralnoBex.Ads.AppodealAdType.Interstitial);
		}
	}
	
	public static bool HasRewardedVideo {
		get {
			return ralnoBex.Ads.uxAppodeal.Instance.IsLoaded(ralnoBex.Ads.AppodealAdType.RewardedVideo);
		}
	}
	
	public static bool HasSkippableVideo {
		get {
			// Asks about the combined interstitial and skippable-video flags, the same combination
			// ShowSkippableVideo passes to ShowAd.
			return ralnoBex.Ads.uxAppodeal.Instance.IsLoaded(ralnoBex.Ads.AppodealAdType.Interstitial | 
			                                              ralnoBex.Ads.AppodealAdType.SkippableVideo);
		}
	}
	
	public static void ShowRewardedVideo(Action<bool> callback) {
		// The callback still runs, with false, when no video is loaded, so callers always get an
		// answer.
		if (!HasRewardedVideo) {
			if (callback != null)
				callback(false);
			return;
		}
		
		bool bgmMuted = SoundManager.Instance.MuteMusic;
		bool sfxMuted = SoundManager.Instance.MuteSfx;
		
		if (!bgmMuted)
			SoundManager.Instance.MuteMusic = true;
		if (!sfxMuted)
			SoundManager.Instance.MuteSfx = true;

		ralnoBex.Ads.uxAppodeal.Instance.ShowAd(ralnoBex.Ads.AppodealAdType.RewardedVideo, (sender, res) => {
			SoundManager.Instance.MuteMusic = bgmMuted;
			SoundManager.Instance.MuteSfx = sfxMuted;
			
			// Passes on res.Watched, which callers use to decide on the reward.
			if (callback != null)
				callback(res.Watched);
		});
	}
	
	public static void ShowSkippableVideo(Action<bool> callback) {
		if (!HasSkippableVideo) {
			if (callback != null)
				callback(false);
			return;
		}
		
		bool bgmMuted = SoundManager.Instance.MuteMusic;
		bool sfxMuted = SoundManager.Instance.MuteSfx;
		
		if (!bgmMuted)
			SoundManager.Instance.MuteMusic = true;
		if (!sfxMuted)
			SoundManager.Instance.MuteSfx = true;
		
		ralnoBex.Ads.uxAppodeal.Instance.ShowAd(ralnoBex.Ads.AppodealAdType.Interstitial | 
		                                     ralnoBex.Ads.AppodealAdType.SkippableVideo, (sender, res) => {
			SoundManager.Instance.MuteMusic = bgmMuted;
			SoundManager.Instance.MuteSfx = sfxMuted;
			
			if (callback != null)
				callback(res.Watched);
		});
	}
	
	public static void DisableFreeVersionAds() {
		ralnoBex.Ads.uxAppodeal.Instance.HideBanner();
		// Once set, this flag makes later ShowInterstitial and ShowStagedInterstitial calls return
		// early.
		Alpha.Player.RealPlayer.IsNoAdsPurchased = true;
		
		if (Gameplay.Instance != null) {
			Gameplay.Instance.DestroyAdditionalButton(true);
			Gameplay.Instance.FixGUI();
		}
		
		Confetti.Show();
		SoundManager.Instance.PlaySfx("Audio/SFX/construction_finished", true);

		// Each call adds 50 star coins; nothing here checks whether the purchase was already
		// applied.
		Alpha.Player.RealPlayer.StarCoins += 50;
	}
}
