using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// One round of a battle report: its number and its attacks.
/// </summary>
public class RoundDetails : BaseParams
{
    public const string ROUNDS = "rounds";
    public const string DETAILS = "details";

    public RoundDetails() : base() { }
    public RoundDetails(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public int recordRounds { get { return getInt(ROUNDS); } }
    /// <summary>Null when the round has no attacks.</summary>
    public ArrayParams<BattleDetailInfo> recordDetails { get { JArray a = getArray(DETAILS); return a == null ? null : new ArrayParams<BattleDetailInfo>(a); } }
}
