// Stand-in for the Google Play billing Android plugin of ralnoBex (com.ralnobex.iap.uxIapManager): nothing is paid unless a test approves it.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace AndroidPlugins
{
    [JavaClass("com.ralnobex.iap.uxIapManager")]
    public class GooglePlayBillingPlugin : AndroidPlugin
    {
        const string Bridge = "uxIapManager";
        const int Ok = 0, Cancelled = 2, AlreadyOwned = 3;
        public const string Price = "$0.99";

        readonly List<string> _approved = new List<string>();
        int _nextRequestId;

        // Non-consumables bought in this world: what a restore finds.
        public readonly List<string> Owned = new List<string>();

        // The next purchase of this product is paid instead of cancelled.
        public static void ApproveNextPurchase(string productId) { Instance<GooglePlayBillingPlugin>()._approved.Add(productId); }

        public override object CallStatic(string method, object[] args) { return method == "getInstance" ? this : null; }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "canMakePayment": return true;
                case "purchaseProduct": return Purchase((string)args[0], (bool)args[1]);
                case "restorePurchases": return Answer("OnPurchasesRestored", Ok, Owned);
                case "requestProducts": return Answer("OnProductsReceived", Ok, (string[])args[0]);
            }
            return null;
        }

        int Purchase(string productId, bool consumable)
        {
            if (Owned.Contains(productId))
                return Answer("OnPurchaseFinished", AlreadyOwned, new[] { productId });
            if (!_approved.Remove(productId))
                return Answer("OnPurchaseFinished", Cancelled, new string[0]);
            if (!consumable)
                Owned.Add(productId);
            return Answer("OnPurchaseFinished", Ok, new[] { productId });
        }

        int Answer(string message, int resultCode, IEnumerable<string> productIds)
        {
            int requestId = _nextRequestId++;
            var data = productIds.Select(id => new { oId = id, price = Price }).ToArray();
            UnityPlayer.UnitySendMessage(Bridge, message, JsonSerializer.Serialize(new { rId = requestId, rc = resultCode, data = data }));
            return requestId;
        }
    }
}
