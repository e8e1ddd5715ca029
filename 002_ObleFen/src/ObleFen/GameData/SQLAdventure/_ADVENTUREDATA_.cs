using ObleFen.GameData.SQLBase;

//SQLite Table Data adventure
namespace ObleFen.GameData.SQLAdventure
{
    /// <summary>
    /// One adventure map: the place a mercenary's outing goes to, by id (the activity target and
    /// the adventure report name it); uMapGroup is the map picture (sprite name).
    /// </summary>
    public class _ADVENTUREDATA_ : _GAMEDATA_<_ADVENTUREDATA_>
    {
        public const string SQLITE = "adventure";
        private const string SQLITEID = "col_1";
        private const string SQLITEMAPGROUP = "col_2";
        private const string SQLITEMAPNAME = "col_3";
        private const string SQLITEDESCRIBE = "col_4";

        public readonly uint uId = GetUInt32(SQLITEID);
        public readonly uint uMapGroup = GetUInt32(SQLITEMAPGROUP);
        public readonly string pMapName = GetString(SQLITEMAPNAME);
        public readonly string pDescribe = GetString(SQLITEDESCRIBE);

        public _ADVENTUREDATA_() { }

        public static _ADVENTUREDATA_ GetData(uint uIndex)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }
    }
}
