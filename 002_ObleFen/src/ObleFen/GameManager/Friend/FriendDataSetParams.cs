using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Friend
{
    /// <summary>
    /// The friend relations a reply carries (those changed since the client's last friend sync),
    /// and that sync time.
    /// </summary>
    public class FriendDataSetParams : BaseParams
    {
        public const string DATAALLFRIENDES = "datafriends";
        public const string UPDATETIMEPARAMS = "friendupdatetime";

        private static DateTime g_LastUpdateTime = DateTime.MinValue;

        public FriendDataSetParams() : base() { }
        public FriendDataSetParams(JObject receivedJSONObject) : base(receivedJSONObject)
        {
            DateTime time = getTime(UPDATETIMEPARAMS);
            if (time != DateTime.MinValue) g_LastUpdateTime = time;
        }

        public FriendUnitsParams dataAllFriendes { get { return new FriendUnitsParams(getArray(DATAALLFRIENDES)); } }

        /// <summary>
        /// Adds the last friend sync time (0 before any) to a request's fields.
        /// </summary>
        public static Dictionary<string, string> pushNewTime(Dictionary<string, string> fields)
        {
            if (fields == null) fields = new Dictionary<string, string>();
            fields[UPDATETIMEPARAMS] = g_LastUpdateTime == DateTime.MinValue ? "0" : Localize.GenerateTimeStamp(g_LastUpdateTime);
            return fields;
        }

        public static void Clear() { g_LastUpdateTime = DateTime.MinValue; }
    }
}
