using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Purchase
{
    /// <summary>
    /// Reply of the store and bar services: which stores are open (bit mask), the discounts, the
    /// recruit buttons and the items of the rent, world-battle and gold stores.
    /// </summary>
    public class PurchaseableResponse : BaseParams
    {
        public const string STOREOPENED = "storeopened";
        public const string DATADISCOUNTS = "datadiscounts";
        public const string DATARECRUITABLE = "datarecruitable";
        public const string DATARENTMERC = "datarentmerc";
        public const string DATAWORLDBATTLESTORE = "dataworldbattlestore";
        public const string DATAGOLDSTORE = "datagoldstore";

        public PurchaseableResponse() : base() { }
        public PurchaseableResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public int storeOpened { get { return getInt(STOREOPENED); } }
        /// <summary>These three are null when the reply lacks them.</summary>
        public ArrayParams<PurchaseableDiscount> allDiscountParams { get { return list<PurchaseableDiscount>(DATADISCOUNTS); } }
        public ArrayParams<PurchaseableBarDetails> mercenariesRecruitable { get { return list<PurchaseableBarDetails>(DATARECRUITABLE); } }
        public ArrayParams<GoldStoreItemUnit> goldStoreItemUnitList { get { return list<GoldStoreItemUnit>(DATAGOLDSTORE); } }
        /// <summary>These two are empty when the reply lacks them.</summary>
        public ArrayParams<RentMercDataUnit> rentMercItemList { get { return list<RentMercDataUnit>(DATARENTMERC) ?? new ArrayParams<RentMercDataUnit>(); } }
        public ArrayParams<WorldBattleItemUnit> worldBattlePointStoreItemList { get { return list<WorldBattleItemUnit>(DATAWORLDBATTLESTORE) ?? new ArrayParams<WorldBattleItemUnit>(); } }

        private ArrayParams<T> list<T>(string key) where T : BaseParams, new() { JArray a = getArray(key); return a == null ? null : new ArrayParams<T>(a); }

        /// <summary>
        /// The discounts of one store for one product; empty without a list.
        /// </summary>
        public static List<PurchaseableDiscount> findTargetDiscount(List<PurchaseableDiscount> allDiscounts, StoreType type, uint productID)
        {
            return allDiscounts == null ? new List<PurchaseableDiscount>() : allDiscounts.FindAll(x => x.discountStoreType == type && x.productID == productID);
        }
    }
}
