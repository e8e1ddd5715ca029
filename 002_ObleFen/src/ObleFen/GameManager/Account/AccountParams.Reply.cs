using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Account
{
    /// <summary>
    /// The account part of the login reply; keys are the ACCOUNTPARAMS names.
    /// </summary>
    public class AccountParams : BaseParams
    {
        public AccountParams() : base() { }
        public AccountParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public int POINTS { get { return getInt(ACCOUNTPARAMS.points.ToString()); } }
        public int VIPPOINTS { get { return getInt(ACCOUNTPARAMS.vippoints.ToString()); } }
        public int WORLDMAPPOINTS { get { return getInt(ACCOUNTPARAMS.worldmappoints.ToString()); } }
        public bool ISGM { get { return getBool(ACCOUNTPARAMS.isgm.ToString()); } }
    }
}
