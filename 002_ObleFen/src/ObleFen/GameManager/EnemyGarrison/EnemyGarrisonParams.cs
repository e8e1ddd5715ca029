/*
 * Wraps a JSON reply and reads five unsigned numbers from it on every property access: two enemy
 * buffs, a territory defence buff and two stigmata counts. Nothing is cached and nothing is
 * written back.
 */
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.EnemyGarrison
{
    /// <summary>
    /// Reply of looking at an enemy's garrison: its buffs (percent) and stigmata counts.
    /// </summary>
    public class EnemyGarrisonParams : BaseParams
    {
        /// <summary>
        /// The two enemy buff keys reuse the world battle reply constants, so both replies must
        /// name these fields the same way.
        /// </summary>
        public const string ENEMYATKBUFF = WorldBattleResponseParams.ENEMYATKBUFFUP;
        public const string ENEMYDEFBUFF = WorldBattleResponseParams.ENEMYDEFBUFFUP;
        public const string TERRITORYDEFBUFF = "territorydefbuff";
        public const string STIGMATAPROTECTCOUNT = "stigmataprotectcount";
        public const string STIGMATACOUNT = "stigmatacount";

        public EnemyGarrisonParams() : base() { }
        public EnemyGarrisonParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint EnemyAttackBuff { get { return getUInt(ENEMYATKBUFF); } }
        public uint EnemyDefenceBuff { get { return getUInt(ENEMYDEFBUFF); } }
        public uint TerritoryDefenceBuff { get { return getUInt(TERRITORYDEFBUFF); } }
        public uint StigmataProtectCount { get { return getUInt(STIGMATAPROTECTCOUNT); } }
        public uint StigmataCount { get { return getUInt(STIGMATACOUNT); } }
    }
}
