/*
 * Drives an Appodeal Java plugin object through a bridge singleton. StartSdk initialises it once
 * with the ad types switched on in the assembly settings, and IsLoaded and ShowAd mask each
 * request by those types again. ShowAd either calls back at once with Watched false, or keeps the
 * callback until the native side calls OnAdClosed by message. The shared state is _started and the
 * one pending callback.
 */
using UnityEngine;
using System;

using ralnoBex.Assemblies;

namespace ralnoBex.Ads {
	/// <summary>
	/// Bit values so types can be combined; the mask is passed to the Java side as an int.
	/// </summary>
	[Flags]
	public enum AppodealAdType {
		Interstitial = 1,
		SkippableVideo = 2,
		RewardedVideo = 4,
		Banner = 8
	}

	public enum AppodealBannerAnchor {
		Bottom,
		Top
	}

	public class AppodealAdEventArgs : EventArgs {
		public readonly bool Watched;

		public AppodealAdEventArgs(bool watched) {
			Watched = watched;
		}
	}

	public delegate void AppodealAdEventHandler(object sender, AppodealAdEventArgs res);

	// Appodeal through the Java plugin: it loads the ad types given at start and answers a shown ad with
	// OnAdClosed("true") when it was watched to its end.
	public class uxAppodeal : uxUnityBridgeBehaviourSingleton<uxAppodeal> {
		//--------------------------------

		const string bridgeName = "uxAppodeal";
		/// <summary>
		/// On first use this makes a persistent GameObject named after the bridge, so the plugin's
		/// messages reach OnAdClosed.
		/// </summary>
		public static uxAppodeal Instance {
			get {
				return GetInstance<uxAppodeal>(bridgeName);
			}
		}

		/// <summary>
		/// Set before the enabled check, so StartSdk does its work only once whatever the settings
		/// say.
		/// </summary>
		bool _started = false;
		AppodealAdEventHandler _showCallback;

		protected override void CreateNativeInstance() {
			using (AndroidJavaClass jo = new AndroidJavaClass("com.ralnobex.ads.uxAppodeal")) {
				_bridge.Ptr = jo.CallStatic<AndroidJavaObject>("getInstance");
			}
		}

		protected override void DestroyNativeInstance() {
			_bridge.Ptr = null;
		}

		// The ad types switched on in the settings, read each time: they may be switched off after start.
		static AppodealAdType EnabledTypes {
			get {
				var settings = uxAssembly.Instance.Appodeal;
				AppodealAdType types = 0;
				if (settings == null || !settings.Enabled) {
					return types;
				}
				if (settings.EnableInterstitial) types |= AppodealAdType.Interstitial;
				if (settings.EnableSkippableVideo) types |= AppodealAdType.SkippableVideo;
				if (settings.EnableRewardedVideo) types |= AppodealAdType.RewardedVideo;
				if (settings.EnableBanner) types |= AppodealAdType.Banner;
				return types;
			}
		}

		//--------------------------------

		public void StartSdk() {
			if (_started) {
				return;
			}
			_started = true;
			var types = EnabledTypes;
			if (types == 0) {
				Debug.Log("uxAppodeal is disabled");
				return;
			}
			_bridge.Ptr.Call("initialize", uxAssembly.Instance.Appodeal.AppKey, (int)types);
		}

		public bool IsLoaded(AppodealAdType adType) {
			// Example: asking for Interstitial|Banner (9) with only Banner enabled asks the plugin
			// about 8. A mask of 0, or a call before StartSdk, returns false without calling the
			// plugin.
			adType &= EnabledTypes;
			return _started && adType != 0 && _bridge.Ptr.Call<bool>("isLoaded", (int)adType);
		}

		public void ShowAd(AppodealAdType adType, AppodealAdEventHandler callback) {
			if (!IsLoaded(adType)) {
				if (callback != null) {
					callback(this, new AppodealAdEventArgs(false));
				}
				return;
			}
			// A second ShowAd before the close replaces this callback, so only the latest caller
			// hears the result.
			_showCallback = callback;
			_bridge.Ptr.Call("show", (int)(adType & EnabledTypes));
		}

		public void ShowBanner(AppodealBannerAnchor anchor) {
			if (IsLoaded(AppodealAdType.Banner)) {
				_bridge.Ptr.Call("showBanner", (int)anchor);
			}
		}

		public void HideBanner() {
			if (_started) {
				_bridge.Ptr.Call("hideBanner");
			}
		}

		/// <summary>
		/// Any text other than "true" counts as not watched. The callback is cleared before it is
		/// invoked, so it runs once.
		/// </summary>
		void OnAdClosed(string watched) {
			var callback = _showCallback;
			_showCallback = null;
			if (callback != null) {
				callback(this, new AppodealAdEventArgs(watched == "true"));
			}
		}

		//--------------------------------
	}

	[Serializable]
	public class uxAppodealSettings : uxAssemblyExtension {
		//--------------------------------

		public string AppKey;
		public bool EnableBanner;
		public bool EnableInterstitial;
		public bool EnableSkippableVideo;
		public bool EnableRewardedVideo;

		public uxAppodealSettings() : base() {
		}

		//--------------------------------
	}

} // namespace ralnoBex.Ads
