namespace ObleFen.GameData.SQLLieutenantTalk
{
    /// <summary>
    /// 副官對話條件式類型
    /// </summary>
    public enum LieutenantConditionType : byte
    {
        /// <summary>
        /// Underlying type is byte, so codes must stay within 0 to 255. An unset value reads as
        /// None.
        /// </summary>
        None = 0,
        /// <summary>
        /// 使用者等级
        /// </summary>
        UserLevel = 1,
        /// <summary>
        /// 官员比例
        /// </summary>
        WorkPeople = 2,
        /// <summary>
        /// 远征实力
        /// </summary>
        Crusades = 3,
        /// <summary>
        /// 声望
        /// </summary>
        UserPrestige = 4,
        /// <summary>
        /// 生日
        /// </summary>
        UserBirthDay = 5,
        /// <summary>
        /// 使用者创建
        /// </summary>
        UserCreate = 6,
        /// <summary>
        /// 节日
        /// </summary>
        Festival = 7,
        /// <summary>
        /// 战胜次数
        /// </summary>
        BattleWins = 8,
        /// <summary>
        /// 战败次数
        /// </summary>
        BattleLoses = 9,
        /// <summary>
        /// 停留时间
        /// </summary>
        Interval = 10,
        /// <summary>
        /// 好感度
        /// </summary>
        Impression = 11,
        /// <summary>
        /// 目标場景
        /// </summary>
        TargetScenes = 12,
        /// <summary>
        /// 目標進度
        /// </summary>
        TutorialsSteps = 13
    }
}
