/*
 * Base for purchase verifiers bridged to native code; subclasses supply the native create and
 * destroy hooks.
 */
using UnityEngine;

using ralnoBex.Assemblies;

namespace ralnoBex.InAppPurchases {
	public abstract class uxIapVerifier : uxUnityBridge {
		//--------------------------------

		protected internal abstract void CreateNativeInstance();
		protected internal abstract void DestroyNativeInstance();

		//--------------------------------
	}

} // namespace ralnoBex.InAppPurchases
