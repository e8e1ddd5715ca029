/*
 * Maps one row of the "VIP_Shop" table to a shop entry with item id, quantity, price, on-sale flag
 * and tag. GetSellDataList loads every row with a non-zero id. ItemXmlData resolves the item
 * record lazily, and SellMessage builds a purchase prompt from it and two string table entries.
 */
using ObleFen.GameData.SQLBase;

namespace ObleFen.GameData.SQLVIP
{
    public class _VIPSHOPDATA_ : ObleFen.GameData.SQLBase._GAMEDATA_<_VIPSHOPDATA_>
    {
        /// <summary>
        /// SQLite_값
        /// </summary>
        private const string SQLITE = "VIP_Shop";

        private const string SQLITEUID = "col_1";
        private const string SQLITEUITEMID = "col_2";
        private const string SQLITEUSELLCOUNT = "col_3";
        private const string SQLITEUITEMPRICE = "col_4";
        private const string SQLITEBONSELL = "col_5";
        private const string SQLITEPPRODUCTTAG = "col_6";

        public readonly uint uID = GetUInt32(SQLITEUID);
        public readonly uint uItemID = GetUInt32(SQLITEUITEMID);
        public readonly int nSellCount = GetInt32(SQLITEUSELLCOUNT);
        public readonly uint uItemPrice = GetUInt32(SQLITEUITEMPRICE);
        /// <summary>
        /// Only the exact value 1 counts as on sale; 0, 2 or any other value gives false.
        /// </summary>
        public readonly bool bOnSell = GetUInt32(SQLITEBONSELL) == 1;
        public readonly string pProductTag = GetString(SQLITEPPRODUCTTAG);

        private ObleFen.GameData.SQLItem._ITEMDATA_ m_ItemXmlData;
        private string m_SellMessage01;
        private string m_SellMessage02;

        public _VIPSHOPDATA_() { }

        public static _VIPSHOPDATA_ GetData(uint uID)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEUID, uID.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }

        public static System.Collections.Generic.List<_VIPSHOPDATA_> GetSellDataList()
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            // The single condition keeps every row except the one with id 0.
            cmm.pushConditionAND(SQLITEUID, "0", SQLSELECTCommand.EQUALTYPE.NOTEQUAL);
            return popOutDatas(cmm.getSQLiteCommand(SQLITE));
        }

        public ObleFen.GameData.SQLItem._ITEMDATA_ ItemXmlData
        {
            get
            {


                // uItemID is unsigned, so this only catches 0, meaning the row has no item and no
                // lookup is made.
                if (this.uItemID <= 0)
                {
                    return null;
                }

                // A null lookup is not cached, so a missing item is queried again on each access.
                if (m_ItemXmlData == null)
                {
                    m_ItemXmlData = ObleFen.GameData.SQLItem._ITEMDATA_.GetData(this.uItemID);
                }
                return m_ItemXmlData;
            }
        }

        /// <summary>
        /// Returns empty when the row has no item data.
        /// </summary>
        public string SellMessage(int nPrice)
        {
            // Reading ItemXmlData here also fills m_ItemXmlData, which the next line uses
            // directly.
            if (this.ItemXmlData == null)
            {
                return string.Empty;
            }

            string sItemName = this.m_ItemXmlData == null ? string.Empty : this.m_ItemXmlData.pName;                    //아이템 이름. 

            string sBuyMessage = sItemName + "(x" + this.nSellCount.ToString() + ")"; // 아이템과 갯수. 

            // Both templates are fetched once, from string ids 13013 and 9510, and reused by later
            // calls on the same instance.
            m_SellMessage01 = string.IsNullOrEmpty(m_SellMessage01) ? ObleFen.GameData.SQLString._STRINGDATA_.GetString(13013) : m_SellMessage01; //메세지 없으면 기본 메세지로 보여줌.

            m_SellMessage02 = string.IsNullOrEmpty(m_SellMessage02) ? ObleFen.GameData.SQLString._STRINGDATA_.GetString(9510) : m_SellMessage02; //메세지 없으면 기본 메세지로 보여줌.


            // The first template gets the price as {0}, the second string as {1} and the item text
            // as {2}; an item named "Potion" with nSellCount 5 gives "Potion(x5)".
            return string.Format(m_SellMessage01, nPrice.ToString(), m_SellMessage02, sBuyMessage);
        }
    }
}
