namespace ObleFen.Common.WORLDMAP_DEFINE
{
    /// <summary>
    /// Script names appended to the POST host domain, the same way as the ranking endpoints. Every
    /// entry is a bare file name ending in "_.php", with no host or path, so the caller supplies
    /// the domain. Renaming one changes the request path, and the server must have a file of
    /// exactly that name.
    /// </summary>
    public static class WorldMapPostDomain // in POST host DOMAIN
    {
        /// <summary>
        /// 世界地图数据
        /// </summary>
        public const string WORLDMAPDATAGETSERVICE          =   "worldmapdataget_.php";

        /// <summary>
        /// 攻击队列添加
        /// </summary>
        public const string ATKQUEUEADDSERVICE              =   "atkqueueadd_.php";

        /// <summary>
        /// 取消攻击队列
        /// </summary>
        public const string ATKQUEUECANCELSERVICE           =   "atkqueuecancel_.php";

        /// <summary>
        /// 攻击队列自动清除
        /// </summary>
        public const string ATKQUEUECHKAUTOSERVICE          =   "atkqueuechkauto_.php";

        /// <summary>
        /// 攻击队列回归清除
        /// </summary>
        public const string ATKQUEUECHKBACKSERVICE          =   "atkqueuechkback_.php";

        /// <summary>
        /// 攻击队列手动清除
        /// </summary>
        public const string ATKQUEUECHKMANUSERVICE          =   "atkqueuechkmanu_.php";

        /// <summary>
        /// 攻击加速
        /// </summary>
        public const string ATKQUEUESPEEDUPSERVICE          =   "atkqueuespeedup_.php";

        /// <summary>
        /// 选国添加
        /// </summary>
        public const string COUNTRYSELECTSERVICE            =   "countryselect_.php";

        /// <summary>
        /// 驻防领土选择
        /// </summary>
        public const string GARRISONSELECTSERVICE           =   "garrisonselect_.php";

        /// <summary>
        /// 自动刷新
        /// </summary>
        public const string REFRESHWORLDSERVICE             =   "refreshworld_.php";

        /// <summary>
        /// 读取敌驻防
        /// </summary>
        public const string GETENEMYGARRISONSERVICE         =   "getenemygarrison_.php";

        /// <summary>
        /// 读取己驻防
        /// </summary>
        public const string GETSELFGARRISONSERVICE          =   "getselfgarrison_.php";

        /// <summary>
        /// 世界广播
        /// </summary>
        public const string WORLDBRODCASTSERVICE            =   "worldbroadcast_.php";

        /// <summary>
        /// 世界-郡所{POST CANCEL PERSON LIST}
        /// </summary>
        public const string WORLDSTIGMATAINFORMATIONGET     =   "getStigmataInformation_.php";

        /// <summary>
        /// 世界-同国郡所{POST CANCEL PERSON LIST}
        /// </summary>
        public const string WORLDSAMECOUNTRYSTIGMATA        =   "getSameCountryStigmata_.php";

        /// <summary>
        /// 情报更新
        /// </summary>
        public const string WORLDCURRENTCLICKREFRESH        =   "refreshworldcurrentclick_.php";

        /// <summary>
        /// 世界地图情报
        /// </summary>
        public const string WORLDMAPALLSTATUS               =   "refreshallmapstatus_.php";

        /// <summary>
        /// 霸权选图资源更新
        /// </summary>
        public const string UPDATERESOURCE                  =   "updateResource_.php";
    }

    /// <summary>
    /// Form field names sent with the world-map requests. They are plain lowercase keys, so the
    /// receiving side has to match them exactly. MERCIDFORMAT is a composite format string rather
    /// than a key: string.Format(MERCIDFORMAT, 2) gives "mercid2", so one field is built per
    /// mercenary index, with MERCCOUNT sent alongside. WORLDMAPID's value is "worldid", not
    /// "worldmapid".
    /// </summary>
    public static class WorldMapPostKey
    {
        /// <summary>
        /// 抓下時間
        /// </summary>
        public const string UPDATETIME              =   "updatetime";

        /// <summary>
        /// 队列类型{ATK.DEF}
        /// </summary>
        public const string QUEUETYPE               =   "queuetype";

        /// <summary>
        /// 攻击队列ID
        /// </summary>
        public const string ATKQUEID                =   "atkqueid";

        /// <summary>
        /// mapid
        /// </summary>
        public const string MAPID                   =   "mapid";

        /// <summary>
        /// time
        /// </summary>
        public const string TIME                    =   "time";

        /// <summary>
        /// mercid
        /// </summary>
        public const string MERCIDFORMAT            =   "mercid{0}";

        /// <summary>
        /// merccount
        /// </summary>
        public const string MERCCOUNT               =   "merccount";

        /// <summary>
        /// worldid
        /// </summary>
        public const string WORLDMAPID              =   "worldid";

        /// <summary>
        /// countryparams
        /// </summary>
        public const string COUNTRYPARAMS           =   "countryparams";

        /// <summary>
        /// countrytype
        /// </summary>
        public const string COUNTRYTYPE             =   "countrytype";
        /// <summary>
        /// worldtargetparams
        /// </summary>
        public const string WORLDTARGETPARAMS       =   "worldtargetparams";
    }
}
