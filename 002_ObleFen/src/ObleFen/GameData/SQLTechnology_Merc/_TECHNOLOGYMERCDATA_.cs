/*
 * Holds one row of the mercenary technology table, keyed by uid and also addressable by technology
 * type plus level. GetData looks up by uid. GetDataForTypeAndLv and GetDataList share the same
 * type-and-level condition but return one row or a list. GetLastData reuses a row's own type and
 * level to fetch the level below it. needTime and GetNeedTime turn the stored seconds into display
 * text built from string-table units.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ObleFen.Utilities.Common;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLString;
using ObleFen.GameData.SQLTechnology_Unit;

namespace ObleFen.GameData.SQLTechnology_Merc {
    public class _TECHNOLOGYMERCDATA_ : _GAMEDATA_<_TECHNOLOGYMERCDATA_> {
        public const string SQLITE = "Technology_Merc";
        private const string SQLITEUID = "col_1";
        private const string SQLITELV = "col_2";
        private const string SQLITETYPE = "col_3";
        private const string SQLITENAME = "col_4";
        private const string SQLITEEFFECT = "col_5";
        private const string SQLITENEEDFOOD = "col_6";
        private const string SQLITENEEDWATER = "col_7";
        private const string SQLITENEEDWOOD = "col_8";
        private const string SQLITENEEDMATERIAL = "col_9";
        private const string SQLITENEEDTIME = "col_10";

        public readonly uint uId = GetUInt32(SQLITEUID);
        public readonly uint uLevel = GetUInt32(SQLITELV);
        public readonly TECHNOLOGYMERCTYPE technologyType = (TECHNOLOGYMERCTYPE)GetInt32(SQLITETYPE);
        /// <summary>
        /// Always UNITTYPE.None; no column feeds it.
        /// </summary>
        public readonly UNITTYPE unitType = UNITTYPE.None;
        public readonly string pName = GetString(SQLITENAME);
        public readonly uint uEffect = GetUInt32(SQLITEEFFECT);
        public readonly uint uNeedFood = GetUInt32(SQLITENEEDFOOD);
        public readonly uint uNeedWater = GetUInt32(SQLITENEEDWATER);
        public readonly uint uNeedWood = GetUInt32(SQLITENEEDWOOD);
        public readonly uint uNeedMaterial = GetUInt32(SQLITENEEDMATERIAL);
        /// <summary>
        /// Research time in whole seconds, which needTime and GetNeedTime split into days, hours,
        /// minutes and seconds.
        /// </summary>
        public readonly uint uNeedTime = GetUInt32(SQLITENEEDTIME);

        public _TECHNOLOGYMERCDATA_() {
        }

        public static _TECHNOLOGYMERCDATA_ GetData(uint uIndex) {
            SQLSELECTCommand sSelectCommand = new SQLSELECTCommand();
            sSelectCommand.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sSelectCommand.getSQLiteCommand(SQLITE));
        }

        public static _TECHNOLOGYMERCDATA_ GetDataForTypeAndLv(TECHNOLOGYMERCTYPE type, Int32 lv) {
            SQLSELECTCommand sSelectCommand = new SQLSELECTCommand();
            // The enum is written as its integer value, because the type column stores numbers.
            sSelectCommand.pushConditionAND(SQLITETYPE, ((Int32)type).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            sSelectCommand.pushConditionAND(SQLITELV, lv.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sSelectCommand.getSQLiteCommand(SQLITE));
        }

        public static _TECHNOLOGYMERCDATA_ GetLastData(_TECHNOLOGYMERCDATA_ data) {
            SQLSELECTCommand sSelectCommand = new SQLSELECTCommand();
            sSelectCommand.pushConditionAND(SQLITETYPE, ((Int32)data.technologyType).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            // Looks up the same technology type one level lower, so a level 4 row returns its
            // level 3 row.
            sSelectCommand.pushConditionAND(SQLITELV, (data.uLevel - 1).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sSelectCommand.getSQLiteCommand(SQLITE));
        }

        public static List<_TECHNOLOGYMERCDATA_> GetDataList(TECHNOLOGYMERCTYPE type, Int32 lv) {
            SQLSELECTCommand sSelectCommand = new SQLSELECTCommand();
            sSelectCommand.pushConditionAND(SQLITETYPE, ((Int32)type).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            sSelectCommand.pushConditionAND(SQLITELV, lv.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutDatas(sSelectCommand.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// 需要時間
        /// </summary>
        public string needTime {
            get {
                string needInfo = string.Empty;
                // Each unit is appended only when non-zero, in the order days, hours, minutes,
                // seconds. For example, 90061 seconds gives four parts (1, 1, 1, 1), 3600 gives
                // the hour part alone, and 0 gives an empty string.
                TimeSpan timeSpan = TimeSpan.FromSeconds(uNeedTime);
                if (0 < timeSpan.Days) {
                    needInfo += string.Format(SQLString._STRINGDATA_.GetData(3107).pString, timeSpan.Days);    //  日
                }
                if (0 < timeSpan.Hours) {
                    needInfo += string.Format(SQLString._STRINGDATA_.GetData(3108).pString, timeSpan.Hours);    //  時間
                }
                if (0 < timeSpan.Minutes) {
                    needInfo += string.Format(SQLString._STRINGDATA_.GetData(3109).pString, timeSpan.Minutes);  //  分
                }
                if (0 < timeSpan.Seconds) {
                    needInfo += string.Format(SQLString._STRINGDATA_.GetData(3110).pString, timeSpan.Seconds);  //  秒
                }
                return needInfo;
            }
        }
        //  作成速度の倍率を入れて必要時間を表示する
        public string GetNeedTime(float timeRate) {
            string needInfo = string.Empty;
            // The time is scaled before splitting and floored to whole seconds. For example, 3600
            // * 0.5 = 1800 shows as 30 minutes, and 100 * 0.333 = 33.3 becomes 33 seconds.
            int needTime = UnityEngine.Mathf.FloorToInt(uNeedTime * timeRate);
            TimeSpan timeSpan = TimeSpan.FromSeconds(needTime);
            if (0 < timeSpan.Days) {
                needInfo += string.Format(SQLString._STRINGDATA_.GetData(3107).pString, timeSpan.Days);    //  日
            }
            if (0 < timeSpan.Hours) {
                needInfo += string.Format(SQLString._STRINGDATA_.GetData(3108).pString, timeSpan.Hours);    //  時間
            }
            if (0 < timeSpan.Minutes) {
                needInfo += string.Format(SQLString._STRINGDATA_.GetData(3109).pString, timeSpan.Minutes);  //  分
            }
            if (0 < timeSpan.Seconds) {
                needInfo += string.Format(SQLString._STRINGDATA_.GetData(3110).pString, timeSpan.Seconds);  //  秒
            }
            return needInfo;
        }
    }
}
