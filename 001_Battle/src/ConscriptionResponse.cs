using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Town;

/// <summary>
/// Reply of starting a unit rank-up: the new activity, records, town and user.
/// </summary>
public class ConscriptionResponse : ComplexTownResponseParams
{
    public ConscriptionResponse() : base() { }
    public ConscriptionResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public MercenaryActivityParams mercenaryActivityParams { get { return getUnit<MercenaryActivityParams>(GameRecordsResponseParams.DATAMERCACTIVITY); } }
}
