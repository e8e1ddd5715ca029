/*
 * Maps rows of the store_gold table to gold-store entries, one readonly field per column. GetData
 * fetches one entry by col_1 id, and GetSellDataList returns every entry except id 0. SellMessage
 * joins an entry with its _ITEMDATA_ row and two _STRINGDATA_ texts into a purchase message.
 */
using System.Collections.Generic;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLItem;

namespace ObleFen.GameData.SQLGoldStore
{

    public class _GOLDSTOREDATA_ :ObleFen.GameData.SQLBase._GAMEDATA_<_GOLDSTOREDATA_>
    {
        private const string SQLITE = "store_gold";

        private const string SQLITEUID = "col_1";								        //"項目流水號(0:『版通螢幕用』、1~9999:接在『item』欄位之後)"
        private const string SQLITENAME = "col_2";                                      //項目名稱
        private const string SQLITETYPE = "col_3";                                      //"分類欄位，供搜尋效能用(0:物品、1:經驗、2:技能、3:佣兵、4:資源、5:寶石、6:晶體)"
        private const string SQLITEUITEMID = "col_4";                                   //"購買物件ID(0表永遠不會顯示)"
        private const string SQLITEUSELLCOUNT = "col_5";                                //"購買物數量"
        private const string SQLITEUITEMPRICE = "col_6";                                //單價
        private const string SQLITEITEMCOMMENT = "col_7";                               //描述說明
        private const string SQLITEBONSELL = "col_8";                                   //"0或1(0:銷售結束、1:銷售中)，物件結束是否會顯示出"
        private const string SQLITEPPRODUCTTAG = "col_9";                               //APPLE STORE對應Tag
        private const string SQLITEBUYLIMITCOUNT = "col_10";                            //每日購買限制
       
        public readonly uint   uID         = GetUInt32(SQLITEUID);                      //"項目流水號(0:『版通螢幕用』、1~9999:接在『item』欄位之後)"
        public readonly string pName       = GetString(SQLITENAME);                     //項目名稱
        public readonly byte   cType       = GetByte(SQLITETYPE);                       //"分類欄位，供搜尋效能用(0:物品、1:經驗、2:技能、3:佣兵、4:資源、5:寶石、6:晶體)"
        public readonly uint   uItemID     = GetUInt32(SQLITEUITEMID);                  //"購買物件ID(0表永遠不會顯示)"
        public readonly uint   uSellCount  = GetUInt32(SQLITEUSELLCOUNT);               //"購買物數量"
        public readonly uint   uItemPrice  = GetUInt32(SQLITEUITEMPRICE);               //單價
        public readonly string pComment    = GetString(SQLITEITEMCOMMENT);              //描述說明
        /// <summary>
        /// Only a stored 1 means on sale; 0 and any other number give false.
        /// </summary>
        public readonly bool   bOnSale     = GetUInt32(SQLITEBONSELL) == 1;             //"0或1(0:銷售結束、1:銷售中)，物件結束是否會顯示出"
        public readonly string pProductTag = GetString(SQLITEPPRODUCTTAG);              //APPLE STORE對應Tag
        /// <summary>
        /// True exactly when col_10 reads as null or an empty string, whatever number a filled cell
        /// holds.
        /// </summary>
        public readonly bool bLimitBuy = string.IsNullOrEmpty(ObleFen.GameData.SQLBase._GAMEDATA_<uint, ObleFen.GameData.SQLGoldStore._GOLDSTOREDATA_>.GetString(SQLITEBUYLIMITCOUNT));

        /// <summary>
        /// Returns col_10 as a number when bLimitBuy is true and 0 otherwise. Unlike the fields, it
        /// calls the base reader each time the property is read, not while the object is built.
        /// </summary>
        public uint uBuyLimitCount
        {
            get
            {
                return bLimitBuy ? _GAMEDATA_<uint, _GOLDSTOREDATA_>.GetUInt32(SQLITEBUYLIMITCOUNT) : 0;
            }
        }

        /// <summary> 讀取資料 </summary>
        public static _GOLDSTOREDATA_ GetData(uint uID)
        {
            SQLSELECTCommand condition = new SQLSELECTCommand();
            // Matches the single row whose col_1 equals uID.
            condition.pushConditionAND(SQLITEUID, uID.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(condition.getSQLiteCommand(SQLITE));
        }

        /// <summary> 取得列表 </summary>
        public static List<_GOLDSTOREDATA_> GetSellDataList()
        {
            SQLSELECTCommand condition = new SQLSELECTCommand();
            // Skips row 0, which the column notes reserve for the version screen.
            condition.pushConditionAND(SQLITEUID, "0", SQLSELECTCommand.EQUALTYPE.NOTEQUAL);	   // 排除array外的值
            return popOutDatas(condition.getSQLiteCommand(SQLITE));
        }

        public string SellMessage(int nPrice)
        {
            // Builds a label such as "Potion(x5)" from the item's name and uSellCount.
            string itemName = _ITEMDATA_.GetData(uItemID).pName + "(x" + uSellCount.ToString() + ")";
            // String 13013 is the format string; it takes nPrice, the text of string 25 and the
            // item label as its arguments 0, 1 and 2.
            return string.Format(ObleFen.GameData.SQLString._STRINGDATA_.GetData(13013).pString, nPrice.ToString(), ObleFen.GameData.SQLString._STRINGDATA_.GetData(25).pString, itemName);
        }
    }
}
