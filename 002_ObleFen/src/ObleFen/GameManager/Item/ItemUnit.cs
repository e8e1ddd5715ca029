/*
 * Reads one bag item from a reply and builds the request fields for equipping it. The table row
 * comes from _ITEMDATA_.GetData on the datanumber value. The wearer is found by scanning the
 * global mercenary list in GData for one whose equipitem value matches this item's id, the reverse
 * of MercenaryUnit.EquipItemUnit.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.ITEM_DEFINE;
using ObleFen.GameData.SQLItem;
using ObleFen.GameManager.Mercenary;

namespace ObleFen.GameManager.Item
{
    /// <summary>
    /// One item in the player's bag: its id, its table row (datanumber) and how many pieces it
    /// holds of how many.
    /// </summary>
    public class ItemUnit : BaseParams
    {
        public const string IDPARAMS = "id";
        public const string DATANUMBERPARAMS = ItemPostKey.DATANUMBER;
        public const string COUNTPARAMS = "count";
        public const string MAXCOUNTPARAMS = "maxcount";

        public ItemUnit() : base() { }
        public ItemUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint nId { get { return getUInt(IDPARAMS); } }
        public _ITEMDATA_ ItemData { get { return _ITEMDATA_.GetData(getUInt(DATANUMBERPARAMS)); } }
        public int nFragment { get { return getInt(COUNTPARAMS); } }
        public int nMaxFragment { get { return getInt(MAXCOUNTPARAMS); } }

        /// <summary>
        /// The mercenary that wears this item, or null.
        /// </summary>
        public MercenaryUnit EquipMercenaryUnit
        {
            get
            {
                MercenariesParams mercenaries = GData.Instance.GetParam<MercenariesParams>();
                uint uId = nId;
                // An id of 0 returns null before any search, so an item with id 0 never matches
                // mercenaries that wear nothing, whose equipitem is stored as 0. Value<uint?>
                // gives null for a mercenary with no equipitem key, and null never equals the id.
                return (mercenaries == null || uId == 0) ? null : mercenaries.Find(x => x.jsonObject.Value<uint?>(MercenaryUnit.EQUIPITEMPARAMS) == uId);
            }
        }

        public Dictionary<string, string> getParams()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields[ItemPostKey.EQUIPITEMID] = nId.ToString();
            return fields;
        }

        public Dictionary<string, string> getParams(uint uMercenaryID)
        {
            // The mercenary id is added to the single-item map, so both overloads send the item id
            // under the same field.
            Dictionary<string, string> fields = getParams();
            fields[ItemPostKey.EQUIPMERCID] = uMercenaryID.ToString();
            return fields;
        }
    }
}
