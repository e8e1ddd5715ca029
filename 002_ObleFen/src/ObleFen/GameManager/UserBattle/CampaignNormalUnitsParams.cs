using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// The campaigns opened to the player.
    /// </summary>
    public class CampaignNormalUnitsParams : ArrayParams<CampaignNormalUnit>
    {
        public CampaignNormalUnitsParams() : base() { }
        public CampaignNormalUnitsParams(JArray receivedJSONArray) : base(receivedJSONArray) { }

        /// <summary>Null when the campaign is not open to the player.</summary>
        public CampaignNormalUnit getTargetUnit(uint uCampaignID) { return Find(x => x.uID == uCampaignID); }
    }
}
