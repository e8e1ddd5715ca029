/*
 * Wraps server JSON for store data and client purchases, reading each field from the JSON on every
 * property access and joining it to local game-data tables. Rental mercenary offers, world battle
 * items and gold store items each decide whether they are on sale by testing the server UTC time
 * against their start and end times and then checking the matching table rows.
 * PurchaseableDiscount turns a percentage field into discounted prices and builds localized price
 * and remaining-time text, caching its string-table rows in static fields. PurchaseParams holds a
 * receipt, signature and SKU JSON and builds URL-escaped POST fields, and StorePurcahseResponse
 * exposes the mercenaries and game records a purchase changed.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Purchase
{
    // 일반 상점마다 추가로 지급될 용병의 Unit Data 포멧
    public class RentMercDataUnit : BaseParams
    {
        /// <summary>
        /// JSON keys read through CheckIsExist; each property returns a fallback value (0,
        /// MinValue, Zero) when its key is absent.
        /// </summary>
        private const string DATADATANUMBERPARAMS = "datanumber";
        private const string DATAPRICEPARAMS = "price";
        private const string DATALEVELPARAMS = "level";
        private const string DATAADDPOINTPARAMS = "addpoint";//특수 기능용(수치형)
        private const string DATASORTPARAMS = "sort";
        private const string DATASTARTTIMEPARAMS = "starttime";
        private const string DATAENDTIMEPARAMS = "endtime";
        private const string DATACONTINUETIMEPARAMS = "continuetime";

        /// <summary>
        /// Cached row from the rental store table, looked up by the "datanumber" field.
        /// </summary>
        private GameData.SQLMercenaryRentStore._MERCENARY_RENT_STORE_ m_RentMercXmlData = null;
        public GameData.SQLMercenaryRentStore._MERCENARY_RENT_STORE_ RentMercXmlData
        {
            get
            {
                // A datanumber of 0 means no table row, so both the cache and the lookup are
                // skipped.
                if (uDataNumber == 0) return null;

                // Caches only a non-null result, so a failed lookup is retried on the next read.
                if(m_RentMercXmlData == null)
                    m_RentMercXmlData = GameData.SQLMercenaryRentStore._MERCENARY_RENT_STORE_.GetData(uDataNumber);

                return m_RentMercXmlData;
            }
        }

        /// <summary>
        /// A non-zero "price" from the server wins; a zero or missing price falls back to the table
        /// price, and 0 when there is no table row.
        /// </summary>
        public uint uPrice
        {
            get
            {
                JToken pToken = null;
                uint uResult = 0;
                if (CheckIsExist(DATAPRICEPARAMS, out pToken))
                {
                    uResult = Convert.ToUInt32(pToken);
                    if (uResult == 0 && RentMercXmlData != null) return RentMercXmlData.uPrice;

                    return uResult;
                }

                if (RentMercXmlData != null) return RentMercXmlData.uPrice;

                return 0;
            }
        }

        /// <summary>
        /// Level and sort read the JSON as text and parse it, so a non-numeric value throws instead
        /// of returning 0.
        /// </summary>
        public uint uLevel
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATALEVELPARAMS, out pToken)) ? (Convert.ToUInt32(pToken.ToString())) : 0;
            }
        }

        public uint uSort
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATASORTPARAMS, out pToken)) ? (Convert.ToUInt32(pToken.ToString())) : 0;
            }
        }

        /// <summary>
        /// True only strictly between StartTime and EndTime, and only when both the rental row and
        /// its mercenary data exist; the row's own flag then decides.
        /// </summary>
        public bool bOnSale
        {
            get
            {
                // A missing "endtime" makes EndTime MinValue, so the window test fails and the
                // offer is never on sale.
                if (Client.ClientParams.NOWSERVERUTCTIME > StartTime && Client.ClientParams.NOWSERVERUTCTIME < EndTime
                    && RentMercXmlData != null)
                {
                    if (RentMercXmlData.mercXmlData != null)
                        return RentMercXmlData.bOnSale;
                }

                return false;
            }
        }

        private DateTime StartTime
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATASTARTTIMEPARAMS, out pToken)) ? Utilities.Common.Localize.ConvertToDateTime(pToken.ToString()) : DateTime.MinValue;
            }
        }

        private DateTime EndTime
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATAENDTIMEPARAMS, out pToken)) ? Utilities.Common.Localize.ConvertToDateTime(pToken.ToString()) : DateTime.MinValue;
            }
        }

        /// <summary>
        /// "continuetime" is a count of seconds, turned into ticks by multiplying by 10,000,000;
        /// for example 3600 gives a one-hour TimeSpan.
        /// </summary>
        public TimeSpan ContiueTime
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATACONTINUETIMEPARAMS, out pToken)) ? (new TimeSpan((long)Convert.ToUInt64(pToken.ToString()) * 10000000L)) : TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Kept private; used only to look up RentMercXmlData.
        /// </summary>
        private uint uDataNumber
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATADATANUMBERPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        public RentMercDataUnit() : base()
        {
        }

        public RentMercDataUnit(string receivedJSONArrayCode) : base(receivedJSONArrayCode)
        {
        }

        public RentMercDataUnit(JObject receivedJSONObject) : base(receivedJSONObject)
        {
        }
    }

    // 월드배틀패스 포멧
    public class WorldBattleItemUnit : BaseParams
    {
        /// <summary>
        /// ONSALESTARTTIMEPARAMS and ONSALEENDTIMEPARAMS are not read by any property in this
        /// class.
        /// </summary>
        private const string IDPARAMS = "id";
        private const string DATANUMBERPARAMS = "datanumber";
        private const string SORTPARAMS = "sort";
        private const string STARTTIMEPARAMS = "starttime";
        private const string ENDTIMEPARAMS = "endtime";
        private const string ONSALESTARTTIMEPARAMS = "onsalestarttime";
        private const string ONSALEENDTIMEPARAMS = "onsaleendtime";

        /// <summary>
        /// Both fields are reassigned by the property getters on every read rather than cached.
        /// </summary>
        private GameData.SQLWolrdBattleStore._WORLDBATTLESTORE_ m_WorldBattleStoreData = null;
        private GameData.SQLItem._ITEMDATA_ m_ItemData = null;

        public uint uID
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(IDPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        public uint uDataNumber
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATANUMBERPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        public uint uSort
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(SORTPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        public DateTime StartTime
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(STARTTIMEPARAMS, out pToken)) ? Utilities.Common.Localize.ConvertToDateTime(pToken.ToString()) : DateTime.MinValue;
            }
        }

        public DateTime EndTime
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(ENDTIMEPARAMS, out pToken)) ? Utilities.Common.Localize.ConvertToDateTime(pToken.ToString()) : DateTime.MinValue;
            }
        }

        /// <summary>
        /// True only strictly inside the StartTime–EndTime window, when the store row and its item
        /// row both exist; the row's bOnSell flag then decides.
        /// </summary>
        public bool bOnSale
        {
            get
            {
                // Reading worldBattleStoreData here fills m_WorldBattleStoreData, which the
                // following itemData read depends on.
                if (Client.ClientParams.NOWSERVERUTCTIME > StartTime && Client.ClientParams.NOWSERVERUTCTIME < EndTime
                    && worldBattleStoreData != null)
                {
                    if(m_WorldBattleStoreData != null)
                        if (itemData != null)
                            return m_WorldBattleStoreData.bOnSell;
                }

                return false;
            }
        }

        /// <summary>
        /// Looks up the table row again on each read and stores it in m_WorldBattleStoreData for
        /// itemData to use.
        /// </summary>
        public GameData.SQLWolrdBattleStore._WORLDBATTLESTORE_ worldBattleStoreData
        {
            get
            {
                m_WorldBattleStoreData = GameData.SQLWolrdBattleStore._WORLDBATTLESTORE_.GetData(uDataNumber);
                return m_WorldBattleStoreData;
            }
        }

        /// <summary>
        /// Returns null until worldBattleStoreData (or bOnSale) has been read at least once, since
        /// it uses the stored row rather than looking it up.
        /// </summary>
        public GameData.SQLItem._ITEMDATA_ itemData
        {
            get
            {
                // No stored store row means no item id to look up.
                if (m_WorldBattleStoreData == null) return null;
                m_ItemData = GameData.SQLItem._ITEMDATA_.GetData(m_WorldBattleStoreData.uItemID);
                return m_ItemData;
            }
        }

        public WorldBattleItemUnit() : base()
        {
        }

        public WorldBattleItemUnit(JObject receivedJSONObject) : base(receivedJSONObject)
        {
        }

        public WorldBattleItemUnit(string receivedJSONCode) : base(receivedJSONCode)
        {
        }
    }

    // 골드상점 포멧
    public class GoldStoreItemUnit : BaseParams
    {
        /// <summary>
        /// Same JSON layout as WorldBattleItemUnit; the two on-sale time keys are not read here
        /// either.
        /// </summary>
        private const string IDPARAMS = "id";
        private const string DATANUMBERPARAMS = "datanumber";
        private const string SORTPARAMS = "sort";
        private const string STARTTIMEPARAMS = "starttime";
        private const string ENDTIMEPARAMS = "endtime";
        private const string ONSALESTARTTIMEPARAMS = "onsalestarttime";
        private const string ONSALEENDTIMEPARAMS = "onsaleendtime";

        private GameData.SQLGoldStore._GOLDSTOREDATA_ m_GoldStoreData = null;
        private GameData.SQLItem._ITEMDATA_ m_ItemData = null;

        public uint uID
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(IDPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        public uint uDataNumber
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATANUMBERPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        public uint uSort
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(SORTPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        public DateTime StartTime
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(STARTTIMEPARAMS, out pToken)) ? Utilities.Common.Localize.ConvertToDateTime(pToken.ToString()) : DateTime.MinValue;
            }
        }

        public DateTime EndTime
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(ENDTIMEPARAMS, out pToken)) ? Utilities.Common.Localize.ConvertToDateTime(pToken.ToString()) : DateTime.MinValue;
            }
        }

        /// <summary>
        /// True only strictly inside the StartTime–EndTime window, when the gold store row and its
        /// item row both exist; bOnSale of a fresh GoldStoreData lookup then decides.
        /// </summary>
        public bool bOnSale
        {
            get
            {
                // Reading GoldStoreData here stores the row in m_GoldStoreData, which itemData
                // needs.
                if (Client.ClientParams.NOWSERVERUTCTIME > StartTime && Client.ClientParams.NOWSERVERUTCTIME < EndTime
                    && GoldStoreData != null)
                {
                    if (m_GoldStoreData != null)
                        if (itemData != null)
                            return GoldStoreData.bOnSale;
                }

                return false;
            }
        }

        /// <summary>
        /// Looks up the row on every read and records it for itemData.
        /// </summary>
        public GameData.SQLGoldStore._GOLDSTOREDATA_ GoldStoreData
        {
            get
            {
                m_GoldStoreData = GameData.SQLGoldStore._GOLDSTOREDATA_.GetData(uDataNumber);
                return m_GoldStoreData;
            }
        }

        /// <summary>
        /// Depends on GoldStoreData having been read first; otherwise it returns null.
        /// </summary>
        public GameData.SQLItem._ITEMDATA_ itemData
        {
            get
            {
                if (m_GoldStoreData == null) return null;
                m_ItemData = GameData.SQLItem._ITEMDATA_.GetData(m_GoldStoreData.uItemID);
                return m_ItemData;
            }
        }

        public GoldStoreItemUnit() : base()
        {
        }

        public GoldStoreItemUnit(JObject receivedJSONObject) : base(receivedJSONObject)
        {
        }

        public GoldStoreItemUnit(string receivedJSONCode) : base(receivedJSONCode)
        {
        }
    }

    /// <summary>
    /// Server-side discount record for a store product, plus static helpers that apply it to prices
    /// and render its text from the string table.
    /// </summary>
    public class PurchaseableDiscount : BaseParams
    {
        private const string DATARIDPARAMS = "rid";
        private const string DATATYPEPARAMS = "type";
        private const string DATAPRODUCTIDPARAMS = "productid";
        private const string DATASTARTTIMEPARAMS = "starttime";
        private const string DATAENDTIMEPARAMS = "endtime";
        private const string DATADISCOUNTPARAMS = "discount";
        private const string DATAISDAILYPARAMS = "isdaily";

        #region Static Method
        /// <summary>
        /// Inclusive on both ends; a null discount is never active.
        /// </summary>
        public static bool IsDiscount(PurchaseableDiscount targetDiscount, DateTime nowServerTime)
        {
            if (targetDiscount == null) return false;

            // Missing "starttime" or "endtime" leaves the window open on that side, while an
            // unparsable time closes it, since startTime then becomes MaxValue and endTime
            // MinValue.
            return nowServerTime >= targetDiscount.startTime && nowServerTime <= targetDiscount.endTime;
        }

        /// <summary>
        /// Returns Zero when the discount is inactive and MaxValue when it has no end, which
        /// GetTimeDescription maps to its two fixed texts.
        /// </summary>
        public static TimeSpan GetLeftTime(PurchaseableDiscount targetDiscount, DateTime nowServerTime)
        {
            if (IsDiscount(targetDiscount, nowServerTime) == false) return TimeSpan.Zero;

            DateTime endTime = targetDiscount.endTime;
            if(endTime == DateTime.MaxValue)
                return TimeSpan.MaxValue;

            return (endTime - nowServerTime);
        }

        /// <summary>
        /// Lazily loaded string-table rows shared by all instances; each stays null and is retried
        /// if its lookup fails.
        /// </summary>
        private static GameData.SQLString._STRINGDATA_ g_DiscountDescriptionStringData = null;
        private static GameData.SQLString._STRINGDATA_ g_DiscountStringData = null;
        private static GameData.SQLString._STRINGDATA_ g_PriceFreeStringData = null;

        private static GameData.SQLString._STRINGDATA_ g_TimeInStringData = null;
        private static GameData.SQLString._STRINGDATA_ g_TimeOutStringData = null;
        private static GameData.SQLString._STRINGDATA_ g_TimeContextStringData = null;
        private static GameData.SQLString._STRINGDATA_ g_TimeLeftDayFormatStringData = null;
        private static GameData.SQLString._STRINGDATA_ g_TimeLeftHourFormatStringData = null;
        private static GameData.SQLString._STRINGDATA_ g_TimeLeftMinuteFormatStringData = null;
        private static GameData.SQLString._STRINGDATA_ g_TimeLeftSecondFormatStringData = null;
        /// <summary>
        /// Returns the empty string for a null discount; otherwise builds the inner text and wraps
        /// it in the outer discount format.
        /// </summary>
        public static string GetDiscountDescription(PurchaseableDiscount targetDiscount)
        {
            string strResult = string.Empty;
            if (targetDiscount != null)
            {
                // Row is loaded once and reused by later calls.
                if (g_DiscountDescriptionStringData == null)
                    g_DiscountDescriptionStringData = GameData.SQLString._STRINGDATA_.GetData(13053);

                if (g_DiscountDescriptionStringData != null)
                {
                    // A discount of 100 or more shows the free-price text; otherwise the fraction
                    // is formatted as a whole percentage, for example 0.15 as 15%.
                    float fDiscountOff = targetDiscount.discountOff;
                    if (fDiscountOff >= 1.0f)
                        strResult = GetPriceFreeString();
                    else
                        strResult = string.Format(g_DiscountDescriptionStringData.pString, fDiscountOff.ToString("P0"));
                }

                // When the inner description row is missing, the outer format still runs, with an
                // empty inner text.
                if (g_DiscountStringData == null)
                    g_DiscountStringData = GameData.SQLString._STRINGDATA_.GetData(13055);

                if (g_DiscountStringData != null)
                    strResult = string.Format(g_DiscountStringData.pString, strResult);

            }

            return strResult;
        }

        /// <summary>
        /// A null discount returns the price unchanged.
        /// </summary>
        public static int GetDiscountPrice(int nPrice, PurchaseableDiscount targetDiscount)
        {
            int nResult = nPrice;
            if (targetDiscount != null)
            {
                float fPrice = (float)nResult;
                // Rounds up after applying the remaining fraction; for example 999 at a 15
                // discount gives 999 × 0.85 = 849.15, which becomes 850.
                float fPriceDiscount = UnityEngine.Mathf.Ceil((fPrice * targetDiscount.discount));
                nResult = (int)fPriceDiscount;
            }

            return nResult;
        }

        /// <summary>
        /// A result of 0 or less is shown as the free-price text instead of a number.
        /// </summary>
        public static string GetDiscountPriceString(int nPrice, PurchaseableDiscount targetDiscount)
        {
            int nResult = GetDiscountPrice(nPrice, targetDiscount);
            return (nResult > 0) ? nResult.ToString() : GetPriceFreeString();
        }

        /// <summary>
        /// Zero gives the time-out text, MaxValue the time-in text, and any other span a context
        /// prefix followed by days, hours, minutes and seconds.
        /// </summary>
        public static string GetTimeDescription(TimeSpan currentTimeSpan)
        {
            if (currentTimeSpan == TimeSpan.Zero)
                return GetTimeOutString();
            if (currentTimeSpan == TimeSpan.MaxValue)
                return GetTimeInString();

            return string.Format("{0}{1}", GetTimeContextString(), GetTimeLeftFormatString(currentTimeSpan));
        }
        #endregion // Sttaic Method

        #region Static Text Data
        /// <summary>
        /// Falls back to "0" when the string row is missing.
        /// </summary>
        public static string GetPriceFreeString()
        {
            if (g_PriceFreeStringData == null) g_PriceFreeStringData = GameData.SQLString._STRINGDATA_.GetData(13052);
            return (g_PriceFreeStringData != null) ? g_PriceFreeStringData.pString : "0";
        }

        private static string GetTimeInString()
        {
            if (g_TimeInStringData == null) g_TimeInStringData = GameData.SQLString._STRINGDATA_.GetData(13054);
            return (g_TimeInStringData != null) ? g_TimeInStringData.pString : string.Empty;
        }

        private static string GetTimeOutString()
        {
            if (g_TimeOutStringData == null) g_TimeOutStringData = GameData.SQLString._STRINGDATA_.GetData(13051);
            return (g_TimeOutStringData != null) ? g_TimeOutStringData.pString : string.Empty;
        }

        private static string GetTimeContextString()
        {
            if (g_TimeContextStringData == null) g_TimeContextStringData = GameData.SQLString._STRINGDATA_.GetData(13050);
            return (g_TimeContextStringData != null) ? g_TimeContextStringData.pString : string.Empty;
        }

        /// <summary>
        /// Each part falls back to a built-in format if its string row is missing; for example 1
        /// day 2 h 3 min 4 s with the fallback formats gives "01DAYS02HOURS03MINUTES04SECONEDS".
        /// </summary>
        private static string GetTimeLeftFormatString(TimeSpan targetTimeSpan)
        {
            if (g_TimeLeftDayFormatStringData == null) g_TimeLeftDayFormatStringData = GameData.SQLString._STRINGDATA_.GetData(3107); //{0:D2}DAYS
            if (g_TimeLeftHourFormatStringData == null) g_TimeLeftHourFormatStringData = GameData.SQLString._STRINGDATA_.GetData(3108); //{0:D2}HOURS
            if (g_TimeLeftMinuteFormatStringData == null) g_TimeLeftMinuteFormatStringData = GameData.SQLString._STRINGDATA_.GetData(3109); //{0:D2}MINUTES
            if (g_TimeLeftSecondFormatStringData == null) g_TimeLeftSecondFormatStringData = GameData.SQLString._STRINGDATA_.GetData(3110); //{0:D2}SECONDS

            // Uses Days plus the component Hours, Minutes and Seconds, so every unit is shown even
            // when it is zero.
            string strDayPart = string.Format((g_TimeLeftDayFormatStringData == null) ? "{0:D2}DAYS" : g_TimeLeftDayFormatStringData.pString, targetTimeSpan.Days);
            string strHourPart = string.Format((g_TimeLeftHourFormatStringData == null) ? "{0:D2}HOURS" : g_TimeLeftHourFormatStringData.pString, targetTimeSpan.Hours);
            string strMinutePart = string.Format((g_TimeLeftMinuteFormatStringData == null) ? "{0:D2}MINUTES" : g_TimeLeftMinuteFormatStringData.pString, targetTimeSpan.Minutes);
            string strSecondsPart = string.Format((g_TimeLeftSecondFormatStringData == null) ? "{0:D2}SECONEDS" : g_TimeLeftSecondFormatStringData.pString, targetTimeSpan.Seconds);

            return string.Format("{0}{1}{2}{3}", strDayPart, strHourPart, strMinutePart, strSecondsPart);
        }
        #endregion // Static Text Data

        #region Params Data
        public uint rowID
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATARIDPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        /// <summary>
        /// Enum.Parse accepts a member name or a numeric string and throws on any other value; a
        /// missing key gives the enum default.
        /// </summary>
        public Utilities.Common.StoreType discountStoreType
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATATYPEPARAMS, out pToken)) ? (Utilities.Common.StoreType)Enum.Parse(typeof(Utilities.Common.StoreType), pToken.ToString()) : default(Utilities.Common.StoreType);
            }
        }

        public uint productID
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATAPRODUCTIDPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        /// <summary>
        /// Missing gives MinValue, so the discount counts as already started; text
        /// DateTime.TryParse cannot read gives MaxValue, so it never starts.
        /// </summary>
        public DateTime startTime
        {
            get
            {
                JToken pToken = null;
                if(!CheckIsExist(DATASTARTTIMEPARAMS, out pToken)) return DateTime.MinValue;

                DateTime targetTime = DateTime.MinValue;
                if (DateTime.TryParse(pToken.ToString(), out targetTime)) return targetTime;

                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Missing gives MaxValue, so the discount never ends; unparsable text gives MinValue, so
        /// it has already ended.
        /// </summary>
        public DateTime endTime
        {
            get
            {
                JToken pToken = null;
                if (!CheckIsExist(DATAENDTIMEPARAMS, out pToken)) return DateTime.MaxValue;

                DateTime targetTime = DateTime.MaxValue;
                if (DateTime.TryParse(pToken.ToString(), out targetTime)) return targetTime;

                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// The "discount" field is a whole percentage clamped to 0–100 and returned as a fraction,
        /// for example 25 as 0.25.
        /// </summary>
        public float discountOff
        {
            get
            {
                JToken pToken = null;
                int nDiscountOff = (CheckIsExist(DATADISCOUNTPARAMS, out pToken)) ? Convert.ToInt32(pToken.ToString()) : 0;

                if (nDiscountOff >= 100) return 1.0f;
                if (nDiscountOff <= 0) return 0.0f;

                return (float)nDiscountOff / (float)100.0f;
            }
        }

        /// <summary>
        /// Fraction of the price still paid, for example 0.75 for a discount of 25.
        /// </summary>
        public float discount
        {
            get
            {
                return (1.0f - discountOff);
            }
        }

        /// <summary>
        /// Any positive integer counts as true; a non-numeric value throws.
        /// </summary>
        public bool isDaily
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATAISDAILYPARAMS, out pToken)) ? (Convert.ToInt32(pToken.ToString()) > 0 ? true : false) : false;
            }
        }
        #endregion // Params Data

        public PurchaseableDiscount() : base()
        {
        }

        public PurchaseableDiscount(string receivedJSONArrayCode) : base(receivedJSONArrayCode)
        {
        }

        public PurchaseableDiscount(JObject receivedJSONObject) : base(receivedJSONObject)
        {
        }
    }

    /// <summary>
    /// Immutable purchase data: receipt JSON, signature and store SKU JSON, with getters that turn
    /// null into an empty string.
    /// </summary>
    public class PurchaseParams
    {
        private readonly string m_pSkuJson = string.Empty;
        private readonly string m_ReceiptString = string.Empty;
        private readonly string m_Signature = string.Empty;

        // skuJson 파싱 value
        private readonly string DATA_PRICE_AMOUNT_MICROS = "price_amount_micros";
        private readonly string DATA_CURRENCY = "price_currency_code";
        private readonly string DATA_PRODUCT_ID = "productId";

        public string signature
        {
            get
            {
                return (string.IsNullOrEmpty(m_Signature)) ? string.Empty : m_Signature;
            }
        }

        public string jsonCode
        {
            get
            {
                return (string.IsNullOrEmpty(m_ReceiptString)) ? string.Empty : m_ReceiptString;
            }
        }

        public string skuJson
        {
            get
            {
                return (string.IsNullOrEmpty(m_pSkuJson)) ? string.Empty : m_pSkuJson;
            }
        }

        /// <summary>
        /// Parses the SKU JSON again on every read; invalid JSON throws.
        /// </summary>
        public double price
        {
            get
            {
                if (string.IsNullOrEmpty(m_pSkuJson)) return 0;

                JObject skuCode = JObject.Parse(m_pSkuJson);
                JToken pToken = null;

                // Store prices come in micro units, so 1990000 becomes 1.99.
                return (skuCode.TryGetValue(DATA_PRICE_AMOUNT_MICROS, out pToken)) ? Convert.ToDouble(pToken.ToString()) / 1000000 : 0;
            }
        }

        public string pProductID
        {
            get
            {
                if (string.IsNullOrEmpty(m_pSkuJson)) return string.Empty;

                JObject skuCode = JObject.Parse(m_pSkuJson);
                JToken pToken = null;

                return (skuCode.TryGetValue(DATA_PRODUCT_ID, out pToken)) ? pToken.ToString() : string.Empty;
            }
        }

        public string pCurrency
        {
            get
            {
                if (string.IsNullOrEmpty(m_pSkuJson)) return string.Empty;

                JObject skuCode = JObject.Parse(m_pSkuJson);
                JToken pToken = null;

                return (skuCode.TryGetValue(DATA_CURRENCY, out pToken)) ? pToken.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Arguments are stored as given; null values are reported as empty strings by the getters.
        /// </summary>
        public PurchaseParams(string receivedJSONObjectCode, string theSignature, string pSkuJson)
        {
            m_ReceiptString = receivedJSONObjectCode;
            m_Signature = theSignature;
            m_pSkuJson = pSkuJson;
        }

        public Dictionary<string, string> postParams()
        {
            Dictionary<string, string> dicPostData = new Dictionary<string, string>();

            // Sends the RuntimePlatform enum name of the running platform, for example Android.
            dicPostData.Add("clienttype", Enum.GetName(typeof(RuntimePlatform), Application.platform));

            dicPostData.Add("encodeskujson", WWW.EscapeURL(m_pSkuJson));
            dicPostData.Add("encodejson", WWW.EscapeURL(m_ReceiptString)); // 사용하려면 이거 사용해주세요
            dicPostData.Add("encodesignature", WWW.EscapeURL(m_Signature)); // 사용하려면 이거 사용해주세요

            return dicPostData;
        }
    }

    /// <summary>
    /// Purchase response that adds to the town response the mercenaries and game records the
    /// purchase changed.
    /// </summary>
    public class StorePurcahseResponse : ComplexTownResponseParams
    {
        private const string DATAEFFECTMERCENARYPARAMS = "datamercenaries";

        /// <summary>
        /// Builds a new MercenariesParams from the "datamercenaries" token on every read, or
        /// returns null when the key is absent.
        /// </summary>
        public Mercenary.MercenariesParams effectMercenaries
        {
            get
            {
                JToken pToken = null;
                return CheckIsExist(DATAEFFECTMERCENARYPARAMS, out pToken) ? new Mercenary.MercenariesParams(pToken) :
                    null;
            }
        }

        public GameRecord.GameRecordsParams effectGameRecords
        {
            get
            {
                // Reads the game records by wrapping this response's own JSON object in a records
                // response.
                GameRecord.GameRecordsResponseParams recordResponse = new GameManager.GameRecord.GameRecordsResponseParams(jsonObject);
                return recordResponse.effectGameRecords;
            }
        }

        public StorePurcahseResponse() : base()
        {
        }

        public StorePurcahseResponse(string receivedJSONArrayCode) : base(receivedJSONArrayCode)
        {
        }

        public StorePurcahseResponse(JObject receivedJSONObject) : base(receivedJSONObject)
        {
        }
    }
}
