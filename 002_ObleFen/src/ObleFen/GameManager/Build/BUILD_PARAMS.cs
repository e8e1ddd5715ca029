namespace ObleFen.GameManager.Build
{
    /// <summary>
    /// Explicit values 0 to 11 with no gaps. qstarttime and qtime are int Unix time stamps.
    /// </summary>
    internal enum BUILDPARAMS
    {
        /// <summary>
        /// {int}領域ledderID
        /// </summary>
        id = 0,
        /// <summary>
        /// {int}領域建築TemplateID
        /// </summary>
        tid = 1,
        /// <summary>
        /// {int}領域建築Type
        /// </summary>
        type = 2,
        /// <summary>
        /// {int}領域建築Level
        /// </summary>
        level = 3,
        /// <summary>
        /// {int}棋盤X
        /// </summary>
        tilex = 4,
        /// <summary>
        /// {int}棋盤Y
        /// </summary>
        tiley = 5,
        /// <summary>
        /// {int}來源行為
        /// </summary>
        fromaction = 6,
        /// <summary>
        /// {int}目前工作隊列所在的行為編號0~3
        /// </summary>
        qaction = 7,
        /// <summary>
        /// {int unix time stamp}來源時間
        /// </summary>
        qstarttime = 8,
        /// <summary>
        /// {int unix time stamp}預計時間
        /// </summary>
        qtime = 9,
        /// <summary>
        /// {int}領域建築執行工作的Level
        /// </summary>
        qlevel = 10,
        /// <summary>
        /// {int}領域建築執行工作的
        /// </summary>
        index = 11
    }

    /// <summary>
    /// 建築隊列工作類型
    /// </summary>
    public enum ELOPATOWNGRIDACTIVE
    {
        /// <summary>
        /// Negative values are sentinels. LevelUp = 0 is the default, and LevelUp through Cancel
        /// cover 0 to 3.
        /// </summary>
        Display = -2,
        NoActive = -1,
        LevelUp = 0,
        Create = 1,
        Destroy = 2,
        Cancel = 3,
        Destroyed = 4,
        // Other names the town windows use for these queue actions.
        NA = NoActive, ESTABLISH = NoActive, BLANK = NoActive, CONFIRM_LEVELUP = NoActive,
        UP = LevelUp, UPDATE = LevelUp, QACTION_UPDATEWAIT = LevelUp, CONSTRUCTION = LevelUp,
        BUILD_INTERIM = Create, CREATE = Create, QACTION_SUDOWAIT = Create, CONFIRM = Create,
        DESTROY = Destroy, QACTION_DESTROYWAIT = Destroy,
        CANCEL = Cancel, FAIL_QETC = Cancel, CONFIRM_BF = Cancel,
        QACTION_COMPLETE_DESTROYWAIT = Display,   // a plot's preview before its build is confirmed (BuildingUnit.clearData drops it)
        INFINITE_BUILDWAIT = Display, CONFIRM_MANUAL = Display
    }
}
