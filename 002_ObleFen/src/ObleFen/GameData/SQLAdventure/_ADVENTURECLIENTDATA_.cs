using ObleFen.GameData.SQLBase;

//SQLite Table Data adventureClient
namespace ObleFen.GameData.SQLAdventure
{
    /// <summary>
    /// One outing a mercenary can be sent on: the adventure map group it draws from (the server
    /// picks the map), the mercenary level it needs and how long it takes.
    /// </summary>
    public class _ADVENTURECLIENTDATA_ : _GAMEDATA_<_ADVENTURECLIENTDATA_>
    {
        public const string SQLITE = "adventureClient";
        private const string SQLITEID = "col_1";
        private const string SQLITENAME = "col_2";
        private const string SQLITENEEDLEVEL = "col_3";
        private const string SQLITENEEDSECONDS = "col_4";

        /// <summary>The adventure map group (_ADVENTUREDATA_.uMapGroup) of this outing.</summary>
        public readonly uint uMapGroup = GetUInt32(SQLITEID);
        public readonly string pName = GetString(SQLITENAME);
        public readonly uint uNeedMercenaryLevel = GetUInt32(SQLITENEEDLEVEL);
        public readonly uint uNeedSeconds = GetUInt32(SQLITENEEDSECONDS);

        public _ADVENTURECLIENTDATA_() { }

        public static _ADVENTURECLIENTDATA_ GetData(uint uMapGroup)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEID, uMapGroup.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// The hardest outing a mercenary of this level may go on, or null when none is open yet.
        /// </summary>
        public static _ADVENTURECLIENTDATA_ GetDataWithMercenaryLevel(uint uMercenaryLevel)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionValueAND(SQLITENEEDLEVEL, uMercenaryLevel.ToString(), SQLSELECTCommand.EQUALTYPE.SMALLERTHEN);
            cmm.requestOrder(SQLITENEEDLEVEL, SQLSELECTCommand.ORDERTYPE.DESC, SQLSELECTCommand.COLTYPE.VALUE, 1);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }
    }
}
