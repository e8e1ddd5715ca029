using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// The skill compound odds the server states: one reinforce unit per skill rank, and the odds of
/// learning a teacher's skill by its place (dataskillfusion).
/// </summary>
public class CompoundSkillStates : BaseParams
{
    public const string DATAREINFORCES = "datareinforces";
    public const string DATASKILLFUSION = "dataskillfusion";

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

    public SkillFusionUnit skillFusion { get { JObject o = getObject(DATASKILLFUSION); return o == null ? null : new SkillFusionUnit(o); } }
}
