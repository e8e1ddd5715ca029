using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.MercenariesActivities;

namespace ObleFen.GameManager.RequestManager
{
    /// <summary>
    /// Reply of sending mercenaries to a campaign map: their new activities and the changed records.
    /// </summary>
    public class ArmyBattleRequestResponseParams : GameRecordsResponseParams
    {
        public ArmyBattleRequestResponseParams() : base() { }
        public ArmyBattleRequestResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Empty when the reply has no activities.</summary>
        public MercenariesActivitiesParams activities { get { return new MercenariesActivitiesParams(getArray(DATAMERCACTIVITIES)); } }
    }
}
