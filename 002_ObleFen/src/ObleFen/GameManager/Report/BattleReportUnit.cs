/*
 * Reads one battle report from JSON. Scalar fields are read straight from the JSON each time.
 * battleInfo parses the round details on every read and accepts either a JSON string or an array.
 * The ten mercenary slot lists are read from keys made by putting the slot number into
 * usermercinfo{0} or enemymercinfo{0}. AdventureReportUnit reuses the id, title, time and read
 * keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.BATTLE_DEFINE;

namespace ObleFen.GameManager.Report
{
    /// <summary>
    /// One battle report: title, time, read state, outcome, resources won, the rounds
    /// (BattleReportDetails' text as the client posted it) and the per-mercenary lines
    /// (user lines: UserMercInfo.LISTEXISTS, eight values; enemy lines: EnemyMercInfo.LISTEXISTS, three).
    /// </summary>
    public class BattleReportUnit : BaseParams
    {
        public const string ID = "id";
        public const string TITLE = BattlePostKey.REPORTTITLE;
        public const string DETAILS = BattlePostKey.REPORTDETAILS;
        public const string TIME = "time";
        public const string ISREAD = "isread";
        public const string OUTCOME = "outcome";
        /// <summary>
        /// string.Format fills in the slot, so slot 1 reads usermercinfo1 and enemy slot 5 reads
        /// enemymercinfo5.
        /// </summary>
        public const string USERMERCINFOFORMAT = "usermercinfo{0}";
        public const string ENEMYMERCINFOFORMAT = "enemymercinfo{0}";

        public BattleReportUnit() : base() { }
        public BattleReportUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uReportBattleId { get { return getUInt(ID); } }
        public string pTitle { get { return getString(TITLE); } }
        public DateTime tTime { get { return getTime(TIME); } }
        /// <summary>
        /// ReportWND.pushBattleRead is what tells the server a report was read.
        /// </summary>
        public bool bIsRead { get { return getBool(ISREAD); } set { setValue(ISREAD, value); } }
        /// <summary>True when the player won.</summary>
        public bool bOutcome { get { return getBool(OUTCOME); } }
        public int nFoodReport { get { return getInt(BattlePostKey.FOODGAIN); } }
        public int nWaterReport { get { return getInt(BattlePostKey.WATERGAIN); } }
        public int nWoodReport { get { return getInt(BattlePostKey.WOODGAIN); } }
        public int nMaterialReport { get { return getInt(BattlePostKey.MATERIALGAIN); } }
        public int nCrystalReport { get { return getInt(BattlePostKey.CRYSTALGAIN); } }

        /// <summary>
        /// The rounds; the details come as JSON text or as the array itself.
        /// </summary>
        public ArrayParams<RoundDetails> battleInfo
        {
            get
            {
                JToken t;
                // A missing key gives an empty list rather than null, so callers can loop over it
                // without a check.
                if (!CheckIsExist(DETAILS, out t)) return new ArrayParams<RoundDetails>();
                // Details stored as text are parsed again on every read; a value that is neither a
                // string nor an array turns into null through the as cast.
                return new ArrayParams<RoundDetails>(t.Type == JTokenType.String ? JArray.Parse(t.ToString()) : t as JArray);
            }
        }

        /// <summary>
        /// Each side has exactly five slots, one property per slot.
        /// </summary>
        public List<int> userMercInfo1 { get { return mercInfo(USERMERCINFOFORMAT, 1); } }
        public List<int> userMercInfo2 { get { return mercInfo(USERMERCINFOFORMAT, 2); } }
        public List<int> userMercInfo3 { get { return mercInfo(USERMERCINFOFORMAT, 3); } }
        public List<int> userMercInfo4 { get { return mercInfo(USERMERCINFOFORMAT, 4); } }
        public List<int> userMercInfo5 { get { return mercInfo(USERMERCINFOFORMAT, 5); } }
        public List<int> enemyMercInfo1 { get { return mercInfo(ENEMYMERCINFOFORMAT, 1); } }
        public List<int> enemyMercInfo2 { get { return mercInfo(ENEMYMERCINFOFORMAT, 2); } }
        public List<int> enemyMercInfo3 { get { return mercInfo(ENEMYMERCINFOFORMAT, 3); } }
        public List<int> enemyMercInfo4 { get { return mercInfo(ENEMYMERCINFOFORMAT, 4); } }
        public List<int> enemyMercInfo5 { get { return mercInfo(ENEMYMERCINFOFORMAT, 5); } }

        /// <summary>Empty when the slot has no mercenary.</summary>
        private List<int> mercInfo(string format, int slot)
        {
            JToken t;
            List<int> values = new List<int>();
            // A missing slot or a non-array value leaves the list empty.
            if (CheckIsExist(string.Format(format, slot), out t) && t is JArray)
                foreach (JToken each in (JArray)t) values.Add(Convert.ToInt32(each.ToString()));
            return values;
        }
    }
}
