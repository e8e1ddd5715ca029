using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// Reply of contributing resources: the town's resources, the guild and the player's membership.
    /// </summary>
    public class GuildContributeResponse : ComplexTownResponseParams
    {
        public GuildContributeResponse() : base() { }
        public GuildContributeResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public GuildUnit guildUnit { get { return getUnit<GuildUnit>(GuildCheckResponse.DATAGUILD); } }
        public GuildMemberUnit selfMemberDetail { get { return getUnit<GuildMemberUnit>(GuildCheckResponse.DATAGUILDMEMBER); } }
    }
}
