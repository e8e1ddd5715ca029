using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// How far the player got in each event campaign.
    /// </summary>
    public class CampaignEventUnitRecordsParams : CampaignNormalUnitRecordsParams
    {
        public CampaignEventUnitRecordsParams() : base() { }
        public CampaignEventUnitRecordsParams(JArray receivedJSONArray) : base(receivedJSONArray) { }
    }
}
