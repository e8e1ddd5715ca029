/*
 * Reads one guild's record from a reply, and each property looks up its key on every access. Only
 * the announcement can be set: it is written into the same JSON under the GuildPostKey announce
 * key, so the edited text is read back at once under the request's field name. The leaders are
 * given by name as strings, not by id.
 */
using Newtonsoft.Json.Linq;
using ObleFen.Common.GUILD_DEFINE;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// A guild: its name, level, prestige and rank, members, announcement, leaders and the total
    /// the members contributed.
    /// </summary>
    public class GuildUnit : BaseParams
    {
        public const string IDPARAMS = "id";
        public const string NAMEPARAMS = "name";
        public const string LEVELPARAMS = "level";
        public const string PRESTIGEPARAMS = "prestige";
        public const string RANKPARAMS = "rank";
        public const string MEMBERCOUNTPARAMS = "membercount";
        public const string MAXMEMBERPARAMS = "maxmember";
        public const string ANNOUNCEPARAMS = GuildPostKey.GUILDANNOUNCE;
        public const string PRESIDENTPARAMS = "president";
        public const string VICEPRESIDENTPARAMS = "vicepresident";
        public const string CONTRIBUTIONPARAMS = "contribution";

        public GuildUnit() : base() { }
        public GuildUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public int nId { get { return getInt(IDPARAMS); } }
        public string pName { get { return getString(NAMEPARAMS); } }
        public int nLevel { get { return getInt(LEVELPARAMS); } }
        public int Prestige { get { return getInt(PRESTIGEPARAMS); } }
        public int nRank { get { return getInt(RANKPARAMS); } }
        public int nMembercount { get { return getInt(MEMBERCOUNTPARAMS); } }
        public int nMaxmember { get { return getInt(MAXMEMBERPARAMS); } }
        /// <summary>
        /// The setter stores the string with setValue, and the getter reads it from the same key,
        /// so there is no separate cached copy to keep in step.
        /// </summary>
        public string pAnnounce { get { return getString(ANNOUNCEPARAMS); } set { setValue(ANNOUNCEPARAMS, value); } }
        public string pPresident { get { return getString(PRESIDENTPARAMS); } }
        public string pVicepresident { get { return getString(VICEPRESIDENTPARAMS); } }
        public int totalContribution { get { return getInt(CONTRIBUTIONPARAMS); } }
    }
}
