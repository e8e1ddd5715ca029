/*
 * Shows an adventure report panel. OpenInMercenaryDetailShow is the entry point: it checks its
 * inputs, hides the mercenary details panel and creates this UI. When loading finishes,
 * OnLoadFinishFunction stores the back callback and assigns advReportUnit. Its setter runs
 * SetReport, which fills the labels, wires the exit button and starts asynchronous loads of the
 * portrait and map icon. On exit, the panel re-enables ReportWND and, when present, Report_Frame's
 * main control, then runs the back callback.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Report;
using ObleFen.Utilities.Common;
using SQL_String = ObleFen.GameData.SQLString;

[AddComponentMenu(null)]
public class ReportAdventure : UIBase<ReportAdventure> {
	public UISprite mapType;
	public UISprite mercPic;
	public UILabel reportTitle;
	public UILabel mapName;
	public UILabel mapContent;
	
	public UILabel foodLabel;
	public UILabel waterLabel;
	public UILabel woodLabel;
	public UILabel materialLabel;
	public UILabel crystalLabel;
	
	public UILabel hpTitleLabel;
	public UILabel fromHpLabel;
	public UILabel toHpLabel;
	
	public UILabel niceTitleLabel;
	public UILabel fromNiceLabel;
	public UILabel toNiceLabel;

	public UILabel infoTitleLabel;

	public UIEventListener ExitBtn;

	private System.Action m_BackFunction;

	[HideInInspector]
	private AdventureReportUnit m_AdvReportUnit;

	public AdventureReportUnit advReportUnit {
		get {
			return m_AdvReportUnit;
		}
		set {
			m_AdvReportUnit = value;
			SetReport();
		}
	}

	private void SetListener() {
		// The handler removes itself first, so repeated taps cannot start a second close; the
		// panel is destroyed only after the close sound coroutine calls back.
		ExitBtn.onClick = (x) => {
			ExitBtn.onClick = null;
			StartCoroutine(DownLoadManage.CloseUISoundEffect(
				ExitBtn.gameObject, onExitButtonClick));
		};
	}

	private void onExitButtonClick() {
		Unity3DTools.DestroyGameObject(gameObject);
		Unity3DTools.SetGameObjectActive(ReportWND.self, true);
		if (Report_Frame.self != null)
			Unity3DTools.SetGameObjectActive(Report_Frame.self.mainControll, true);

		if (m_BackFunction != null)
			m_BackFunction();
	}

	//設定報告
	private void SetReport() {
		SetListener();
		reportTitle.text = m_AdvReportUnit.pTitle;

		mapName.text = m_AdvReportUnit.adventureData.pMapName;
		mapContent.text = m_AdvReportUnit.adventureData.pDescribe;

		foodLabel.text = m_AdvReportUnit.nFoodReport.ToString();
		waterLabel.text = m_AdvReportUnit.nWaterReport.ToString();
		woodLabel.text = m_AdvReportUnit.nWoodReport.ToString();
		materialLabel.text = m_AdvReportUnit.nMaterialReport.ToString();
		crystalLabel.text = m_AdvReportUnit.nCrystalReport.ToString();

		//hp
		var hpTitleData = SQL_String._STRINGDATA_.GetData(15023);
		hpTitleLabel.text = hpTitleData == null ? string.Empty : hpTitleData.pString;
		fromHpLabel.text = m_AdvReportUnit.nMercFromHp.ToString();
		toHpLabel.text = m_AdvReportUnit.nMercToHp.ToString();

		//nice
		var niceTitleData = SQL_String._STRINGDATA_.GetData(15042);
		niceTitleLabel.text = niceTitleData == null ? string.Empty : niceTitleData.pString;
		fromNiceLabel.text = m_AdvReportUnit.nMercFromNice.ToString();
		toNiceLabel.text = m_AdvReportUnit.nMercToNice.ToString();

		SetMercFace();
		SetMapIcon();
	}

	//取得傭兵基本資料
	private void SetMercFace() {
		var mercData = m_AdvReportUnit.mercenaryData;
		
		DownLoadManage.LoadUnit(mercPic,
		                        DownLoadManage.ResourceType.AUTO, "Mercenaries",
		                        mercData.MercenariesImageFloader, "image",
		                        (receivedAtlas) => {
			//貼上atlas
			mercPic.atlas = receivedAtlas.GetComponent<UIAtlas>();
			// Every portrait atlas is read with the fixed sprite name "m".
			mercPic.spriteName = "m";//同時改變spriteName
			mercPic.MakePixelPerfect();//pixel化為最適尺寸
		});
	}

	//圖示
	private void SetMapIcon() {
		DownLoadManage.LoadUnit(mapType,
		                        DownLoadManage.ResourceType.AUTO, "Adventure",
		                        "EventMap", "MapIcons",
		                        (receivedAtlas) => {
			//貼上atlas
			mapType.atlas = receivedAtlas.GetComponent<UIAtlas>();
			// The icon sprite is named by the map group number.
			mapType.spriteName = m_AdvReportUnit.adventureData.uMapGroup.ToString();//同時改變spriteName
			mapType.MakePixelPerfect();//pixel化為最適尺寸
		});
		
	}

	#region _STATIC_METHOD_

	//設定為傭兵詳細面板-打開戰報
	public static void OpenInMercenaryDetailShow(
		MonoBehaviour mono, System.Action BackFunction, AdventureReportUnit reportUnit) {

		// With nothing to show, the caller's back function runs at once so it can restore its own
		// view.
		if (reportUnit == null || mono == null) {
			if (BackFunction != null)
				BackFunction();
			return;
		}

		//避免再繼續點擊按鈕
		if (MercenaryDetails.self != null)
			Unity3DTools.SetGameObjectActive(MercenaryDetails.self, false);

		CreateRootUI(mono, false,
		             GLoader.TargetLayer.FIRST, "Report", typeof(ReportAdventure).Name, null,
		             () => {
			OnLoadFinishFunction(BackFunction, reportUnit);
		});
	}
	
	//讀取UI資料完成時-完成資料的設定
	private static void OnLoadFinishFunction(System.Action backFunc, AdventureReportUnit reportUnit) {
		// If the panel instance is gone by the time loading finishes, this returns without calling
		// the back function.
		if(Self==null)
			return;
		
		if(reportUnit == null && backFunc != null) {
			backFunc();
		}
		
		// The back function is stored before advReportUnit, whose setter fills the panel and wires
		// the exit that later calls it.
		Self.m_BackFunction = backFunc;
		Self.advReportUnit = reportUnit;
	}
	#endregion
}
