/*
 * Maps rows of the mapUnit table, each placing a unit id at a tile with an active name and a build
 * type. GetData selects by x and y together, GetDataList selects every row whose active column is
 * not 0, and GetDataWithAxials only forwards to GetData.
 */
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLUnit;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using System.Collections.Generic;

namespace ObleFen.GameData.SQLMapUnit
{
    public class _MAPUNITDATA_ : _GAMEDATA_<string, _MAPUNITDATA_>
    {
        public const string SQLITE = "mapUnit";

        /// <summary>
        /// These keys use no padding, unlike the battle map keys: x 5 and y 12 give
        /// "col_2_5&amp;col_3_12".
        /// </summary>
        private const string INDEXFORMAT = "col_2_{0}&col_3_{1}";
        private const string SORTFORMAT = "col_3_{0}&col_2_{1}";
        private const string SQLITEID = "col_1";
        private const string SQLITEPOSX = "col_2";
        private const string SQLITEPOSY = "col_3";
        private const string SQLITEACTIVENAE = "col_4";
        private const string SQLITEACTIVE = "col_5";
        public readonly uint uId = _GAMEDATA_<string, _MAPUNITDATA_>.GetUInt32(SQLITEID);
        public readonly int tileX = _GAMEDATA_<string, _MAPUNITDATA_>.GetInt32(SQLITEPOSX);
        public readonly int tileY = _GAMEDATA_<string, _MAPUNITDATA_>.GetInt32(SQLITEPOSY);
        public readonly string activeName = _GAMEDATA_<string, _MAPUNITDATA_>.GetString(SQLITEACTIVENAE);

        readonly int m_ActiveType = _GAMEDATA_<string, _MAPUNITDATA_>.GetInt32(SQLITEACTIVE);

        public _MAPUNITDATA_()
        {

        }

        public static _MAPUNITDATA_ GetData(int nX, int nY)
        {
            SQLSELECTCommand sqlSelectCmd  = new SQLSELECTCommand();
            sqlSelectCmd.pushConditionAND(SQLITEPOSX, nX.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            sqlSelectCmd.pushConditionAND(SQLITEPOSY, nY.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sqlSelectCmd.getSQLiteCommand(SQLITE));
        }

        public static List<_MAPUNITDATA_> GetDataList()
        {
            // Rows whose col_5 is 0 are excluded, so the list holds only units with a non-zero
            // active type.
            var type = 0;
            SQLSELECTCommand sqlSelectCmd  = new SQLSELECTCommand();
            sqlSelectCmd.pushConditionAND(SQLITEACTIVE, type.ToString(), SQLSELECTCommand.EQUALTYPE.NOTEQUAL);
            return popOutDatas(sqlSelectCmd.getSQLiteCommand(SQLITE));
        }

        public static _MAPUNITDATA_ GetDataWithAxials(int X, int Y)
        {
            return GetData(X, Y);
        }

        public BuildTypeControll activeType
        {
            // The raw integer is cast without checks, so a value not declared in BuildTypeControll
            // passes through as an unnamed enum value.
            get { return (BuildTypeControll)m_ActiveType; }
        }

        public string sortKey
        {
            get
            {
                // Y comes first: tileX 5 and tileY 12 give "col_3_12&col_2_5". Because the numbers
                // are unpadded, "col_3_10" sorts before "col_3_9" when compared as text.
                return string.Format(_MAPUNITDATA_.SORTFORMAT, tileY, tileX);
            }
        }
    }
}
