/*
 * A list of MailUnit entries that ArrayParams builds from a JSON array or its text; this class
 * adds nothing of its own.
 */
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Mail
{
    /// <summary>
    /// The user's mails.
    /// </summary>
    public class MailParams : ArrayParams<MailUnit>
    {
        public MailParams() : base() { }
        public MailParams(string receivedJSONArrayCode) : base(receivedJSONArrayCode) { }
        public MailParams(JArray receivedJSONArray) : base(receivedJSONArray) { }
    }
}
