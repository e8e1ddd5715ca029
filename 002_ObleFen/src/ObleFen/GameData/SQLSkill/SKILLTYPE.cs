/*
 * Skill effect kinds, with None at 0 and seven kinds numbered 1 to 7.
 */
namespace ObleFen.GameData.SQLSkill
{
    public enum SKILLTYPE
    {
        None = 0,
        AtBoWithUnit = 1,
        DaReWithUnit = 2,
        AddAtkWithUnit = 3,
        AddDefWithUnit = 4,
        AddAtkWithMerc = 5,
        AddDefWithMerc = 6,
        EnhOccupiedRes = 7,
    }
}
