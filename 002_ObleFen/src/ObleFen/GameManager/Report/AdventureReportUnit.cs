/*
 * Reads one adventure report from JSON. The id, title, time and read flag use BattleReportUnit's
 * keys, while the resource gains use MercenaryPostKey's keys instead of BattlePostKey's. The
 * adventure and the mercenary are looked up in their tables by their stored numbers on every read,
 * so either may come back without a row.
 */
using System;
using Newtonsoft.Json.Linq;
using ObleFen.Common.MERCENARY_DEFINE;
using ObleFen.GameData;

namespace ObleFen.GameManager.Report
{
    /// <summary>
    /// One adventure report: title, time, read state, the adventure and mercenary, the resources
    /// found and the mercenary's HP and friendliness before and after.
    /// </summary>
    public class AdventureReportUnit : BaseParams
    {
        public const string ADVENTUREID = "adventureid";
        public const string MERCDATAID = Mercenary.MercenaryUnit.DATAIDPARAMS;
        public const string MERCFROMHP = "mercfromhp";
        public const string MERCTOHP = "merctohp";
        public const string MERCFROMNICE = "mercfromnice";
        public const string MERCTONICE = "merctonice";

        public AdventureReportUnit() : base() { }
        public AdventureReportUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uReportAdventureId { get { return getUInt(BattleReportUnit.ID); } }
        public string pTitle { get { return getString(BattleReportUnit.TITLE); } }
        public DateTime tTime { get { return getTime(BattleReportUnit.TIME); } }
        /// <summary>
        /// ReportWND.pushAdventureRead is what tells the server a report was read.
        /// </summary>
        public bool bIsRead { get { return getBool(BattleReportUnit.ISREAD); } set { setValue(BattleReportUnit.ISREAD, value); } }
        public SQLAdventure._ADVENTUREDATA_ adventureData { get { return SQLAdventure._ADVENTUREDATA_.GetData(getUInt(ADVENTUREID)); } }
        /// <summary>
        /// The mercenary key is MercenaryUnit's data-id key, so the number stored here is a table
        /// id and not one of the player's mercenaries.
        /// </summary>
        public SQLMercenary._MERCENARYDATA_ mercenaryData { get { return SQLMercenary._MERCENARYDATA_.GetData(getUInt(MERCDATAID)); } }
        public int nFoodReport { get { return getInt(MercenaryPostKey.FOODGAIN); } }
        public int nWaterReport { get { return getInt(MercenaryPostKey.WATERGAIN); } }
        public int nWoodReport { get { return getInt(MercenaryPostKey.WOODGAIN); } }
        public int nMaterialReport { get { return getInt(MercenaryPostKey.MATERIALGAIN); } }
        public int nCrystalReport { get { return getInt(MercenaryPostKey.CRYSTALGAIN); } }
        /// <summary>
        /// HP and friendliness come as before-and-after pairs; the change is the "to" value minus
        /// the "from" value, so going from 80 to 65 is a loss of 15.
        /// </summary>
        public int nMercFromHp { get { return getInt(MERCFROMHP); } }
        public int nMercToHp { get { return getInt(MERCTOHP); } }
        public int nMercFromNice { get { return getInt(MERCFROMNICE); } }
        public int nMercToNice { get { return getInt(MERCTONICE); } }
    }
}
