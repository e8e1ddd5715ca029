/*
 * Reads one skill rank and its odds of going up a level from a server JSON object; both read 0
 * when absent.
 */
using System;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.MercenarySkills;

/// <summary>
/// Odds of raising a skill of one rank by one level (0..1).
/// </summary>
public class SkillReinforceUnit : BaseParams
{
    public const string SKILLRANK = MercenarySkill.SKILLRANKPARAMS;
    public const string ODDS = "odds";

    public SkillReinforceUnit() : base() { }
    public SkillReinforceUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public uint uSkillRank { get { return getUInt(SKILLRANK); } }
    /// <summary>
    /// The odds are parsed with the invariant culture, so "0.35" gives 0.35 whatever the device's
    /// locale.
    /// </summary>
    public double dSkillLevelUpOdds { get { JToken t; return CheckIsExist(ODDS, out t) ? Convert.ToDouble(t.ToString(), System.Globalization.CultureInfo.InvariantCulture) : 0; } }
}
