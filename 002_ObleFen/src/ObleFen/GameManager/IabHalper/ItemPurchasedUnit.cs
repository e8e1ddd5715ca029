using System;
using Newtonsoft.Json.Linq;
using ObleFen.Common.ITEM_DEFINE;

namespace ObleFen.GameManager.IabHalper
{
    /// <summary>
    /// One item bought with points: the item (by data number), its price and when.
    /// </summary>
    public class ItemPurchasedUnit : BaseParams
    {
        public const string DATANUMBER = ItemPostKey.DATANUMBER;

        public ItemPurchasedUnit() : base() { }
        public ItemPurchasedUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uPrice { get { return getUInt(IabHalperUnit.PRICE); } }
        public DateTime purchasedTime { get { return getTime(IabPurchasedUnit.TIME); } }
        /// <summary>The item's name from the game data; empty for an unknown item.</summary>
        public string itemName { get { GameData.SQLItem._ITEMDATA_ data = GameData.SQLItem._ITEMDATA_.GetData(getUInt(DATANUMBER)); return data == null ? string.Empty : data.pName; } }
    }
}
