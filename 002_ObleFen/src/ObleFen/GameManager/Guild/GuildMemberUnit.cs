/*
 * Reads the player's guild membership from a reply: the ids, the rank as a GuildMemberRank value
 * and its display name, the total contribution, and one contribution per resource. The rank is the
 * stored integer cast to the enum. The per-resource values are read under the GuildPostKey
 * contribution keys.
 */
using Newtonsoft.Json.Linq;
using ObleFen.Common.GUILD_DEFINE;
using ObleFen.Common.USERBATTLE_DEFINE;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// The player as a guild member: the guild, the member rank and what the player contributed
    /// (in total and per resource).
    /// </summary>
    public class GuildMemberUnit : BaseParams
    {
        public const string USERIDPARAMS = UserBattlePostKey.USERID;
        public const string GUILDIDPARAMS = "guildid";
        public const string RANKPARAMS = "rank";
        public const string RANKNAMEPARAMS = "rankname";
        public const string CONTRIBUTIONPARAMS = "contribution";

        public GuildMemberUnit() : base() { }
        public GuildMemberUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint userID { get { return getUInt(USERIDPARAMS); } }
        public uint guildID { get { return getUInt(GUILDIDPARAMS); } }
        public GuildMemberRank currentRanK { get { return (GuildMemberRank)getInt(RANKPARAMS); } }
        public string pRank { get { return getString(RANKNAMEPARAMS); } }
        public int currentContribution { get { return getInt(CONTRIBUTIONPARAMS); } }
        /// <summary>
        /// These four reads have no constants of their own, so changing the GuildPostKey keys also
        /// changes what is read here.
        /// </summary>
        public int currentContributedFood { get { return getInt(GuildPostKey.GUILDFOODCONTRIB); } }
        public int currentContributedWater { get { return getInt(GuildPostKey.GUILDWATERCONTRIB); } }
        public int currentContributedWood { get { return getInt(GuildPostKey.GUILDWOODCONTRIB); } }
        public int currentContributedMaterial { get { return getInt(GuildPostKey.GUILDMATERIALCONTRIB); } }
    }
}
