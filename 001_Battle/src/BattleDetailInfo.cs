using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// One attack of a battle report round: which side attacked, and both sides.
/// </summary>
public class BattleDetailInfo : BaseParams
{
    public const string ISASSAULT = "isassault";
    public const string ATTACKER = "attacker";
    public const string DEFENDER = "defender";

    public BattleDetailInfo() : base() { }
    public BattleDetailInfo(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>True when the player's side attacked.</summary>
    public bool isAssault { get { return getBool(ISASSAULT); } }
    public BattleUnitReport attacker { get { return side(ATTACKER); } }
    public BattleUnitReport defender { get { return side(DEFENDER); } }

    private BattleUnitReport side(string key) { JToken t; return new BattleUnitReport(CheckIsExist(key, out t) ? t as JObject : null); }
}
