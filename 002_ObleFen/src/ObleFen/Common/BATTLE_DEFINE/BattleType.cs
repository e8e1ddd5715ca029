/*
 * Three battle sides, Neutral, Enemy and Assault, numbered 0 to 2.
 */
namespace ObleFen.Common.BATTLE_DEFINE
{
    public enum BattleType
    {
        Neutral,
        Enemy,
        Assault
    }
}
