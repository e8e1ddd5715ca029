using System;
using Newtonsoft.Json.Linq;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// One member (or join request) in a guild's member list: the user, the rank and its title,
    /// the contribution, and when the user joined and was last seen. User fields go under the
    /// USERPARAMS names.
    /// </summary>
    public class GuildUserMemberUnit : BaseParams
    {
        public const string USERID = GuildMemberUnit.USERIDPARAMS;
        public const string RANK = GuildMemberUnit.RANKPARAMS;
        public const string RANKNAME = GuildMemberUnit.RANKNAMEPARAMS;
        public const string CONTRIBUTION = GuildMemberUnit.CONTRIBUTIONPARAMS;
        public const string JOINTIME = "jointime";

        public GuildUserMemberUnit() : base() { }
        public GuildUserMemberUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint userID { get { return getUInt(USERID); } }
        public string pUesrName { get { return getString(USERPARAMS.name.ToString()); } }
        public RACETYPE uesrRace { get { return (RACETYPE)getInt(USERPARAMS.race.ToString()); } }
        public uint nUserLevel { get { return getUInt(USERPARAMS.level.ToString()); } }
        public GuildMemberRank currentRanK { get { return (GuildMemberRank)getInt(RANK); } }
        public string pRank { get { return getString(RANKNAME); } }
        public uint currentContribution { get { return getUInt(CONTRIBUTION); } }
        public DateTime time { get { return getTime(JOINTIME); } }
        public DateTime lastUpdateTime { get { return getTime(USERPARAMS.finallogintime.ToString()); } }
    }
}
