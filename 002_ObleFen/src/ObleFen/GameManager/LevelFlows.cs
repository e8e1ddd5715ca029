namespace ObleFen.GameManager
{
    /// <summary>
    /// 主遊戲物件切換主景的型別
    /// </summary>
    public enum LevelFlows
    {
        /// <summary>
        /// -1 means no scene. MainAwake = 0 is the default value.
        /// </summary>
        NoneScene = -1,
        /// <summary>
        /// 8 and 11 are never assigned, so the numbers have gaps and should not be treated as a
        /// dense range.
        /// </summary>
        MainAwake = 0,
        /// <summary>
        /// 主要城鎮
        /// </summary>
        MainTown = 1,
        /// <summary>
        /// 主要傭兵
        /// </summary>
        MainMercenary = 2,
        /// <summary>
        /// 主要地區
        /// </summary>
        MainMap = 3,
        /// <summary>
        /// 主要軍力
        /// </summary>
        MainArmy = 4,
        /// <summary>
        /// 主要商城
        /// </summary>
        MainStore = 5,
        /// <summary>
        /// 主要包包 對應到商城背包
        /// </summary>
        MainPack = 6,
        /// <summary>
        /// 主要公會訊息
        /// </summary>
        MainGuild = 7,
        /// <summary>
        /// 主角資訊
        /// </summary>
        MainProfile = 9,
        /// <summary>
        /// 排行榜主景
        /// </summary>
        MainRank = 10,
        /// <summary>
        /// 副官溝通
        /// </summary>
        MainLieutenant = 12,
        /// <summary>
        /// 酒館
        /// </summary>
        MainBar = 13,
        MainCreate = 14,
        /// <summary>
        /// 主線任務
        /// </summary>
        MainStart = 15,
        /// <summary>
        /// 任務訊息
        /// </summary>
        MainQuest = 16,
        /// <summary>
        /// 戰報
        /// </summary>
        MainReport = 17,
        /// <summary>
        /// 信件
        /// </summary>
        MainMail = 18,
        /// <summary>
        /// 世界地圖
        /// </summary>
        MainWorldBattle = 19,
        /// <summary>
        /// 送取品
        /// </summary>
        MainPost = 20,
        /// <summary>
        /// 聯絡人
        /// </summary>
        MainFriend = 21,
        /// <summary>
        /// 戰鬥 (the battle scene the BattleManager is loaded into)
        /// </summary>
        MainBattle = 22
    }
}
