/*
 * A persistent root that stores the persistent data path in Awake. In Start it looks for an
 * AppDelegateBase on its own object, then in the scene. It forwards init, pause, resume and quit
 * to that delegate when one is found.
 */
using UnityEngine;

namespace ralnoBex {
	public class uxFoundation : MonoBehaviour {
		//--------------------------------

		static uxFoundation _instance;
		public static uxFoundation Instance { get { return _instance; } }

		string _persistentDataPath;
		public string PersistentDataPath { get { return _persistentDataPath; } }

		AppDelegateBase _appDelegate;

		//--------------------------------

		void Awake() {
			_instance = this;
			// Read in Awake; PersistentDataPath is null before then.
			_persistentDataPath = Application.persistentDataPath;
			DontDestroyOnLoad(gameObject);
		}

		void Start() {
			_appDelegate = GetComponent<AppDelegateBase>();
			if (_appDelegate == null) {
				_appDelegate = FindObjectOfType(typeof(AppDelegateBase)) as AppDelegateBase;
			}
			if (_appDelegate != null) {
				_appDelegate.ApplicationInit();
			}
		}

		void OnApplicationPause(bool paused) {
			// Returns when IsActive already equals !paused, so resign and become-active fire once
			// per actual change.
			if (_appDelegate == null || _appDelegate.IsActive != paused) {
				return;
			}
			_appDelegate.IsActive = !paused;
			if (paused) {
				_appDelegate.ApplicationResignActive();
			} else {
				_appDelegate.ApplicationBecomeActive();
			}
		}

		void OnApplicationQuit() {
			if (_appDelegate != null) {
				_appDelegate.ApplicationQuit();
			}
		}

		//--------------------------------
	}

} // namespace ralnoBex
