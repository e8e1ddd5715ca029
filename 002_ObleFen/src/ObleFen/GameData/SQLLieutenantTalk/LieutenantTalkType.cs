namespace ObleFen.GameData.SQLLieutenantTalk
{
    /// <summary>
    /// Explicit values 1 to 14, with None = 0 as the default.
    /// </summary>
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
    }
}
