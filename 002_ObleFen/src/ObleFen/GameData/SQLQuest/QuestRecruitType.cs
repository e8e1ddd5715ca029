/*
 * Recruit kinds stored in one byte: All at 0, then 1 to 5.
 */
namespace ObleFen.GameData.SQLQuest
{
    public enum QuestRecruitType : byte
    {
        All = 0,
        GoldEx = 1,
        Gold = 2,
        Crystal = 3,
        Reward = 4,
        VIP = 5
    }
}
