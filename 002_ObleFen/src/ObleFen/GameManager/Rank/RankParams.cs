using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Rank
{
    /// <summary>
    /// Reply of a ranking service: the guild, mercenary or user ranking, whichever was asked.
    /// </summary>
    public class RankParams : BaseParams
    {
        public const string DATAGUILDRANK = "dataguildrank";
        public const string DATAMERCRANK = "datamercrank";
        public const string DATAUSERRANK = "datauserrank";
        /// <summary>Place in a ranking (1 is first), a key of every rank unit.</summary>
        public const string RANKID = "rankid";

        public RankParams() : base() { }
        public RankParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Each list is null when the reply does not carry it.</summary>
        public ArrayParams<GuildRankUnit> guildRankUnitLists { get { return list<GuildRankUnit>(DATAGUILDRANK); } }
        public ArrayParams<MercRankUnit> mercRankUnitLists { get { return list<MercRankUnit>(DATAMERCRANK); } }
        public ArrayParams<UserRankUnit> userRankUnitLists { get { return list<UserRankUnit>(DATAUSERRANK); } }

        private ArrayParams<T> list<T>(string key) where T : BaseParams, new() { JArray a = getArray(key); return a == null ? null : new ArrayParams<T>(a); }
    }
}
