using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// Reply of asking to join a guild or withdrawing the request: the player's standing in that
    /// guild afterwards, null when none.
    /// </summary>
    public class GuildUserRequestProcessResponse : GuildCheckResponse
    {
        public GuildUserRequestProcessResponse() : base() { }
        public GuildUserRequestProcessResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public GuildMemberUnit memberSelfDetail { get { return selfMemberDetail; } }
    }
}
