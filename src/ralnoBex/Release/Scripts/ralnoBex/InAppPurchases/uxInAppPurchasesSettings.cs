/*
 * Serializable in-app purchase settings; they add no members to the uxAssemblyExtension base.
 */
using UnityEngine;
using System;

using ralnoBex.Assemblies;

namespace ralnoBex.InAppPurchases {
	[Serializable]
	public class uxInAppPurchasesSettings : uxAssemblyExtension {

		//--------------------------------

		public uxInAppPurchasesSettings() : base() {
		}

		//--------------------------------
	}
} // namespace ralnoBex.InAppPurchases
