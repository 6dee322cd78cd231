// Stand-in for the Appodeal Android plugin of ralnoBex (com.ralnobex.ads.uxAppodeal): every ad type started is loaded, a shown ad plays to its end.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("com.ralnobex.ads.uxAppodeal")]
    public class AppodealPlugin : AndroidPlugin
    {
        const string Bridge = "uxAppodeal";

        public string AppKey { get; private set; }
        public int LoadedTypes { get; private set; }
        public bool BannerShown { get; private set; }
        public readonly List<int> ShownAds = new List<int>();

        public override object CallStatic(string method, object[] args) { return method == "getInstance" ? this : null; }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "initialize": AppKey = (string)args[0]; LoadedTypes = (int)args[1]; break;
                case "isLoaded": return (LoadedTypes & (int)args[0]) != 0;
                case "show":
                    ShownAds.Add((int)args[0]);
                    UnityPlayer.UnitySendMessage(Bridge, "OnAdClosed", "true");
                    break;
                case "showBanner": BannerShown = true; break;
                case "hideBanner": BannerShown = false; break;
            }
            return null;
        }
    }
}
