namespace ObleFen.GameManager.Chat
{
    /// <summary>
    /// 聊天類型
    /// </summary>
    public enum CHANNELFLAG
    {
        /// <summary>
        /// 無聊天類型
        /// </summary>
        NONE = 0,
        /// <summary>
        /// 世界聊天
        /// </summary>
        WORLD = 1,
        /// <summary>
        /// 公會聊天
        /// </summary>
        GUILD = 2,
        /// <summary>
        /// 種族聊天
        /// </summary>
        RACE = 3,
        // Other names the chat windows use.
        NULL = NONE, ALLIANCE = GUILD, ROOM = RACE
    }
}
