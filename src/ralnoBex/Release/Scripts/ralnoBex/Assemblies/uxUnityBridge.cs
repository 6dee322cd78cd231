using UnityEngine;

namespace ralnoBex.Assemblies {
	// A C# handle of a native (Java) object.
	public class uxUnityBridge {
		//--------------------------------

		public AndroidJavaObject Ptr { get; set; }
		public bool IsNull { get { return Ptr == null; } }

		//--------------------------------
	}

	// A bridge living on a GameObject named after it: the native side answers by UnitySendMessage to that object.
	public abstract class uxUnityBridgeBehaviourSingleton<T> : MonoBehaviour where T : uxUnityBridgeBehaviourSingleton<T> {
		//--------------------------------

		static T _instance;

		protected uxUnityBridge _bridge = new uxUnityBridge();

		protected static T GetInstance<TImpl>(string bridgeName) where TImpl : T {
			if (_instance == null) {
				var go = new GameObject(bridgeName);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<TImpl>();
				_instance.CreateNativeInstance();
			}
			return _instance;
		}

		protected abstract void CreateNativeInstance();
		protected abstract void DestroyNativeInstance();

		protected virtual void OnDestroy() {
			DestroyNativeInstance();
		}

		//--------------------------------
	}

} // namespace ralnoBex.Assemblies
