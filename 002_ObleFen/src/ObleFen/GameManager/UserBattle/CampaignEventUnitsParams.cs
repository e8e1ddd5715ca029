using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// The event campaigns opened to the player.
    /// </summary>
    public class CampaignEventUnitsParams : ArrayParams<CampaignEventUnit>
    {
        public CampaignEventUnitsParams() : base() { }
        public CampaignEventUnitsParams(JArray receivedJSONArray) : base(receivedJSONArray) { }

        /// <summary>The campaign of a stage (its map row names the campaign's group); null when it is not open to the player.</summary>
        public CampaignEventUnit getTargetUnit(uint uCampaignGroup) { return Find(x => x.uGroup == uCampaignGroup); }

        public List<CampaignEventUnit> allActives { get { return FindAll(x => x.isActive); } }

        /// <summary>
        /// The list becomes the given one.
        /// </summary>
        public void replaceAll(CampaignEventUnitsParams targets)
        {
            m_Units.Clear();
            if (targets != null) m_Units.AddRange(targets.GetAll());
        }
    }
}
