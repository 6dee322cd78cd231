/*
 * The Facebook settings block, holding only the inherited Enabled switch.
 */
using System;

using ralnoBex.Assemblies;

namespace ralnoBex.Facebook {
	[Serializable]
	public class uxFacebookSettings : uxAssemblyExtension {
		public uxFacebookSettings() : base() {
		}
	}

} // namespace ralnoBex.Facebook
