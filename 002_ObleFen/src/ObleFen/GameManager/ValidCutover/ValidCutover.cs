using System;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Client;

namespace ObleFen.GameManager.ValidCutover
{
    /// <summary>
    /// A device-transfer account: its account, password and the time it is good until.
    /// </summary>
    public class ValidCutover : BaseParams
    {
        public const string ACCOUNT = "account";
        public const string PASSWORD = "password";
        public const string VALIDTIME = "validtime";

        public ValidCutover() : base() { }
        public ValidCutover(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public string pAccount { get { return getString(ACCOUNT); } }
        public string pPassword { get { return getString(PASSWORD); } }
        public DateTime Validtime { get { return getTime(VALIDTIME); } }
        /// <summary>True until the valid time passes on the server clock.</summary>
        public bool bValid { get { return Validtime > ClientParams.NOWSERVERUTCTIME; } }
    }
}
