/*
 * A persistent component marking the build's platform assembly; the empty subclasses only tag the
 * platform. Instance returns the last one awakened, or finds one in the scene on first use.
 */
using UnityEngine;

namespace ralnoBex.Assemblies {
	public class uxAssemblyBase : MonoBehaviour {
		//--------------------------------

		static uxAssemblyBase _instance;
		public static uxAssemblyBase Instance {
			get {
				// The scene is searched only while no instance is known, and the result can be
				// null when none exists.
				if (_instance == null) {
					_instance = FindObjectOfType(typeof(uxAssemblyBase)) as uxAssemblyBase;
				}
				return _instance;
			}
		}

		public string BundleId;

		public uxAssemblyBase() {
		}

		//--------------------------------

		protected virtual void Awake() {
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}

		//--------------------------------
	}

	public class uxIosAssembly : uxAssemblyBase {
	}

	public class uxAndroidAssembly : uxAssemblyBase {
	}

	public class uxGooglePlayAssembly : uxAndroidAssembly {
	}

	public class uxAmazonAssembly : uxAndroidAssembly {
	}

	public class uxUwpAssembly : uxAssemblyBase {
	}

} // namespace ralnoBex.Assemblies
