using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Town;

/// <summary>
/// Reply of finishing a mercenary activity (adventure, rank-up): the mercenary, records, town and user.
/// </summary>
public class ActivityResponseParams : ComplexTownResponseParams
{
    public ActivityResponseParams() : base() { }
    public ActivityResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>
    /// Writes the reply's mercenary fields into the given mercenary.
    /// </summary>
    public void updateMercenary(MercenaryUnit target) { mergeInto(target, GameRecordsResponseParams.DATAMERCENARY); }
}
