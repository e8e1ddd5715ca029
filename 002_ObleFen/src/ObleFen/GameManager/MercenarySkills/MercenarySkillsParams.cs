using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.MercenarySkills
{
    /// <summary>
    /// The skills of all the player's mercenaries; one entry per skill id (msid).
    /// </summary>
    public class MercenarySkillsParams : ArrayParams<MercenarySkill>
    {
        public MercenarySkillsParams() : base() { }
        public MercenarySkillsParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        /// <summary>
        /// Adds the skill in place of the one with its id; returns it.
        /// </summary>
        public new MercenarySkill Add(MercenarySkill target)
        {
            if (target == null) return null;
            int index = m_Units.FindIndex(x => x.uMsid == target.uMsid);
            if (index < 0) return base.Add(target);
            m_Units[index] = target;
            return target;
        }

        public void addArray(IEnumerable<MercenarySkill> targets)
        {
            if (targets == null) return;
            foreach (MercenarySkill each in targets) Add(each);
        }

        public bool Remove(uint uMsid) { return m_Units.RemoveAll(x => x.uMsid == uMsid) > 0; }
        public void removeWithMercenaryID(uint uMid) { m_Units.RemoveAll(x => x.uMid == uMid); }

        public LinkedList<MercenarySkill> GetLinkedListAll() { return new LinkedList<MercenarySkill>(m_Units); }
        public LinkedList<MercenarySkill> getTargetMercenarySkills(uint uMid) { return new LinkedList<MercenarySkill>(FindAll(x => x.uMid == uMid)); }
    }
}
