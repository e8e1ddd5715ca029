using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// The player's record in one campaign: the highest map rank cleared.
/// </summary>
public class CampaignRecordUnit : BaseParams
{
    public const string CAMPAIGNID = "campaignid";
    public const string MAPRANK = "maprank";

    public CampaignRecordUnit() : base() { }
    public CampaignRecordUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public uint uCampaignID { get { return getUInt(CAMPAIGNID); } }
    public uint uMapRank { get { return getUInt(MAPRANK); } }
}
