using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Mercenary;

namespace ObleFen.GameManager.MercenariesActivities
{
    /// <summary>
    /// The running activities of the player's mercenaries; one per mercenary.
    /// </summary>
    public class MercenariesActivitiesParams : ArrayParams<MercenaryActivityParams>
    {
        public MercenariesActivitiesParams() : base() { }
        public MercenariesActivitiesParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        public MercenaryActivityParams getMercenaryActivitysWithID(uint uMercenaryID) { return Find(x => x.uMid == uMercenaryID); }

        /// <summary>
        /// Adds the activity in place of the one its mercenary had; returns the added one.
        /// </summary>
        public new MercenaryActivityParams Add(MercenaryActivityParams target)
        {
            if (target == null) return null;
            if (target.uMid != 0) m_Units.RemoveAll(x => x.uMid == target.uMid);
            return base.Add(target);
        }

        public void removeArray(List<MercenaryActivityParams> targets)
        {
            if (targets == null) return;
            foreach (MercenaryActivityParams each in targets) Remove(each);
        }
    }
}
