/*
 * Build outcomes numbered 1 to 3, so the default 0 is unnamed.
 */
namespace ObleFen.GameData.SQLMapUnit
{
    public enum BUILDSTATUS
    {
        Create = 1,
        LevelUp = 2,
        Destroy = 3
    }
}
