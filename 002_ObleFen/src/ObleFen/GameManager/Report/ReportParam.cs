using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Report
{
    /// <summary>
    /// The report a battle or adventure reply carries.
    /// </summary>
    public class ReportParam : BaseParams
    {
        public const string DATABATTLEREPORT = "databattlereport";
        public const string DATAADVENTUREREPORT = "dataadventurereport";

        public ReportParam() : base() { }
        public ReportParam(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Null when the reply has no battle report.</summary>
        public BattleReportUnit battleReport { get { JToken t; return CheckIsExist(DATABATTLEREPORT, out t) && t is JObject ? new BattleReportUnit((JObject)t) : null; } }
        /// <summary>Null when the reply has no adventure report.</summary>
        public AdventureReportUnit adventureReport { get { JToken t; return CheckIsExist(DATAADVENTUREREPORT, out t) && t is JObject ? new AdventureReportUnit((JObject)t) : null; } }
    }
}
