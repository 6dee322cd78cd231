/*
 * The base of the serializable settings blocks, whose Enabled switches a feature on.
 */
using System;

namespace ralnoBex.Assemblies {
	[Serializable]
	public class uxAssemblyExtension {
		//--------------------------------

		public bool Enabled;

		public uxAssemblyExtension() {
		}

		//--------------------------------
	}

} // namespace ralnoBex.Assemblies
