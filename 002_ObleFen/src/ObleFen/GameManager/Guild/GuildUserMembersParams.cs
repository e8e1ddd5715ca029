using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// Reply of the guild-members service (members or join requests): the list, the guild and
    /// the player's membership.
    /// </summary>
    public class GuildUserMembersParams : GuildCheckResponse
    {
        public const string DATAMEMBERS = "datamembers";

        public GuildUserMembersParams() : base() { }
        public GuildUserMembersParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Null when the reply has no list.</summary>
        public ArrayParams<GuildUserMemberUnit> responseMembers { get { JArray a = getArray(DATAMEMBERS); return a == null ? null : new ArrayParams<GuildUserMemberUnit>(a); } }
    }
}
