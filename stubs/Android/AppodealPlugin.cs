// Stand-in for the Appodeal Android plugin of ralnoBex (com.ralnobex.ads.uxAppodeal): every ad type started is loaded, a shown ad plays to
// its end; what the phone shows is logged.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("com.ralnobex.ads.uxAppodeal")]
    public class AppodealPlugin : AndroidPlugin
    {
        const string Bridge = "uxAppodeal";
        static readonly string[] Kinds = { "interstitial", "skippable video", "rewarded video" };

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
                    Debug.Log("ad: " + Kinds[System.Numerics.BitOperations.TrailingZeroCount((int)args[0])] + " played");
                    UnityPlayer.UnitySendMessage(Bridge, "OnAdClosed", "true");
                    break;
                case "showBanner": BannerShown = true; Debug.Log("ad: banner shown"); break;
                case "hideBanner": BannerShown = false; Debug.Log("ad: banner hidden"); break;
            }
            return null;
        }
    }
}
