using Newtonsoft.Json.Linq;

/// <summary>
/// Reply of checking or starting a world-map battle: an army battle reply with the defender's
/// buffs (percent).
/// </summary>
public class WorldBattleResponseParams : ArmyBattleResponseParams
{
    public const string ENEMYATKBUFFUP = "enemyatkbuffup";
    public const string ENEMYDEFBUFFUP = "enemydefbuffup";
    public const string ENEMYTERRITORYCOMBINE = "enemyterritorycombine";

    public WorldBattleResponseParams() : base() { }
    public WorldBattleResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public uint enemyAtkBuffUp { get { return getUInt(ENEMYATKBUFFUP); } }
    public uint enemyDefBuffUp { get { return getUInt(ENEMYDEFBUFFUP); } }
    public uint enemyTerritoryCombine { get { return getUInt(ENEMYTERRITORYCOMBINE); } }
}
