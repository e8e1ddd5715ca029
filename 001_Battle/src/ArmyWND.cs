/*
 * Runs the army screen, where the newest instance takes over the static self. startListener either
 * shows the main panel or, when campaign targets were staged through staticSetup, hides it and
 * loads a map that takes the staged targets and then clears them. Showing the main panel toggles
 * child objects, loads the race title atlas once, and rebuilds two scrolling lists. Each list
 * loads a template prefab asynchronously, clones it into the panel's grid once per campaign
 * record, then destroys the template. After each drag, the activity list snaps to a whole page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static FrameCreateUser;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.User;
using ObleFen.GameManager.UserBattle;
using static ObleFen.GameManager.GLoader;

[AddComponentMenu("") ]
public class ArmyWND : MonoBehaviour {
	
	/// <summary>
	/// Staged targets: staticSetup sets them, and the map callback in startListener reads and
	/// clears them; while either is non-null, startListener opens the map instead of the main
	/// panel.
	/// </summary>
	private static CampaignEventUnit g_FinallEventCampaigned = null;
	private static CampaignNormalUnit g_FinallNormalCampaigned = null;
	
	public UIDraggablePanel m_OrdinaryDrag;
	public UIDraggablePanel m_ActivityDrag;
	public UIGrid m_ActivityGrid;
	public GameObject armyEventObject;
	public GameObject activityObject;
	public GameObject leaderboardDetailObject;
	public UISprite titleSprite;
	public UILabel m_ActivitiesTitle;
	
	
	[HideInInspector]
	private static ArmyWND g_Self;
	private GameObject m_BattleCard;
	private GameObject m_ActivityContents;

	public static void clearStaticSetup()
	{
		g_FinallNormalCampaigned = null;
		g_FinallEventCampaigned = null;
	}
	
	public static void staticSetup( CampaignNormalUnit targetNormal
		,CampaignEventUnit targetEvent
		)
	{
		g_FinallNormalCampaigned = targetNormal;
		g_FinallEventCampaigned = targetEvent;
	}
	
	public static ArmyWND self
	{ get { return g_Self; } }
	
	/************************************************************************/
	/* FUNCTIONS                                                            */
	/************************************************************************/
	//=============================================================
	void Awake()
	{
		// Any earlier instance is destroyed before this one takes its place, so self refers only
		// to the newest window.
		Unity3DTools.DestroyGameObject( g_Self );
		g_Self = this;
	}
	
	public void setOrdinaryCampaign()
	{
		// Existing cards are destroyed before the reload, so reopening the screen does not stack
		// duplicate cards; the list itself is built later in onBattleCardLoadFinish.
		UIGrid aGrid = m_OrdinaryDrag.GetComponentInChildren<UIGrid>();
		ArmyBattleCard[] aCards = aGrid.GetComponentsInChildren<ArmyBattleCard>();
		foreach(var aCard in aCards)
		{
			Unity3DTools.DestroyGameObject( aCard );
		}
		DownLoadManage.LoadUI( m_OrdinaryDrag
		                      ,TargetLayer.Local
		                      ,"Army"
		                      ,typeof(ArmyBattleCard).Name
		                      ,onBattleCardLoadFinish);
	}
	
	private void onBattleCardLoadFinish(GameObject receivedActive)
	{
		m_BattleCard = receivedActive;
		int allCount = 0;
		
		// The template stays inactive so it never shows in the grid; each clone is switched on one
		// by one below.
		Unity3DTools.SetGameObjectActive(receivedActive,false);
		
		UIGrid aGrid = this.m_OrdinaryDrag.GetComponentInChildren<UIGrid>();
		CampaignNormalUnitsParams aP = GData.Instance.GetParam<CampaignNormalUnitsParams>();
		foreach(CampaignNormalUnit aUnit in aP.GetAll())
		{
			allCount ++;
				
				GameObject aGameObj = (GameObject)UnityEngine.Object.Instantiate(receivedActive);
				aGameObj.name = aUnit.sortedName;
				aGameObj.transform.parent = aGrid.transform;
				aGameObj.transform.localPosition = Vector3.zero;
				// Attaching UIDragPanelContents lets a drag that starts on a card scroll
				// m_OrdinaryDrag.
				UIDragPanelContents 
					aDragPanelContents = aGameObj.AddComponent<UIDragPanelContents>();
				aDragPanelContents.draggablePanel = m_OrdinaryDrag;
				Unity3DTools.SetGameObjectActive(aGameObj,true);
				
				ArmyBattleCard aBattleCard = aGameObj.GetComponent<ArmyBattleCard>();
				aBattleCard.campaignData = aUnit;
		}
		
		// The flag is true only for more than four cards: 4 units gives false, 5 gives true.
		m_OrdinaryDrag.horizontalScrollBar.showArrowIfCountFix = allCount > 4;
		// This asks the grid to lay out the cards just added.
		aGrid.repositionNow = true;
		
		Unity3DTools.DestroyGameObject( receivedActive );
	}
	
	/********操作活動戦役所需的程式開始********/
	private void setActivityCampaign(List<CampaignEventUnit> activeCampaignEventUnit)
	{
		// activityObject is active only when at least one active event exists and the panel is
		// being shown, so an empty event list skips the rebuild.
		if(Unity3DTools.IsGameObjectActive(activityObject))
		{
			// Hooking the drag callback here makes every drag on the activity list end with a page
			// snap.
			m_ActivityDrag.onDragFinished = onDragFinish;
			UIGrid aGrid = m_ActivityDrag.GetComponentInChildren<UIGrid>();
			ArmyActivityContents[] aCards = aGrid.GetComponentsInChildren<ArmyActivityContents>();
			foreach(ArmyActivityContents content in aCards)
			{
				Unity3DTools.DestroyGameObject( content );
			}
			DownLoadManage.LoadUI( m_ActivityDrag
			                      ,TargetLayer.Local
			                      ,"Army"
			                      ,typeof(ArmyActivityContents).Name
			                      ,onArmyActivityContentsLoadFinish);
		}
	}
	/// <summary>
	/// 由於UIscrollview在drag結束後會回到最近一個可用的點，
	/// 若在embedded scrollview裡還會自動抓到列表外的物件
	/// 此method是用來在每次drag結束後修正而加入
	/// </summary>
	private void onDragFinish()
	{
		// The page comes from clip offset over clip width. For example, x=610 and z=300 give
		// round(2.03)=2, and that page is then clamped to between 0 and the last index of all
		// active event records.
		Vector4 aClipRange = m_ActivityDrag.panel.clipRange;
		//期間表中，可顯示的數量
		int curPage = (int)System.Math.Round((aClipRange.x/aClipRange.z));
		var aP = ObleFen.GameManager.GData.Instance.GetParam<CampaignEventUnitsParams>();
		var activeCampaignEventUnit = aP == null ? new List<CampaignEventUnit>() : aP.allActives;
		int maxIndex = activeCampaignEventUnit.Count == 0 ? 0 : activeCampaignEventUnit.Count - 1;
		//-----------
		if(curPage <= 0)
		{
			curPage = 0;
		}
		else if(curPage >= maxIndex)
		{
			curPage = maxIndex;
		}
		//-----------
		Vector3 aPos = Vector3.zero;
		// The target position is page times (clip width plus any grid spacing), negated. For
		// example, width 300, spacing 10 and page 2 give x=-620, and SpringPanel springs the panel
		// there with strength 13.
		aPos.x = -((aClipRange.z + (m_ActivityGrid.bSpacing == true? m_ActivityGrid.Spacing:0)) * curPage);
		SpringPanel.Begin(m_ActivityDrag.gameObject,aPos,13);
	}
	
	private void onArmyActivityContentsLoadFinish(GameObject receivedActive)
	{
		m_ActivityContents = receivedActive;
		Unity3DTools.SetGameObjectActive(receivedActive,false);
		
		UIGrid aGrid = this.m_ActivityDrag.GetComponentInChildren<UIGrid>();
		var aP = ObleFen.GameManager.GData.Instance.GetParam<CampaignEventUnitsParams>();
		var activeCampaignEventUnit = aP == null ? new List<CampaignEventUnit>() : aP.allActives;
		foreach(CampaignEventUnit aUnit in activeCampaignEventUnit)
		{
			// An event is listed only if it is active and the server UTC time falls on one of its
			// days of the week, so the grid can hold fewer pages than allActives has records.
			if(!aUnit.isActive || 
			   !CampaignEventUnit.isThisDayOfWeek(ObleFen.GameManager.Client.ClientParams.NOWSERVERUTCTIME,aUnit))
				continue;
			
			GameObject aGameObj = (GameObject)UnityEngine.Object.Instantiate(receivedActive);
			aGameObj.name = aUnit.sortedName;
			aGameObj.transform.parent = aGrid.transform;
			aGameObj.transform.localPosition = Vector3.zero;
			
			UIDragPanelContents contents = aGameObj.AddComponent<UIDragPanelContents>();
			contents.draggablePanel = m_ActivityDrag;

			Unity3DTools.SetGameObjectActive(aGameObj,true);
			ArmyActivityContents aActivityContents = aGameObj.GetComponent<ArmyActivityContents>();
			aActivityContents.campaignData = aUnit;
		}
		
		aGrid.repositionNow = true;
		// The template is destroyed once all clones exist.
		Unity3DTools.DestroyGameObject( m_ActivityContents );
	}
	/*******操作活動戦役所需的程式結束*******/
	
	
	public void startListener()
	{
		// With nothing staged, the main panel and the command controls are shown.
		if( g_FinallNormalCampaigned == null && g_FinallEventCampaigned == null )
		{
			mainGameObjectActive(true);
			MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Command,MainControll_Frame.STATUS.SHOW);
		}
		else
		{
			mainGameObjectActive(false);
			//open map
			DownLoadManage.LoadUI( self
			                      ,TargetLayer.Local
			                      ,"Army"
			                      ,typeof(ArmyMap).Name
			                      ,(GameObject map)=>{
				var armyMap = map.GetComponent<ArmyMap>();
				armyMap.armyEventMap = g_FinallEventCampaigned;
				armyMap.armyNormalMap = g_FinallNormalCampaigned;
				// Clearing the staged targets after handing them to the map means the next
				// startListener shows the main panel again.
				clearStaticSetup();
			});
		}
	}
	
	void OnDisable()
	{
		// Destroys either template if the window is disabled before its load callback has
		// destroyed it.
		Unity3DTools.DestroyGameObject(m_BattleCard);
		Unity3DTools.DestroyGameObject(m_ActivityContents);
	}
	
	public void mainGameObjectActive(bool bStates)
	{
		Unity3DTools.SetGameObjectActive(armyEventObject,bStates);
		Unity3DTools.SetGameObjectActive(leaderboardDetailObject,bStates);
		var aP = ObleFen.GameManager.GData.Instance.GetParam<CampaignEventUnitsParams>();
		var activeCampaignEventUnit = aP == null ? new List<CampaignEventUnit>() : aP.allActives;
		// The activity area shows only when the panel is shown and at least one active event
		// exists.
		Unity3DTools.SetGameObjectActive(activityObject,(activeCampaignEventUnit.Count > 0 && bStates));
		
		// The title atlas loads only while the sprite has none, so it is fetched once. Its name
		// comes from the user's race number: race 2 gives "Detail_2".
		if(bStates && titleSprite.atlas == null)
		{
			ObleFen.GameManager.User.UserParams aP2 = ObleFen.GameManager.GData.Instance.GetParam<ObleFen.GameManager.User.UserParams>();
			DownLoadManage.LoadUnit( titleSprite
			                        ,DownLoadManage.ResourceType.Atlas
			                        ,typeof(CreateUser).Name
			                        ,string.Format("Detail_{0}",(uint)aP2.race)
			                        ,"select"
			                        ,(GameObject receivedAtlas)=>{
				titleSprite.atlas = receivedAtlas.GetComponent<UIAtlas>();
				titleSprite.spriteName = "Title";
				titleSprite.MakePixelPerfect();
			});
		}
		
		Unity3DTools.SetGameObjectActive(m_OrdinaryDrag,bStates);
		Unity3DTools.SetGameObjectActive(m_ActivityDrag,bStates);
		
		//設定戦役容器的顯示物件，每次開啟都要更新
		if(bStates)
		{
			setOrdinaryCampaign();
			// This runs after activityObject has been toggled above, so the active check inside
			// setActivityCampaign sees the new state.
			setActivityCampaign(activeCampaignEventUnit);
		}
	}
}
