using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Mail
{
    /// <summary>
    /// Reply of the mail-get service: the mail list.
    /// </summary>
    public class GetMailParams : BaseParams
    {
        public const string DATAMAIL_KEY = "datamail";

        public GetMailParams() : base() { }
        public GetMailParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>The mail array; null when the reply has none.</summary>
        public JToken DATAMAIL { get { JToken t; return CheckIsExist(DATAMAIL_KEY, out t) ? t : null; } }
    }
}
