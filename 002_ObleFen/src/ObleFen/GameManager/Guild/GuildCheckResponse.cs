using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Client;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// Reply of checking the player's guild (and of creating one): the guild and the player's
    /// membership, both null when the player has no guild. Its parts are the login reply's.
    /// </summary>
    public class GuildCheckResponse : BaseParams
    {
        public const string DATAGUILD = nameof(ClientParams.CLIENT_PARAM.dataguild);
        public const string DATAGUILDMEMBER = nameof(ClientParams.CLIENT_PARAM.dataguildmember);

        public GuildCheckResponse() : base() { }
        public GuildCheckResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public GuildUnit guildUnit { get { return part<GuildUnit>(DATAGUILD); } }
        public GuildMemberUnit selfMemberDetail { get { return part<GuildMemberUnit>(DATAGUILDMEMBER); } }

        /// <summary>
        /// The object part under key as a T; null when absent.
        /// </summary>
        protected T part<T>(string key) where T : BaseParams, new()
        {
            JObject o = getObject(key);
            if (o == null) return null;
            T unit = new T();
            unit.JSONReload(o);
            return unit;
        }
    }
}
