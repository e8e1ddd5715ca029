using Newtonsoft.Json.Linq;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Rank
{
    /// <summary>
    /// A country's place in the world-battle ranking (country numbers are the race numbers).
    /// </summary>
    public class WorldBattleCountryUnit : BaseParams
    {
        public WorldBattleCountryUnit() : base() { }
        public WorldBattleCountryUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uRankID { get { return getUInt(RankParams.RANKID); } }
        public uint uCountry { get { return getUInt(USERPARAMS.race.ToString()); } }
        public uint worldmappoint { get { return getUInt(USERPARAMS.worldmappoints.ToString()); } }
    }
}
