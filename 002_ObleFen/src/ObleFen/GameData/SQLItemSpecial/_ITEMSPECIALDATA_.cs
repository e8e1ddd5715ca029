/*
 * Maps rows of the itemSpecial table to limited-store item data, filling each field from one
 * column as the object is built. GetData returns one row by col_1 id, and GetDataList returns
 * every row. GetDataListWithType returns only rows of one col_6 type that have a nonzero id and a
 * nonzero col_11. sellInfo and sellTypeName format a loaded row for display.
 */
using System;
using System.Collections.Generic;
using ObleFen.GameData.SQLBase;
using ObleFen.Utilities.Common;
using ObleFen.GameData.SQLString;

/// <summary>
/// 限購商店道具資料
/// </summary>
namespace ObleFen.GameData.SQLItemSpecial
{
    public class _ITEMSPECIALDATA_ :_GAMEDATA_<_ITEMSPECIALDATA_>
    {
        public const string ATLASNAME = "icon";
        public const string SQLITE = "itemSpecial";
        public const string FLODERNAME = "Item";

        private const string SQLITEUID = "col_1";
        private const string SQLITENAME = "col_2";
        private const string SQLITEPIC = "col_3";
        private const string SQLITECOLOR = "col_4";

        private const string SQLITETYPE = "col_6";

        private const string SQLITESELLTYPETITLE = "col_7";
        private const string SQLITESELLTYPE = "col_8";
        private const string SQLITEPRICE = "col_9";

        /// <summary>
        /// col_11 is both the bTraffic flag and the filter GetDataListWithType uses to hide rows.
        /// </summary>
        private const string SQLITEMTRAFFIC = "col_11";
        private const string SQLITEEXPLAIN = "col_12";

        public readonly uint uId    = GetUInt32(SQLITEUID);
        public readonly string pName   = GetString(SQLITENAME);
        public readonly string Pic     = GetString(SQLITEPIC);
        public readonly string pColor  = GetString(SQLITECOLOR);

        public readonly int Type = GetInt32(SQLITETYPE);

        public readonly string SellTypeTitle  = GetString(SQLITESELLTYPETITLE);
        public readonly CurrencyType SellType = (CurrencyType)GetInt32(SQLITESELLTYPE);
        public readonly int nPrice            = GetInt32(SQLITEPRICE);

        /// <summary>
        /// Any nonzero col_11 gives true; unlike the other fields, bTraffic is writable after
        /// loading.
        /// </summary>
        public bool bTraffic                  = GetInt32(SQLITEMTRAFFIC) == 0 ? false : true;
        public readonly string  pExplain      = GetString(SQLITEEXPLAIN);

        public _ITEMSPECIALDATA_()
        {

        }

        /// <summary> 讀取資料 </summary>
        public static _ITEMSPECIALDATA_ GetData(uint uIndex)
        {
            SQLSELECTCommand condition = new SQLSELECTCommand();
            condition.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(condition.getSQLiteCommand(SQLITE));
        }

        /// <summary> 取得道具表列表 </summary>
        public static List<_ITEMSPECIALDATA_> GetDataList()
        {
            // No condition, so row 0 and rows whose col_11 is 0 are included too.
            SQLSELECTCommand condition = new SQLSELECTCommand();
            return popOutDatas(condition.getSQLiteCommand(SQLITE));
        }

        /// <summary> 依照列舉值取得表列表 </summary>
        public static List<_ITEMSPECIALDATA_> GetDataListWithType(int nTypeValue)
        {
            SQLSELECTCommand condition = new SQLSELECTCommand();
            condition.pushConditionAND(SQLITEUID, "0", SQLSELECTCommand.EQUALTYPE.NOTEQUAL); // 排除array外的值
            condition.pushConditionAND(SQLITEMTRAFFIC, "0", SQLSELECTCommand.EQUALTYPE.NOTEQUAL); // 道具不顯示
            // For example, nTypeValue 2 returns rows with col_6 = 2, col_1 ≠ 0 and col_11 ≠ 0,
            // with all three conditions joined by AND.
            condition.pushConditionAND(SQLITETYPE, nTypeValue.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutDatas(condition.getSQLiteCommand(SQLITE));
        }

        public string sellTypeName
        {
            get
            {
                // Returns null when SellType is not a named CurrencyType value.
                return Enum.GetName(typeof(CurrencyType), SellType);
            }
        }

        public string sellInfo
        {
            get
            {
                // Fills string 13013 with nPrice, the text of string 25 and pName. SellTypeTitle
                // is not used here, and each read looks both strings up again.
                return string.Format(_STRINGDATA_.GetData(13013).pString, nPrice.ToString(),_STRINGDATA_.GetData(25).pString, pName);
            }
        }
    }
}
