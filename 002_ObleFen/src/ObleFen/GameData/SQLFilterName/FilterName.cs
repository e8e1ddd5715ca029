/*
 * Checks a text against the filterName table of banned words, reading each row through
 * _FILTERNAMEDATA_.GetData by its col_1 id.
 */
using System;

namespace ObleFen.GameData.SQLFilterName
{
    public class FilterName {

        /// <summary>
        ///  判斷是否包含禁字
        /// </summary>        
        public static bool isFilter(string sDialog)
        {
            string filter名稱 = null;
            bool returnstr = false;

            // Ids are scanned 1, 2, 3 and so on until GetData returns null, so a gap in the ids
            // ends the scan and rows after it are never checked.
            int index = 1;//流水號起始值
            while (true)
            {
                if (_FILTERNAMEDATA_.GetData((uint)index) == null) { break; }
                filter名稱 = _FILTERNAMEDATA_.GetData((uint)index).pString;

                // string.Contains is an ordinal, case-sensitive match; the first hit stops the
                // scan and returns true.
                if (sDialog.Contains(filter名稱))
                {
                    returnstr = true;
                    break;
                }
                else
                {
                    index++;
                }                
            }

            return returnstr;
        }        

    }

    public class _FILTERNAMEDATA_ : ObleFen.GameData.SQLBase._GAMEDATA_<_FILTERNAMEDATA_>
    {
        public const string SQLITE = "filterName";

        private const string SQLITEUID = "col_1";
        private const string SQLITESTRING = "col_2";

        public readonly uint uId = GetUInt32(SQLITEUID);
        public readonly string pString = GetString(SQLITESTRING);
       
        /// <summary> 讀取資料 </summary>
        public static _FILTERNAMEDATA_ GetData(uint uIndex)
        {
            // Builds a query for the single row whose col_1 equals uIndex.
            SQLBase.SQLSELECTCommand condition = new SQLBase.SQLSELECTCommand();
            condition.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLBase.SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(condition.getSQLiteCommand(SQLITE));
        }        
    }
}
