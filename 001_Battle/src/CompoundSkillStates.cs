using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// The skill compound odds the server states: one reinforce unit per skill rank.
/// </summary>
public class CompoundSkillStates : BaseParams
{
    public const string DATAREINFORCES = "datareinforces";

    public CompoundSkillStates() : base() { }
    public CompoundSkillStates(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>
    /// The odds of raising a skill of that rank; null when the server gave none.
    /// </summary>
    public SkillReinforceUnit findReinforceUnit(uint uSkillRank)
    {
        
        ArrayParams<SkillReinforceUnit> all = new ArrayParams<SkillReinforceUnit>(getArray(DATAREINFORCES));
        return all.Find(x => x.uSkillRank == uSkillRank);
    }
}
