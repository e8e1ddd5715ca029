/*
 * Reads one guild message from a reply; every property looks up its key each time, and nothing can
 * be changed. The target name, face and content keys are GuildPostKey constants, and the writer id
 * key is the battle user id key, so the reply fields share names with the request fields.
 */
using System;
using Newtonsoft.Json.Linq;
using ObleFen.Common.GUILD_DEFINE;
using ObleFen.Common.USERBATTLE_DEFINE;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Guild
{
    /// <summary>
    /// One guild message-book entry: writer, reader (none for the whole guild), face, text and time.
    /// </summary>
    public class GuildChatMessageUnit : BaseParams
    {
        public const string MESSAGEID = "messageid";
        public const string USERID = UserBattlePostKey.USERID;
        public const string TARGETUSERID = "targetuserid";
        public const string TARGETUSERNAME = GuildPostKey.MESSAGETARGET;
        public const string FACE = GuildPostKey.MESSAGEFACE;
        public const string CONTENT = GuildPostKey.MESSAGECONTENTTARGET;
        public const string TIME = "time";

        public GuildChatMessageUnit() : base() { }
        public GuildChatMessageUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint messageID { get { return getUInt(MESSAGEID); } }
        public uint userID { get { return getUInt(USERID); } }
        /// <summary>
        /// The writer's name is read under the name of the USERPARAMS.name member, not under a
        /// constant of this class.
        /// </summary>
        public string userName { get { return getString(USERPARAMS.name.ToString()); } }
        /// <summary>0 and empty for a message to the whole guild.</summary>
        public uint targetUserID { get { return getUInt(TARGETUSERID); } }
        public string targetUserName { get { return getString(TARGETUSERNAME); } }
        public string emotionFace { get { return getString(FACE); } }
        public string messageContext { get { return getString(CONTENT); } }
        public DateTime messageTime { get { return getTime(TIME); } }
    }
}
