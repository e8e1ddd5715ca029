/*
 * Holds the menu-news array of a reply and, each time one is built from JSON, raises a static
 * timestamp to the newest updateTime among its entries. All instances share that timestamp, and
 * only Clear resets it.
 */
using System;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.NewRequest
{
    /// <summary>
    /// The menu news a reply carries, and the time of the last news received.
    /// </summary>
    public class NewRequestesParams : BaseParams
    {
        public const string DATAALLNEWREQUEST = "datanewrequests";

        /// <summary>
        /// Starts at DateTime.MinValue so any real update time is newer; it only moves forward
        /// until Clear.
        /// </summary>
        private static DateTime g_LastUpdateTime = DateTime.MinValue;

        public NewRequestesParams() : base() { }
        public NewRequestesParams(JObject receivedJSONObject) : base(receivedJSONObject)
        {
            foreach (NewRequestUnit each in dataAllNewRequest.GetAll())
                if (each.updateTime > g_LastUpdateTime) g_LastUpdateTime = each.updateTime;
        }

        /// <summary>
        /// Only tests whether the array is there, not whether it holds entries.
        /// </summary>
        public bool hasNewRequest { get { return getArray(DATAALLNEWREQUEST) != null; } }
        /// <summary>
        /// Builds a new wrapper on every read.
        /// </summary>
        public AllNewRequestParams dataAllNewRequest { get { return new AllNewRequestParams(getArray(DATAALLNEWREQUEST)); } }

        public static void Clear() { g_LastUpdateTime = DateTime.MinValue; }
    }
}
