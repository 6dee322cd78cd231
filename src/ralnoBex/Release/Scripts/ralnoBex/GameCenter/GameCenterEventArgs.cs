/*
 * Declares the result codes that game centre callbacks report, the source tag that progress
 * updates carry, the callback delegates and the empty settings block.
 */
using System;

namespace ralnoBex.GameCenter {
	public enum GameCenterResultCodes {
		Ok,
		Failed,
		Busy,
		NotSupported,
		InvalidStateException,
		NotAuthenticatedException,
		UnknownException
	}

	/// <summary>
	/// Init sets progress without a change notice, and Remote also records the server's value in
	/// uxAchievement.
	/// </summary>
	public enum SyncDataSource {
		Init,
		Local,
		Remote
	}

	public delegate void GameCenterEventHandler(object sender, GameCenterEventArgs e);
	public delegate void AchievementEventHandler(uxAchievement achievement);
	public delegate void LeaderboardEventHandler(uxLeaderboard leaderboard);

	public class GameCenterEventArgs : EventArgs {
		//--------------------------------

		public readonly GameCenterResultCodes ResultCode;
		public readonly string ResultMessage;

		public GameCenterEventArgs(GameCenterResultCodes result, string message) {
			ResultCode = result;
			ResultMessage = message;
		}

		/// <summary>
		/// Only Ok counts as success; Busy and NotSupported do not.
		/// </summary>
		public bool IsSucceeded { get { return ResultCode == GameCenterResultCodes.Ok; } }

		public override string ToString() {
			return string.Format("GameCenterEventArgs: ResultCode = {0}, Message = {1}", ResultCode, ResultMessage);
		}

		//--------------------------------
	}

	[Serializable]
	public class uxGameCenterSettings : ralnoBex.Assemblies.uxAssemblyExtension {
		public uxGameCenterSettings() : base() {
		}
	}

} // namespace ralnoBex.GameCenter
