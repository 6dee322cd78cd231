/*
 * A Game Center backend that reports no support: Supported and Ready are false, and the native
 * lifecycle and start hooks do nothing. Each achievement and leaderboard operation answers its
 * callback at once with NotSupported and null, before the method returns. The player nickname is
 * empty.
 */
using UnityEngine;
using systemCollections = System.Collections.Generic;

namespace ralnoBex.GameCenter {
	internal class uxGameCenter_NA : uxGameCenter {
		//--------------------------------

		public uxGameCenter_NA() {
		}

		protected override void CreateNativeInstance() {
		}

		protected override void DestroyNativeInstance() {
		}

		protected override void StartSdkImpl() {
		}

		protected override bool Supported { get { return false; } }
		protected override bool Ready { get { return false; } }

		/// <summary>
		/// The achievements array is ignored; only the callback is used.
		/// </summary>
		protected override void LoadAchievementsImpl(uxAchievement[] achievements, GameCenterEventHandler callback) {
			// The callback is optional; when it is null, the call has no effect.
			if (callback != null) {
				callback(this, new GameCenterEventArgs(GameCenterResultCodes.NotSupported, null));
			}
		}

		protected override void SubmitAchievementsImpl(uxAchievement[] achievements, GameCenterEventHandler callback) {
			if (callback != null) {
				callback(this, new GameCenterEventArgs(GameCenterResultCodes.NotSupported, null));
			}
		}

		protected override void ShowAchievementsImpl(GameCenterEventHandler callback) {
			if (callback != null) {
				callback(this, new GameCenterEventArgs(GameCenterResultCodes.NotSupported, null));
			}
		}

		/// <summary>
		/// As with achievements, the leaderboards passed in are neither read nor changed, so their
		/// scores stay as they were.
		/// </summary>
		protected override void LoadLeaderboardsImpl(uxLeaderboard[] leaderboards, GameCenterEventHandler callback) {
			if (callback != null) {
				callback(this, new GameCenterEventArgs(GameCenterResultCodes.NotSupported, null));
			}
		}

		protected override void SubmitLeaderboardsImpl(uxLeaderboard[] leaderboards, GameCenterEventHandler callback) {
			if (callback != null) {
				callback(this, new GameCenterEventArgs(GameCenterResultCodes.NotSupported, null));
			}
		}

		protected override void ShowLeaderboardsImpl(GameCenterEventHandler callback) {
			if (callback != null) {
				callback(this, new GameCenterEventArgs(GameCenterResultCodes.NotSupported, null));
			}
		}

		protected override string PlayerNicknameImpl {
			get {
				// Returns an empty string rather than null.
				return string.Empty;
			}
		}

		//--------------------------------
	}

} // namespace ralnoBex.GameCenter
