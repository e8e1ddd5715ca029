/*
 * Reads one entry of the day's world-battle ranking from JSON. The rank sits under RankParams'
 * key, and the name, level and world map points sit under USERPARAMS member names.
 */
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Rank
{
    /// <summary>
    /// A user's place in the day's world-battle ranking.
    /// </summary>
    public class WorldBattleDayUnit : BaseParams
    {
        public WorldBattleDayUnit() : base() { }
        public WorldBattleDayUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uRankID { get { return getUInt(RankParams.RANKID); } }
        public string pUserName { get { return getString(USERPARAMS.name.ToString()); } }
        public uint uLv { get { return getUInt(USERPARAMS.level.ToString()); } }
        public uint worldmappoint { get { return getUInt(USERPARAMS.worldmappoints.ToString()); } }
    }
}
