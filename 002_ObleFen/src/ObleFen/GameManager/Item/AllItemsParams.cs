using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameData.SQLItem;

namespace ObleFen.GameManager.Item
{
    /// <summary>
    /// The items in the player's bag; one entry per item id.
    /// </summary>
    public class AllItemsParams : ArrayParams<ItemUnit>
    {
        /// <summary>
        /// Reply keys of item lists: dataitem (one changed item list), dataitems (the bag).
        /// </summary>
        public enum PARAMETERS
        {
            dataitem,
            dataitems,
        }
        public static readonly string[] PARAMETER_NAMES = Enum.GetNames(typeof(PARAMETERS));

        public AllItemsParams() : base() { }
        public AllItemsParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        /// <summary>
        /// Puts the item in place of the one with its id; returns it.
        /// </summary>
        public ItemUnit Replace(ItemUnit target)
        {
            if (target == null) return null;
            m_Units.RemoveAll(x => x.nId == target.nId);
            return Add(target);
        }

        public void Replace(AllItemsParams targets)
        {
            if (targets == null) return;
            foreach (ItemUnit each in targets.GetAll()) Replace(each);
        }

        public void RemoveArray(AllItemsParams targets)
        {
            if (targets == null) return;
            foreach (ItemUnit each in targets.GetAll()) m_Units.RemoveAll(x => x.nId == each.nId);
        }

        /// <summary>
        /// Equipment that no mercenary wears.
        /// </summary>
        public List<ItemUnit> GetAllEquipableItems()
        {
            return FindAll(x => x.ItemData != null && x.ItemData.type == _ITEMDATA_.ITEMTYPE.EQUIP && x.EquipMercenaryUnit == null);
        }
    }
}
