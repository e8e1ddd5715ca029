using System;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// Odds of fusing a new skill onto a mercenary, one entry per skill sort (0..1).
/// </summary>
public class SkillFusionUnit : BaseParams
{
    public const string ODDS = "odds";

    public SkillFusionUnit() : base() { }
    public SkillFusionUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>
    /// 0 without a unit or without an entry for that sort.
    /// </summary>
    public static double getOddsWithSort(SkillFusionUnit target, int skillSort)
    {
        JToken t;
        if (target == null || !target.CheckIsExist(ODDS, out t)) return 0;
        JArray odds = t as JArray;
        if (odds == null || skillSort < 0 || skillSort >= odds.Count) return 0;
        return Convert.ToDouble(odds[skillSort].ToString(), System.Globalization.CultureInfo.InvariantCulture);
    }
}
