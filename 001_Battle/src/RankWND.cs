/*
 * Runs the leaderboard window: the exit button, board-type buttons, the tab highlight and the
 * paging buttons. Each board button sets mainType. The setter records the last real board, shows
 * paging only for the two world-battle boards, and calls SetupRank. SetupRank scales the matching
 * tab marker and passes the type to Ranking_Frame. The next and previous buttons call whatever
 * page actions the current board has placed in m_NextPageFunc and m_FrontPageFunc.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

/// <summary>
/// 排行類別。
/// </summary>
[AddComponentMenu("")]
public class RankWND : MonoBehaviour {

    #region 聲明 vriable

    /// <summary>
    /// 按鈕 離開選單
    /// </summary>
    public UIEventListener EixtButton;
    /// <summary>
    /// 按鈕 勢力排行榜
    /// </summary>
    public UIEventListener ForceButton;
    /// <summary>
    /// 按鈕 傭兵排行榜
    /// </summary>
    public UIEventListener MercenaryButton;
    /// <summary>
    /// 按鈕 工會排行榜
    /// </summary>
    public UIEventListener GuildButton;

    /// <summary>
    /// 世界戰
    /// </summary>
    public UIEventListener WorldBattle_Day;
    /// <summary>
    /// 月排行榜
    /// </summary>
    public UIEventListener WorldBattle_Month;
    /// <summary>
    /// 國籍排行榜
    /// </summary>
    public UIEventListener WorldBattle_Country;

    /// <summary>
    /// Tween
    /// </summary>
    public GameObject[] m_Tween = new GameObject[3];

    /// <summary>
    /// 類型
    /// </summary>
    private GameObject Rank;

    /// <summary>
    /// Paging controls are visible only for WorldBattle_Day and WorldBattle_Month; the mainType
    /// setter toggles them.
    /// </summary>
    public UIEventListener m_NextButton;
    public UIEventListener m_FrontButton;
    /// <summary>
    /// Filled by the board being shown and called by the paging buttons; leaving a paged board
    /// resets them to null.
    /// </summary>
    public System.Action m_NextPageFunc;
    public System.Action m_FrontPageFunc;

    #endregion

    private Ranking_Frame.MAINTYPE m_MainType       = Ranking_Frame.MAINTYPE.Force;

    #region 排行榜 設定

    /// <summary>
    /// 排行類型
    /// </summary>
    /// <value>The type of the main.</value>
    public Ranking_Frame.MAINTYPE mainType
    {
        get { return m_MainType; }
        set
        {
            // Values outside the enum are ignored entirely, leaving the current board, buttons and
            // highlight unchanged.
            if (!System.Enum.IsDefined(typeof(Ranking_Frame.MAINTYPE), value)) return;
            // None and re-selecting the same board are not recorded as the last page, so GameRank
            // keeps the most recent real board that was switched to.
            if (value != Ranking_Frame.MAINTYPE.None && value != m_MainType) GameRank.g_RecordLastRankPage = value;
            m_MainType = value;
		
            if (m_MainType != Ranking_Frame.MAINTYPE.WorldBattle_Day && m_MainType != Ranking_Frame.MAINTYPE.WorldBattle_Month)
            {
                Unity3DTools.SetGameObjectActive(m_NextButton, false);
                Unity3DTools.SetGameObjectActive(m_FrontButton, false);
                // Page actions are cleared together with the hidden buttons, so a previous board's
                // paging cannot fire later.
                m_NextPageFunc = null;
                m_FrontPageFunc = null;
            }
            else
            {
                Unity3DTools.SetGameObjectActive(m_NextButton, true);
                Unity3DTools.SetGameObjectActive(m_FrontButton, true);
            }
            // Runs even when the value did not change, so selecting the same board again still
            // refreshes Ranking_Frame.
            SetupRank();
        }
    }

    #endregion

    #region 單例

    // 驗試單例
    [HideInInspector]
    private static RankWND g_Self = null;
    public static RankWND self { get { return g_Self; } }

    #endregion

    #region 監聽寫入區

    /// <summary>
    /// 初始
    /// </summary>
    private void Awake()
    {
        // 單例初始
        Unity3DTools.DestroyGameObject(g_Self);
        // Any earlier window's object is destroyed first, so self always refers to the newest
        // instance.
        g_Self = this;
    }

    #endregion

    #region 設定監聽
    /// <summary>
    /// Must run before the buttons respond, because every listener is assigned here.
    /// </summary>
    public void SetupListener()
    {
        EixtButton.onClick = delegate(GameObject go)
        {
            StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, BaseFlow.BackToLastScenes));
        };
        ForceButton.onClick = delegate(GameObject Force)
        {
            mainType = Ranking_Frame.MAINTYPE.Force;
        };
        MercenaryButton.onClick = delegate(GameObject Mercenary)
        {
            mainType = Ranking_Frame.MAINTYPE.Mercenary;
        };
        GuildButton.onClick = delegate(GameObject Guild)
        {
            mainType = Ranking_Frame.MAINTYPE.Guild;
        };
        WorldBattle_Day.onClick = delegate(GameObject go)
        {
            mainType = Ranking_Frame.MAINTYPE.WorldBattle_Day;
        };
        WorldBattle_Month.onClick = delegate(GameObject go)
        {
            mainType = Ranking_Frame.MAINTYPE.WorldBattle_Month;
        };
        WorldBattle_Country.onClick = delegate(GameObject go)
        {
            mainType = Ranking_Frame.MAINTYPE.WorldBattle_Country;
        };

        m_NextButton.onClick = NextButtonClick;
        m_FrontButton.onClick = FrontButtonClick;
    }

    private void NextButtonClick(GameObject receivedActive)
    {
        // Does nothing until the current board sets a page action.
        if (m_NextPageFunc != null) m_NextPageFunc();
    }

    private void FrontButtonClick(GameObject receivedActive)
    {
        if (m_FrontPageFunc != null) m_FrontPageFunc();
    }

    #endregion

    #region 設定排行榜類型

    /// <summary>
    /// 設定排行榜類型
    /// </summary>
    private void SetupRank()
    {
        for (int _index = 0; _index < m_Tween.Length; _index++)
        {
            // Tab i is scaled up when i+1 equals the type's numeric value, so a type of value 2
            // enlarges m_Tween[1] to (2,2,1). A value of 0 or above the array length leaves every
            // tab at normal size.
            m_Tween[_index].transform.localScale = _index+1 == (byte)mainType ? new Vector3(2, 2, 1) : Vector3.one;
        }
        // Ranking_Frame.self must exist by now, since the chosen type is passed to it with no null
        // check.
        Ranking_Frame.self.rankingSelect = m_MainType;
    }

    #endregion
}
