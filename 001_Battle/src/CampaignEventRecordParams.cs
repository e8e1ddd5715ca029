using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.UserBattle;

/// <summary>
/// The event part of the campaign-record reply: the event campaigns open to the player and
/// the player's records in them.
/// </summary>
public class CampaignEventRecordParams : BaseParams
{
    public const string DATACAMPAIGNS = "dataeventcampaigns";
    public const string DATARECORDS = "dataeventrecords";

    public CampaignEventRecordParams() : base() { }
    public CampaignEventRecordParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public CampaignEventUnitsParams openCampaignUnits { get { return new CampaignEventUnitsParams(getArray(DATACAMPAIGNS)); } }
    public CampaignEventUnitRecordsParams getCampaignRecordDatas { get { return new CampaignEventUnitRecordsParams(getArray(DATARECORDS)); } }
}
