using Newtonsoft.Json.Linq;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Account
{
    /// <summary>
    /// Reply that only spends or gives the user's points (speed-ups, conscript-all).
    /// </summary>
    public class BaseAccountPointResponseParams : ComplexUserResponseParams
    {
        public BaseAccountPointResponseParams() : base() { }
        public BaseAccountPointResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }
    }
}
