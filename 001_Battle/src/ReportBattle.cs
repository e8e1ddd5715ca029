/*
 * Shows one battle report in a window and lets the player step through a static queue of reports.
 * AddReportList appends reports, and OpenReportBattleWnd creates the window. Once the window is
 * loaded, OnReportBattleLoadFinish points the static cursor at the first report and assigns it to
 * battleReportUnit. That setter fills the header, the resource labels and five player and five
 * enemy mercenary slots, then loads a BattleInfo prefab and clones it into the draggable grid once
 * per round and once per record detail. The queue and cursor are static, so they outlive a single
 * window; DestroyFunction empties them.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameManager.Report;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using System;

[AddComponentMenu(null)]
public class ReportBattle : UIBase<ReportBattle>
{

    #region member field

    /// <summary>
    /// Static so that AddReportList can queue reports before any window exists; DestroyFunction
    /// clears it, so closing the window drops every queued report.
    /// </summary>
    private static LinkedList<BattleReportUnit> m_CurrentReportList = new LinkedList<BattleReportUnit>();
    /// <summary>
    /// Cursor to the report on screen. OnReportBattleLoadFinish sets it to First, and the next
    /// button advances it, wrapping from Last back to First.
    /// </summary>
    private static LinkedListNode<BattleReportUnit> m_CurrentBattleReport = null;

    /// <summary>
    /// Rows cloned for the report on screen, kept so CleanUpBattleInfo can destroy them before the
    /// next report's rows are built.
    /// </summary>
    private List<BattleInfo> m_CurrentBattleInfoList = new List<BattleInfo>();

    public UIEventListener   ExitBtn;
    public UILabel        reportTitle;
    public UISprite       battleResult;
    public UILabel        foodLabel;
    public UILabel        waterLabel;
    public UILabel        woodLabel;
    public UILabel        materialLabel;
    public UILabel        crystalLabel;

    public UILabel mercenaryBattleTitleLabel;
    public UILabel enemyBattleTitleLabel;
    public UILabel battleDetailLabel;
    public UILabel mercenaryNameLabel;
    public UILabel mercenaryHpLabel;
    public UILabel mercenaryArmyLabel;
    public UILabel mercenaryExpLabel;
    public UILabel mercenaryLevelLabel;

    public UILabel enemyDetailLabel;
    public UILabel enemyArmyDetailLabel;
    
    /// <summary>
    /// Layer used when loading the BattleInfo prefab. OnReportBattleLoadFinish switches it to
    /// BottomMost when the window comes from OpenReportBattleWnd.
    /// </summary>
    private ObleFen.GameManager.GLoader.TargetLayer m_CurrentLayer = TargetLayer.TopMost;

    /// <summary>
    /// Run after the window closes. It is set only in OnReportBattleLoadFinish, so a window opened
    /// from a list row leaves it null.
    /// </summary>
    private System.Action m_BackFunction;
    public GameObject m_NextBtn;    

    [HideInInspector]
    private BattleReportUnit m_BattleReportUnit;

    public UIDraggablePanel m_DragPanel;

    /// <summary>
    /// Filled slot by slot from userMercInfo1 to userMercInfo5 of the report; the enemy array below
    /// maps the same way to enemyMercInfo1 to enemyMercInfo5.
    /// </summary>
    public UserMercInfo[] userMercInfo = new UserMercInfo[5];

    public EnemyMercInfo[] enemyMercInfo = new EnemyMercInfo[5];
    #endregion

    /// <summary>
    /// The queue and cursor are static, so they are reset here as well as the instance's row list.
    /// </summary>
    protected override void DestroyFunction()
    {
        base.DestroyFunction();

        m_CurrentReportList.Clear();
        m_CurrentBattleReport = null;
        m_CurrentBattleInfoList.Clear();
    }

    #region Property
    public BattleReportUnit battleReportUnit
    {
        get { return m_BattleReportUnit; }
        // Each of the four steps returns early on null, so assigning null leaves the previous
        // report's content on screen.
        set
        {
            m_BattleReportUnit = value;
            SetReport();
            SetUserMercInfo();
            SetEnemyMercInfo();
            SetBattleInfo();
        }
    }
    #endregion

    void Start()
    {
        SetListener();    
    }

    private void SetListener()
    {
        ExitBtn.onClick = delegate(GameObject x)
        {
            // The handler removes itself before the closing sound starts, so clicks made while the
            // sound plays cannot start a second close.
            ExitBtn.onClick = null;
            StartCoroutine(DownLoadManage.CloseUISoundEffect(ExitBtn.gameObject, onExitButtonClick));
        };

        UIEventListener.Get(m_NextBtn).onClick = delegate(GameObject x)
        {
            // With an empty queue, for example a window opened from a list row, the next button
            // does nothing.
            if (m_CurrentReportList.Count <= 0)
                return;

            // With reports A, B and C and the cursor on C, the next click shows A. With a single
            // report, the cursor stays put and the same report is redrawn.
            m_CurrentBattleReport = m_CurrentBattleReport == m_CurrentReportList.Last ? m_CurrentReportList.First : m_CurrentBattleReport.Next;
            battleReportUnit = m_CurrentBattleReport.Value;
        };
    }

    /// <summary>
    /// Re-shows ReportWND and the frame's main control that were hidden when a report was opened,
    /// then runs the back function if one was given.
    /// </summary>
    private void onExitButtonClick()
    {
        Unity3DTools.DestroyGameObject(gameObject);
        Unity3DTools.SetGameObjectActive(ReportWND.self, true);
        if (Report_Frame.self != null)
            Unity3DTools.SetGameObjectActive(Report_Frame.self.mainControll, true);
        
        if(m_BackFunction != null)
            m_BackFunction();
    }

    private void SetUserMercInfo()
    {
        if (m_BattleReportUnit == null)
            return;


        // Header captions come from the string table; an ID with no entry gives an empty label
        // rather than an error.
        _STRINGDATA_ tText = _STRINGDATA_.GetData(15021);
        mercenaryBattleTitleLabel.text = tText == null ? string.Empty : tText.pString;
        tText = _STRINGDATA_.GetData(15022);
        mercenaryNameLabel.text = tText == null ? string.Empty : tText.pString;
        tText = _STRINGDATA_.GetData(15023);
        mercenaryHpLabel.text = tText == null ? string.Empty : tText.pString;
        tText = _STRINGDATA_.GetData(15025);
        mercenaryArmyLabel.text = tText == null ? string.Empty : tText.pString;
        tText = _STRINGDATA_.GetData(15026);
        mercenaryExpLabel.text = tText == null ? string.Empty : tText.pString;
        tText = _STRINGDATA_.GetData(15027);
        mercenaryLevelLabel.text = tText == null ? string.Empty : tText.pString;

        // A slot is shown when its line is complete and hidden otherwise, so stepping between
        // reports updates which slots are visible.
        if (m_BattleReportUnit.userMercInfo1.Count == 8)
        {
            // A player line counts as complete only with exactly 8 entries. A list of 7 entries
            // hides slot 0, and its old mercInfoList is left in place.
            NGUITools.SetActive(userMercInfo[0].gameObject, true);
            userMercInfo[0].mercInfoList = m_BattleReportUnit.userMercInfo1;
        }
        else
            NGUITools.SetActive(userMercInfo[0].gameObject, false);

        if (m_BattleReportUnit.userMercInfo2.Count == 8)
        {
            NGUITools.SetActive(userMercInfo[1].gameObject, true);
            userMercInfo[1].mercInfoList = m_BattleReportUnit.userMercInfo2;
        }
        else
            NGUITools.SetActive(userMercInfo[1].gameObject, false);

        if (m_BattleReportUnit.userMercInfo3.Count == 8)
        {
            NGUITools.SetActive(userMercInfo[2].gameObject, true);
            userMercInfo[2].mercInfoList = m_BattleReportUnit.userMercInfo3;
        }
        else
            NGUITools.SetActive(userMercInfo[2].gameObject, false);

        if (m_BattleReportUnit.userMercInfo4.Count == 8)
        {
            NGUITools.SetActive(userMercInfo[3].gameObject, true);
            userMercInfo[3].mercInfoList = m_BattleReportUnit.userMercInfo4;
        }
        else
            NGUITools.SetActive(userMercInfo[3].gameObject, false);

        if (m_BattleReportUnit.userMercInfo5.Count == 8)
        {
            NGUITools.SetActive(userMercInfo[4].gameObject, true);
            userMercInfo[4].mercInfoList = m_BattleReportUnit.userMercInfo5;
        }
        else
            NGUITools.SetActive(userMercInfo[4].gameObject, false);
    }

    /// <summary>
    /// Same pattern as the player side, but an enemy line is complete at exactly 3 entries. The
    /// name and army captions reuse IDs 15022 and 15025 from the player header.
    /// </summary>
    private void SetEnemyMercInfo()
    {
        if (m_BattleReportUnit == null)
            return;

        _STRINGDATA_ tText = _STRINGDATA_.GetData(15028);
        enemyBattleTitleLabel.text = tText == null ? string.Empty : tText.pString;
        tText = _STRINGDATA_.GetData(15022);
        enemyDetailLabel.text = tText == null ? string.Empty : tText.pString;
        tText = _STRINGDATA_.GetData(15025);
        enemyArmyDetailLabel.text = tText == null ? string.Empty : tText.pString;

        if (m_BattleReportUnit.enemyMercInfo1.Count == 3)
        {
            NGUITools.SetActive(enemyMercInfo[0].gameObject, true);
            enemyMercInfo[0].mercInfoList = m_BattleReportUnit.enemyMercInfo1;
        }
        else
            NGUITools.SetActive(enemyMercInfo[0].gameObject, false);

        if (m_BattleReportUnit.enemyMercInfo2.Count == 3)
        {
            NGUITools.SetActive(enemyMercInfo[1].gameObject, true);
            enemyMercInfo[1].mercInfoList = m_BattleReportUnit.enemyMercInfo2;
        }
        else
            NGUITools.SetActive(enemyMercInfo[1].gameObject, false);

        if (m_BattleReportUnit.enemyMercInfo3.Count == 3)
        {
            NGUITools.SetActive(enemyMercInfo[2].gameObject, true);
            enemyMercInfo[2].mercInfoList = m_BattleReportUnit.enemyMercInfo3;
        }
        else
            NGUITools.SetActive(enemyMercInfo[2].gameObject, false);

        if (m_BattleReportUnit.enemyMercInfo4.Count == 3)
        {
            NGUITools.SetActive(enemyMercInfo[3].gameObject, true);
            enemyMercInfo[3].mercInfoList = m_BattleReportUnit.enemyMercInfo4;
        }
        else
            NGUITools.SetActive(enemyMercInfo[3].gameObject, false);

        if (m_BattleReportUnit.enemyMercInfo5.Count == 3)
        {
            NGUITools.SetActive(enemyMercInfo[4].gameObject, true);
            enemyMercInfo[4].mercInfoList = m_BattleReportUnit.enemyMercInfo5;
        }
        else
            NGUITools.SetActive(enemyMercInfo[4].gameObject, false);
    }

    private void SetReport()
    {
        if (m_BattleReportUnit == null)
            return;

        _STRINGDATA_ tText = _STRINGDATA_.GetData(15032);
        battleDetailLabel.text = tText == null ? string.Empty : tText.pString;
        reportTitle.text = m_BattleReportUnit.pTitle;
        // The sprite is chosen only by bOutcome: true shows the win sprite and false the lose
        // sprite.
        battleResult.spriteName = m_BattleReportUnit.bOutcome ? "report_win" : "report_lose";
        foodLabel.text = m_BattleReportUnit.nFoodReport.ToString();
        waterLabel.text = m_BattleReportUnit.nWaterReport.ToString();
        woodLabel.text = m_BattleReportUnit.nWoodReport.ToString();
        materialLabel.text = m_BattleReportUnit.nMaterialReport.ToString();
        crystalLabel.text = m_BattleReportUnit.nCrystalReport.ToString();
    }

    private void CleanUpBattleInfo()
    {
        foreach (var tIter in m_CurrentBattleInfoList)
            Unity3DTools.DestroyGameObject(tIter);

        m_CurrentBattleInfoList.Clear();
    }

    /// <summary>
    /// Old rows are destroyed at once, but new rows appear only when the prefab load calls
    /// onAdvInfoLoadFinish.
    /// </summary>
    private void SetBattleInfo()
    {
        if (m_BattleReportUnit == null)
            return;

        // cleanup
        CleanUpBattleInfo();
        DownLoadManage.LoadUI(this, m_CurrentLayer, "Report",
            typeof(BattleInfo).Name, onAdvInfoLoadFinish, null);

    }

    /// <summary>
    /// The loaded instance is only a template. It is hidden so that only its clones show and is
    /// destroyed at the end. Each round adds a row built with (round, null), followed by one row
    /// per record detail built with (round, detail). For example, two rounds with 3 and 0 details
    /// give 5 rows, in the order round 1, its three details, round 2.
    /// </summary>
    private void onAdvInfoLoadFinish(GameObject receivedActive)
    {
        UIGrid tCurrentGrid = m_DragPanel.GetComponentInChildren<UIGrid>();
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        Debug.Log(m_BattleReportUnit.battleInfo.ToString());
        foreach (var tIter in m_BattleReportUnit.battleInfo.GetAll())
        {
            // set first row info
            GameObject tInfo = Instantiate(receivedActive) as GameObject;
            tInfo.transform.parent = tCurrentGrid.transform;
            // Every clone starts at the grid origin; setting repositionNow after the loop lays all
            // rows out once.
            tInfo.transform.localPosition = Vector3.zero;
            Unity3DTools.SetGameObjectActive(tInfo, true);

            BattleInfo tBattleInfo = tInfo.GetComponent<BattleInfo>();
            tBattleInfo.currentDraggablePanel = m_DragPanel;
            tBattleInfo.initWith(tIter, null);
            m_CurrentBattleInfoList.Add(tBattleInfo);

            if (tIter.recordDetails != null)
            {
                // set battle record info
                foreach (var subIter in tIter.recordDetails.GetAll())
                {
                    GameObject tInfoInner = Instantiate(receivedActive) as GameObject;
                    tInfoInner.transform.parent = tCurrentGrid.transform;
                    tInfoInner.transform.localPosition = Vector3.zero;
                    Unity3DTools.SetGameObjectActive(tInfoInner, true);

                    BattleInfo tBattleInfoInner = tInfoInner.GetComponent<BattleInfo>();
                    tBattleInfoInner.currentDraggablePanel = m_DragPanel;

                    tBattleInfoInner.initWith(tIter, subIter);

                    m_CurrentBattleInfoList.Add(tBattleInfoInner);
                }
            }
        }

        // finish
        Unity3DTools.DestroyGameObject(receivedActive);
        tCurrentGrid.repositionNow = true;
    }

    /// <summary>
    /// After AddLast the count is at least 1, so if a window is open, its hidden next button is
    /// shown as soon as a report is queued.
    /// </summary>
    public static void AddReportList(BattleReportUnit report)
    {
        m_CurrentReportList.AddLast(report);
        if (ReportBattle.Self != null)
            if (m_CurrentReportList.Count > 0 && !ReportBattle.Self.m_NextBtn.activeSelf)
                Unity3DTools.SetGameObjectActive(ReportBattle.Self.m_NextBtn, true);
    }

    /// <summary>
    /// With no MonoBehaviour or an empty queue, no window is created and the back function runs
    /// immediately.
    /// </summary>
    public static void OpenReportBattleWnd(MonoBehaviour mono, System.Action backFunc)
    {
        if (mono == null || m_CurrentReportList.Count <= 0)
        {
            if (backFunc != null)
                backFunc();

            return;
        }

        CreateRootUI(mono, false, ObleFen.GameManager.GLoader.TargetLayer.BottomMost, "Report",
            typeof(ReportBattle).Name, null,
            delegate() {
                ReportBattle.OnReportBattleLoadFinish(backFunc);
            });
    }

    private static void OnReportBattleLoadFinish(System.Action backFunc)
    {
        // If the window did not come up, nothing runs here, not even backFunc.
        if (ReportBattle.Self == null)
            return;

        // The queue is checked again once the window exists; when it is empty, backFunc runs here.
        if (m_CurrentReportList.Count <= 0)
        {
            if (backFunc != null)
                backFunc();
            return;
        }

        ReportBattle.Self.m_BackFunction = backFunc;
        ReportBattle.Self.m_CurrentLayer = TargetLayer.BottomMost;

        // Always starts from the first queued report; the next button then cycles from there.
        m_CurrentBattleReport = m_CurrentReportList.First;
        ReportBattle.Self.battleReportUnit = m_CurrentBattleReport.Value;
    }
}
