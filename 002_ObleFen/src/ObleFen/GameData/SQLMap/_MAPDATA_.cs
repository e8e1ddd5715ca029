/*
 * Maps rows of the map table into read-only fields, filled by field initializers that call the
 * base's static column getters. GetData fetches one row by col_1 and GetDataByGroupWithRank
 * fetches several by group and rank; both build a SQLSELECTCommand and pass its SQL to popOutData
 * or popOutDatas. EnemyDatas turns three parallel id lists into enemy units, and dropItem loads
 * the drop item row on first use and caches it.
 */
using System.Linq;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLItem;
using ObleFen.GameData.SQLUnit;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using UnityEngine;

namespace ObleFen.GameData.SQLMap
{
    public class _MAPDATA_ : _GAMEDATA_<_MAPDATA_>
    {
        private const string SQLITE = "map";
        private const string SQLITEID = "col_1";
        private const string SQLITETYPE = "col_2";
        private const string SQLITENAME = "col_3";
        private const string SQLITEPOSX = "col_4";
        private const string SQLITEPOSY = "col_5";
        private const string SQLITEPICNUM = "col_6";
        private const string SQLITEMERCENARIES = "col_7";
        private const string SQLITEUNITS = "col_8";
        private const string SQLITEUNITSLV = "col_9";
        private const string SQLITEREWARDFOOD = "col_10";
        private const string SQLITEREWARDWATER = "col_11";
        private const string SQLITEREWARDWOOD = "col_12";
        private const string SQLITEREWARDMATERIAL = "col_13";
        private const string SQLITEREWARDCRYSTAL = "col_14";
        private const string SQLITEEXP = "col_15";
        private const string SQLITEPRODUCT = "col_16";
        private const string SQLITECRUSADE = "col_17";
        private const string SQLITETYPERANKS = "col_18";
        private const string SQLITEAUTOTALK = "col_19";
        private const string SQLITEDESCRIPTION = "col_20";
        private const string SQLITELOCK = "col_21";
        private const string SQLITEBROADCAST = "col_22";
        private const string SQLITEDROPPERCENTAGE = "col_23";
        private const string SQLITEDROPNUMBER = "col_24";
        private const string SQLITEDROPPS = "col_25";

        public readonly uint uId = _GAMEDATA_<uint, _MAPDATA_>.GetUInt32(SQLITEID);
        public readonly uint uMapCampagin = _GAMEDATA_<uint, _MAPDATA_>.GetUInt32(SQLITETYPE);
        public readonly string pName = _GAMEDATA_<uint, _MAPDATA_>.GetString(SQLITENAME);
        public readonly int uPosX = _GAMEDATA_<uint, _MAPDATA_>.GetInt32(SQLITEPOSX);
        public readonly int uPosY = _GAMEDATA_<uint, _MAPDATA_>.GetInt32(SQLITEPOSY);
        public readonly string pPicNum = _GAMEDATA_<uint, _MAPDATA_>.GetString(SQLITEPICNUM);
        public readonly uint uRank = _GAMEDATA_<uint, _MAPDATA_>.GetUInt32(SQLITETYPERANKS);

        /// <summary>
        /// These three lists are parallel: index i of uMercenaries, uUnits and uUnitsLv together
        /// describe one enemy, and EnemyDatas requires their lengths to match.
        /// </summary>
        readonly System.Collections.Generic.List<uint> uMercenaries = _GAMEDATA_<uint, _MAPDATA_>.GetArrayUInt32(SQLITEMERCENARIES);
        readonly System.Collections.Generic.List<uint> uUnitsLv = _GAMEDATA_<uint, _MAPDATA_>.GetArrayUInt32(SQLITEUNITSLV);
        readonly System.Collections.Generic.List<uint> uUnits = _GAMEDATA_<uint, _MAPDATA_>.GetArrayUInt32(SQLITEUNITS);
        /// <summary>
        /// Each reward column is read as a list of uint rather than as a single number.
        /// </summary>
        public readonly System.Collections.Generic.List<uint> uRewardFood = _GAMEDATA_<uint, _MAPDATA_>.GetArrayUInt32(SQLITEREWARDFOOD);
        public readonly System.Collections.Generic.List<uint> uRewardWater = _GAMEDATA_<uint, _MAPDATA_>.GetArrayUInt32(SQLITEREWARDWATER);
        public readonly System.Collections.Generic.List<uint> uRewardWood = _GAMEDATA_<uint, _MAPDATA_>.GetArrayUInt32(SQLITEREWARDWOOD);
        public readonly System.Collections.Generic.List<uint> uRewardMaterial = _GAMEDATA_<uint, _MAPDATA_>.GetArrayUInt32(SQLITEREWARDMATERIAL);
        public readonly System.Collections.Generic.List<uint> uRewardCrystal = _GAMEDATA_<uint, _MAPDATA_>.GetArrayUInt32(SQLITEREWARDCRYSTAL);
        public readonly uint uCrusade = _GAMEDATA_<uint, _MAPDATA_>.GetUInt32(SQLITECRUSADE);

        public readonly string AutoTalk = _GAMEDATA_<uint, _MAPDATA_>.GetString(SQLITEAUTOTALK);

        public readonly uint uDropNumber = _GAMEDATA_<uint, _MAPDATA_>.GetUInt32(SQLITEDROPNUMBER);

        /// <summary>
        /// Per-instance cache for dropItem, checked against uDropNumber on every read.
        /// </summary>
        [HideInInspector]
        private _ITEMDATA_ m_DropItme;

        public _MAPDATA_()
        {

        }

        public static _MAPDATA_ GetData(uint uIndex)
        {
            SQLSELECTCommand sqlSelectCmd  = new SQLSELECTCommand();
            sqlSelectCmd.pushConditionAND(SQLITEID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sqlSelectCmd.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// Joins an equality test on the group column and a SMALLERTHEN test against uRank on the
        /// rank column with AND, then returns every matching row. These conditions use
        /// pushConditionValueAND, unlike the pushConditionAND used by GetData.
        /// </summary>
        public static System.Collections.Generic.List<_MAPDATA_> GetDataByGroupWithRank(uint uGroupType, uint uRank)
        {
            // Group 0 short-circuits to an empty list without building a query, so this branch
            // always hands callers a non-null list.
            if (uGroupType == 0)
            {
                return new System.Collections.Generic.List<_MAPDATA_>();
            }

            var sqlSelectCmd  = new SQLSELECTCommand();
            sqlSelectCmd .pushConditionValueAND(SQLITETYPE, uGroupType.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            sqlSelectCmd .pushConditionValueAND(SQLITETYPERANKS, uRank.ToString(), SQLSELECTCommand.EQUALTYPE.SMALLERTHEN);
            return popOutDatas(sqlSelectCmd .getSQLiteCommand(SQLITE));
        }

        public System.Collections.Generic.List<EnemyMercenaryUnit> EnemyDatas
        {
            get
            {
                var targetList = new System.Collections.Generic.List<EnemyMercenaryUnit>();
                // Any length mismatch yields an empty list instead of pairing the wrong entries;
                // for example, 3 mercenaries, 3 units and 2 levels give no enemies at all. The
                // third comparison already follows from the first two.
                if (uMercenaries.Count != uUnitsLv.Count || uUnitsLv.Count != uUnits.Count || uUnits.Count != uMercenaries.Count)
                {
                    return targetList;
                }

                for (int i = 0; i< uMercenaries.Count; ++i)
                {
                    // Instatce can return null for an entry. That entry is skipped, so the result
                    // may be shorter than the source lists while keeping their order.
                    EnemyMercenaryUnit eUnit = EnemyMercenaryUnit.Instatce(uMercenaries[i], uUnits[i], uUnitsLv[i]);
                    if (eUnit == null)
                    {
                        continue;
                    }

                    targetList.Add(eUnit);
                }
                return targetList;
            }
        }

        public _ITEMDATA_ dropItem
        {
            get
            {
                // A fresh lookup happens when nothing is cached or the cached id no longer equals
                // uDropNumber; otherwise the cached item is returned.
                if (m_DropItme == null || m_DropItme.uId != uDropNumber)
                {
                    m_DropItme = _ITEMDATA_.GetData(uDropNumber);
                }
                return m_DropItme;
            }
        }
    }
}
