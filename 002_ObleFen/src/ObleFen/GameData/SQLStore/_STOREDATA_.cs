/*
 * Holds one row of the store table, with GetData fetching by uid and GetDataList fetching a list
 * of rows, and builds the purchase text and checks used around it. Each UI string format is
 * fetched by id from the string table on first use and cached in a static field. A format that is
 * not found stays null and is looked up again on the next call. purchaseCheck and disableString
 * both branch on EffectCode and read limits from uParam1 or a group id from uParam2 against the
 * player's GameRecordsParams.
 */
using UnityEngine;
using System;
using System.Data;
using System.Collections.Generic;
using ObleFen.Utilities.Common;
using ObleFen.GameData.SQLSkill;
using ObleFen.GameData.SQLUnit;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.GameRecord;

namespace ObleFen.GameData.SQLStore {
    public class _STOREDATA_ : _GAMEDATA_<_STOREDATA_> {
        //@param public
        public const string ATLASNAME = "icon";
        public const string SQLITE = "store";
        public const string FLODERNAME = "item";
        //@param private
        private const string SQLITEUID = "col_1";
        private const string SQLITENAME = "col_2";
        private const string SQLITETYPENAME = "col_3";
        private const string SQLITETYPE = "col_4";
        private const string SQLITEATLASFLODERNAME = "col_5";
        private const string SQLITEEFFECT = "col_6";
        private const string SQLITEEFFECTCODE = "col_7";
        private const string SQLITEEFFECTPARAM1 = "col_8";
        private const string SQLITEEFFECTPARAM2 = "col_9";
        private const string SQLITEPRICE = "col_10";
        private const string SQLITESPRITENAME = "col_11";
        private const string SQLITEDESCRIBE = "col_12";
        private const string SQLITEPPRODUCTTAG = "col_13";
        private const string SQLITEMONSALETAG = "col_14";


        /// <summary>
        /// Lazily filled caches for string-table rows. They are shared by all instances and set
        /// only by the getter methods below.
        /// </summary>
        static private SQLString._STRINGDATA_ m_SellInfoToNameFormat;
        static private SQLString._STRINGDATA_ m_SellCurrency;
        static private SQLString._STRINGDATA_ m_EnableCounts;
        static private SQLString._STRINGDATA_ m_EnableDate;
        static private SQLString._STRINGDATA_ m_EnableCountsLimit;
        static private SQLString._STRINGDATA_ m_EnableDateLimit;

        //@param public & private
        public readonly uint uId = GetUInt32(SQLITEUID);
        public readonly string pName = GetString(SQLITENAME);
        public readonly string pTypeName = GetString(SQLITETYPENAME);
        /// <summary>
        /// Type drives the display grouping in typeToString and IsWorldMapUse. EffectCode drives
        /// purchaseCheck and disableString.
        /// </summary>
        public readonly EFFECTTYPE Type = (EFFECTTYPE)GetInt32(SQLITETYPE);
        public readonly string pAtlasFloderName = GetString(SQLITEATLASFLODERNAME);
        public readonly string pEffect = GetString(SQLITEEFFECT);
        /// <summary>
        /// The column holds an enum member name, not a number. Enum.Parse throws when the text
        /// matches no EFFECTCODE member, so a bad row fails while its object is being built.
        /// </summary>
        public readonly EFFECTCODE EffectCode = (EFFECTCODE)Enum.Parse(typeof(EFFECTCODE), GetString(SQLITEEFFECTCODE));
        /// <summary>
        /// The meaning of uParam1 and uParam2 depends on EffectCode: uParam1 is a purchase limit or
        /// a duration, and uParam2 is an active-group id.
        /// </summary>
        public readonly uint uParam1 = GetUInt32(SQLITEEFFECTPARAM1);
        public readonly uint uParam2 = GetUInt32(SQLITEEFFECTPARAM2);
        public readonly int nPrice = GetInt32(SQLITEPRICE);
        public readonly string pSpriteName = GetString(SQLITESPRITENAME);
        public readonly string pDescribe = GetString(SQLITEDESCRIBE);
        public readonly string pProductTag = GetString(SQLITEPPRODUCTTAG);
        public readonly uint uOnSale = GetUInt32(SQLITEMONSALETAG);

        //@param constructor
        public _STOREDATA_() {
        }

        private static SQLString._STRINGDATA_ m_SellInfoFormat = null;
        /// <summary>
        /// Caches row 13013 as the format for sellInfo. A null lookup is not cached, so a missing
        /// row is queried on every call.
        /// </summary>
        private static SQLString._STRINGDATA_ GetSellInfoFormat() {
            if (null == m_SellInfoFormat) {
                m_SellInfoFormat = SQLString._STRINGDATA_.GetData(13013);
            }
            return m_SellInfoFormat;
        }

        private static SQLString._STRINGDATA_ GetSellInfoToNameFormat() {
            if (null == m_SellInfoToNameFormat) {
                m_SellInfoToNameFormat = SQLString._STRINGDATA_.GetData(13039);
            }
            return m_SellInfoToNameFormat;
        }

        private static string GetSellCurrency() {
            if (null == m_SellCurrency) {
                m_SellCurrency = SQLString._STRINGDATA_.GetData(25);
            }
            // Unlike the other getters, this one returns the text itself and falls back to an
            // empty string, so callers can put it into a format directly.
            return null == m_SellCurrency ? string.Empty : m_SellCurrency.pString;
        }

        private static SQLString._STRINGDATA_ GetEnableCountsFormat() {
            if (null == m_EnableCounts) {
                m_EnableCounts = SQLString._STRINGDATA_.GetData(13012);
            }
            return m_EnableCounts;
        }

        private static SQLString._STRINGDATA_ GetEnableDateFormat() {
            if (null == m_EnableDate) {
                m_EnableDate = SQLString._STRINGDATA_.GetData(13011);
            }
            return m_EnableDate;
        }

        private static SQLString._STRINGDATA_ GetEnableCountsLimitFormat() {
            if (null == m_EnableCountsLimit) {
                m_EnableCountsLimit = SQLString._STRINGDATA_.GetData(13017);
            }
            return m_EnableCountsLimit;
        }

        private static SQLString._STRINGDATA_ GetEnableDateLimitFormat() {
            if (null == m_EnableDateLimit) {
                m_EnableDateLimit = SQLString._STRINGDATA_.GetData(13018);
            }
            return m_EnableDateLimit;
        }

        //@@ Static @@//
        //@param Static_method
        public static _STOREDATA_ GetData(uint uIndex) {
            SQLSELECTCommand sSelectCommand = new SQLSELECTCommand();
            sSelectCommand.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sSelectCommand.getSQLiteCommand(SQLITE));
        }

        public static List<_STOREDATA_> GetDataList() {
            SQLSELECTCommand sSelectCommand = new SQLSELECTCommand();
            // Uses a NOTEQUAL condition on the uid column in place of a uid value and hands the
            // result to popOutDatas, which returns a list rather than a single row.
            sSelectCommand.pushConditionAND(SQLITEUID, string.Empty, SQLSELECTCommand.EQUALTYPE.NOTEQUAL);
            return popOutDatas(sSelectCommand.getSQLiteCommand(SQLITE));
        }
        
        public bool IsWorldMapUse {
            get {
                // Exactly these four effect types count as world-map items.
                return EFFECTTYPE.MercTerritoryBattleAtkUpBuff == Type
                    || EFFECTTYPE.MercTerritoryBattleDefUpBuff == Type
                    || EFFECTTYPE.WorldMap == Type
                    || EFFECTTYPE.StigmataProtect == Type;
            }
        }

        public bool bOnSale {
            get {
                // Only the value 1 counts as on sale, so 0, 2 or any other value reads as not on
                // sale.
                return 1 == uOnSale;
            }
        }

        public string sellTypeName {
            get {
                // Returns the name of CurrencyType.Gold whatever the row contains.
                return System.Enum.GetName(typeof(CurrencyType), CurrencyType.Gold);
            }
        }

        /// <summary>
        /// The nPrice parameter hides the field of the same name, so the price shown is the
        /// caller's. The format receives {0} price, {1} currency and {2} item name. Without the
        /// format row, only the price number is returned.
        /// </summary>
        public string sellInfo(int nPrice) {
            SQLString._STRINGDATA_ sInfo = GetSellInfoFormat();
            return null == sInfo ? nPrice.ToString() : string.Format(sInfo.pString, nPrice.ToString(), GetSellCurrency(), pName);
        }

        /// <summary>
        /// The argument order differs from sellInfo: {0} target name, {1} price, {2} currency. An
        /// empty target or a missing format gives an empty string, not a partial message.
        /// </summary>
        public string SellInfoToName(string pTargetName, int nPrice) {
            SQLString._STRINGDATA_ sInfo = GetSellInfoToNameFormat();
            if (string.IsNullOrEmpty(pTargetName) || null == sInfo) {
                return string.Empty;
            }
            else {
                return string.Format(sInfo.pString, pTargetName, nPrice, GetSellCurrency());
            }
        }
        public static string typeToString(_STOREDATA_ theData) {
            if (null == theData) {
                return string.Empty;
            }

            // Count-based types always show a count of 1. Time-based types show uParam1 as their
            // value. Any other type, like a null row, gives an empty string.
            switch (theData.Type) {
            case EFFECTTYPE.MercenaryEnhanced:
            case EFFECTTYPE.ResourceOffer:
            case EFFECTTYPE.TownEnhanced:
            case EFFECTTYPE.ArmyEnhanced:
            case EFFECTTYPE.WorldMap:
                SQLString._STRINGDATA_ countsFormat = GetEnableCountsFormat();
                return null == countsFormat ? string.Empty : string.Format(countsFormat.pString, 1);
            case EFFECTTYPE.MercenaryConvenience:
            case EFFECTTYPE.ResourceConvenience:
            case EFFECTTYPE.TownConvenience:
            case EFFECTTYPE.ArmyConvenience:
                SQLString._STRINGDATA_ dateFormat = GetEnableDateFormat();
                return null == dateFormat ? string.Empty : string.Format(dateFormat.pString, theData.uParam1);
            }

            return string.Empty;
        }

        /// <summary>
        /// storeData and gameRecordData are used without null checks. Codes not listed, and
        /// WorldMapActiveValue, are always purchasable.
        /// </summary>
        public static bool purchaseCheck(_STOREDATA_ storeData, GameRecordsParams gameRecordData, DateTime clientServerTime) {
            switch (storeData.EffectCode) {
            case EFFECTCODE.MercenarySlotAdd:
                // A uParam1 of 0 means unlimited. Otherwise purchase is allowed while the recorded
                // count is below the limit: a limit of 3 allows it at 2 bought and refuses it at
                // 3.
                return (storeData.uParam1 == 0) ? true : (storeData.uParam1 > gameRecordData.mercenariesSlotBuyCount);
            case EFFECTCODE.PackageSlotAdd:
                return (storeData.uParam1 == 0) ? true : (storeData.uParam1 > gameRecordData.itemPackageSlotBuyCount);
            case EFFECTCODE.AdventureCountAdd:
                return (storeData.uParam1 == 0) ? true : (storeData.uParam1 > gameRecordData.adventurePurchaseCount);
            case EFFECTCODE.ResourceProduct:
            case EFFECTCODE.BuildQueuesAdd:
            case EFFECTCODE.MercenaryGainExpRateUp:
            case EFFECTCODE.PlayerGainExpRateUp:
                // Timed boosts are purchasable only when the record reports the group in uParam2
                // as not active at the given client-server time.
                return gameRecordData.isGroupNotActive(storeData.uParam2, clientServerTime);
            case EFFECTCODE.WorldMapActiveValue:
                return true;
            }

            return true;
        }

        /// <summary>
        /// Gives the text shown when an item cannot be bought. The switch groups codes as
        /// purchaseCheck does, and any other code gives an empty string.
        /// </summary>
        public static string disableString(_STOREDATA_ storeData, GameRecordsParams gameRecordData) {
            string pStatusInfo = string.Empty;
            switch (storeData.EffectCode) {
            case EFFECTCODE.MercenarySlotAdd:
            case EFFECTCODE.PackageSlotAdd:
            case EFFECTCODE.AdventureCountAdd:
            case EFFECTCODE.WorldMapActiveValue:
                SQLString._STRINGDATA_ countsLimitFormat = GetEnableCountsLimitFormat();
                pStatusInfo = null == countsLimitFormat ? string.Empty : countsLimitFormat.pString;
                break;
            case EFFECTCODE.ResourceProduct:
            case EFFECTCODE.BuildQueuesAdd:
            case EFFECTCODE.MercenaryGainExpRateUp:
            case EFFECTCODE.PlayerGainExpRateUp:
                SQLString._STRINGDATA_ dateLimitFormat = GetEnableDateLimitFormat();
                DateTime enableDate = gameRecordData.groupActiveTime(storeData.uParam2);
                // The date is always written as year/month/day and 24-hour time. If the format row
                // is missing, the bare date string is returned.
                pStatusInfo = null == dateLimitFormat ? enableDate.ToString("yyyy/MM/dd HH:mm:ss") : string.Format(dateLimitFormat.pString, enableDate.ToString("yyyy/MM/dd HH:mm:ss"));
                break;
            }

            return pStatusInfo;
        }
    }
}
