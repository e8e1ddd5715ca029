/*
 * Wild map tile kinds numbered 1 to 5; 0 has no name.
 */
namespace ObleFen.GameData.SQLWildMap
{
    public enum WildMapType
    {
        empty = 1,
        food = 2,
        water = 3,
        wood = 4,
        material = 5,
    }
}
