/*
 * Unit research kinds and the five unit classes used in unit data.
 */
namespace ObleFen.GameData.SQLTechnology_Unit
{
    public enum TECHNOLOGYUNITTYPE
    {
        Atk = 1,
        Def = 2,
        Unit = 3,
        // Names the military windows use.
        ATK = Atk, DEF = Def,
    }

    public enum UNITTYPE
    {
        /// <summary>
        /// None is -1, so default(UNITTYPE) is SABER.
        /// </summary>
        None = -1,
        SABER = 0,
        LANCER = 1,
        RIDER = 2,
        ARCHER = 3,
        CASTER = 4,
    }
}
