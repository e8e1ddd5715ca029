using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.IabHalper
{
    /// <summary>
    /// Reply of the purchase-list service: the products the user may buy.
    /// </summary>
    public class IabHalperParams : BaseParams
    {
        public const string DATAIABITEMS = "dataiabitems";

        public IabHalperParams() : base() { }
        public IabHalperParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Null when the reply has no list.</summary>
        public ArrayParams<IabHalperUnit> receivedParams { get { JArray a = getArray(DATAIABITEMS); return a == null ? null : new ArrayParams<IabHalperUnit>(a); } }

        /// <summary>
        /// The products of one kind ("inapp" or "subs"); empty without a list.
        /// </summary>
        public List<IabHalperUnit> GetIabHelperUnitListByIABStoreType(string soldType)
        {
            ArrayParams<IabHalperUnit> all = receivedParams;
            return all == null ? new List<IabHalperUnit>() : all.FindAll(x => x.soldType == soldType);
        }
    }
}
