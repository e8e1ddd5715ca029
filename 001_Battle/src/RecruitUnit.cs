using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;

/// <summary>
/// One recruited mercenary with its skills.
/// </summary>
public class RecruitUnit : BaseParams
{
    public const string DATAMERCSKILLS = "datamercskills";

    public RecruitUnit() : base() { }
    public RecruitUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>Null when the unit holds no mercenary.</summary>
    public MercenaryUnit recruitMercenary
    {
        get
        {
            JObject o = getObject(GameRecordsResponseParams.DATAMERCENARY);
            return o == null ? null : new MercenaryUnit(o);
        }
    }

    /// <summary>Empty when the mercenary has no skills.</summary>
    public MercenarySkillsParams recruitMercenarySkills { get { return new MercenarySkillsParams(getArray(DATAMERCSKILLS)); } }
}
