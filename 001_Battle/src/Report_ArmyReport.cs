/*
 * Shows army battle reports as buttons in a draggable panel. It follows the same load, clone and
 * toggle steps as the other report lists. The difference is that it reads
 * ReportWND.self.currentArmyBattleReport directly as a list, with no GetAll call.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Report;

[AddComponentMenu(null)]
public class Report_ArmyReport:MonoBehaviour{
	public UIDraggablePanel m_DragPanel;
	public UIEventListener delReportTrunBtn;
	private bool turnState = false;
	public List<ReportBtn> reportBtnList=new List<ReportBtn>();
	public void setListener(){
		this.delReportTrunBtn.onClick = onDelReport;
	}
	/// <summary>
	/// Shows deleteBtn for every button when the flag is on, and for read reports only when it is
	/// off.
	/// </summary>
	private void onDelReport(GameObject receivedActive){
		UIGrid DragContent = m_DragPanel.GetComponentInChildren<UIGrid>();
		this.turnState = !this.turnState;
		ReportBtn [] reports = DragContent.GetComponentsInChildren<ReportBtn>();
		foreach(ReportBtn rb in reports){
			Unity3DTools.SetGameObjectActive(rb.deleteBtn,this.turnState || rb.readed);	
		}
    }
	// Use this for initialization
	void Start () {
		LoadReportBtn();
	}
	private void LoadReportBtn(){
		// A null army list stops the load here. An empty list passes the check, and the callback
		// then adds no buttons and only destroys the template.
		if(m_DragPanel==null || ReportWND.self==null || ReportWND.self.currentArmyBattleReport==null)return;
		DownLoadManage.LoadUI(this, TargetLayer.PAGE_BASE, "Report", typeof(ReportBtn).Name,onReportBtnLoadFinishForBattle);
	}
	private void onReportBtnLoadFinishForBattle(GameObject receivedActive){
		UIGrid newDragContent=m_DragPanel.GetComponentInChildren<UIGrid>();
		Unity3DTools.SetGameObjectActive(receivedActive,false);
		
		
		// The code iterates the shared list itself, not a copy. Changing it elsewhere during this
		// loop would break the enumeration.
		List<BattleReportUnit> rpts = ReportWND.self.currentArmyBattleReport;
		foreach(BattleReportUnit rptUnit in rpts){
			GameObject rptBtnPrefab = Object.Instantiate(receivedActive) as GameObject;
			rptBtnPrefab.name = rptUnit.tTime.ToString("yyyy/MM/dd HH:mm:ss");
			rptBtnPrefab.transform.parent = newDragContent.transform;
			rptBtnPrefab.transform.localPosition = Vector3.zero;
			//这个一直是用来拖动的，否则报告按钮只是按钮，不包含滚动列表的滚动控制
	        UIDragPanelContents dpc = rptBtnPrefab.AddComponent<UIDragPanelContents>();
	        dpc.draggablePanel = m_DragPanel;                    
			Unity3DTools.SetGameObjectActive(rptBtnPrefab,true);
			ReportBtn rb = rptBtnPrefab.GetComponent<ReportBtn>();
			rb.reportType = REPORTTYPE.BattleReport;
			// The reportType set here must match the filled unit field, battleReportUnit, for each
			// button.
			rb.battleReportUnit =rptUnit;
			rb.guildPanel = newDragContent;
			this.reportBtnList.Add(rb);
		}
		Unity3DTools.DestroyGameObject(receivedActive);
		// The grid lays out the new buttons on its next update because of this flag.
		newDragContent.repositionNow =true;
	}
	
}
