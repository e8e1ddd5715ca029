/*
 * Wraps a friend search reply and keeps the last update time the server sent in one static field
 * shared by all instances. pushNewTime sends that time with the next search, and Clear forgets it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Friend
{
    /// <summary>
    /// The users a friend search reply carries, and the time of the last search.
    /// </summary>
    public class FriendUserDataSetParams : BaseParams
    {
        public const string DATAALLFRIENDUSERS = "datafriendusers";
        public const string UPDATETIMEPARAMS = "frienduserupdatetime";

        private static DateTime g_LastUpdateTime = DateTime.MinValue;

        public FriendUserDataSetParams() : base() { }
        public FriendUserDataSetParams(JObject receivedJSONObject) : base(receivedJSONObject)
        {
            DateTime time = getTime(UPDATETIMEPARAMS);
            // A reply without a time leaves the stored time as it was, so a partial reply never
            // wipes an older value.
            if (time != DateTime.MinValue) g_LastUpdateTime = time;
        }

        public FriendUserUnitsParams dataAllFriendUsers { get { return new FriendUserUnitsParams(getArray(DATAALLFRIENDUSERS)); } }

        public static Dictionary<string, string> pushNewTime(Dictionary<string, string> fields)
        {
            if (fields == null) fields = new Dictionary<string, string>();
            // Sends "0" until a time has been stored, and again after Clear.
            fields[UPDATETIMEPARAMS] = g_LastUpdateTime == DateTime.MinValue ? "0" : Localize.GenerateTimeStamp(g_LastUpdateTime);
            return fields;
        }

        public static void Clear() { g_LastUpdateTime = DateTime.MinValue; }
    }
}
