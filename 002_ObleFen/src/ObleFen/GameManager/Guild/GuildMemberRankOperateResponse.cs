using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// Reply of raising or lowering a member's rank: the member afterwards and the guild.
    /// </summary>
    public class GuildMemberRankOperateResponse : GuildCheckResponse
    {
        public const string DATAMEMBER = "datamember";

        public GuildMemberRankOperateResponse() : base() { }
        public GuildMemberRankOperateResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public GuildUserMemberUnit memberNeedUpdate { get { return part<GuildUserMemberUnit>(DATAMEMBER); } }
        public GuildUnit newGuildData { get { return guildUnit; } }
    }
}
