using Newtonsoft.Json.Linq;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.IabHalper
{
    /// <summary>
    /// Reply of settling a store purchase: whether the server took it, which product, and the
    /// points and records it gave.
    /// </summary>
    public class IabHalperResponse : ComplexUserResponseParams
    {
        public const string PROCESS = "process";

        public IabHalperResponse() : base() { }
        public IabHalperResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public bool bProcess { get { return getBool(PROCESS); } }
        /// <summary>The settled product's id (IabHalperUnit.pNumeral).</summary>
        public string pName { get { return getString(IabHalperUnit.NUMERAL); } }
    }
}
