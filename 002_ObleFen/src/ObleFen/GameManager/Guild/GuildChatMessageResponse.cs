using System;
using Newtonsoft.Json.Linq;
using ObleFen.Common.GUILD_DEFINE;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// Reply of getting or writing guild messages: the messages and the server time to ask from
    /// next.
    /// </summary>
    public class GuildChatMessageResponse : BaseParams
    {
        public const string DATAMESSAGES = "datamessages";
        public const string FINALREQUESTTIME = GuildPostKey.FINALREQUESTTIME;

        public GuildChatMessageResponse() : base() { }
        public GuildChatMessageResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Null when the reply has no messages.</summary>
        public ArrayParams<GuildChatMessageUnit> receivedMessageUnits { get { JArray a = getArray(DATAMESSAGES); return a == null ? null : new ArrayParams<GuildChatMessageUnit>(a); } }
        /// <summary>MinValue when absent.</summary>
        public DateTime receivedTime { get { return getTime(FINALREQUESTTIME); } }
    }
}
