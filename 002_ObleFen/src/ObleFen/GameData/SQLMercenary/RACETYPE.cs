/*
 * Races stored in one byte: None at 0, then five races 1 to 5.
 */
namespace ObleFen.GameData.SQLMercenary
{
    public enum RACETYPE : byte
    {
        None = 0,
        SAINT = 1,
        BEAST = 2,
        NIGHT = 3,
        DEVIL = 4,
        HUMAN = 5
    }
}
