/*
 * Reads rows of the Technology_Unit SQLite table into immutable objects that describe a technology
 * level for one unit type, and formats their build time as text. Each readonly field is filled at
 * construction from one column through the base class getters; the unit column holds an enum name
 * that is parsed into UNITTYPE. The static lookups build AND conditions in a SQLSELECTCommand and
 * hand the command for this table to popOutData or popOutDatas. Rows are keyed by id, or by
 * technology type, level and unit, so GetLastData carries the same type and unit over when it
 * steps one level down.
 */
using System.Collections.Generic;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLString;

namespace ObleFen.GameData.SQLTechnology_Unit
{
    public class _TECHNOLOGYUNITDATA_ : _GAMEDATA_<_TECHNOLOGYUNITDATA_>
    {
        public const string SQLITE = "Technology_Unit";

        /// <summary>
        /// Positional column names that must follow the table's column order; unlike the occupied
        /// table, col_4 here holds the unit name.
        /// </summary>
        private const string SQLITEUID = "col_1";
        private const string SQLITELV = "col_2";
        private const string SQLITETYPE = "col_3";
        private const string SQLITEUNIT = "col_4";
        private const string SQLITENAME = "col_5";
        private const string SQLITEEFFECT = "col_6";
        private const string SQLITENEEDFOOD = "col_7";
        private const string SQLITENEEDWATER = "col_8";
        private const string SQLITENEEDWOOD = "col_9";
        private const string SQLITENEEDMATERIAL = "col_10";
        private const string SQLITENEEDTIME = "col_11";
        //==============================================================
        public readonly uint				uId					= GetUInt32( SQLITEUID );
        public readonly uint				uLevel				= GetUInt32( SQLITELV );
        /// <summary>
        /// The type column is stored as an integer and cast directly; a value with no matching
        /// member is still accepted as an unnamed enum value.
        /// </summary>
        public readonly TECHNOLOGYUNITTYPE	technologyType		= (TECHNOLOGYUNITTYPE)GetInt32( SQLITETYPE );
		/// <summary>
		/// Enum.Parse reads the unit column by member name and is case-sensitive. Text that names
		/// no member throws ArgumentException while the object is being built, and numeric text is
		/// accepted as a value.
		/// </summary>
		public readonly UNITTYPE			unitType			= (UNITTYPE)System.Enum.Parse( typeof( UNITTYPE ), GetString( SQLITEUNIT ) );
        public readonly string				pName				= GetString( SQLITENAME );
        public readonly uint 				uEffect				= GetUInt32( SQLITEEFFECT );
        public readonly uint 			    uNeedFood			= GetUInt32( SQLITENEEDFOOD );
        public readonly uint 			    uNeedWater 			= GetUInt32( SQLITENEEDWATER );
        public readonly uint 			    uNeedWood 			= GetUInt32( SQLITENEEDWOOD );
        public readonly uint 			    uNeedMaterial 		= GetUInt32( SQLITENEEDMATERIAL );
        public readonly uint 			    uNeedTime 			= GetUInt32( SQLITENEEDTIME );

        //==============================================================
        public _TECHNOLOGYUNITDATA_()
        {
        }

        public static _TECHNOLOGYUNITDATA_ GetData(uint uIndex)
        {
            var _cSQLiteCommand = new SQLSELECTCommand();
            // The uint id is matched as its decimal text.
            _cSQLiteCommand.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(_cSQLiteCommand.getSQLiteCommand(SQLITE));
        }
        //==============================================================
        public static _TECHNOLOGYUNITDATA_ GetDataForTypeAndLvAndUnitType(TECHNOLOGYUNITTYPE type, int lv, UNITTYPE unittype)
        {
            var _cSQLiteCommand = new SQLSELECTCommand();
            _cSQLiteCommand.pushConditionAND(SQLITETYPE, ((int)type).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            _cSQLiteCommand.pushConditionAND(SQLITELV, lv.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            // The unit condition uses the enum name, which matches the way the unit column is
            // parsed by name when a row is read.
            _cSQLiteCommand.pushConditionAND(SQLITEUNIT, unittype.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);

            return popOutData(_cSQLiteCommand.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// Without a unit condition several rows can match the same type and level, and popOutData
        /// still returns only one of them.
        /// </summary>
        public static _TECHNOLOGYUNITDATA_ GetDataForTypeAndLv(TECHNOLOGYUNITTYPE type, int lv)
        {
            var _cSQLiteCommand = new SQLSELECTCommand();
            _cSQLiteCommand.pushConditionAND(SQLITETYPE, ((int)type).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            _cSQLiteCommand.pushConditionAND(SQLITELV, lv.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);

            return popOutData(_cSQLiteCommand.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// Same type and unit, one level lower. At level 0 the unsigned subtraction
        /// wraps and nothing matches.
        /// </summary>
        public static _TECHNOLOGYUNITDATA_ GetLastData(_TECHNOLOGYUNITDATA_ data)
        {
            var _cSQLiteCommand = new SQLSELECTCommand();
            _cSQLiteCommand.pushConditionAND(SQLITETYPE, ((int)data.technologyType).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            // uLevel - 1 at level 0 wraps to 4294967295, so the existing note about no match
            // depends on no row using that level.
            _cSQLiteCommand.pushConditionAND(SQLITELV, (data.uLevel - 1).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            _cSQLiteCommand.pushConditionAND(SQLITEUNIT, data.unitType.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);

            return popOutData(_cSQLiteCommand.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// Takes the type as a plain int, so callers pass the enum's integer value themselves; the
        /// result holds every unit's row for that type and level.
        /// </summary>
        public static List<_TECHNOLOGYUNITDATA_> GetDataList(int type, int lv)
        {
            var _cSQLiteCommand = new SQLSELECTCommand();
            _cSQLiteCommand.pushConditionAND(SQLITETYPE, type.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            _cSQLiteCommand.pushConditionAND(SQLITELV, lv.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);

            return popOutDatas(_cSQLiteCommand.getSQLiteCommand(SQLITE));
        }
        //==============================================================
        public string needTime
        {
            get
            {
                string needTitmeCalculate = string.Empty;
                // For example, 3725 seconds gives 0 days, 1 hour, 2 minutes and 5 seconds, so only
                // the hour, minute and second strings are added, in that order.
                var timeData = System.TimeSpan.FromSeconds(uNeedTime);

                if (timeData.Days > 0)
                {
                    needTitmeCalculate += string.Format(_STRINGDATA_.GetData(3107).pString, timeData.Days);
                }
                if (timeData.Hours > 0)
                {
                    needTitmeCalculate += string.Format(_STRINGDATA_.GetData(3108).pString, timeData.Hours);
                }
                if (timeData.Minutes > 0)
                {
                    needTitmeCalculate += string.Format(_STRINGDATA_.GetData(3109).pString, timeData.Minutes);
                }
                if (timeData.Seconds > 0)
                {
                    needTitmeCalculate += string.Format(_STRINGDATA_.GetData(3110).pString, timeData.Seconds);
                }

                // Returns an empty string when uNeedTime is 0, because every part fails its > 0
                // test.
                return needTitmeCalculate;
            }
        }

        public string GetNeedTime(float timeRate)
        {
            string needTitmeCalculate = string.Empty;

            //取天小時 分鐘 秒鐘
            var temp = UnityEngine.Mathf.FloorToInt(uNeedTime * timeRate);
            // For example, 3600 seconds at rate 0.5 gives 1800, which prints only as 30 minutes. A
            // negative rate makes every part negative and returns an empty string.
            var timeData = System.TimeSpan.FromSeconds(temp);

            if (timeData.Days > 0)
            {
                needTitmeCalculate += string.Format(_STRINGDATA_.GetData(3107).pString, timeData.Days);
            }
            if (timeData.Hours > 0)
            {
                needTitmeCalculate += string.Format(_STRINGDATA_.GetData(3108).pString, timeData.Hours);
            }
            if (timeData.Minutes > 0)
            {
                needTitmeCalculate += string.Format(_STRINGDATA_.GetData(3109).pString, timeData.Minutes);
            }
            if (timeData.Seconds > 0)
            {
                needTitmeCalculate += string.Format(_STRINGDATA_.GetData(3110).pString, timeData.Seconds);
            }

            return needTitmeCalculate;
        }
    }
}
