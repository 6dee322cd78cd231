// Stand-in for the native share Android plugin of ralnoBex (com.ralnobex.social.uxShareUtil): what is shared (a text and a PNG
// image, empty for none) is logged and recorded in a list.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidPlugins
{
    public class SharedItem
    {
        public string Text;
        public byte[] Image;
    }

    [JavaClass("com.ralnobex.social.uxShareUtil")]
    public class SharePlugin : AndroidPlugin
    {
        public readonly List<SharedItem> Shared = new List<SharedItem>();

        public override object CallStatic(string method, object[] args) { return method == "getInstance" ? this : null; }

        public override object Call(string method, object[] args)
        {
            if (method == "share")
            {
                Shared.Add(new SharedItem { Text = (string)args[0], Image = (byte[])args[1] });
                Debug.Log("share: " + ((string)args[0]).Replace("\n", "\\n") + (((byte[])args[1]).Length > 0 ? " (with image)" : ""));
            }
            return null;
        }
    }
}
