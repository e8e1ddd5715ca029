using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.MercenarySkills;

/// <summary>
/// Reply of compounding a skill onto a mercenary: the skill added or raised.
/// </summary>
public class CompoundSkillResult : GameRecordsResponseParams
{
    public const string DATASKILL = "dataskill";

    public CompoundSkillResult() : base() { }
    public CompoundSkillResult(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>Null when no skill came back (the compound failed).</summary>
    public MercenarySkill addSkill { get { return getUnit<MercenarySkill>(DATASKILL); } }
}
