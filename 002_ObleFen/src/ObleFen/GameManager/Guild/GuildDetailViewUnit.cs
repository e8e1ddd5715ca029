using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// Reply of looking at a guild by name: the guild and the player's standing in it (a request
    /// or a membership), null when none.
    /// </summary>
    public class GuildDetailViewUnit : GuildCheckResponse
    {
        public GuildDetailViewUnit() : base() { }
        public GuildDetailViewUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public GuildUnit guildSearchUnit { get { return guildUnit; } }
        public GuildMemberUnit currentSearchGuildMembersSelf { get { return selfMemberDetail; } }
    }
}
