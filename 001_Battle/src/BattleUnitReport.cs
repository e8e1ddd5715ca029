using Newtonsoft.Json.Linq;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLSkill;
using ObleFen.GameManager;

/// <summary>
/// One side of one attack in a battle report, as BattleReportDetails writes it: the mercenary,
/// its troops before and after, and the skill it used.
/// </summary>
public class BattleUnitReport : BaseParams
{
    public const string MERCENARY = "mercenary";
    public const string UNIT = "unit";
    public const string BEFORECOUNT = "unitbeforecount";
    public const string AFTERCOUNT = "unitaftercount";
    public const string SKILL = "skill";
    public const string SKILLLEVEL = "skilllevel";

    public BattleUnitReport() : base() { }
    public BattleUnitReport(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public _MERCENARYDATA_ mercenaryData { get { return _MERCENARYDATA_.GetData(getUInt(MERCENARY)); } }
    public int beforeMilityCount { get { return getInt(BEFORECOUNT); } }
    public int afterMilityCount { get { return getInt(AFTERCOUNT); } }
    /// <summary>Null when no skill was used.</summary>
    public _SKILLDATA_ usedSkill { get { JToken t; return CheckIsExist(SKILL, out t) ? _SKILLDATA_.GetData(getUInt(SKILL)) : null; } }
    public int skillLevel { get { return getInt(SKILLLEVEL); } }
}
