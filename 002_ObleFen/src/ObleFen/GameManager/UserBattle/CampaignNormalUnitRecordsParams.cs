using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// How far the player got in each campaign.
    /// </summary>
    public class CampaignNormalUnitRecordsParams : ArrayParams<CampaignRecordUnit>
    {
        public CampaignNormalUnitRecordsParams() : base() { }
        public CampaignNormalUnitRecordsParams(JArray receivedJSONArray) : base(receivedJSONArray) { }

        /// <summary>Null when the player has not fought that campaign.</summary>
        public CampaignRecordUnit getTargetUnit(uint uCampaignID) { return Find(x => x.uCampaignID == uCampaignID); }
    }
}
