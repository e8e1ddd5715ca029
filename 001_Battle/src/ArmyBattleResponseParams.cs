using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;

/// <summary>
/// Reply of checking or starting a battle: whether it starts, the mercenaries and enemies in it,
/// the activities it leaves, and the attacker's rates.
/// </summary>
public class ArmyBattleResponseParams : GameRecordsResponseParams
{
    public const string STARTBATTLE = "startbattle";
    public const string DATAENEMIES = "dataenemies";
    public const string CONTINUEWINRATE = "continuewinrate";
    public const string ATTACKWORLD = "attackworld";

    public ArmyBattleResponseParams() : base() { }
    public ArmyBattleResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public bool startBattle { get { return getBool(STARTBATTLE); } }
    /// <summary>True when the battle is against a world-map target.</summary>
    public bool attackWorld { get { return getBool(ATTACKWORLD); } }
    public float attackPlayerContinueWinRate { get { return getFloat(CONTINUEWINRATE); } }
    public MercenariesParams mercenariesInBattle { get { JArray a = getArray(DATAMERCENARIES); return a == null ? null : new MercenariesParams(a); } }
    /// <summary>Empty when the reply has no enemies.</summary>
    public EnemiesDataParams enemiesInBattle { get { return new EnemiesDataParams(getArray(DATAENEMIES)); } }
    /// <summary>Empty when the reply has no activities.</summary>
    public MercenariesActivitiesParams activitiesParams { get { return new MercenariesActivitiesParams(getArray(DATAMERCACTIVITIES)); } }
}
