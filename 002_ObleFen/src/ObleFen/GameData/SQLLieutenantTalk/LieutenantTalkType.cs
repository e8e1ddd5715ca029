/*
 * Occasions for a lieutenant talk numbered 0 to 14, plus extra names that share those values.
 */
namespace ObleFen.GameData.SQLLieutenantTalk
{
    public enum LieutenantTalkType
    {
        None = 0,
        Impression = 1, 
        CreatInterval = 2,
        Festival = 3,
        Birthday = 4,
        Tutorials = 5,
        Lieutenant = 6,
        BattleReport = 7,
        MissionFinish = 8,
        Profile = 9,
        OthersProfile = 10,
        Choose = 11,
        Login = 12,
        Logout = 13,
        CreateSelect = 14,
        // Other names the talk window and its callers use for the types above.
        Null = None, STEP_INDEX = Tutorials, TriggerSubmarine = Tutorials, TriggerEnd = Logout,
        /// <summary>
        /// Each alias has the same value as its target, so a test on either name matches both, a
        /// switch cannot list both as separate cases, and ToString may print either name.
        /// </summary>
        GAMEPLAY_SUPPLY = Lieutenant, GAMEPLAY_AIRFORCE_OR_ARMY_ENHANCE = Lieutenant,
        STAGEQUESTION_2_PAGE = Lieutenant, TalkManage = Lieutenant, QuestComplete = MissionFinish,
        QuestAchievement = MissionFinish, kProfileUpDate = Profile, SubmarineOtherIntroduce = OthersProfile,
        Standby = CreateSelect,
    }
}
