/*
 * An achievement keeps its progress as a float from 0 to 1 that only grows, and the server's value
 * as an int percentage, −1 until one is heard. Synchronized compares the truncated local
 * percentage with that remote value. Local and Remote updates notify uxGameCenter, and Initialize
 * works only before the game centre starts.
 */
using UnityEngine;

namespace ralnoBex.GameCenter {
	// Progress from 0 to 1; Google Play holds it as a percentage (LocalValue).
	public class uxAchievement : uxGameCenterObject {
		//--------------------------------

		public const int MaxValue = 100;

		float _local = 0;
		/// <summary>
		/// −1 never equals LocalValue, which is at least 0, so the achievement is unsynchronized
		/// until a remote value arrives.
		/// </summary>
		int _remote = -1;

		//--------------------------------

		public uxAchievement(string id) : base(id) {
		}

		//--------------------------------

		public override bool Synchronized { get {
			return LocalValue == _remote;
		} }

		public float Progress {
			get { return _local; }
			set { SetProgress(SyncDataSource.Local, value); }
		}

		public bool Completed { get { return _local >= 1f; } }

		/// <summary>
		/// Truncated: a progress of 0.337 gives 33.
		/// </summary>
		public int LocalValue { get { return (int)(_local * MaxValue); } }

		//--------------------------------

		public void Initialize(float progress) {
			if (uxGameCenter.Instance.IsStarted) {
				throw new System.InvalidOperationException(string.Format("Failed to init achievement with id '{0}' because GameCenter is already started", Id));
			}
			SetProgress(SyncDataSource.Init, progress);
		}

		internal void SetProgress(SyncDataSource source, int value) {
			if (source == SyncDataSource.Remote) {
				// Recorded even when lower than local progress. Example: local 0.5 with remote 30
				// keeps progress at 0.5, and LocalValue 50 is not equal to 30.
				_remote = value;
			}
			SetProgress(source, (float)value / MaxValue);
		}

		void SetProgress(SyncDataSource source, float progress) {
			progress = Mathf.Clamp01(progress);
			// Progress never decreases, and setting an equal value sends no notice.
			if (progress <= _local) {
				return;
			}
			_local = progress;
			if (source != SyncDataSource.Init) {
				uxGameCenter.Instance.OnAchievementChanged(this);
			}
		}

		public override string ToString() {
			return string.Format("uxAchievement id={0} localValue={1} remoteValue={2}", Id, LocalValue, _remote);
		}

		//--------------------------------
	}

	public class uxAchievementsCollection : uxGameCenterObjectsCollection<uxAchievement> {
		public uxAchievementsCollection() : base() {
		}
	}

} // namespace ralnoBex.GameCenter
