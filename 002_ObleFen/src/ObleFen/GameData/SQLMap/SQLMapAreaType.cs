namespace ObleFen.GameData.SQLMap
{
    /// <summary>
    /// Values 1 to 8 are contiguous, then jump to 101 and 102. The numbers are explicit, so
    /// inserting members does not shift the existing ones.
    /// </summary>
    public enum AreaType
    {
        Empty = 0,
        /// <summary>
        /// 平原盗贼群
        /// </summary>
        PlainThieves = 1,
        /// <summary>
        /// 森林的盗贼
        /// </summary>
        ForestBandit = 2,
        /// <summary>
        /// 夜晚的走私集团
        /// </summary>
        NightSmugglingGroup = 3,
        /// <summary>
        /// 莎陈荒野
        /// </summary>
        ShachenWilderness  = 4,
        /// <summary>
        /// 惨朽的城主
        /// </summary>
        ScarletFortress = 5,
        /// <summary>
        /// 忘却的猎場
        /// </summary>
        ForgottenHunting = 6,
        /// <summary>
        /// 暗黑的祭壇
        /// </summary>
        DarkAltar = 7,
        /// <summary>
        /// 遺失的战场残痕
        /// </summary>
        AncientBattlefieldRelics = 8,
        /// <summary>
        /// 埋葬的龍之峽谷I
        /// </summary>
        BurialDragonCanyonI = 101,
        /// <summary>
        /// 埋葬的龍之峽谷II
        /// </summary>
        BurialDragonCanyonII = 102,
        /// <summary>
        /// 世界地圖戰場 (world map battles, and maps without data)
        /// </summary>
        BattleArea = 9,
        // Other names the battle code uses: no area, so no backdrop.
        NONE = Empty, beginner = Empty, TownArea = Empty,
    }

    /// <summary>
    /// Explicit values. None = 0 is the default.
    /// </summary>
    public enum BattleMapType
    {
        None = 0, 
        Legion = 1,
        Strike = 2,
    }
}
