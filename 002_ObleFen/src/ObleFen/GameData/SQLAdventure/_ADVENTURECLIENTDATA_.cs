using ObleFen.GameData.SQLBase;

//SQLite Table Data adventureClient
namespace ObleFen.GameData.SQLAdventure
{
    /// <summary>
    /// The outing a mercenary of a level is sent on: the adventure map group it draws from (the
    /// server picks the map, _ADVENTUREDATA_.uMapGroup) and its description for the confirmation.
    /// </summary>
    public class _ADVENTURECLIENTDATA_ : _GAMEDATA_<_ADVENTURECLIENTDATA_>
    {
        public const string SQLITE = "adventureClient";
        private const string SQLITELEVEL = "col_1";
        private const string SQLITEGROUP = "col_2";
        private const string SQLITEDESCRIBE = "col_3";

        public readonly uint uMercenaryLevel = GetUInt32(SQLITELEVEL);
        public readonly uint uGroup = GetUInt32(SQLITEGROUP);
        public readonly string pDescribe = GetString(SQLITEDESCRIBE);

        public _ADVENTURECLIENTDATA_() { }

        /// <summary>
        /// The outing of a mercenary of this level; null when it has none.
        /// </summary>
        public static _ADVENTURECLIENTDATA_ GetData(uint uMercenaryLevel)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITELEVEL, uMercenaryLevel.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }
    }
}
