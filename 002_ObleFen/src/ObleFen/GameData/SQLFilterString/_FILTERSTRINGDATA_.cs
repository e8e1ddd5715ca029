/*
 * Holds the filterString table of banned words and masks them in chat text. getfilterString loads
 * every row with GetAll and replaces each contained word with asterisks. CheckUnicode separately
 * classes single code points by range.
 */
using System;
using System.Collections.Generic;

namespace ObleFen.GameData.SQLFilterString
{
    public class _FILTERSTRINGDATA_ : ObleFen.GameData.SQLBase._GAMEDATA_<_FILTERSTRINGDATA_>
    {
        public const string SQLITE = "filterString";

        private const string SQLITEUID = "col_1";
        private const string SQLITESTRING = "col_2";

        public readonly uint uId = GetUInt32(SQLITEUID);
        public readonly string pString = GetString(SQLITESTRING);

        /// <summary>
        /// 過濾禁詞並替換
        /// </summary>
        public static string getfilterString(string sDialog)
        {
            // Rows are applied in the order GetAll returns them, and each replacement changes the
            // text that later rows are matched against: after "ab" becomes "**", a row "abc" no
            // longer matches.
            List<_FILTERSTRINGDATA_> aLL = GetAll();
            foreach (_FILTERSTRINGDATA_ item in aLL)
            {
                if (sDialog.Contains(item.pString))
                {
                    string returnstr = null;

                    // The mask has one '*' per UTF-16 unit of the word, so "world" gives "*****"
                    // and "hello world" becomes "hello *****". returnstr starts null, and null +
                    // '*' is "*".
                    for (int i = 0; i < item.pString.Length; i++)
                    {
                        returnstr += '*';
                    }

                    sDialog = string.Copy(sDialog.Replace(item.pString, returnstr));
                }
            }

            return sDialog;
        }

        /// <summary>
        /// 讀取資料
        /// </summary>
        /// <param name="uIndex">欄位ID</param>
        public static _FILTERSTRINGDATA_ GetData(uint uIndex)
        {
            SQLBase.SQLSELECTCommand condition = new SQLBase.SQLSELECTCommand();
            condition.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLBase.SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(condition.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// 讀取所有資料
        /// </summary>
        public static List<_FILTERSTRINGDATA_> GetAll()
        {
            SQLBase.SQLSELECTCommand condition = new SQLBase.SQLSELECTCommand();
            return popOutDatas(condition.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// 判斷unicode是否允許為正常字
        /// </summary>
        /// <param name="num">unicode</param>
        public static bool CheckUnicode(int num)
        {
            bool IsBlock = true;

            // Values below 0x7F, ASCII controls and negatives included, return true untouched;
            // 0x7F itself falls into this branch and matches no range.
            if (num >= 0x007F)//非ASCII
            {
                if (num >= 0x2E80 && num <= 0x2FDF)//部首
                    IsBlock = true;
                else if (num >= 0x3400 && num <= 0x4DBF)//CJK擴展A
                    IsBlock = true;
                else if (num >= 0x4E00 && num <= 0x9FFF)//CJK
                    IsBlock = true;
                else if (num >= 0xF900 && num <= 0xFAFF)//兼容區
                    IsBlock = true;
                else if (num >= 0x3040 && num <= 0x30FF)//假名區
                    IsBlock = true;
                else if (num >= 0x31F0 && num <= 0x31FF)//片假名擴展
                    IsBlock = true;
                else
                    IsBlock = num >= 0xFF00 && num <= 0xFFEF;//全形
            }

            return IsBlock;
        }
    }
}
