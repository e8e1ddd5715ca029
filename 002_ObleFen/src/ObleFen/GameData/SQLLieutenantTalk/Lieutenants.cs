/*
 * Four lieutenants by number, with None at 0.
 */
namespace ObleFen.GameData.SQLLieutenantTalk
{
    public enum Lieutenants
    {
        None = 0,
        Celia = 1,
        Jessica = 2,
        Gerald = 3,
        Cervantes = 4,
    }
}
