/*
 * Maps rows of the mapBattle table, each describing one tile by its x and y, an active name and
 * type, and a map type. Lookups build a SQLSELECTCommand from ANDed equality conditions and pass
 * its SQL to popOutData or popOutDatas; GetDataNormal and GetDataAxials only forward to the
 * general lookups. The format strings turn tile coordinates into string keys, with sortKey putting
 * y first.
 */
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLUnit;
using ObleFen.GameManager;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObleFen.GameData.SQLMapBattle
{
    public class _MAPBATTLEDATA_ : _GAMEDATA_<string, _MAPBATTLEDATA_>
    {
        public const string SQLITE = "mapBattle";
        /// <summary>
        /// D2 pads each value to at least two digits: x 3 and y 12 give "col_103&amp;col_212".
        /// </summary>
        private const string SUBINDEXFORMAT = "col_1{0:D2}&col_2{1:D2}";
        private const string INDEXFORMAT = "col_1{0:D2}&col_2{1:D2}&col_5{2:D2}";
        private const string SORTFORMAT = "col_2{0:D2}&col_1{1:D2}&col_5{2:D2}";
        private const string SQLITEPOSX = "col_1";
        private const string SQLITEPOSY = "col_2";
        private const string SQLITEACTIVENAE = "col_3";
        private const string SQLITEACTIVE = "col_4";
        private const string SQLITEMAPTYPE = "col_5";
        public readonly int tileX = _GAMEDATA_<string, _MAPBATTLEDATA_>.GetInt32(SQLITEPOSX);
        public readonly int tileY = _GAMEDATA_<string, _MAPBATTLEDATA_>.GetInt32(SQLITEPOSY);
        public readonly string activeName = _GAMEDATA_<string, _MAPBATTLEDATA_>.GetString(SQLITEACTIVENAE);

        readonly int m_nActiveType = _GAMEDATA_<string, _MAPBATTLEDATA_>.GetInt32(SQLITEACTIVE);
        readonly int m_nMapType = _GAMEDATA_<string, _MAPBATTLEDATA_>.GetInt32(SQLITEMAPTYPE);

        public _MAPBATTLEDATA_()
        {

        }

        /// <summary>
        /// All three conditions must match, so the same x and y can hold a different row for each
        /// map type.
        /// </summary>
        public static _MAPBATTLEDATA_ GetData(int nX, int nY, MAPTYPE theMapType)
        {
            var targetMapType = (int)theMapType;
            SQLSELECTCommand sqlSelectCmd  = new SQLSELECTCommand();
            sqlSelectCmd.pushConditionAND(SQLITEPOSX, nX.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            sqlSelectCmd.pushConditionAND(SQLITEPOSY, nY.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            sqlSelectCmd.pushConditionAND(SQLITEMAPTYPE, targetMapType.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sqlSelectCmd.getSQLiteCommand(SQLITE));
        }

        public static System.Collections.Generic.List<_MAPBATTLEDATA_> GetDataWithType(MAPTYPE mapType)
        {
            // Returns null, not an empty list, for 0 or for any value not declared in MAPTYPE, so
            // callers must check for null.
            if (mapType == 0 || Enum.IsDefined(typeof(MAPTYPE), mapType) == false)
            {
                return null;
            }

            var targetMapType = (int)mapType;
            var sqlSelectCmd  = new SQLSELECTCommand();
            sqlSelectCmd .pushConditionAND(SQLITEMAPTYPE, targetMapType.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutDatas(sqlSelectCmd .getSQLiteCommand(SQLITE));
        }

        public static List<_MAPBATTLEDATA_> GetDataNormal()
        {
            return GetDataWithType(MAPTYPE.NORMAL);
        }

        public static _MAPBATTLEDATA_ GetDataAxials(int X, int Y, MAPTYPE mapType)
        {
            return GetData(X, Y, mapType);
        }

        public ACTIVETYPE activeType
        {
            get { return (ACTIVETYPE)m_nActiveType; }
        }

        public MAPTYPE mapType
        {
            get { return (MAPTYPE)m_nMapType; }
        }

        public string sortKey
        {
            get
            {
                // Y leads so that keys group by row: tileX 5, tileY 2 and map type 1 give
                // "col_202&col_105&col_501". String order follows numeric order only while each
                // value fits in two digits.
                return string.Format(_MAPBATTLEDATA_.SORTFORMAT, tileY, tileX, m_nMapType);
            }
        }

        public string subIndexKey
        {
            get
            {
                return string.Format(SUBINDEXFORMAT, tileX, tileY);
            }
        }


        public static string getSubIndexKey(Vector2 subIndex)
        {
            // Convert.ToInt32 on a float rounds to the nearest integer with ties to even instead
            // of truncating, so 2.5 becomes 2 and 3.5 becomes 4.
            var x = Convert.ToInt32(subIndex.x);
            var y = Convert.ToInt32(subIndex.y);
            return string.Format(SUBINDEXFORMAT, x, y);
        }
    }
}
