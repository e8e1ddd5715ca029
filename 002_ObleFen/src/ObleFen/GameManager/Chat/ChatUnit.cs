/*
 * Reads one chat line from a server JSON object through the base readers, so absent fields read as
 * 0, empty text or DateTime.MinValue.
 */
using System;
using Newtonsoft.Json.Linq;
using ObleFen.Common.CHAT_DEFINE;
using ObleFen.GameData.SQLMercenary;

namespace ObleFen.GameManager.Chat
{
    /// <summary>
    /// One chat line: its channel, speaker, text and time; guild lines carry the guild, race
    /// lines the race.
    /// </summary>
    public class ChatUnit : BaseParams
    {
        public const string ID = "id";
        /// <summary>
        /// The channel and content keys are the same constants used when sending chat, so a line
        /// sent and a line received share these names.
        /// </summary>
        public const string CHANNEL = ChatPostKey.SENDCHANNELFLAG;
        public const string CONTENT = ChatPostKey.CHATCONTENT;
        public const string SPEAKER = "speaker";
        public const string TIME = "time";
        /// <summary>
        /// Shares the guild id key with the guild member unit. A line without it reads guild 0.
        /// </summary>
        public const string GUILDID = Guild.GuildMemberUnit.GUILDIDPARAMS;
        public const string RACE = "race";

        public ChatUnit() : base() { }
        public ChatUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uId { get { return getUInt(ID); } }
        public CHANNELFLAG channelType { get { return (CHANNELFLAG)getInt(CHANNEL); } }
        public string pContent { get { return getString(CONTENT); } }
        public string pSpeaker { get { return getString(SPEAKER); } }
        public DateTime speakTime { get { return getTime(TIME); } }
        public int nGuildId { get { return getInt(GUILDID); } }
        /// <summary>
        /// A missing race reads as 0 and is cast to RACETYPE.
        /// </summary>
        public RACETYPE race { get { return (RACETYPE)getInt(RACE); } }
    }
}
