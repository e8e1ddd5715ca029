/*
 * Maps one row of the "WorldBattleStore" table to a store entry with item id, quantity, price,
 * on-sale flag, tag and an optional purchase limit. GetSellDataList loads every row with a
 * non-zero id. SellMessage looks up the item and two string table entries on each call to build a
 * purchase prompt.
 */
using ObleFen.GameData.SQLBase;

namespace ObleFen.GameData.SQLWolrdBattleStore
{
    public class _WORLDBATTLESTORE_ : ObleFen.GameData.SQLBase._GAMEDATA_<_WORLDBATTLESTORE_>
    {
        /// <summary>
        /// SQLite_값
        /// </summary>
        private const string SQLITE = "WorldBattleStore";
        /// <summary>
        /// Column names for the "WorldBattleStore" table; col_7 is the optional buy limit.
        /// </summary>
        private const string SQLITEUID = "col_1";
        private const string SQLITEUITEMID = "col_2";
        private const string SQLITEUSELLCOUNT = "col_3";
        private const string SQLITEUITEMPRICE = "col_4";
        private const string SQLITEBONSELL = "col_5";
        private const string SQLITEPPRODUCTTAG = "col_6";
        private const string SQLITEBUYLIMITCOUNT = "col_7";

        public readonly uint uID = GetUInt32(SQLITEUID);
        public readonly uint uItemID = GetUInt32(SQLITEUITEMID);
        public readonly int nSellCount = GetInt32(SQLITEUSELLCOUNT);
        public readonly uint uItemPrice = GetUInt32(SQLITEUITEMPRICE);
        /// <summary>
        /// Only the exact value 1 counts as on sale.
        /// </summary>
        public readonly bool bOnSell = GetUInt32(SQLITEBONSELL) == 1;
        public readonly string pProductTag = GetString(SQLITEPPRODUCTTAG);

        /// <summary>
        /// This is true only when the limit column holds a value, so uBuyLimitCount gives the column
        /// only when it is set and 0 otherwise.
        /// </summary>
        public readonly bool bLimitBuy = !string.IsNullOrEmpty(GetString(SQLITEBUYLIMITCOUNT));
        /// <summary>
        /// Read even when the cell is empty; uBuyLimitCount exposes it only when bLimitBuy is set.
        /// </summary>
        private readonly uint m_uBuyLimitCount = GetUInt32(SQLITEBUYLIMITCOUNT);

        public _WORLDBATTLESTORE_() { }

        public static _WORLDBATTLESTORE_ GetData(uint uID)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEUID, uID.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }

        public static System.Collections.Generic.List<_WORLDBATTLESTORE_> GetSellDataList()
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            // The single condition keeps every row except the one with id 0.
            cmm.pushConditionAND(SQLITEUID, "0", SQLSELECTCommand.EQUALTYPE.NOTEQUAL);
            return popOutDatas(cmm.getSQLiteCommand(SQLITE));
        }

        public uint uBuyLimitCount
        {
            get
            {

                if (!bLimitBuy)
                {
                    return 0;
                }
                return m_uBuyLimitCount;
            }
        }


        public string SellMessage(int nPrice)
        {
            // Nothing is cached: the item row and both strings are fetched on every call, and each
            // result is dereferenced directly, so all three rows must exist.
            string sItemName = ObleFen.GameData.SQLItem._ITEMDATA_.GetData(this.uItemID).pName;                    //아이템 이름. 

            string sBuyMessage = sItemName + "(x" + this.nSellCount.ToString() + ")"; // 아이템과 갯수. 

            // Arguments map to {0} the price, {1} string 5129 and {2} the "name(xN)" text, the
            // same order the VIP shop message uses.
            return string.Format(ObleFen.GameData.SQLString._STRINGDATA_.GetData(13013).pString, nPrice.ToString(), ObleFen.GameData.SQLString._STRINGDATA_.GetData(5129).pString, sBuyMessage);
        }
    }
}
