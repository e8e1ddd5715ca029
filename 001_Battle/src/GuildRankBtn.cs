/*
 * Fills one row of the guild leaderboard from a Rank.GuildRankUnit and opens that guild's detail
 * window when the row is clicked. Setting opeartorGuildUnit stores the unit and rebuilds the
 * labels in setupDetail. A null unit clears every label and destroys the row. Setting
 * opeartorDragPanel lets the row drag its scroll panel.
 */
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;

// 排行榜 指定工會按鈕
[AddComponentMenu("")]
public class GuildRankBtn : MonoBehaviour {

    #region 面板值

    public UILabel Rank;
    public UILabel GuildName;
    public UILabel PresidentName;
    public UILabel VicePresidentName;
    public UILabel Level;
    public UILabel Member;
    public UILabel Prestige;

    #endregion

    #region 資料

    /// <summary>
    /// Row data; every assignment through opeartorGuildUnit re-runs setupDetail, so this field and
    /// the labels stay in step.
    /// </summary>
    private Rank.GuildRankUnit m_OpeartorGuildUnit;
    private UIDragPanelContents m_OpeartorDragContents;

    #endregion

    #region 工會 Linker 面板值設定

    /// <summary>
    /// Gets or sets the operator famille unit.
    /// </summary>
    /// <value>The operator famille unit.</value>
    public Rank.GuildRankUnit opeartorGuildUnit
    {
        get { return m_OpeartorGuildUnit; }
        set
        {
            m_OpeartorGuildUnit = value;
            setupDetail();
        }
    }

    /// <summary>
    /// Gets or sets the opeartor drag panel.
    /// </summary>
    /// <value>The opeartor drag panel.</value>
    public UIDraggablePanel opeartorDragPanel
    {
        // Returns null until a drag panel has been assigned once, because the UIDragPanelContents
        // component is only created in the setter.
        get { return m_OpeartorDragContents == null ? null : m_OpeartorDragContents.draggablePanel; }
        set
        {
            if (m_OpeartorDragContents == null)
            {
                // The drag component is added lazily on the first assignment and reused after
                // that, so assigning again never stacks components.
                m_OpeartorDragContents = gameObject.AddComponent<UIDragPanelContents>();
            }

            m_OpeartorDragContents.draggablePanel = value;
        }
    }

    #endregion

    #region Start 初始

    /// <summary>
    /// 初始
    /// </summary>
    private void OnEnabel()
    {
        setupDetail();
    }

    #endregion

    #region 設定
    private UIEventListener m_RecordEventListener;

    /// <summary>
    /// 面板值設定
    /// </summary>
    private void setupDetail()
    {
        // A null unit means the row is being retired: labels are blanked, then both the row object
        // and its click listener are destroyed.
        if (m_OpeartorGuildUnit == null)
        {
            name = string.Empty;

            Rank.text = string.Empty;
            GuildName.text = string.Empty;
            PresidentName.text = string.Empty;
            VicePresidentName.text = string.Empty;
            Level.text = string.Empty;
            Member.text = string.Empty;
            Prestige.text = string.Empty;

            Unity3DTools.DestroyGameObject(gameObject);
            Unity3DTools.DestroyMonoBehaviour(m_RecordEventListener);

            return;
        }

        //=============================

        name = string.Format("{0:D10}", m_OpeartorGuildUnit.uRankID);

        Rank.text = m_OpeartorGuildUnit.uRankID.ToString();
        GuildName.text = m_OpeartorGuildUnit.pName;
        // When the label reports isHideLast, a tooltip is attached that holds the full guild name,
        // sized and placed over the label's box.
        if (GuildName.isHideLast)
        {
            Vector3 _labelBoxSize = CommonTooltip.GetLabelTipBoxSize(GuildName);
            Vector3 _labelBoxPos = CommonTooltip.GetLabelTipBoxPos(GuildName);
            CommonTooltip.CreateTipWithBoxPosSize(GuildName.gameObject, m_OpeartorGuildUnit.pName, false, _labelBoxSize, _labelBoxPos);
        }
        PresidentName.text = m_OpeartorGuildUnit.pPresident;
        if (PresidentName.isHideLast)
        {
            Vector3 _labelBoxSize = CommonTooltip.GetLabelTipBoxSize(PresidentName);
            Vector3 _labelBoxPos = CommonTooltip.GetLabelTipBoxPos(PresidentName);
            CommonTooltip.CreateTipWithBoxPosSize(PresidentName.gameObject, m_OpeartorGuildUnit.pPresident, false, _labelBoxSize, _labelBoxPos);
        }
        // The vice-president column is always left blank here, whatever the unit holds.
        VicePresidentName.text = string.Empty;
        Level.text = m_OpeartorGuildUnit.uGuildLv.ToString();
        Member.text = m_OpeartorGuildUnit.uMemberCount.ToString();
        Prestige.text = m_OpeartorGuildUnit.uPrestige.ToString();
        // The listener is created only once, and onClick is assigned rather than added to, so
        // setting the unit again never makes a click fire twice.
        if (m_RecordEventListener == null)
            m_RecordEventListener = gameObject.AddComponent<UIEventListener>();
        m_RecordEventListener.onClick = onButtonClick;
    }

    /// <summary>
    /// 開啟工會詳細
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onButtonClick(GameObject receivedActive)
    {
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, "Rank", typeof(Ranking_GuildDetail).Name,
        (GameObject openedWND) =>
        {
            // The callback runs after the window loads. It reads m_OpeartorGuildUnit at that
            // point, not at click time. Setting mainType to None resets every tab highlight in
            // RankWND and hides its paging buttons before the detail gets the unit.
            var _WND = RankWND.self;
            _WND.mainType = Ranking_Frame.MAINTYPE.None;
            var _Detail = openedWND.GetComponent<Ranking_GuildDetail>();
            _Detail.opeartorGuildUnit = m_OpeartorGuildUnit;
        });
    }
    #endregion

}
