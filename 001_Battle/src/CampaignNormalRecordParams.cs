using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.UserBattle;

/// <summary>
/// The campaign part of the campaign-record reply: the campaigns open to the player and the
/// player's records in them.
/// </summary>
public class CampaignNormalRecordParams : BaseParams
{
    public const string DATACAMPAIGNS = "datanormalcampaigns";
    public const string DATARECORDS = "datanormalrecords";

    public CampaignNormalRecordParams() : base() { }
    public CampaignNormalRecordParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public CampaignNormalUnitsParams openCampaignUnits { get { return new CampaignNormalUnitsParams(getArray(DATACAMPAIGNS)); } }
    public CampaignNormalUnitRecordsParams getCampaignRecordDatas { get { return new CampaignNormalUnitRecordsParams(getArray(DATARECORDS)); } }
}
