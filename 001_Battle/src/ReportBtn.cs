/*
 * Drives one row of a report list, bound to either a battle report or an adventure report.
 * Assigning a unit fills the title, the time formatted as yyyy/MM/dd HH:mm:ss and the read label,
 * and attaches a click handler that opens the matching detail window. Assigning reportType wires
 * the delete button. Opening a report marks it read through the private readed setter, which
 * notifies ReportWND. Deleting destroys the row, removes the unit from ReportWND's list, sends a
 * delete notice and reflows the grid.
 */
using UnityEngine;
using ObleFen.GameManager.Report;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;

public class ReportBtn : MonoBehaviour {

    #region member field

    private REPORTTYPE m_ReportType;

    public UIEventListener deleteBtn;
    public UILabel        titleLabel;
    public UILabel        timeLabel;
    public UILabel        isReadedLabel;

    [HideInInspector]
    private BattleReportUnit  m_BattleReportUnit;
    [HideInInspector]
    private AdventureReportUnit  m_AdvReportUnit;
    [HideInInspector]
    public UIGrid guildPanel;
    #endregion

    #region Property
    /// <summary>
    /// Assigning a type is what wires the delete button, so a row never given a type has a delete
    /// button that does nothing.
    /// </summary>
    public REPORTTYPE reportType
    {
        get { return m_ReportType; }
        set
        {
            m_ReportType = value;
            SetListener();
        }
    }

    public BattleReportUnit battleReportUnit
    {
        get { return m_BattleReportUnit; }
        set
        {
            m_BattleReportUnit = value;
            SetLabelForBattle();
        }
    }

    public AdventureReportUnit advReportUnit
    {
        get { return m_AdvReportUnit; }
        set
        {
            m_AdvReportUnit = value;
            SetLabelForAdv();
        }
    }

    /// <summary>
    /// When both units are set, the adventure unit decides; with neither set, the row counts as
    /// unread.
    /// </summary>
    public bool readed
    {
        get
        {
            if (m_AdvReportUnit != null)
                return m_AdvReportUnit.bIsRead;
            if (m_BattleReportUnit != null)
                return m_BattleReportUnit.bIsRead;

            return false;
        }
        // Both helpers run, and each returns when its own unit is null, so only the bound report
        // type is updated.
        private set
        {
            SetLabelForReadAdv(value);
            SetLabelForReadBattle(value);
        }
    }
    #endregion

    private void SetListener()
    {
        deleteBtn.onClick = DelReport;
    }

    #region private function

    private void SetLabelForReadAdv(bool bSetStates)
    {
        if (m_AdvReportUnit == null)
            return;

        // An unread adventure report becomes read only when ReportWND and its adventure list
        // exist. Otherwise bIsRead stays false, but the labels are still refreshed.
        if (!m_AdvReportUnit.bIsRead && bSetStates)
        {
            if (ReportWND.self != null)
                if (ReportWND.self.currentAllAdventureReport != null)
                {
                    ReportWND.self.pushAdventureRead(m_AdvReportUnit.uReportAdventureId);
                    m_AdvReportUnit.bIsRead = bSetStates;
                }
        }

        SetLabelForAdv();
    }
    
    private void SetLabelForAdv()
    {
        if (m_AdvReportUnit == null)
            return;

        titleLabel.text = m_AdvReportUnit.pTitle;
        timeLabel.text = m_AdvReportUnit.tTime.ToString("yyyy/MM/dd HH:mm:ss");

        // An existing listener is reused or one is added, so assigning a unit again replaces the
        // click handler instead of adding a second one.
        UIEventListener tListener = GetComponent<UIEventListener>();
        if (tListener == null)
            tListener = gameObject.AddComponent<UIEventListener>();
        tListener.onClick = OpenInfoForAdv;

        // 15108 is the read caption and 15109 the unread one. The delete button is shown only for
        // read reports, so an unread row cannot be deleted.
        _STRINGDATA_ tText = _STRINGDATA_.GetData( readed ? 15108u : 15109u);
        Unity3DTools.SetGameObjectActive(deleteBtn, readed);
        isReadedLabel.text = tText == null ? string.Empty : tText.pString;
    }


    private void SetLabelForReadBattle(bool bSetStates)
    {
        if (m_BattleReportUnit == null)
            return;

        // Any unread battle report sends a read notice once ReportWND and its battle list exist,
        // and then stores bSetStates as the read flag.
        if (!m_BattleReportUnit.bIsRead)
        {
            if (ReportWND.self != null)
                if (ReportWND.self.currentAllBattleReport != null)
                {
                    ReportWND.self.pushBattleRead(m_BattleReportUnit.uReportBattleId);
                    m_BattleReportUnit.bIsRead = bSetStates;
                }
        }

        SetLabelForBattle();
    }

    private void SetLabelForBattle()
    {
        if (m_BattleReportUnit == null)
            return;

        titleLabel.text = m_BattleReportUnit.pTitle;
        timeLabel.text = m_BattleReportUnit.tTime.ToString("yyyy/MM/dd HH:mm:ss");

        UIEventListener tListener = GetComponent<UIEventListener>();
        if (tListener == null)
            tListener = gameObject.AddComponent<UIEventListener>();
        tListener.onClick = OpenInfoForBattle;

        _STRINGDATA_ tText = _STRINGDATA_.GetData(readed ? 15108u : 15109u);
        Unity3DTools.SetGameObjectActive(deleteBtn, readed);
        isReadedLabel.text = tText == null ? string.Empty : tText.pString;
    }

    #endregion

    #region call back function
    public void OpenInfoForBattle(GameObject obj)
    {
        if (Report_Frame.self != null)
            Unity3DTools.SetGameObjectActive(Report_Frame.self.mainControll, false);

        // The detail window gets its unit directly and is not added to ReportBattle's static
        // queue, so its next button has nothing to cycle and it closes with no back function.
        DownLoadManage.LoadUI(ReportWND.self, ObleFen.GameManager.GLoader.TargetLayer.TopMost, "Report", 
            typeof(ReportBattle).Name, delegate(GameObject receivedPatch) 
        {
            ReportBattle tReportBattle = receivedPatch.GetComponent<ReportBattle>();
            tReportBattle.battleReportUnit = m_BattleReportUnit;

            Unity3DTools.SetGameObjectActive(ReportWND.self, false);
            // The report is marked read only after the detail window has loaded, so a failed load
            // leaves it unread.
            readed = true;

        }, null);
    }

    private void OpenInfoForAdv(GameObject obj)
    {
        if (Report_Frame.self != null)
            Unity3DTools.SetGameObjectActive(Report_Frame.self.mainControll, false);

        DownLoadManage.LoadUI(ReportWND.self, ObleFen.GameManager.GLoader.TargetLayer.TopMost, "Report",
            typeof(ReportAdventure).Name, delegate(GameObject receivedPatch)
            {
                ReportAdventure tReportBattle = receivedPatch.GetComponent<ReportAdventure>();
                tReportBattle.advReportUnit = m_AdvReportUnit;

                Unity3DTools.SetGameObjectActive(ReportWND.self, false);
                // set read
                readed = true;

            }, null);
    }

    private void DelReport(GameObject receivedActive)
    {
        // The row is destroyed before its unit is removed; the removal and delete notice below
        // depend only on the fields, not on the row still existing.
        Unity3DTools.DestroyGameObject(gameObject);

        if (m_AdvReportUnit != null)
        {
            if (ReportWND.self != null)
            {

                if (ReportWND.self.currentAllAdventureReport != null)
                {
                    ReportWND.self.currentAllAdventureReport.Remove(m_AdvReportUnit);
                    ReportWND.self.pushAdventureDelete(m_AdvReportUnit.uReportAdventureId);
                }
            }
        }

        if (m_BattleReportUnit != null)
        {
            if (ReportWND.self != null)
            {
                if (ReportWND.self.currentAllBattleReport != null)
                {
                    ReportWND.self.currentAllBattleReport.Remove(m_BattleReportUnit);
                    ReportWND.self.pushBattleDelete(m_BattleReportUnit.uReportBattleId);
                }
            }
        }

        // The row is detached from the drag panel and from its parent, so the grid reposition no
        // longer lays it out or counts it.
        if (guildPanel != null)
        {
            UIDragPanelContents content = GetComponent<UIDragPanelContents>();
            content.draggablePanel = null;
            transform.parent = null;
            guildPanel.repositionNow = true;
        }
    }

    #endregion
}
