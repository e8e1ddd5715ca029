/*
 * Holds one row of the string table (uid, name, text) and gives lookups by uid. Missing rows come
 * back as null from GetData and as an empty string from GetString. selfData fetches row 112 once
 * and keeps it in a static field.
 */
using ObleFen.GameData.SQLBase;


namespace ObleFen.GameData.SQLString {
    public class _STRINGDATA_ : _GAMEDATA_<_STRINGDATA_> {
        public const string SQLITE = "string";
        private const string SQLITEUID = "col_1";
        private const string SQLITENAME = "col_2";
        private const string SQLITESTRING = "col_3";

        private static _STRINGDATA_ g_SelfData = null;

        public readonly uint uId = GetUInt32(SQLITEUID);
        public readonly string pName = GetString(SQLITENAME);
        public readonly string pString = GetString(SQLITESTRING);

        public _STRINGDATA_() {
        }

        //  自分
        public static _STRINGDATA_ selfData {
            get {
                if (null == g_SelfData) {
                    // The row is cached only once it is found, so a missing row is queried again
                    // on each access.
                    g_SelfData = GetData(112);
                }
                return g_SelfData;
            }
        }

        public static _STRINGDATA_ GetData(uint uIndex) {
            SQLSELECTCommand sSelectCommand = new SQLSELECTCommand();
            sSelectCommand.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sSelectCommand.getSQLiteCommand(SQLITE));
        }

        public static string GetString(uint uIndex) {
            _STRINGDATA_ theData = GetData(uIndex);
            if (null == theData) {
                return string.Empty;
            }
            return theData.pString;
        }

        /// <summary>
        /// A caller-supplied non-empty message takes precedence. Only null or empty falls back to
        /// the table text for uIndex.
        /// </summary>
        public static string GetString(uint uIndex, string pMessage) {
            return string.IsNullOrEmpty(pMessage) ? GetString(uIndex) : pMessage;
        }
    }
}
