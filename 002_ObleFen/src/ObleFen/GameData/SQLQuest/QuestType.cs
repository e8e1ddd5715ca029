/*
 * Quest categories: None at 0, then four kinds numbered 1 to 4.
 */
namespace ObleFen.GameData.SQLQuest
{
    public enum QuestType
    {
        None = 0,
        GrowUp = 1,
        Main = 2,
        EveryDays = 3,
        Mercenaries = 4
    }
}
