using Newtonsoft.Json.Linq;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Purchase
{
    /// <summary>
    /// One recruit button of the recruit bar: the currency it recruits with.
    /// </summary>
    public class PurchaseableBarDetails : BaseParams
    {
        public const string BUTTONTYPE = "buttontype";

        public PurchaseableBarDetails() : base() { }
        public PurchaseableBarDetails(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public CurrencyType buttonType { get { return (CurrencyType)getInt(BUTTONTYPE); } }
    }
}
