using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Chat
{
    /// <summary>
    /// The chats a reply carries (those newer than the client's last chat time), whether newer
    /// ones wait, and that chat time.
    /// </summary>
    public class ChatsSetParams : BaseParams
    {
        public const string DATANEWCHATS = "datachats";
        public const string NEEDUPDATE = "needupdate";
        public const string UPDATETIMEPARAMS = "chatupdatetime";

        public static DateTime lastUpdateTime = DateTime.MinValue;

        public ChatsSetParams() : base() { }
        public ChatsSetParams(JToken receivedJSONToken) : base(receivedJSONToken as JObject)
        {
            DateTime time = getTime(UPDATETIMEPARAMS);
            if (time != DateTime.MinValue) lastUpdateTime = time;
        }

        public ChatParams dataNewChats { get { return new ChatParams(getArray(DATANEWCHATS)); } }
        public bool needupdate { get { return getBool(NEEDUPDATE); } }

        /// <summary>
        /// Adds the last chat time (0 before any) to a request's fields.
        /// </summary>
        public static Dictionary<string, string> pushNewTime(Dictionary<string, string> fields)
        {
            if (fields == null) fields = new Dictionary<string, string>();
            fields[UPDATETIMEPARAMS] = lastUpdateTime == DateTime.MinValue ? "0" : Localize.GenerateTimeStamp(lastUpdateTime);
            return fields;
        }

        public static void Clear() { lastUpdateTime = DateTime.MinValue; }
    }
}
