/*
 * Reads one monthly plan purchase from a reply. It borrows the price key from IabHalperUnit and
 * the time key from IabPurchasedUnit, so all three types must agree on those field names.
 */
using System;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.IabHalper
{
    /// <summary>
    /// One monthly-plan purchase: the product, its price and when.
    /// </summary>
    public class IabPurchaseMonthUnit : BaseParams
    {
        public const string PRODUCT = "product";

        public IabPurchaseMonthUnit() : base() { }
        public IabPurchaseMonthUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public string pProduct { get { return getString(PRODUCT); } }
        public uint uPrice { get { return getUInt(IabHalperUnit.PRICE); } }
        public DateTime PurchaseTime { get { return getTime(IabPurchasedUnit.TIME); } }
    }
}
