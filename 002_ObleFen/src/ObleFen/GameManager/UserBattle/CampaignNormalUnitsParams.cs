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

        /// <summary>The campaign of a stage (its map row names the campaign's group); null when it is not open to the player.</summary>
        public CampaignNormalUnit getTargetUnit(uint uCampaignGroup) { return Find(x => x.uGroup == uCampaignGroup); }
    }
}
