/*
 * Leaderboards keep a local and a remote score and count as synchronized when the two are equal.
 * Every update passes through SetScore, which never lowers the local score and copies a larger
 * remote score into it. Each change notifies the uxGameCenter singleton, except during Initialize,
 * which may only run before start.
 */
using UnityEngine;
using System;
using systemCollections = System.Collections.Generic;

namespace ralnoBex.GameCenter {
	public abstract class uxGameCenterObject {
		//--------------------------------

		public readonly string Id;
		public abstract bool Synchronized { get; }

		public uxGameCenterObject(string id) {
			Id = id;
		}

		//--------------------------------
	}

	public class uxLeaderboard : uxGameCenterObject {
		//--------------------------------

		long _local = 0;
		/// <summary>
		/// A remote score of -1 means none has been received, so a new leaderboard starts out
		/// unsynchronized.
		/// </summary>
		long _remote = -1;

		//--------------------------------

		public uxLeaderboard(string id) : base(id) {
		}

		public uxLeaderboard(string id, long score) : base(id) {
			Initialize(score);
		}

		//--------------------------------

		public override bool Synchronized { get {
			return _local == _remote;
		} }

		//--------------------------------

		public long Score {
			get { return _local; }
			set { SetScore(SyncDataSource.Local, value); }
		}

		public long RemoteScore { get { return _remote; } }

		//--------------------------------

		public void Initialize(long score) {
			if (uxGameCenter.Instance.IsStarted) {
				throw new System.InvalidOperationException(string.Format("Failed to init leaderboard with id '{0}' because GameCenter is already started", Id));
			}
			SetScore(SyncDataSource.Init, score);
		}

		internal void SetScore(SyncDataSource source, long value) {
			bool raiseEvent = false;
			if (source == SyncDataSource.Remote) {
				_remote = value;
				// With remote 50 and local 30, local becomes 50 and an event is raised. With
				// remote 10 and local 30, only the remote value changes and the leaderboard stays
				// unsynchronized.
				if (_remote > _local) {
					_local = _remote;
					raiseEvent = true;
				}
			} else {
				if (value > _local) {
					_local = value;
					raiseEvent = true;
				}
			}
			// Initial values never raise an event, even when they increase the local score.
			if (source != SyncDataSource.Init && raiseEvent) {
				uxGameCenter.Instance.OnLeaderboardChanged(this);
			}
		}

		public override string ToString() {
			return string.Format("uxLeaderboard id={0} localValue={1} remoteValue={2}", Id, _local, _remote);
		}

		//--------------------------------
	}

} // namespace ralnoBex.GameCenter
