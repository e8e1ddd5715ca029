namespace ObleFen.Common.RANK_DEFINE
{
    /// <summary>
    /// Script names appended to the POST host domain. Each name ends with an underscore before
    /// .php, and the string is used exactly as written.
    /// </summary>
    public static class RankPostDomain // in POST host DOMAIN
    {
        /// <summary>
        /// 公會
        /// </summary>
        public const string GUILDRANKGETSERVICE     =   "guildrankget_.php";

        /// <summary>
        /// 傭兵
        /// </summary>
        public const string MERCRANKGETSERVICE      =   "mercrankget_.php";

        /// <summary>
        /// 使用者
        /// </summary>
        public const string USERRANKGETSERVICE      =   "userrankget_.php";
        
        /// <summary>
        /// 戰鬥日排名
        /// </summary>
        public const string WORLDBATTLEDAY          =   "worldbattle_rank_day_.php";

        /// <summary>
        /// 戰鬥月排名
        /// </summary>

        public const string WORLDBATTLEMONTH        =   "worldbattle_rank_month_.php";

        /// <summary>
        /// 國家戰鬥亂序
        /// </summary>
        public const string WORLDBATTLECOUNTRY      =   "worldbattle_rank_country_.php";
    }
}
