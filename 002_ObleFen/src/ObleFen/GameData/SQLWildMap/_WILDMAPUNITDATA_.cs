/*
 * Maps a row of the "wildMap" table to a wild map tile: level, type, sprite, enemy lists,
 * per-resource rewards, drop settings and descriptions. GetData looks up one row by col_1, and
 * GetAllData loads the whole table. enemyMercenaryDatas combines three parallel enemy lists into
 * EnemyMercenaryUnit objects. getWildMapName builds a display name from string table entries
 * chosen by the map type.
 */
using ObleFen.GameData.SQLBase;
using System.Collections.Generic;
using System;

namespace ObleFen.GameData.SQLWildMap
{
    public class _WILDMAPUNITDATA_ : ObleFen.GameData.SQLBase._GAMEDATA_<_WILDMAPUNITDATA_>
    {
        /// <summary>
        /// SQLite_값
        /// </summary>
        private const string SQLITEUNUNBER = "col_1";
        /// <summary>
        /// Column names for the "wildMap" table.
        /// </summary>
        private const string SQLITELEVEL = "col_2";
        private const string SQLITETYPE = "col_3";
        private const string SQLITEPICSPRITENAME = "col_4";
        private const string SQLITEMERCENARIES = "col_5";
        private const string SQLITEMERCENARYFORCES = "col_6";
        private const string SQLITEMERCENARYFORCESLV = "col_7";
        private const string SQLITEREWARDFOOD = "col_8";
        private const string SQLITEREWARDWATER = "col_9";
        private const string SQLITEREWARDWOOD = "col_10";
        private const string SQLITEREWARDMATERIAL = "col_11";
        private const string SQLITEREWARDCRYSTAL = "col_12";
        private const string SQLITEOCCUPIEDPRODUCTADD = "col_13";
        private const string SQLITEDESCRIPTION = "col_14";
        private const string SQLITEBROADCAST = "col_15";
        private const string SQLITEDROPRATE = "col_16";
        private const string SQLITEDROPITEM = "col_17";
        private const string SQLITESUBDESCRIPTION = "col_18";

        /// <summary>
        /// SQLite. 
        /// </summary>
        private const string SQLITE = "wildMap";

        public readonly uint uId = GetUInt32(SQLITEUNUNBER);
        public readonly int nLevel = GetInt32(SQLITELEVEL);
        /// <summary>
        /// Enum.Parse accepts names or numeric strings, so a numeric cell can yield a value that is
        /// not a declared WildMapType member; getWildMapName checks for this.
        /// </summary>
        public readonly WildMapType type = (WildMapType)Enum.Parse(typeof(WildMapType), GetString(SQLITETYPE));
        public readonly string pPicSpriteName = GetString(SQLITEPICSPRITENAME);
        /// <summary>
        /// These three lists are parallel: entry i of each describes the same enemy, and
        /// enemyMercenaryDatas only uses them when all three lengths match.
        /// </summary>
        private readonly List<uint> uMercenaries = GetArrayUInt32(SQLITEMERCENARIES);
        private readonly List<uint> uMercenaryForces = GetArrayUInt32(SQLITEMERCENARYFORCES);
        private readonly List<uint> uMercenaryForcesLv = GetArrayUInt32(SQLITEMERCENARYFORCESLV);
        /// <summary>
        /// Reward columns are read as lists of unsigned values, one list per resource.
        /// </summary>
        public readonly List<uint> uRewardFood = GetArrayUInt32(SQLITEREWARDFOOD);
        public readonly List<uint> uRewardWater = GetArrayUInt32(SQLITEREWARDWATER);
        public readonly List<uint> uRewardWood = GetArrayUInt32(SQLITEREWARDWOOD);
        public readonly List<uint> uRewardMaterial = GetArrayUInt32(SQLITEREWARDMATERIAL);
        public readonly List<uint> uRewardCrystal = GetArrayUInt32(SQLITEREWARDCRYSTAL);
        public readonly uint uOccupiedProductAdd = GetUInt32(SQLITEOCCUPIEDPRODUCTADD);
        public readonly string pDescripition = GetString(SQLITEDESCRIPTION);
        public readonly bool pBroadCast = GetBoolean(SQLITEBROADCAST);
        public readonly List<int> nDropRate = GetArrayInt32(SQLITEDROPRATE);
        public readonly uint uDropItem = GetUInt32(SQLITEDROPITEM);

        public readonly string pSubDescripition = GetString(SQLITESUBDESCRIPTION);

        public _WILDMAPUNITDATA_() { }

        public static _WILDMAPUNITDATA_ GetData(uint uIndex)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEUNUNBER, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// No condition is added, so every row of the table is returned.
        /// </summary>
        public static List<_WILDMAPUNITDATA_> GetAllData()
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            return popOutDatas(cmm.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// List<EnemyMercenaryUnit>. 적용병 데이터. 
        /// </summary>
        public List<ObleFen.GameManager.Mercenary.EnemyMercenaryUnit> enemyMercenaryDatas
        {
            // Builds a new list and new EnemyMercenaryUnit objects on every read, so a caller that
            // needs the same instances should keep the result.
            get
            {
                List<ObleFen.GameManager.Mercenary.EnemyMercenaryUnit> theReturnDatas = new List<ObleFen.GameManager.Mercenary.EnemyMercenaryUnit>();

                {
                    // Any empty list or any length mismatch returns an empty list instead of a
                    // partial one; lengths 3, 3 and 2 return nothing.
                    if (uMercenaries.Count == 0 ||
                        uMercenaryForces.Count == 0 ||
                        uMercenaryForcesLv.Count == 0 ||
                        uMercenaries.Count != uMercenaryForces.Count ||
                        uMercenaryForces.Count != uMercenaryForcesLv.Count ||
                        uMercenaryForcesLv.Count != uMercenaries.Count)
                    {
                        return theReturnDatas;
                    }
                }

                // Presizing to the final count avoids regrowth inside the loop.
                theReturnDatas.Capacity = uMercenaries.Count;

                for (int i = 0; i < uMercenaries.Count; i++)
                {
                    // Passes entry i of the mercenary, force and force-level lists in that order.
                    ObleFen.GameManager.Mercenary.EnemyMercenaryUnit theNewEnemy = ObleFen.GameManager.Mercenary.EnemyMercenaryUnit.Instatce
                        (
                            uMercenaries[i],
                            uMercenaryForces[i],
                            uMercenaryForcesLv[i]
                        );

                    theReturnDatas.Add(theNewEnemy);
                }


                return theReturnDatas;
            }
        }

        public static string getWildMapName(_WILDMAPUNITDATA_ theTargetMap)
        {
            // Rejects a null map and a type value that is not a declared member, and returns empty
            // for both.
            if (theTargetMap == null || false == Enum.IsDefined(typeof(WildMapType), theTargetMap.type))
            {
                return string.Empty;
            }

            // Template id 5120 receives the level as {0} and the type name as {1}.
            ObleFen.GameData.SQLString._STRINGDATA_ theFormate = ObleFen.GameData.SQLString._STRINGDATA_.GetData(5120); // Lv{0} {1}(영자의영토)

            ObleFen.GameData.SQLString._STRINGDATA_ theName = null;

            // Only water, food, wood, material and empty have name ids; any other declared type
            // leaves theName null and the name part empty.
            switch (theTargetMap.type)
            {
                case WildMapType.water:
                    theName = ObleFen.GameData.SQLString._STRINGDATA_.GetData(5104);
                    break;

                case WildMapType.food:
                    theName = ObleFen.GameData.SQLString._STRINGDATA_.GetData(5103);
                    break;

                case WildMapType.wood:
                    theName = ObleFen.GameData.SQLString._STRINGDATA_.GetData(5106);
                    break;

                case WildMapType.material:
                    theName = ObleFen.GameData.SQLString._STRINGDATA_.GetData(5105);
                    break;

                case WildMapType.empty:
                    theName = ObleFen.GameData.SQLString._STRINGDATA_.GetData(5107);
                    break;
            }

            string wildMapName = theName == null ? string.Empty : theName.pString;

            // Without the template the result is just the level number. Level 7 of type food
            // formats the template with 7 and the text of string 5103.
            return theFormate == null ? theTargetMap.nLevel.ToString() : string.Format(theFormate.pString, theTargetMap.nLevel, wildMapName);
        }
    }
}
