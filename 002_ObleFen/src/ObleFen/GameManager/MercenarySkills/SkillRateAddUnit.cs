using System;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.MercenarySkills
{
    /// <summary>
    /// A paid raise of the odds of a skill compound: for which kind of compound, its price and the
    /// odds it adds (0..1).
    /// </summary>
    public class SkillRateAddUnit : BaseParams
    {
        public const string STATETYPEPARAMS = "skillstate";
        public const string NEEDCURRENCYPARAMS = "needcurrency";
        public const string ADDODDSPARAMS = "addodds";

        public SkillRateAddUnit() : base() { }
        public SkillRateAddUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public SkillStateType skillStateType { get { return (SkillStateType)getInt(STATETYPEPARAMS); } }
        public uint uNeedCurrency { get { return getUInt(NEEDCURRENCYPARAMS); } }
        public double dAddOdds { get { JToken t; return CheckIsExist(ADDODDSPARAMS, out t) ? Convert.ToDouble(t.ToString(), System.Globalization.CultureInfo.InvariantCulture) : 0; } }
    }
}
