// Stand-in for the native share Android plugin of ralnoBex (com.ralnobex.social.uxShareUtil): what is shared is logged and recorded in a list.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidPlugins
{
    public class SharedItem
    {
        public string Text;
        public bool WithImage;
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
                Shared.Add(new SharedItem { Text = (string)args[0], WithImage = (bool)args[1] });
                Debug.Log("share: " + ((string)args[0]).Replace("\n", "\\n") + ((bool)args[1] ? " (with image)" : ""));
            }
            return null;
        }
    }
}
