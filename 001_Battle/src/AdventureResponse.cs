using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;

/// <summary>
/// Reply of sending a mercenary on an adventure: the new activity and the changed records.
/// </summary>
public class AdventureResponse : GameRecordsResponseParams
{
    public AdventureResponse() : base() { }
    public AdventureResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public MercenaryActivityParams mercenaryActivityParams { get { return getUnit<MercenaryActivityParams>(DATAMERCACTIVITY); } }
}
