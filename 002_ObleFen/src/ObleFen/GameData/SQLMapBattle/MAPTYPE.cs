/*
 * Map kinds; Battle is another name for NORMAL, both 1.
 */
namespace ObleFen.GameData.SQLMapBattle
{
    public enum MAPTYPE
    { 
        NONE = 0,
        NORMAL = 1,
        Battle = NORMAL
    }
}
