/*
 * Keeps local achievement and leaderboard collections in step with a game service through abstract
 * hooks that a subclass supplies. StartSdk runs once, and until it has, the public show,
 * synchronize and nickname members throw. A synchronization run is a coroutine that waits for the
 * service, loads remote state for each collection, then submits the items not yet synchronized,
 * waiting on each hook's callback in turn. Callbacks passed during a run join that run and all
 * receive its single result. Update starts a new run each period while automatic synchronization
 * is on.
 */
using UnityEngine;
using System;
using System.Collections;
using systemCollections = System.Collections.Generic;

using ralnoBex.Assemblies;

namespace ralnoBex.GameCenter {
	public abstract class uxGameCenter : uxUnityBridgeBehaviourSingleton<uxGameCenter> {
		//--------------------------------

		public event AchievementEventHandler AchievementChanged;
		public event LeaderboardEventHandler LeaderboardChanged;
		
		const string bridgeName = "uxGameCenter";
		public static uxGameCenter Instance {
			get {
				return GetInstance<uxGameCenter_GP>(bridgeName);
			}
		}
		//--------------------------------

		public readonly uxLeaderboardsCollection Leaderboards = new uxLeaderboardsCollection();
		public readonly uxAchievementsCollection Achievements = new uxAchievementsCollection();

		//--------------------------------

		bool _started = false;
		public bool IsStarted { get { return _started; } }

		/// <summary>
		/// Returns true when the started flag equals value; otherwise it throws, or returns false
		/// if throwError is false. For example, CheckStarted(true) before StartSdk throws with the
		/// "before" message.
		/// </summary>
		protected bool CheckStarted(bool value, bool throwError=true) {
			if (value == _started) {
				return true;
			}
			if (throwError) {
				throw new System.InvalidOperationException(_started ? "It is not permitted to call this method after SDK has been started" : "It is not permitted to call this method before SDK has been started");
			}
			return false;
		}

		protected abstract void StartSdkImpl();
		/// <summary>
		/// A second call returns at once. Missing or disabled settings, or an exception from
		/// StartSdkImpl, are only logged, and the object is still marked started, so later public
		/// calls pass CheckStarted either way.
		/// </summary>
		public uxGameCenter StartSdk() {
			if (_started) {
				return this;
			}

			var settings = uxAssembly.Instance.GameCenter;
			if (settings == null || !settings.Enabled) {
				Debug.Log("uxGameCenter is disabled");
			} else {
				try {
					StartSdkImpl();
				} catch (System.Exception e) {
					Debug.LogError("GC SDK initialization failed: " + e.Message);
				}
			}

			_started = true;
			return this;
		}

		//--------------------------------

		bool _loadAchievementsOnce = true;
		public bool LoadAchievementsOnce { get { return _loadAchievementsOnce; } set { _loadAchievementsOnce = value; } }

		bool _loadLeaderboardsOnce = true;
		public bool LoadLeaderboardsOnce { get { return _loadLeaderboardsOnce; } set { _loadLeaderboardsOnce = value; } }

		/// <summary>
		/// The default is 300 seconds, counted down with Time.deltaTime; the setter raises anything
		/// below 10 to 10, so 3 becomes 10.
		/// </summary>
		float _synchronizationPeriod = 60*5;
		public float SynchronizationPeriod { 
			get { return _synchronizationPeriod; }
			set { if (value < 10f) value = 10f; _synchronizationPeriod = value; }
		}

		bool _autosynchronizationEnabled = true;
		public bool AutosynchronizationEnabled { get { return _autosynchronizationEnabled; } set { _autosynchronizationEnabled = value; } }

		Coroutine _synchronizationRoutine;
		bool _synchronizationEnded; // the routine can end before StartCoroutine returns
		public bool SynchronizationInProgress { get { return _synchronizationRoutine != null; } }

		float _synchronizationTimer;

		protected abstract bool Supported { get; }
		protected abstract bool Ready { get; }

		GameCenterEventHandler _synchronizationCallbacks;
		/// <summary>
		/// Null is ignored; other callbacks are chained into one multicast delegate, and a delegate
		/// added twice fires twice.
		/// </summary>
		void AddSynchronizationCallback(GameCenterEventHandler callback) {
			if (callback == null) {
				return;
			}
			if (_synchronizationCallbacks == null) {
				_synchronizationCallbacks = callback;
			} else {
				_synchronizationCallbacks += callback;
			}
		}
		/// <summary>
		/// The chain is taken and cleared before it is invoked, so a handler that calls Synchronize
		/// starts a fresh list instead of being called again in this round.
		/// </summary>
		void InvokeSynchronizationCallbacks(GameCenterEventArgs args) {
			var callbacks = _synchronizationCallbacks;
			_synchronizationCallbacks = null;
			if (callbacks != null) {
				callbacks.Invoke(this, args);
			}
		}

		bool _achievementsLoaded = false;
		bool _leaderboardsLoaded = false;

		IEnumerator SynchronizationRoutine() {
			// Update does not count down during a run, so the next automatic run comes a full
			// period after this one finishes.
			_synchronizationTimer = SynchronizationPeriod;

			//---------------
			while (!Supported || !Ready) {
				if (!Supported) {
					_synchronizationRoutine = null;
					_synchronizationEnded = true;
					InvokeSynchronizationCallbacks(new GameCenterEventArgs(GameCenterResultCodes.NotSupported, null));
					yield break;
				}
				yield return new WaitForSeconds(5f);
			}

			//---------------

			if (!_loadAchievementsOnce) {
				_achievementsLoaded = false;
			}

			if (!_loadLeaderboardsOnce) {
				_leaderboardsLoaded = false;
			}

			bool achievementsSubmitted = false;
			bool leaderboardsSubmitted = false;
			//---------------

			if (!_achievementsLoaded) {
				var achievements = Achievements.ToArray();
				if (achievements.Length > 0) {
					bool finished = false;
					GameCenterEventArgs args = null;
					LoadAchievementsImpl(achievements, delegate(object sender, GameCenterEventArgs e) {
						args = e;
						finished = true;
					});
					while (!finished) { 
						yield return null;
					}
					if (args != null && args.IsSucceeded) {
						_achievementsLoaded = true;
					}
				} else {
					_achievementsLoaded = true;
				}
			}

			if (!_leaderboardsLoaded) {
				var leaderboards = Leaderboards.ToArray();
				if (leaderboards.Length > 0) {
					bool finished = false;
					GameCenterEventArgs args = null;
					LoadLeaderboardsImpl(leaderboards, delegate(object sender, GameCenterEventArgs e) {
						args = e;
						finished = true;
					});
					while (!finished) { 
						yield return null;
					}
					if (args != null && args.IsSucceeded) {
						_leaderboardsLoaded = true;
					}
				} else {
					_leaderboardsLoaded = true;
				}
			}

			//---------------

			if (_achievementsLoaded) {
				var pending = new systemCollections.List<uxAchievement>(Achievements.Count);
				for (int i=0; i<Achievements.Count; i++) {
					var achievement = Achievements[i];
					if (!achievement.Synchronized) {
						pending.Add(achievement);
					}
					yield return null;
				}

				if (pending.Count > 0) {
					bool finished = false;
					GameCenterEventArgs args = null;
					SubmitAchievementsImpl(pending.ToArray(), delegate(object sender, GameCenterEventArgs e) {
						args = e;
						finished = true;
					});
					while (!finished) { 
						yield return null;
					}
					achievementsSubmitted = args!=null && args.IsSucceeded;
				} else {
					achievementsSubmitted = true;
				}
			}

			//---------------

			if (_leaderboardsLoaded) {
				var pending = new systemCollections.List<uxLeaderboard>(Leaderboards.Count);
				for (int i=0; i<Leaderboards.Count; i++) {
					var leaderboard = Leaderboards[i];
					if (!leaderboard.Synchronized) {
						pending.Add(leaderboard);
					}
					yield return null;
				}
				
				if (pending.Count > 0) {
					bool finished = false;
					GameCenterEventArgs args = null;
					SubmitLeaderboardsImpl(pending.ToArray(), delegate(object sender, GameCenterEventArgs e) {
						args = e;
						finished = true;
					});
					while (!finished) { 
						yield return null;
					}
					leaderboardsSubmitted = args!=null && args.IsSucceeded;
				} else {
					leaderboardsSubmitted = true;
				}
			}

			// Ok needs both loads and both submits to succeed; a loaded collection with nothing
			// pending counts as submitted, while any failed load gives Failed.
			GameCenterResultCodes rc = (_achievementsLoaded && _leaderboardsLoaded && achievementsSubmitted && leaderboardsSubmitted) ? GameCenterResultCodes.Ok : GameCenterResultCodes.Failed;

			// The handle is cleared before the callbacks run so that they can start a new run; the
			// ended flag covers the case where this point is reached before StartCoroutine
			// returns.
			_synchronizationRoutine = null;
			_synchronizationEnded = true;
			InvokeSynchronizationCallbacks(new GameCenterEventArgs(rc, null));
		}

		protected abstract void LoadAchievementsImpl(uxAchievement[] achievements, GameCenterEventHandler callback);
		protected abstract void SubmitAchievementsImpl(uxAchievement[] achievements, GameCenterEventHandler callback);
		protected abstract void ShowAchievementsImpl(GameCenterEventHandler callback);

		
		protected abstract void LoadLeaderboardsImpl(uxLeaderboard[] leaderboards, GameCenterEventHandler callback);
		protected abstract void SubmitLeaderboardsImpl(uxLeaderboard[] leaderboards, GameCenterEventHandler callback);
		protected abstract void ShowLeaderboardsImpl(GameCenterEventHandler callback);

		protected abstract string PlayerNicknameImpl {get;}
		public string PlayerNickname { 
			get { 
				CheckStarted(true);
				// While not ready, this returns an empty string without calling
				// PlayerNicknameImpl.
				if (!Ready) {
					return string.Empty;
				}
				return PlayerNicknameImpl;
			}
		}

		//--------------------------------

		public void ShowAchievements(GameCenterEventHandler callback=null) {
			CheckStarted(true);
			ShowAchievementsImpl(callback);
		}

		public void ShowLeaderboards(GameCenterEventHandler callback=null) {
			CheckStarted(true);
			ShowLeaderboardsImpl(callback);
		}

		//--------------------------------

		public void Synchronize(GameCenterEventHandler callback=null) {
			CheckStarted(true);
			AddSynchronizationCallback(callback);
			// A call during a run only adds its callback, which then receives that run's result.
			if (SynchronizationInProgress) {
				return;
			}
			_synchronizationEnded = false;
			// StartCoroutine runs the routine up to its first yield, and an unsupported service
			// can finish it there; the flag then keeps the finished routine's handle from being
			// stored, which would otherwise block every later run.
			var routine = StartCoroutine(SynchronizationRoutine());
			if (!_synchronizationEnded) {
				_synchronizationRoutine = routine;
			}
		}

		//--------------------------------

		internal void OnAchievementChanged(uxAchievement achievement) {
			if (AchievementChanged != null) {
				AchievementChanged(achievement);
			}
		}

		internal void OnLeaderboardChanged(uxLeaderboard leaderboard) {
			if (LeaderboardChanged != null) {
				LeaderboardChanged(leaderboard);
			}
		}

		//--------------------------------

		protected void Update() {
			// The timer counts down only between runs while started and enabled; at zero it resets
			// and starts a run with no callback, so with the default period a run begins about
			// five minutes after the previous one ended.
			if (IsStarted && AutosynchronizationEnabled && !SynchronizationInProgress) {
				_synchronizationTimer -= Time.deltaTime;
				if (_synchronizationTimer <= 0) {
					_synchronizationTimer = SynchronizationPeriod;
					Synchronize();
				}
			}
		}

		//--------------------------------
	}

} // namespace ralnoBex.GameCenter
