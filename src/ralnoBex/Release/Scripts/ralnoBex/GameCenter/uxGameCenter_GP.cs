/*
 * Implements the abstract game center on Android by calling methods on a Java singleton held in
 * _bridge.Ptr and by handling string messages in its On methods. Load and submit calls return an
 * integer request id, which AddRequest stores with the caller's callback. A JSON reply carries
 * that id under rId, and ParseResponse removes the matching entry, so each callback fires at most
 * once. Successful replies copy each returned id and value into the local collections as remote
 * data. Show calls share one pending view callback that a view-closed message consumes.
 */
using UnityEngine;
using systemCollections = System.Collections.Generic;
using NiceJson;

namespace ralnoBex.GameCenter {
	public class uxGameCenter_GP : uxGameCenter {
		//--------------------------------

		const string JSON_REQUEST_ID_KEY = "rId";
		const string JSON_DATA_KEY = "data";
		const string JSON_OBJECT_ID_KEY = "oId";
		const string JSON_OBJECT_VALUE_KEY = "oVal";
		const string JSON_TIMESTAMP_KEY = "ts";
		const string JSON_RANK_KEY = "rank";
		const string JSON_RESULT_CODE_KEY = "rc";

		/// <summary>
		/// GetResultCode maps these rc values; any other value, including the internal exception
		/// code, becomes UnknownException.
		/// </summary>
		const int JSON_RESULT_CODE_OK = 0;
		const int JSON_RESULT_CODE_FAILED = 1;
		const int JSON_RESULT_CODE_BUSY = 2;
		const int JSON_RESULT_CODE_NOT_CONNECTED = -100;

		const int JSON_RESULT_CODE_INTERNAL_EXCEPTION = -101;

		//--------------------------------

		bool _connected = false;

		class Request {
			public int RequestId;
			public GameCenterEventHandler Callback;
		}

		/// <summary>
		/// Holds replies not yet received, keyed by request id; AddRequest uses Dictionary.Add,
		/// which throws ArgumentException if the id is already pending.
		/// </summary>
		systemCollections.Dictionary<int, Request> _requests = new systemCollections.Dictionary<int, Request>();

		GameCenterEventHandler _showViewCallback;

		public uxGameCenter_GP() {
		}

		protected override void CreateNativeInstance() {
			// The class handle is disposed when the using block ends; the returned instance object
			// is kept in _bridge.Ptr.
			using (AndroidJavaClass jo = new AndroidJavaClass("com.ralnobex.gamecenter.uxGameCenter")) {
		        _bridge.Ptr = jo.CallStatic<AndroidJavaObject>("getInstance");
		    }
		}

		protected override void DestroyNativeInstance() {
			_bridge.Ptr = null;
		}

		static GameCenterResultCodes GetResultCode(int nativeResultCode) {
			switch (nativeResultCode) {
				case JSON_RESULT_CODE_OK: return GameCenterResultCodes.Ok;
				case JSON_RESULT_CODE_BUSY: return GameCenterResultCodes.Busy;
				case JSON_RESULT_CODE_NOT_CONNECTED: return GameCenterResultCodes.NotAuthenticatedException;
				case JSON_RESULT_CODE_FAILED: return GameCenterResultCodes.Failed;
			}
			return GameCenterResultCodes.UnknownException;
		}

		/// <summary>
		/// A null node gives UnknownException; a node without rc defaults to the failed code and so
		/// maps to Failed.
		/// </summary>
		static GameCenterEventArgs CreateEventArgs(JsonNode json) {
			var resultCode = GameCenterResultCodes.UnknownException;
			if (json != null) {
				resultCode = GetResultCode(json.GetInt(JSON_RESULT_CODE_KEY, JSON_RESULT_CODE_FAILED));
			}
			return new GameCenterEventArgs(resultCode, null);
		}

		protected override void StartSdkImpl() {
			_bridge.Ptr.Call("start");
		}

		protected override bool Supported { get { return true; } }
		/// <summary>
		/// Ready follows _connected, so the base coroutine keeps polling until OnServiceConnected
		/// reports a connection; because Supported returns true, a run here never ends with
		/// NotSupported.
		/// </summary>
		protected override bool Ready { get { return _connected; } }

		protected override string PlayerNicknameImpl {
			get {
				return _bridge.Ptr.Call<string>("getPlayerNickname");
			}
		}

		public void SignOut() {
			// Skips the native call when the bridge or its object is absent.
			if (_bridge != null && !_bridge.IsNull) {
				_bridge.Ptr.Call("signOut");
			}
		}

		protected override void LoadAchievementsImpl(uxAchievement[] achievements, GameCenterEventHandler callback) {
			var reqId = _bridge.Ptr.Call<int>("loadAchievements");
			AddRequest(reqId, callback);
		}

		/// <summary>
		/// Ids and LocalValue go as parallel arrays in the same order, so ids[1] pairs with
		/// values[1].
		/// </summary>
		protected override void SubmitAchievementsImpl(uxAchievement[] achievements, GameCenterEventHandler callback) {
			int n = achievements.Length;
			var ids = new string[n];
			var values = new int[n];
			for (int i=0; i<n; i++) {
				ids[i] = achievements[i].Id;
				values[i] = achievements[i].LocalValue;
			}
			var reqId = _bridge.Ptr.Call<int>("submitAchievements", ids, values);
			AddRequest(reqId, callback);
		}
		
		protected override void ShowAchievementsImpl(GameCenterEventHandler callback) {
			// Only one view can be pending: while a callback is stored, another show call gets
			// Busy at once and makes no native call. A null callback stores nothing and blocks no
			// later call.
			if (_showViewCallback != null) {
				if (callback != null) {
					callback(this, new GameCenterEventArgs(GameCenterResultCodes.Busy, null));
				}
				return;
			}
			_showViewCallback = callback;
			_bridge.Ptr.Call<int>("showAchievements");
		}

		protected override void LoadLeaderboardsImpl(uxLeaderboard[] leaderboards, GameCenterEventHandler callback) {
			int n = leaderboards.Length;
			var ids = new string[n];
			for (int i=0; i<n; i++) {
				ids[i] = leaderboards[i].Id;
			}
			var reqId = _bridge.Ptr.Call<int>("loadLeaderboards", ids);
			AddRequest(reqId, callback);
		}

		protected override void SubmitLeaderboardsImpl(uxLeaderboard[] leaderboards, GameCenterEventHandler callback) {
			int n = leaderboards.Length;
			var ids = new string[n];
			// Scores go as longs beside the ids, in the same index order.
			var scores = new long[n];
			for (int i=0; i<n; i++) {
				ids[i] = leaderboards[i].Id;
				scores[i] = leaderboards[i].Score;
			}
			var reqId = _bridge.Ptr.Call<int>("submitLeaderboards", ids, scores);
			AddRequest(reqId, callback);
		}

		protected override void ShowLeaderboardsImpl(GameCenterEventHandler callback) {
			if (_showViewCallback != null) {
				if (callback != null) {
					callback(this, new GameCenterEventArgs(GameCenterResultCodes.Busy, null));
				}
				return;
			}
			_showViewCallback = callback;
			_bridge.Ptr.Call<int>("showLeaderboards");
		}

		/// <summary>
		/// Returns false for an empty message, for a missing or negative rId (the default is -1),
		/// or for an id that has no pending request. On a match the entry is removed, so a repeated
		/// reply is ignored. json stays set even when false is returned.
		/// </summary>
		bool ParseResponse(string msg, out JsonNode json, out Request req) {
			req = null;
			json = null;
			if (string.IsNullOrEmpty(msg)) {
				return false;
			}
			json = JsonNode.ParseJsonString(msg);
			int reqid = json.GetInt(JSON_REQUEST_ID_KEY, -1);
			if (reqid >= 0 && _requests.TryGetValue(reqid, out req)) {
				_requests.Remove(reqid);
				return true;
			}
			return false;
		}

		Request AddRequest(int reqId, GameCenterEventHandler callback) {
			var req = new Request();
			req.RequestId = reqId;
			req.Callback = callback;
			_requests.Add(req.RequestId, req);
			return req;
		}

		void OnServiceConnected(string msg) {
			// The message text is not read; connection state comes from the native isConnected
			// call.
			_connected = _bridge.Ptr.Call<bool>("isConnected");
		}

		void OnAchievementsReceived(string msg) {
			UpdateAchievements(msg);
		}
		void OnAchievementsSubmitted(string msg) {
			UpdateAchievements(msg);
		}
		/// <summary>
		/// A reply whose rId matches no pending request is dropped before any data is applied. On
		/// success, each entry's oId and oVal become remote progress, and unknown ids are skipped.
		/// The callback receives the result even on failure.
		/// </summary>
		void UpdateAchievements(string msg) {
			JsonNode json;
			Request req;
			if (!ParseResponse(msg, out json, out req)) {
				return;
			}

			var args = CreateEventArgs(json);

			var achievementsAry = json.GetArray(JSON_DATA_KEY);
			if (args.IsSucceeded && achievementsAry != null) {
				for (int i=0; i<achievementsAry.Count; i++) {
					var id = (string)achievementsAry[i][JSON_OBJECT_ID_KEY];
					var value = (int)achievementsAry[i][JSON_OBJECT_VALUE_KEY];
					var achievement = Achievements.Find(id);
					if (achievement != null) {
						achievement.SetProgress(SyncDataSource.Remote, value);
					}
				}
			}

			if (req.Callback != null) {
				req.Callback(this, args);
			}
		}

		void OnAchievementsViewClosed(string msg) {
			if (_showViewCallback == null) {
				return;
			}

			// The parse only supplies the result node, and its return value is ignored, so the
			// code is read even without a matching request; an empty message gives
			// UnknownException. The stored callback is cleared before it runs, so it can open
			// another view.
			JsonNode json;
			Request req;
			ParseResponse(msg, out json, out req);

			if (_showViewCallback != null) {
				var callback = _showViewCallback;
				_showViewCallback = null;
				callback(this, CreateEventArgs(json));
			}
		}

		void OnLeaderboardsReceived(string msg) {
			UpdateLeaderboards(msg);
		}
		void OnLeaderboardsSubmitted(string msg) {
			UpdateLeaderboards(msg);
		}
		/// <summary>
		/// Follows UpdateAchievements, except that oVal is read as a long and applied with
		/// SetScore.
		/// </summary>
		void UpdateLeaderboards(string msg) {
			JsonNode json;
			Request req;
			if (!ParseResponse(msg, out json, out req)) {
				return;
			}

			var args = CreateEventArgs(json);

			var leaderboardsAry = json.GetArray(JSON_DATA_KEY);
			if (args.IsSucceeded && leaderboardsAry != null) {
				for (int i=0; i<leaderboardsAry.Count; i++) {
					var id = (string)leaderboardsAry[i][JSON_OBJECT_ID_KEY];
					var value = (long)leaderboardsAry[i][JSON_OBJECT_VALUE_KEY];
					var leaderboard = Leaderboards.Find(id);
					if (leaderboard != null) {
						leaderboard.SetScore(SyncDataSource.Remote, value);
					}
				}
			}

			if (req.Callback != null) {
				req.Callback(this, args);
			}
		}

		void OnLeaderboardsViewClosed(string msg) {
			// Both views share one pending callback, so closing either view completes whichever
			// show call is waiting.
			if (_showViewCallback == null) {
				return;
			}

			JsonNode json;
			Request req;
			ParseResponse(msg, out json, out req);

			if (_showViewCallback != null) {
				var callback = _showViewCallback;
				_showViewCallback = null;
				callback(this, CreateEventArgs(json));
			}
		}
		
		//--------------------------------
	}

} // namespace ralnoBex.GameCenter
