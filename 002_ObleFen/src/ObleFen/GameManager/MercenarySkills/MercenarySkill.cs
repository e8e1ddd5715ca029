/*
 * Wraps one mercenary-skill record received as JSON and reads every field on demand through the
 * BaseParams getters, so nothing is cached and each property reflects the current JSON. The
 * skill-data number is looked up in the skill table on every read, and both display names join
 * that row's name with the rank. getDeleteSelfParams builds the post fields that name this skill
 * by its id and owner.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.MERCENARY_DEFINE;
using ObleFen.GameData.SQLSkill;

namespace ObleFen.GameManager.MercenarySkills
{
    /// <summary>
    /// A skill one mercenary owns: which skill (the table row) at which rank.
    /// </summary>
    public class MercenarySkill : BaseParams
    {
        public const string MSIDPARAMS = MercenaryPostKey.SKILLID;
        public const string MIDPARAMS = MercenaryPostKey.SKILLOWNERID;
        public const string SKILLDATAPARAMS = MercenaryPostKey.SKILLDATANUM;
        public const string SKILLRANKPARAMS = "skillrank";

        public MercenarySkill() : base() { }
        public MercenarySkill(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uMsid { get { return getUInt(MSIDPARAMS); } }
        public uint uMid { get { return getUInt(MIDPARAMS); } }
        public uint uSkillRank { get { return getUInt(SKILLRANKPARAMS); } }
        public _SKILLDATA_ skillData { get { return _SKILLDATA_.GetData(getUInt(SKILLDATAPARAMS)); } }

        /// <summary>
        /// A missing table row gives an empty name, so skillName still formats, for example " Lv3".
        /// </summary>
        private string pName { get { _SKILLDATA_ data = skillData; return data == null ? string.Empty : data.pName; } }
        public string skillName { get { return string.Format("{0} Lv{1}", pName, uSkillRank); } }
        /// <summary>
        /// Shows the step to the next rank: rank 3 gives "name Lv3→Lv4".
        /// </summary>
        public string nextLevelUpdateName { get { return string.Format("{0} Lv{1}→Lv{2}", pName, uSkillRank, uSkillRank + 1); } }

        /// <summary>
        /// Only the skill id and the owner id go in; the rank and the data number are not sent.
        /// </summary>
        public Dictionary<string, string> getDeleteSelfParams()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields[MSIDPARAMS] = uMsid.ToString();
            fields[MIDPARAMS] = uMid.ToString();
            return fields;
        }
    }
}
