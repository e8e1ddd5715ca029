using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.CreateUserChk
{
    /// <summary>
    /// Reply of checking (or changing) a user and town name: whether each name is banned or
    /// already taken.
    /// </summary>
    public class CreateUserChkParams : BaseParams
    {
        public const string USERNAMEBAN = "usernameban";
        public const string USERNAMERPT = "usernamerpt";
        public const string TOWNNAMEBAN = "townnameban";
        public const string TOWNNAMERPT = "townnamerpt";

        public CreateUserChkParams() : base() { }
        public CreateUserChkParams(string receivedJSONCode) : base(receivedJSONCode) { }
        public CreateUserChkParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public bool userNameBan { get { return getBool(USERNAMEBAN); } }
        public bool userNameRpt { get { return getBool(USERNAMERPT); } }
        public bool townNameBan { get { return getBool(TOWNNAMEBAN); } }
        public bool townNameRpt { get { return getBool(TOWNNAMERPT); } }
    }
}
