using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// Reply of looking at a guild member: the member's user and towns, as the login reply has
    /// the player's.
    /// </summary>
    public class GuildUserMemberDetailUnit : GuildCheckResponse
    {
        public const string DATAUSER = ComplexUserResponseParams.DATAUSER;
        public const string DATATOWNS = nameof(ClientParams.CLIENT_PARAM.datatowns);

        public GuildUserMemberDetailUnit() : base() { }
        public GuildUserMemberDetailUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public UserParams responseMemberDetail { get { return part<UserParams>(DATAUSER); } }
        /// <summary>Empty when the reply has no towns.</summary>
        public TownParams responseMemberTownsDetail { get { return new TownParams(getArray(DATATOWNS)); } }
    }
}
