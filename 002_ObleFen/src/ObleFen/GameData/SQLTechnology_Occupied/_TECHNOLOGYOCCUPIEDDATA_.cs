/*
 * Reads rows of the Technology_Occupied SQLite table into immutable objects and turns their build
 * time into display text. Each readonly field is filled at construction from one column through
 * the base class getters, while unitType is fixed instead of being read. Every static lookup
 * builds a SQLSELECTCommand, adds AND conditions that compare a column with a value turned into
 * text, and passes the finished command for this table to popOutData for one row or to popOutDatas
 * for a list. needTime and GetNeedTime split a second count into days, hours, minutes and seconds
 * and join the text from _STRINGDATA_ format strings.
 */
using System.Collections.Generic;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLString;
using ObleFen.GameData.SQLTechnology_Unit;

namespace ObleFen.GameData.SQLTechnology_Occupied
{
    public class _TECHNOLOGYOCCUPIEDDATA_ : _GAMEDATA_<_TECHNOLOGYOCCUPIEDDATA_>
    {
        /// <summary>
        /// Table name that every query here passes to getSQLiteCommand.
        /// </summary>
        public const string SQLITE = "Technology_Occupied";

        /// <summary>
        /// Column names go by position, so these constants must follow the table's column order:
        /// uid, level, type, name, effect, the four resource costs, then time.
        /// </summary>
        private const string SQLITEUID      = "col_1";
        private const string SQLITELV       = "col_2";
        private const string SQLITETYPE     = "col_3";
        private const string SQLITENAME     = "col_4";
        private const string SQLITEEFFECT   = "col_5";
        private const string SQLITENEEDFOOD = "col_6";
        private const string SQLITENEEDWATER = "col_7";
        private const string SQLITENEEDWOOD = "col_8";
        private const string SQLITENEEDMATERIAL = "col_9";
        private const string SQLITENEEDTIME = "col_10";
        //==============================================================
        public readonly uint                uId                 = GetUInt32(SQLITEUID);
        public readonly uint				uLevel				= GetUInt32(SQLITELV);
		/// <summary>
		/// The type column holds the enum's integer value, which is why the lookups below compare
		/// it with ((int)type).ToString() and not the enum name.
		/// </summary>
		public readonly TECHNOLOGYOCCUPIEDTYPE         technologyType       = (TECHNOLOGYOCCUPIEDTYPE)GetInt32(SQLITETYPE);
		/// <summary>
		/// Not read from any column: every occupied technology row reports UNITTYPE.None.
		/// </summary>
		public readonly UNITTYPE 			unitType 			= UNITTYPE.None;
        public readonly string              pName               = GetString(SQLITENAME);
        public readonly uint                uEffect             = GetUInt32(SQLITEEFFECT);
        public readonly uint 			    uNeedFood			= GetUInt32( SQLITENEEDFOOD );
        public readonly uint 			    uNeedWater 			= GetUInt32( SQLITENEEDWATER );
        public readonly uint 			    uNeedWood 			= GetUInt32( SQLITENEEDWOOD );
        public readonly uint 			    uNeedMaterial 		= GetUInt32( SQLITENEEDMATERIAL );
        public readonly uint 			    uNeedTime 			= GetUInt32( SQLITENEEDTIME );
		//==============================================================
		public _TECHNOLOGYOCCUPIEDDATA_()
		{
		}

		public static _TECHNOLOGYOCCUPIEDDATA_ GetData( uint uIndex )
		{
            var _cSQLiteCommand = new SQLSELECTCommand();
            // The uint id is matched as decimal text, so id 42 becomes the condition value "42".
            _cSQLiteCommand.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(_cSQLiteCommand.getSQLiteCommand(SQLITE));
        }
		//==============================================================
		public static _TECHNOLOGYOCCUPIEDDATA_ GetDataForTypeAndLv(TECHNOLOGYOCCUPIEDTYPE type,int lv)
		{
			var _cSQLiteCommand = new SQLSELECTCommand();
			_cSQLiteCommand.pushConditionAND( SQLITETYPE, ((int)type).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL );
			_cSQLiteCommand.pushConditionAND( SQLITELV, lv.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL );

			// Both conditions are joined with AND, so the row must match the type and the level.
			return popOutData( _cSQLiteCommand.getSQLiteCommand( SQLITE ) );
		}

        /// <summary>
        /// Looks up the same type one level lower. uLevel is a uint, so at level 0 the subtraction
        /// wraps in the default unchecked context and the query asks for level 4294967295.
        /// </summary>
        public static _TECHNOLOGYOCCUPIEDDATA_ GetLastData(_TECHNOLOGYOCCUPIEDDATA_ data)
        {
            var _cSQLiteCommand = new SQLSELECTCommand();
            _cSQLiteCommand.pushConditionAND(SQLITETYPE, ((int)data.technologyType).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            _cSQLiteCommand.pushConditionAND(SQLITELV, (data.uLevel - 1).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);

            return popOutData(_cSQLiteCommand.getSQLiteCommand(SQLITE));
        }

        public static List<_TECHNOLOGYOCCUPIEDDATA_> GetDataList(TECHNOLOGYOCCUPIEDTYPE type, int lv)
        {
            var _cSQLiteCommand = new SQLSELECTCommand();
            _cSQLiteCommand.pushConditionAND(SQLITETYPE, ((int)type).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            _cSQLiteCommand.pushConditionAND(SQLITELV, lv.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);

            // Same conditions as GetDataForTypeAndLv, but every matching row is returned instead
            // of a single one.
            return popOutDatas(_cSQLiteCommand.getSQLiteCommand(SQLITE));
        }
        //==============================================================
        public string needTime
        {
            get
            {
                string needTitmeCalculate = string.Empty;
                // Example: a uNeedTime of 90061 gives 1 day, 1 hour, 1 minute and 1 second, and
                // each count is formatted with its own string entry.
                var timeData = System.TimeSpan.FromSeconds(uNeedTime);

                // Days is the whole-day count and has no upper limit, while Hours, Minutes and
                // Seconds are the remainders below 24, 60 and 60.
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

                // Parts equal to zero are left out, so 3600 yields only the hour text and a time
                // of 0 yields an empty string.
                return needTitmeCalculate;
            }
        }

        public string GetNeedTime(float timeRate)
        {
            string needTitmeCalculate = string.Empty;
            // The cost is scaled and rounded down. For example, 100 seconds at rate 0.333 gives
            // 33.3, floored to 33.
            var temp = UnityEngine.Mathf.FloorToInt(uNeedTime * timeRate);
            // A negative rate gives a negative TimeSpan whose parts are all at most zero, so no
            // branch below runs and the result is empty.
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
