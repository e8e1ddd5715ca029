/*
 * Reads one user-ranking entry from JSON. Most keys are USERPARAMS member names turned into
 * strings, so renaming an enum member changes which key is read. The guild name comes from
 * GuildPostKey, and the workforce from its own key.
 */
using Newtonsoft.Json.Linq;
using ObleFen.Common.GUILD_DEFINE;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Rank
{
    /// <summary>
    /// A user's place in the user ranking; user fields under the USERPARAMS names.
    /// </summary>
    public class UserRankUnit : BaseParams
    {
        public const string WORKFORCE = "workforce";

        public UserRankUnit() : base() { }
        public UserRankUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uRankID { get { return getUInt(RankParams.RANKID); } }
        public string pUserName { get { return getString(USERPARAMS.name.ToString()); } }
        public string pGuildName { get { return getString(GuildPostKey.GUILDNAME); } }
        /// <summary>
        /// The number is cast without a range check, so a value outside RACETYPE still yields a
        /// RACETYPE.
        /// </summary>
        public RACETYPE race { get { return (RACETYPE)getInt(USERPARAMS.race.ToString()); } }
        public uint uLv { get { return getUInt(USERPARAMS.level.ToString()); } }
        public uint uPrestige { get { return getUInt(USERPARAMS.prestige.ToString()); } }
        public uint uCrusade { get { return getUInt(USERPARAMS.crusade.ToString()); } }
        /// <summary>The people of the user's towns.</summary>
        public uint uWorkforce { get { return getUInt(WORKFORCE); } }
    }
}
