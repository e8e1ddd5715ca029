/*
 * Builds SQLite SELECT text and turns query results into game-data objects. SQLSELECTCommand
 * gathers a column list, column renames, AND and OR conditions, an ORDER BY and a LIMIT, and
 * getSQLiteCommand joins them into one statement for a given table. _GAMEDATA_<K, V>.popOutData
 * and popOutDatas run a statement through SQLiteActives.self, keep the open reader in the shared
 * static g_SqliteReader and construct one V per row read. The Get helpers look up a column of that
 * reader's current row by name and convert its text with Convert, returning a default on any
 * failure. After each query the field is set back to null, so Get helpers called later return
 * their defaults.
 */
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Data;
using System;

using Newtonsoft.Json;

using UnityEngine;

namespace ObleFen.GameData.SQLBase
{
    /// <summary>
    /// Accumulates the pieces of one SELECT; conditions are only ever added, so every
    /// getSQLiteCommand call emits all conditions pushed so far on this instance.
    /// </summary>
    public class SQLSELECTCommand
    {
        /// <summary>
        /// Format strings spliced together by the push methods and getSQLiteCommand; the "* 1"
        /// forms make SQLite treat a text column as a number, so "10" compares greater than "9".
        /// </summary>
        public const string SELECTCOMMAND = "SELECT {0}";
        /// <summary>
        /// Column compared with a single-quoted literal; used by pushConditionAND and
        /// pushConditionOR after quotes are doubled.
        /// </summary>
        public const string TARGETCOMMAND1 = "{0} {1} '{2}'";
        /// <summary>
        /// Column forced numeric and compared with an unquoted value, as in "( level * 1 ) &gt;=
        /// 5".
        /// </summary>
        public const string TARGETCOMMAND2 = "( {0} * 1 ) {1} {2}";
        /// <summary>
        /// Both sides written as given, so the right side can be another column or an expression.
        /// </summary>
        public const string TARGETCOMMAND3 = "{0} {1} {2}";
        public const string EQUALCOMMAND = "=";
        public const string NOTEQUALCOMMAND = "!=";
        public const string BIGERCOMMAND = ">";
        public const string BIGERTHENCOMMAND = ">=";
        public const string SMALLERCOMMAND = "<";
        public const string SMALLERTHENCOMMAND = "<=";
        public const string RENAMECOMMAND = "{0} AS {1}";
        public const string FROMCOMMAND = "FROM {0}";
        public const string WHERECOMMAND = "WHERE";
        public const string ANDCOMMAND = "AND ";
        public const string ORCOMMAND = "OR ";
        public const string ORDERBYCOMMAND1 = " ORDER BY {0} {1}";
        public const string ORDERBYCOMMAND2 = " ORDER BY {0} * 1 {1}";
        public const string LIMITCOMMAND1 = " LIMIT {0}";
        public const string LIMITCOMMAND2 = " LIMIT {0}, {1}";

        public const string VALUECOMBINE = "{0} * 1";
        public const string BETWEENVALUE = " ( {0} * 1 ) BETWEEN ( {1} * 1 ) AND ( {2} * 1 )";

        /// <summary>
        /// Selects the comparison operator; the push methods drop any value outside these six.
        /// </summary>
        public enum EQUALTYPE
        {
            EQUAL = 0,
            NOTEQUAL = 1,
            BIGER = 2,
            SMALLER = 3,
            BIGERTHEN = 4,
            SMALLERTHEN = 5,
        }
        /// <summary>
        /// WORLD orders by the raw column, VALUE orders by the column times 1, that is numerically.
        /// </summary>
        public enum COLTYPE
        { 
            WORLD = 0, 
            VALUE = 1, 
        }
        /// <summary>
        /// NONE leaves out ORDER BY; DESC and ASC are written by their enum names.
        /// </summary>
        public enum ORDERTYPE
        {
            NONE = 0,
            DESC = 1,
            ASC = 2,
        }

        /// <summary>
        /// Null or empty means "SELECT *"; in that case stored renames have no effect on the
        /// output.
        /// </summary>
        [HideInInspector] private readonly List<string> m_pTargetLists;
        /// <summary>
        /// Maps a selected column to its alias, emitted as "column AS alias".
        /// </summary>
        [HideInInspector] private readonly SortedList<string, string> m_pTargetReName = new SortedList<string, string>();
        /// <summary>
        /// Each entry is one finished comparison; all of them are joined with OR inside one pair of
        /// parentheses.
        /// </summary>
        [HideInInspector] private readonly List<string> m_pConditionOR = new List<string>();
        [HideInInspector] private readonly List<string> m_pConditionAND = new List<string>();

        [HideInInspector] private ORDERTYPE m_OrderType = ORDERTYPE.NONE;
        [HideInInspector] private COLTYPE m_ColType = COLTYPE.WORLD;
        [HideInInspector] private string m_pOrderTarget = string.Empty;
        /// <summary>
        /// A value of 0 means "not set" for both limits; getSQLiteCommand chooses the LIMIT form
        /// from which of the two are non-zero.
        /// </summary>
        [HideInInspector] private int m_nMiniLimit = 0;
        [HideInInspector] private int m_nMaxiLimit = 0;

        public SQLSELECTCommand() { }
        /// <summary>
        /// Copies the array into a new list, so later changes to the array do not alter the query.
        /// </summary>
        public SQLSELECTCommand(string[] effectTargets) { m_pTargetLists = new List<string>(effectTargets); }
        /// <summary>
        /// Keeps the caller's list itself, so columns the caller adds or removes later show up in
        /// the next generated statement.
        /// </summary>
        public SQLSELECTCommand(List<string> effectTargets) { m_pTargetLists = effectTargets; }


        /// <summary>
        /// Doubles every single quote so the value stays inside its quoted literal, e.g. O'Neil
        /// becomes O''Neil; null and empty come back unchanged.
        /// </summary>
        private static string escapeQuoted(string pValue)
        {
            return string.IsNullOrEmpty(pValue) ? pValue : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Each requestOrder overload replaces any earlier order and limits; omitted limits are
        /// reset to 0.
        /// </summary>
        public void requestOrder(string pOrderTarget, ORDERTYPE orderType, COLTYPE colType)
        {
            m_OrderType = orderType;
            m_ColType = colType;
            m_pOrderTarget = pOrderTarget;
            m_nMiniLimit = 0;
            m_nMaxiLimit = 0;
        }
        /// <summary>
        /// A single limit becomes "LIMIT miniLimit" when the statement is built.
        /// </summary>
        public void requestOrder(string pOrderTarget, ORDERTYPE orderType, COLTYPE colType, int miniLimit)
        {
            m_OrderType = orderType;
            m_ColType = colType;
            m_pOrderTarget = pOrderTarget;
            m_nMiniLimit = miniLimit;
            m_nMaxiLimit = 0;
        }
        /// <summary>
        /// The two limits may be passed in either order; getSQLiteCommand puts the smaller first.
        /// </summary>
        public void requestOrder(string pOrderTarget, ORDERTYPE orderType, COLTYPE colType, int miniLimit, int maxLimit)
        {
            m_OrderType = orderType;
            m_ColType = colType;
            m_pOrderTarget = pOrderTarget;
            m_nMiniLimit = miniLimit;
            m_nMaxiLimit = maxLimit;
        }

        /// <summary>
        /// Sets or clears an alias and returns true only when one was stored. The column must be in
        /// the target list unless that list is null or empty; an empty alias removes any existing
        /// one and returns false.
        /// </summary>
        public bool setupReName(string pTarget, string pReName)
        {
            if (!string.IsNullOrEmpty(pTarget) && (null == m_pTargetLists || 0 == m_pTargetLists.Count || m_pTargetLists.Contains(pTarget)))
            {
                if (string.IsNullOrEmpty(pReName))
                {
                    m_pTargetReName.Remove(pTarget);
                    return false;
                }

                string theString = string.Empty;
                // SortedList.Add throws on a duplicate key, so an existing alias is removed before
                // the new one is added.
                if (m_pTargetReName.TryGetValue(pTarget, out theString))
                {
                    m_pTargetReName.Remove(pTarget);
                }
                m_pTargetReName.Add(pTarget, pReName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a numeric OR comparison: the column is multiplied by 1 and pCondition is written
        /// unquoted and unchanged, e.g. ("hp", "100", BIGER) gives "( hp * 1 ) &gt; 100".
        /// </summary>
        public void pushConditionValueOR(string pTarget, string pCondition, EQUALTYPE selectType)
        {
            if (!Enum.IsDefined(typeof(EQUALTYPE), selectType))
            {
                return;
            }

            switch (selectType)
            {
                case EQUALTYPE.EQUAL: m_pConditionOR.Add(string.Format(TARGETCOMMAND2, pTarget, EQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.NOTEQUAL: m_pConditionOR.Add(string.Format(TARGETCOMMAND2, pTarget, NOTEQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGER: m_pConditionOR.Add(string.Format(TARGETCOMMAND2, pTarget, BIGERCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLER: m_pConditionOR.Add(string.Format(TARGETCOMMAND2, pTarget, SMALLERCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGERTHEN: m_pConditionOR.Add(string.Format(TARGETCOMMAND2, pTarget, BIGERTHENCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLERTHEN: m_pConditionOR.Add(string.Format(TARGETCOMMAND2, pTarget, SMALLERTHENCOMMAND, pCondition)); break;
            }
        }
        /// <summary>
        /// Same as pushConditionValueOR but the comparison joins the AND group.
        /// </summary>
        public void pushConditionValueAND(string pTarget, string pCondition, EQUALTYPE selectType)
        {
            if (!Enum.IsDefined(typeof(EQUALTYPE), selectType))
            {
                return;
            }

            switch (selectType)
            {
                case EQUALTYPE.EQUAL: m_pConditionAND.Add(string.Format(TARGETCOMMAND2, pTarget, EQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.NOTEQUAL: m_pConditionAND.Add(string.Format(TARGETCOMMAND2, pTarget, NOTEQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGER: m_pConditionAND.Add(string.Format(TARGETCOMMAND2, pTarget, BIGERCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLER: m_pConditionAND.Add(string.Format(TARGETCOMMAND2, pTarget, SMALLERCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGERTHEN: m_pConditionAND.Add(string.Format(TARGETCOMMAND2, pTarget, BIGERTHENCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLERTHEN: m_pConditionAND.Add(string.Format(TARGETCOMMAND2, pTarget, SMALLERTHENCOMMAND, pCondition)); break;
            }
        }

        /// <summary>
        /// Adds a text OR comparison against a quoted literal, e.g. ("name", "it's", EQUAL) gives
        /// "name = 'it''s'".
        /// </summary>
        public void pushConditionOR(string pTarget, string pCondition, EQUALTYPE selectType)
        {
            if (!Enum.IsDefined(typeof(EQUALTYPE), selectType))
            {
                return;
            }

            pCondition = escapeQuoted(pCondition);
            switch (selectType)
            {
                case EQUALTYPE.EQUAL: m_pConditionOR.Add(string.Format(TARGETCOMMAND1, pTarget, EQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.NOTEQUAL: m_pConditionOR.Add(string.Format(TARGETCOMMAND1, pTarget, NOTEQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGER: m_pConditionOR.Add(string.Format(TARGETCOMMAND1, pTarget, BIGERCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLER: m_pConditionOR.Add(string.Format(TARGETCOMMAND1, pTarget, SMALLERCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGERTHEN: m_pConditionOR.Add(string.Format(TARGETCOMMAND1, pTarget, BIGERTHENCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLERTHEN: m_pConditionOR.Add(string.Format(TARGETCOMMAND1, pTarget, SMALLERTHENCOMMAND, pCondition)); break;
            }
        }
        /// <summary>
        /// Shorthand for an equality test in the AND group.
        /// </summary>
        public void pushConditionAND(string pTarget, string pCondition) { pushConditionAND(pTarget, pCondition, EQUALTYPE.EQUAL); }
        /// <summary>
        /// Text comparison in the AND group; pCondition is escaped and quoted as in
        /// pushConditionOR, pTarget is written as given.
        /// </summary>
        public void pushConditionAND(string pTarget, string pCondition, EQUALTYPE selectType)
        {
            if (!Enum.IsDefined(typeof(EQUALTYPE), selectType))
            {
                return;
            }

            pCondition = escapeQuoted(pCondition);
            switch (selectType)
            {
                case EQUALTYPE.EQUAL: m_pConditionAND.Add(string.Format(TARGETCOMMAND1, pTarget, EQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.NOTEQUAL: m_pConditionAND.Add(string.Format(TARGETCOMMAND1, pTarget, NOTEQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGER: m_pConditionAND.Add(string.Format(TARGETCOMMAND1, pTarget, BIGERCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLER: m_pConditionAND.Add(string.Format(TARGETCOMMAND1, pTarget, SMALLERCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGERTHEN: m_pConditionAND.Add(string.Format(TARGETCOMMAND1, pTarget, BIGERTHENCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLERTHEN: m_pConditionAND.Add(string.Format(TARGETCOMMAND1, pTarget, SMALLERTHENCOMMAND, pCondition)); break;
            }
        }
        /// <summary>
        /// AND comparison with neither side quoted nor coerced, so ("hp", "maxhp", SMALLER)
        /// compares two columns as "hp &lt; maxhp".
        /// </summary>
        public void pushConditionSelfAND(string pTarget, string pCondition, EQUALTYPE selectType)
        {
            if (!Enum.IsDefined(typeof(EQUALTYPE), selectType))
            {
                return;
            }

            switch (selectType)
            {
                case EQUALTYPE.EQUAL: m_pConditionAND.Add(string.Format(TARGETCOMMAND3, pTarget, EQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.NOTEQUAL: m_pConditionAND.Add(string.Format(TARGETCOMMAND3, pTarget, NOTEQUALCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGER: m_pConditionAND.Add(string.Format(TARGETCOMMAND3, pTarget, BIGERCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLER: m_pConditionAND.Add(string.Format(TARGETCOMMAND3, pTarget, SMALLERCOMMAND, pCondition)); break;
                case EQUALTYPE.BIGERTHEN: m_pConditionAND.Add(string.Format(TARGETCOMMAND3, pTarget, BIGERTHENCOMMAND, pCondition)); break;
                case EQUALTYPE.SMALLERTHEN: m_pConditionAND.Add(string.Format(TARGETCOMMAND3, pTarget, SMALLERTHENCOMMAND, pCondition)); break;
            }
        }



        // ---------- main - method ---------- //


        public string getSQLiteCommand(string pTargetTable)
        {
            // Without a table name no statement is built and an empty string is returned.
            if (string.IsNullOrEmpty(pTargetTable))
            {
                return string.Empty;
            }

            System.Text.StringBuilder pStringBuilder = new System.Text.StringBuilder();

            if (null == m_pTargetLists || 0 == m_pTargetLists.Count)
            {
                // The trailing space separates the column list from the FROM that follows.
                pStringBuilder.AppendFormat(SELECTCOMMAND, "* ");
            }
            else
            {
                // Each column ends with a space and later ones are preceded by ", "; with targets
                // id and name, and name renamed to n, this gives "SELECT id , name AS n ".
                bool isFirst = true;
                foreach (string pString in m_pTargetLists)
                {
                    string pTargetString = string.Empty;
                    if (m_pTargetReName.TryGetValue(pString, out pTargetString))
                    {
                        pTargetString = string.Format(RENAMECOMMAND, pString, pTargetString);
                    }
                    else
                    {
                        pTargetString = pString;
                    }

                    if (isFirst)
                    {
                        pStringBuilder.AppendFormat(SELECTCOMMAND, pTargetString + " ");
                    }
                    else
                    {
                        pStringBuilder.Append(", " + pTargetString + " ");
                    }

                    isFirst = false;
                }
            }

            // For table t and no other settings the result so far is "SELECT * FROM t".
            pStringBuilder.AppendFormat(FROMCOMMAND, pTargetTable);

            // WHERE is written once if either group has an entry; the AND group comes first, then
            // the OR group.
            if (0 != m_pConditionAND.Count || 0 != m_pConditionOR.Count)
            {
                pStringBuilder.Append(" " + WHERECOMMAND + " ");
            }

            if (0 != m_pConditionAND.Count)
            {
                bool isFirst = true;
                foreach (string pString in m_pConditionAND)
                {
                    if (isFirst)
                    {
                        pStringBuilder.Append(pString);
                    }
                    else
                    {
                        pStringBuilder.Append(" " + ANDCOMMAND + pString);
                    }

                    isFirst = false;
                }

                // Links the AND group to the parenthesised OR group; with AND a = '1' and OR x, y
                // the clause becomes "WHERE a = '1' AND ( x OR y )".
                if (0 != m_pConditionOR.Count)
                {
                    pStringBuilder.Append(" " + ANDCOMMAND);
                }
            }

            // With no AND entries the clause is only "WHERE ( x OR y )".
            if (0 != m_pConditionOR.Count)
            {
                bool isFirst = true;
                foreach (string pString in m_pConditionOR)
                {
                    if (isFirst)
                    {
                        pStringBuilder.Append("( " + pString);
                    }
                    else
                    {
                        pStringBuilder.Append(" " + ORCOMMAND + pString);
                    }

                    isFirst = false;
                }

                if (0 != m_pConditionOR.Count)
                {
                    pStringBuilder.Append(" )");
                }
            }

            // Guards against NONE, undefined casts and an empty column; with VALUE, target score
            // and DESC this appends " ORDER BY score * 1 DESC".
            if (ORDERTYPE.NONE != m_OrderType && Enum.IsDefined(typeof(ORDERTYPE), m_OrderType) && !string.IsNullOrEmpty(m_pOrderTarget))
            {
                pStringBuilder.AppendFormat((COLTYPE.VALUE == m_ColType) ? ORDERBYCOMMAND2 : ORDERBYCOMMAND1, m_pOrderTarget, Enum.GetName(typeof(ORDERTYPE), m_OrderType));
            }

            // Both limits set and different: SQLite reads "LIMIT a, b" as skip a rows, return b
            // rows, and the smaller value always goes first, so mini 10 and maxi 5 give " LIMIT 5,
            // 10".
            if (0 != m_nMaxiLimit && 0 != m_nMiniLimit && m_nMaxiLimit != m_nMiniLimit)
            {
                pStringBuilder.AppendFormat(LIMITCOMMAND2
                    , m_nMaxiLimit > m_nMiniLimit ? m_nMiniLimit : m_nMaxiLimit
                    , m_nMaxiLimit > m_nMiniLimit ? m_nMaxiLimit : m_nMiniLimit);
            }
            else if (0 != m_nMaxiLimit && 0 != m_nMiniLimit && m_nMaxiLimit == m_nMiniLimit)
            {
                pStringBuilder.AppendFormat(LIMITCOMMAND1, m_nMaxiLimit);
            }
            else if (0 != m_nMaxiLimit)
            {
                pStringBuilder.AppendFormat(LIMITCOMMAND1, m_nMaxiLimit);
            }
            else if (0 != m_nMiniLimit)
            {
                pStringBuilder.AppendFormat(LIMITCOMMAND1, m_nMiniLimit);
            }

            return pStringBuilder.ToString();
        }
    }

    /// <summary>
    /// Non-generic base that holds the reader state and the string-splitting helpers shared by
    /// every game-data type.
    /// </summary>
    public abstract class _GAMEDATA_
    {
        public static bool ISDEBUG = true;

        /// <summary>
        /// One field for all derived types, since it lives in a non-generic class; it holds
        /// whichever query was opened last, and the Get helpers read the row it is on.
        /// </summary>
        protected static SqliteDataReader g_SqliteReader = null;
        /// <summary>
        /// Ordinal returned when a column lookup fails.
        /// </summary>
        protected static readonly int FAILEDCODE = -1;
        protected static readonly int BASECAPACITY = 20;
        /// <summary>
        /// Separators for list columns; the minus sign is one of them, so "1-3" splits into "1" and
        /// "3".
        /// </summary>
        protected static readonly string[] m_Separates = { ",", ";", "-", "/" };
        /// <summary>
        /// Wider set that also splits on whitespace and parentheses but not on the minus sign, so
        /// "(1, 2)" gives "1" and "2".
        /// </summary>
        protected static readonly string[] m_SeparatesEx = { ",", ";", "/", " ", "(", ")", "\t", "\n", "\r" };



        /// <summary>
        /// Empty input gives an empty list; runs of separators give no empty entries, so "1,,2"
        /// yields "1" and "2".
        /// </summary>
        public static List<string> splitString(string enterString)
        {
            return string.IsNullOrEmpty(enterString)
                ? new List<string>()
                : new List<string>(enterString.Split(m_Separates, StringSplitOptions.RemoveEmptyEntries));
        }
        public static List<string> splitStringEx(string enterString)
        {
            return string.IsNullOrEmpty(enterString)
                ? new List<string>()
                : new List<string>(enterString.Split(m_SeparatesEx, StringSplitOptions.RemoveEmptyEntries));
        }
        /// <summary>
        /// Fewer than three entries gives Vector3.zero and extra entries are ignored; float.Parse
        /// uses the current culture and its exceptions are not caught here.
        /// </summary>
        public static Vector3 ToVector3(List<string> theStringList)
        {
            return null == theStringList || 3 > theStringList.Count
                ? Vector3.zero
                : new Vector3(float.Parse(theStringList[0]), float.Parse(theStringList[1]), float.Parse(theStringList[2]));
        }
    }
    /// <summary>
    /// Typed layer where V is the row object built per record and K is an index type; the Get
    /// helpers here read from g_SqliteReader.
    /// </summary>
    public abstract class _GAMEDATA_<K, V> : _GAMEDATA_ where V : _GAMEDATA_, new()
    {
        public delegate bool FinishDelegate(V received);
        public delegate bool FinishDelegates(V[] receiveds);
        protected delegate K indexProcesser();

        /// <summary>
        /// Returns a V for the first row, or null when SQLiteActives.self is missing, the command
        /// is empty, the query returns no reader, or no row exists.
        /// </summary>
        protected static V popOutData(string pSqlCommand)
        {
            if (null == SQLiteActives.self || string.IsNullOrEmpty(pSqlCommand))
            {
                return null;
            }

            if (null == (g_SqliteReader = SQLiteActives.self.ExecuteQuery(pSqlCommand)))
            {
                return null;
            }

            V pData = null;
            // new V() runs while g_SqliteReader sits on the row, so Get helpers called during
            // construction read that row; the using block disposes the reader when done.
            using (g_SqliteReader)
            {
                if (g_SqliteReader.Read())
                {
                    pData = new V();
                }
            }

            // Clearing the field afterwards makes later Get calls fail to their defaults rather
            // than read a disposed reader.
            g_SqliteReader = null;

            return pData;
        }
        /// <summary>
        /// Like popOutData but builds one V per row in read order; every failure path returns an
        /// empty list, never null.
        /// </summary>
        protected static List<V> popOutDatas(string pSqlCommand)
        {
            List<V> pDatas = new List<V>();

            if (null == SQLiteActives.self || string.IsNullOrEmpty(pSqlCommand))
            {
                return pDatas;
            }

            if (null == (g_SqliteReader = SQLiteActives.self.ExecuteQuery(pSqlCommand)))
            {
                return pDatas;
            }


            using (g_SqliteReader)
            {
                while (g_SqliteReader.Read())
                {
                    V theData = new V();
                    pDatas.Add(theData);
                }
            }

            g_SqliteReader = null;

            return pDatas;
        }



        /// <summary>
        /// Finds a column's index in the current row; any exception from GetOrdinal, for example
        /// for an unknown name, becomes false with nOrdinal left at -1.
        /// </summary>
        protected static bool TryGetOrdinal(string pString, out int nOrdinal)
        {
            nOrdinal = FAILEDCODE;
            if (string.IsNullOrEmpty(pString) || null == g_SqliteReader)
            {
                return false;
            }

            try
            {
                nOrdinal = g_SqliteReader.GetOrdinal(pString);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Succeeds only when the column exists, is not NULL and has non-empty text, so an empty
        /// string counts as missing and sends callers to their defaults.
        /// </summary>
        protected static bool TryGetString(string pString, out string pValue)
        {
            int nValue = FAILEDCODE;
            pValue = string.Empty;

            if (!TryGetOrdinal(pString, out nValue) || g_SqliteReader.IsDBNull(nValue))
            {
                return false;
            }

            try
            {
                pValue = g_SqliteReader.GetString(nValue);
                return string.IsNullOrEmpty(pValue) ? false : true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Splits a column's text, not a column name, with the default separators; an empty value
        /// gives false and a null list.
        /// </summary>
        protected static bool TryGetStringArray(string pString, out List<string> pValue)
        {
            pValue = null;
            if (string.IsNullOrEmpty(pString))
            {
                return false;
            }

            try
            {
                pValue = splitString(pString);
                return true;
            }
            catch
            {
                return false;
            }
        }



        protected static short GetInt16(string pColName) { return GetInt16(pColName, 0); }
        /// <summary>
        /// Each scalar getter reads the column as text and converts it; a missing, NULL or empty
        /// column, bad format or overflow returns the default, e.g. "70000" exceeds the Int16 range
        /// and gives nDefaultValue.
        /// </summary>
        protected static short GetInt16(string pColName, short nDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? Convert.ToInt16(pString)
                    : nDefaultValue;
            }
            catch
            {
                return nDefaultValue;
            }
        }
        protected static int GetInt32(string pColName) { return GetInt32(pColName, 0); }
        protected static int GetInt32(string pColName, int nDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? Convert.ToInt32(pString)
                    : nDefaultValue;
            }
            catch
            {
                return nDefaultValue;
            }
        }
        protected static long GetInt64(string pColName) { return GetInt64(pColName, 0); }
        /// <summary>
        /// The default is taken as an int and widened to long, so it cannot lie outside the int
        /// range.
        /// </summary>
        protected static long GetInt64(string pColName, int lDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? Convert.ToInt64(pString)
                    : lDefaultValue;
            }
            catch
            {
                return lDefaultValue;
            }
        }
        protected static ushort GetUInt16(string pColName) { return GetUInt16(pColName, 0); }
        protected static ushort GetUInt16(string pColName, ushort unDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? Convert.ToUInt16(pString)
                    : unDefaultValue;
            }
            catch
            {
                return unDefaultValue;
            }
        }
        protected static uint GetUInt32(string pColName) { return GetUInt32(pColName, 0); }
        protected static uint GetUInt32(string pColName, uint uDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? Convert.ToUInt32(pString)
                    : uDefaultValue;
            }
            catch
            {
                return uDefaultValue;
            }
        }
        protected static ulong GetUInt64(string pColName) { return GetUInt64(pColName, 0); }
        protected static ulong GetUInt64(string pColName, ulong ulDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? Convert.ToUInt64(pString)
                    : ulDefaultValue;
            }
            catch
            {
                return ulDefaultValue;
            }
        }
        protected static byte GetByte(string pColName) { return GetByte(pColName, 0); }
        protected static byte GetByte(string pColName, byte cDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? Convert.ToByte(pString)
                    : cDefaultValue;
            }
            catch
            {
                return cDefaultValue;
            }
        }
        protected static string GetString(string pColName) { return GetString(pColName, string.Empty); }
        /// <summary>
        /// Because TryGetString rejects empty text, a column holding "" returns pDefaultValue.
        /// </summary>
        protected static string GetString(string pColName, string pDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? pString
                    : pDefaultValue;
            }
            catch
            {
                return pDefaultValue;
            }
        }
        protected static double GetDouble(string pColName) { return GetDouble(pColName, 0.0); }
        protected static double GetDouble(string pColName, double bDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? Convert.ToDouble(pString)
                    : bDefaultValue;
            }
            catch
            {
                return bDefaultValue;
            }
        }
        protected static bool GetBoolean(string pColName) { return GetBoolean(pColName, false); }
        /// <summary>
        /// Convert.ToBoolean accepts only "true" or "false" in any case, so a stored "1" throws and
        /// yields bDefaultValue.
        /// </summary>
        protected static bool GetBoolean(string pColName, bool bDefaultValue)
        {
            try
            {
                string pString = string.Empty;
                return TryGetString(pColName, out pString)
                    ? Convert.ToBoolean(pString)
                    : bDefaultValue;
            }
            catch
            {
                return bDefaultValue;
            }
        }
        /// <summary>
        /// Each array getter returns all converted elements or an empty list; one bad element, as
        /// in "1,2,x", drops the whole list. This one logs the exception and column name, the
        /// numeric ones stay silent.
        /// </summary>
        protected static List<string> GetArrayString(string pColName)
        {
            try
            {
                string pString = string.Empty;
                List<string> theColList = null;
                if (!TryGetString(pColName, out pString) || !TryGetStringArray(pString, out theColList))
                {
                    return new List<string>();
                }
                List<string> pList = new List<string>(theColList.Count);

                foreach (string theString in theColList)
                {
                    pList.Add(Convert.ToString(theString));
                }

                return pList;
            }
            catch (Exception e)
            {
                Debug.Log(pColName + " : " + e.ToString());
                return new List<string>();
            }
        }
        protected static List<short> GetArrayInt16(string pColName)
        {
            try
            {
                string pString = string.Empty;
                List<string> theColList = null;
                if (!TryGetString(pColName, out pString) || !TryGetStringArray(pString, out theColList))
                {
                    return new List<short>();
                }
                List<short> pList = new List<short>(theColList.Count);
                foreach (string theString in theColList)
                {
                    pList.Add(Convert.ToInt16(theString));
                }

                return pList;
            }
            catch
            {
                return new List<short>();
            }

        }
        protected static List<int> GetArrayInt32(string pColName)
        {
            try
            {
                string pString = string.Empty;
                List<string> theColList = null;
                if (!TryGetString(pColName, out pString) || !TryGetStringArray(pString, out theColList))
                {
                    return new List<int>();
                }
                List<int> pList = new List<int>(theColList.Count);
                foreach (string theString in theColList)
                {
                    pList.Add(Convert.ToInt32(theString));
                }

                return pList;
            }
            catch
            {
                return new List<int>();
            }

        }
        protected static List<long> GetArrayInt64(string pColName)
        {
            try
            {
                string pString = string.Empty;
                List<string> theColList = null;
                if (!TryGetString(pColName, out pString) || !TryGetStringArray(pString, out theColList))
                {
                    return new List<long>();
                }
                List<long> pList = new List<long>(theColList.Count);
                foreach (string theString in theColList)
                {
                    pList.Add(Convert.ToInt64(theString));
                }

                return pList;
            }
            catch
            {
                return new List<long>();
            }

        }
        protected static List<ushort> GetArrayUInt16(string pColName)
        {
            try
            {
                string pString = string.Empty;
                List<string> theColList = null;
                if (!TryGetString(pColName, out pString) || !TryGetStringArray(pString, out theColList))
                {
                    return new List<ushort>();
                }
                List<ushort> pList = new List<ushort>(theColList.Count);
                foreach (string theString in theColList)
                {
                    pList.Add(Convert.ToUInt16(theString));
                }

                return pList;
            }
            catch
            {
                return new List<ushort>();
            }

        }
        protected static List<uint> GetArrayUInt32(string pColName)
        {
            try
            {
                string pString = string.Empty;
                List<string> theColList = null;
                if (!TryGetString(pColName, out pString) || !TryGetStringArray(pString, out theColList))
                {
                    return new List<uint>();
                }
                List<uint> pList = new List<uint>(theColList.Count);
                foreach (string theString in theColList)
                {
                    pList.Add(Convert.ToUInt32(theString));
                }

                return pList;
            }
            catch
            {
                return new List<uint>();
            }

        }
        protected static List<ulong> GetArrayUInt64(string pColName)
        {
            try
            {
                string pString = string.Empty;
                List<string> theColList = null;
                if (!TryGetString(pColName, out pString) || !TryGetStringArray(pString, out theColList))
                {
                    return new List<ulong>();
                }
                List<ulong> pList = new List<ulong>(theColList.Count);
                foreach (string theString in theColList)
                {
                    pList.Add(Convert.ToUInt64(theString));
                }

                return pList;
            }
            catch
            {
                return new List<ulong>();
            }
        }
    }
    /// <summary>
    /// Fixes the index type K to uint for game-data types that need nothing else.
    /// </summary>
    public abstract class _GAMEDATA_<V> : _GAMEDATA_<uint, V> where V : _GAMEDATA_, new()
    {

    }
}
