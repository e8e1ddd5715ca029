// Stands in for the Metaps analytics SDK's Unity script (ObleFen.Communication.SDK.MetapsAnalyticsScript):
// sends nothing, records each event it was asked to track.
using System.Collections.Generic;

namespace ObleFen.Communication.SDK
{
    public class MetapsAnalyticsScript
    {
        /// <summary>Everything tracked, oldest first, e.g. "Event Tutorial Alice 3", "Purchase gold1 1.99 JPY".</summary>
        public static readonly List<string> tracked = new List<string>();

        public static void TrackEvent(string category, string name)
        {
            tracked.Add(string.Join(" ", "Event", category, name));
        }

        public static void TrackEvent(string category, string name, int value)
        {
            tracked.Add(string.Join(" ", "Event", category, name, value));
        }

        public static void TrackPurchase(string productId, double price, string currency)
        {
            tracked.Add(string.Join(" ", "Purchase", productId, price, currency));
        }

        public static void TrackSpend(string category, string name, int value)
        {
            tracked.Add(string.Join(" ", "Spend", category, name, value));
        }
    }
}
