using Newtonsoft.Json.Linq;
using ObleFen.Common.GUILD_DEFINE;

namespace ObleFen.GameManager.Rank
{
    /// <summary>
    /// A guild's place in the guild ranking.
    /// </summary>
    public class GuildRankUnit : BaseParams
    {
        public const string PRESIDENT = "president";
        public const string LEVEL = "level";
        public const string MEMBERCOUNT = "membercount";
        public const string PRESTIGE = "prestige";

        public GuildRankUnit() : base() { }
        public GuildRankUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uRankID { get { return getUInt(RankParams.RANKID); } }
        public string pName { get { return getString(GuildPostKey.GUILDNAME); } }
        public string pPresident { get { return getString(PRESIDENT); } }
        public uint uGuildLv { get { return getUInt(LEVEL); } }
        public uint uMemberCount { get { return getUInt(MEMBERCOUNT); } }
        public uint uPrestige { get { return getUInt(PRESTIGE); } }
    }
}
