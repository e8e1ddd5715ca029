/*
 * Reads one guild-ranking entry from JSON, taking the rank from RankParams' key and the guild
 * fields under the same keys GuildUnit uses, so a key renamed in GuildUnit is renamed here as
 * well.
 */
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Guild;

namespace ObleFen.GameManager.Rank
{
    /// <summary>
    /// A guild's place in the guild ranking; guild fields under GuildUnit's keys.
    /// </summary>
    public class GuildRankUnit : BaseParams
    {
        public GuildRankUnit() : base() { }
        public GuildRankUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uRankID { get { return getUInt(RankParams.RANKID); } }
        public string pName { get { return getString(GuildUnit.NAMEPARAMS); } }
        public string pPresident { get { return getString(GuildUnit.PRESIDENTPARAMS); } }
        public uint uGuildLv { get { return getUInt(GuildUnit.LEVELPARAMS); } }
        public uint uMemberCount { get { return getUInt(GuildUnit.MEMBERCOUNTPARAMS); } }
        public uint uPrestige { get { return getUInt(GuildUnit.PRESTIGEPARAMS); } }
    }
}
