/*
 * A verifier with no native counterpart: both lifecycle hooks are empty, so creating or destroying
 * it does nothing.
 */
using UnityEngine;
using systemCollections = System.Collections.Generic;

using ralnoBex.Assemblies;

namespace ralnoBex.InAppPurchases {
	public class uxIapLocalVerifier : uxIapVerifier {
		//--------------------------------

		public uxIapLocalVerifier() : base() {
		}

		//--------------------------------

		protected internal override void CreateNativeInstance() {		
		}

		protected internal override void DestroyNativeInstance() {
		}
		//--------------------------------
	}

} // namespace ralnoBex.InAppPurchases
