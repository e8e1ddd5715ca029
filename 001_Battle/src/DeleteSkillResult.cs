using Newtonsoft.Json.Linq;
using ObleFen.Common.MERCENARY_DEFINE;
using ObleFen.GameManager.User;

/// <summary>
/// Reply of deleting a mercenary skill: the deleted skill's id, the user and the records.
/// </summary>
public class DeleteSkillResult : ComplexUserResponseParams
{
    /// <summary>The deleted skill's id, under the request's own key.</summary>
    public const string DELETESKILLID = MercenaryPostKey.SKILLID;

    public DeleteSkillResult() : base() { }
    public DeleteSkillResult(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public uint deleteSkillID { get { return getUInt(DELETESKILLID); } }
}
