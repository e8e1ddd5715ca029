/*
 * Maps one row of the "unitRankUp" table: a unit group, a rank within it, the unit id for that
 * rank, resource costs and one duration per mercenary rarity. GetData finds a row by its own id,
 * GetDataForUnitNumber by its unit id, and GetNextData steps to the next rank of the same group.
 * unitData resolves the linked _UNITDATA_ on demand and keeps it, and uNeedTime returns the
 * duration matching a mercenary's rarity.
 */
using ObleFen.GameData.SQLBase;

namespace ObleFen.GameData.SQLUnitRankUp
{
    public class _UNITRANKUPDATA_ : ObleFen.GameData.SQLBase._GAMEDATA_<_UNITRANKUPDATA_>
    {
        /// <summary>
        /// SQLite_값
        /// </summary>
        private const string SQLITE = "unitRankUp";
        /// <summary>
        /// Column names for the "unitRankUp" table; col_11 to col_16 hold the durations for
        /// rarities SS down to D.
        /// </summary>
        private const string SQLITEID = "col_1";
        private const string SQLITEUNITGROUP = "col_2";
        private const string SQLITEUNITRANK = "col_3";
        private const string SQLITEUNITNUMBER = "col_4";
        private const string SQLITEFOOD = "col_5";
        private const string SQLITEWATER = "col_6";
        private const string SQLITEWOOD = "col_7";
        private const string SQLITEMATERIAL = "col_8";
        private const string SQLITECRYSTAL = "col_9";
        private const string SQLITEGOLD = "col_10";
        private const string SQLITENEEDTIMESS = "col_11";
        private const string SQLITENEEDTIMES = "col_12";
        private const string SQLITENEEDTIMEA = "col_13";
        private const string SQLITENEEDTIMEB = "col_14";
        private const string SQLITENEEDTIMEC = "col_15";
        private const string SQLITENEEDTIMED = "col_16";

        public readonly uint uId = GetUInt32(SQLITEID);
        public readonly uint uUnitGroup = GetUInt32(SQLITEUNITGROUP);
        public readonly uint uUnitRank = GetUInt32(SQLITEUNITRANK);
        public readonly uint uUnitNumber = GetUInt32(SQLITEUNITNUMBER);
        public readonly uint uNeedFood = GetUInt32(SQLITEFOOD);
        public readonly uint uNeedWater = GetUInt32(SQLITEWATER);
        public readonly uint uNeedWood = GetUInt32(SQLITEWOOD);
        public readonly uint uNeedMaterial = GetUInt32(SQLITEMATERIAL);
        public readonly uint uNeedCrystal = GetUInt32(SQLITECRYSTAL);
        public readonly uint uNeedGold = GetUInt32(SQLITEGOLD);
        public readonly uint uNeedTimeForSS = GetUInt32(SQLITENEEDTIMESS);
        public readonly uint uNeedTimeForS = GetUInt32(SQLITENEEDTIMES);
        public readonly uint uNeedTimeForA = GetUInt32(SQLITENEEDTIMEA);
        public readonly uint uNeedTimeForB = GetUInt32(SQLITENEEDTIMEB);
        public readonly uint uNeedTimeForC = GetUInt32(SQLITENEEDTIMEC);
        public readonly uint uNeedTimeForD = GetUInt32(SQLITENEEDTIMED);

        /// <summary>
        /// Cache for unitData, filled on the first read.
        /// </summary>
        [UnityEngine.HideInInspector]
        private ObleFen.GameData.SQLUnit._UNITDATA_ m_UnitData;

        public _UNITRANKUPDATA_() { }

        public static _UNITRANKUPDATA_ GetData(uint uIndex)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// Matches the unit number column rather than the row id, so it finds the row that lists a
        /// given unit.
        /// </summary>
        public static _UNITRANKUPDATA_ GetDataForUnitNumber(uint uIndex)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEUNITNUMBER, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// Both conditions must hold, same group and rank one higher, so group 3 rank 2 leads to
        /// group 3 rank 3; data must not be null.
        /// </summary>
        public static _UNITRANKUPDATA_ GetNextData(_UNITRANKUPDATA_ data)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEUNITGROUP, data.uUnitGroup.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            cmm.pushConditionAND(SQLITEUNITRANK, (data.uUnitRank + 1).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }

        public ObleFen.GameData.SQLUnit._UNITDATA_ unitData
        {
            get
            {
                // Reloads when the cached unit's id no longer equals uUnitNumber. A null lookup
                // result is not kept as a hit, so the query runs again on the next read.
                if (m_UnitData == null || m_UnitData.uId != uUnitNumber)
                {
                    m_UnitData = ObleFen.GameData.SQLUnit._UNITDATA_.GetData(uUnitNumber);
                }
                return m_UnitData;
            }
        }

        /// <summary>
        /// Returns the stored duration for the mercenary's rarity; mercData must not be null.
        /// </summary>
        public uint uNeedTime(ObleFen.GameData.SQLMercenary._MERCENARYDATA_ mercData)
        {
            uint needSeconds = 0;

            switch (mercData.rarity)
            {
                case ObleFen.GameData.SQLMercenary.MERCENARYRARITY.SS:
                    needSeconds = this.uNeedTimeForSS;
                    break;
                case ObleFen.GameData.SQLMercenary.MERCENARYRARITY.S:
                    needSeconds = this.uNeedTimeForS;
                    break;
                case ObleFen.GameData.SQLMercenary.MERCENARYRARITY.A:
                    needSeconds = this.uNeedTimeForA;
                    break;
                case ObleFen.GameData.SQLMercenary.MERCENARYRARITY.B:
                    needSeconds = this.uNeedTimeForB;
                    break;
                case ObleFen.GameData.SQLMercenary.MERCENARYRARITY.C:
                    needSeconds = this.uNeedTimeForC;
                    break;
                case ObleFen.GameData.SQLMercenary.MERCENARYRARITY.D:
                    needSeconds = this.uNeedTimeForD;
                    break;
                // Any rarity outside SS, S, A, B, C and D yields 0.
                default:
                    needSeconds = 0;
                    break;
            }

            return needSeconds;
        }
    }
}
