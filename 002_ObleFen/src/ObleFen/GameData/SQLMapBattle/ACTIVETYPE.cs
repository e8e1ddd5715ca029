/*
 * Two activity states; Disable is another name for NONE, both 0.
 */
namespace ObleFen.GameData.SQLMapBattle
{
    public enum ACTIVETYPE
    {
        NONE = 0,
        FLAT = 1,
        Disable = NONE
    }
}
