using Newtonsoft.Json.Linq;
using ObleFen.Common.GUILD_DEFINE;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// Reply of changing the guild announcement: the announcement as stored.
    /// </summary>
    public class GuildAnnounceChangeResponse : BaseParams
    {
        public const string ANNOUNCE = GuildPostKey.GUILDANNOUNCE;

        public GuildAnnounceChangeResponse() : base() { }
        public GuildAnnounceChangeResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public string newAnnounce { get { return getString(ANNOUNCE); } }
    }
}
