/*
 * Hands a text and an optional image to the Java share plugin through one lazily created instance.
 */
using UnityEngine;

namespace ralnoBex.Social {
	// The native share sheet through the Java plugin.
	public class ShareUtil {
		//--------------------------------

		static ShareUtil _instance;
		public static ShareUtil Instance {
			get {
				if (_instance == null) {
					_instance = new ShareUtil();
				}
				return _instance;
			}
		}

		public void Share(string text, Texture2D image) {
			using (AndroidJavaClass jo = new AndroidJavaClass("com.ralnobex.social.uxShareUtil")) {
				// A null image is sent as an empty byte array instead of null.
				jo.CallStatic<AndroidJavaObject>("getInstance").Call("share", text, image != null ? image.EncodeToPNG() : new byte[0]);
			}
		}

		//--------------------------------
	}

} // namespace ralnoBex.Social
