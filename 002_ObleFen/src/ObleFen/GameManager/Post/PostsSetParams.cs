using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Post
{
    /// <summary>
    /// The post box a reply carries (the posts changed since the client's last post sync), and
    /// that sync time.
    /// </summary>
    public class PostsSetParams : BaseParams
    {
        public const string DATAPOSTS = "dataposts";
        public const string UPDATETIMEPARAMS = "postupdatetime";

        private static DateTime g_LastUpdateTime = DateTime.MinValue;

        public PostsSetParams() : base() { }
        public PostsSetParams(JObject receivedJSONObject) : base(receivedJSONObject)
        {
            DateTime time = getTime(UPDATETIMEPARAMS);
            if (time != DateTime.MinValue) g_LastUpdateTime = time;
        }

        /// <summary>
        /// Null when the reply has no post box.
        /// </summary>
        public PostParams receivedPosts { get { JObject o = getObject(DATAPOSTS); return o == null ? null : new PostParams(o); } }

        /// <summary>
        /// Adds the last post sync time (0 before any) to a request's fields.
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
