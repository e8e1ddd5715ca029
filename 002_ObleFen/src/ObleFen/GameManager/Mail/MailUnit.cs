/*
 * Reads one mail from a reply and lets code change its read state. The id, subject, content, face
 * and state keys are MailPostKey constants, so the reply uses the same field names as the mail
 * requests. The state is stored as an integer, and MailState casts it to and from MAILSTATE.
 * Setting it writes into the same JSON, so later reads see the new state.
 */
using System;
using Newtonsoft.Json.Linq;
using ObleFen.Common.MAIL_DEFINE;

namespace ObleFen.GameManager.Mail
{
    /// <summary>
    /// One mail: sender, subject, text, face, time, read state and the item it holds.
    /// </summary>
    public class MailUnit : BaseParams
    {
        public const string MAILID = MailPostKey.MAILID;
        public const string SUBJECT = MailPostKey.MAILSUBJECT;
        public const string CONTENT = MailPostKey.MAILCONTENT;
        public const string FACE = MailPostKey.MAILFACE;
        public const string STATE = MailPostKey.MAILSTATE;
        public const string SENDER = "sender";
        public const string SENDERID = "senderid";
        public const string SENDTIME = "sendtime";
        public const string ITEMNUMBER = "itemnumber";

        public MailUnit() : base() { }
        public MailUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uMailId { get { return getUInt(MAILID); } }
        public string pSubject { get { return getString(SUBJECT); } }
        public string pContent { get { return getString(CONTENT); } }
        public string pFace { get { return getString(FACE); } }
        public string pSenderName { get { return getString(SENDER); } }
        /// <summary>0 for system mail.</summary>
        public uint uSenderId { get { return getUInt(SENDERID); } }
        public DateTime SendTime { get { return getTime(SENDTIME); } }
        /// <summary>The item data number the mail holds; 0 for none.</summary>
        public uint uItemNumber { get { return getUInt(ITEMNUMBER); } }
        /// <summary>
        /// A stored number with no matching MAILSTATE member still casts without error and comes
        /// back as that raw value.
        /// </summary>
        public MAILSTATE MailState { get { return (MAILSTATE)getInt(STATE); } set { setValue(STATE, (int)value); } }
    }
}
