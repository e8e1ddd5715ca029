// Stands in for the game's Android activity (UnityPlayer.currentActivity) and the Google Play billing
// plug-in whose methods it carries, reached by IabHelper through JAVABase under IabHelper's
// method-name constants. Billing answers unpaid: no purchase goes through, unless a test sets
// purchasesGoThrough (back to unpaid at each start). What a device bought and has not consumed stays
// with that device (its folder) across starts, as the store keeps it for the next login to settle.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace AndroidPlugins
{
    public class UnityPlayerActivity
    {
        /// <summary>Off (unpaid): every purchase flow fails. On: a purchase flow buys the product at once.</summary>
        public static bool purchasesGoThrough = false;

        /// <summary>Product type ("inapp"/"subs") of each product the game pushed, by product id.</summary>
        static readonly Dictionary<string, string> g_ProductTypes = new Dictionary<string, string>();
        /// <summary>Products bought and not consumed yet, of the current device.</summary>
        static List<string> g_Owned = new List<string>();
        /// <summary>Purchases the game has not settled yet, oldest first: { product id, purchase JSON, signature }.</summary>
        static List<string[]> g_WaitFor = new List<string[]>();
        /// <summary>Each device folder's owned and waiting purchases.</summary>
        static readonly Dictionary<string, Tuple<List<string>, List<string[]>>> g_Devices = new Dictionary<string, Tuple<List<string>, List<string[]>>>();

        /// <summary>Back to unpaid with no product known; the purchases of the device started (GAME_DEVICE_DIR) are its own.</summary>
        public static void Reset()
        {
            purchasesGoThrough = false;
            g_ProductTypes.Clear();
            string device = Environment.GetEnvironmentVariable("GAME_DEVICE_DIR") ?? string.Empty;
            Tuple<List<string>, List<string[]>> kept;
            if (!g_Devices.TryGetValue(device, out kept)) g_Devices[device] = kept = Tuple.Create(new List<string>(), new List<string[]>());
            g_Owned = kept.Item1;
            g_WaitFor = kept.Item2;
        }

        readonly object m_ApplicationContext = new object();

        public object getApplicationContext() { return m_ApplicationContext; }

        public void pushOblefenDeatail(string sku, int mallId, string type) { g_ProductTypes[sku] = type; }

        public void eraseOblefenDeatail() { g_ProductTypes.Clear(); }

        /// <summary>The store answers the product query.</summary>
        public void requestProduct(string target, string successMethod, string failedMethod)
        {
            UnityPlayer.UnitySendMessage(target, successMethod, string.Empty);
        }

        /// <summary>Owned products not yet waiting to be settled are queued again.</summary>
        public void refreshAllInventory(string target, string successMethod, string failedMethod)
        {
            foreach (string sku in g_Owned)
            {
                if (g_WaitFor.FindIndex(x => x[0] == sku) < 0)
                {
                    g_WaitFor.Add(MakePurchase(sku));
                }
            }
            UnityPlayer.UnitySendMessage(target, successMethod, string.Empty);
        }

        public void tryToRestoreVirtualPoint(string target, string successMethod, string failedMethod)
        {
            refreshAllInventory(target, successMethod, failedMethod);
        }

        public bool tryToStartPurchaseFlow(string sku, string itemType, string target, string successMethod, string failedMethod)
        {
            if (!purchasesGoThrough || string.IsNullOrEmpty(sku) || g_Owned.Contains(sku))
            {
                UnityPlayer.UnitySendMessageLater(target, failedMethod, string.Empty);
                return false;
            }
            g_ProductTypes[sku] = itemType;
            g_Owned.Add(sku);
            g_WaitFor.Add(MakePurchase(sku));
            UnityPlayer.UnitySendMessageLater(target, successMethod, sku);
            return true;
        }

        public void tryToConsumePurchase(string sku, string target, string successMethod, string failedMethod)
        {
            if (!g_Owned.Remove(sku))
            {
                UnityPlayer.UnitySendMessage(target, failedMethod, string.Empty);
                return;
            }
            g_WaitFor.RemoveAll(x => x[0] == sku);
            UnityPlayer.UnitySendMessage(target, successMethod, sku);
        }

        public bool hasProduct(string sku) { return g_Owned.Contains(sku); }

        public bool hasPurchaseWaitFor(string sku) { return g_WaitFor.FindIndex(x => x[0] == sku) >= 0; }

        public void erasePurchaseWaitFor(string sku) { g_WaitFor.RemoveAll(x => x[0] == sku); }

        /// <summary>The store's product detail JSON (Google's key names); the store stand-in knows no prices.</summary>
        public string getProductDetail(string sku)
        {
            string type;
            var detail = new Dictionary<string, string> { { "productId", sku } };
            if (g_ProductTypes.TryGetValue(sku ?? string.Empty, out type))
            {
                detail["type"] = type;
            }
            return JsonSerializer.Serialize(detail);
        }

        public string getProcessPurchase(string sku) { return WaitingField(sku, 1); }

        public string getProcessPurchaseSignature(string sku) { return WaitingField(sku, 2); }

        /// <summary>Product id of the oldest purchase waiting to be settled, or empty.</summary>
        public string getNextProcessPurchase() { return g_WaitFor.Count > 0 ? g_WaitFor[0][0] : string.Empty; }

        static string WaitingField(string sku, int field)
        {
            string[] purchase = g_WaitFor.Find(x => x[0] == sku);
            return purchase == null ? string.Empty : purchase[field];
        }

        /// <summary>A purchase record in Google's form, signed with a hash of the stand-in's own.</summary>
        static string[] MakePurchase(string sku)
        {
            string json = JsonSerializer.Serialize(new Dictionary<string, object> {
                { "orderId", "GPA." + Guid.NewGuid().ToString("N") },
                { "productId", sku },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", Guid.NewGuid().ToString("N") } });
            return new[] { sku, json, Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json))) };
        }
    }
}
