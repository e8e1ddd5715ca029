using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.MercenariesActivities;

/// <summary>
/// Reply of sending mercenaries to a world-map unit: their activities, the unit and the records.
/// </summary>
public class WorldActivitysResponseParams : GameRecordsResponseParams
{
    public WorldActivitysResponseParams() : base() { }
    public WorldActivitysResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>Empty when the reply has no activities.</summary>
    public MercenariesActivitiesParams activitys { get { return new MercenariesActivitiesParams(getArray(DATAMERCACTIVITIES)); } }
    public WorldUnit worldUnit { get { return getUnit<WorldUnit>(DATAWORLDUNIT); } }
}
