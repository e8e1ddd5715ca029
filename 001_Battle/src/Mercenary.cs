/*
 * Shows the player's mercenaries as a sortable, scrollable list of cards and opens a details
 * window for the one tapped. connectServerForDismissState posts the local mercenary count, and
 * OnCheckCountFinish stores the returned rental, activity, discount and mercenary data, then calls
 * displayActive to build the list. Card building is asynchronous: the drag panel prefab loads
 * first, then loadCards loads one card prefab that InstantiateCard clones once per unit passing
 * InitializeLimitFunction. The chosen sort order persists in PlayerPrefs under "MercenarySortType"
 * and is reapplied after every rebuild. A static instance, replaced in Awake, gives other screens
 * access to the discount list and skill states.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameData;
using System.Collections.Generic;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.MercenariesActivities;
using static ObleFen.GameManager.GLoader;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.GameActivityRecord;
using ObleFen.GameManager.RentMercenaries;

[AddComponentMenu(null)]
public class Mercenary : MonoBehaviour {
	
	/// <summary>
	/// Values 0 to 5 double as the saved PlayerPrefs integer, the popup item index and the offset
	/// from string id 4003, so reordering members breaks all three mappings.
	/// </summary>
	public enum SORTTYPE
	{
		MercSoldierCount = 0,
		MercAttack,
		MercDefin,
		MercHP,
		MercRarity,
		MercLV
	}
	
	[HideInInspector]
	public GameObject m_InterfaceScence;
	public GameObject MercenaryList;
	public UILabel MercCount;
	public UIDraggablePanel m_DragPanel;
	public Vector3 m_DragOffset = Vector3.zero;
	[HideInInspector]
	public UIPopupListEXX m_PopupList;
	public Vector3 m_PopupListOffset = Vector3.zero;
	[HideInInspector]
	CompoundSkillStates m_RecordSkillStates;
	public CompoundSkillStates recordSkillStates{
		get
		{
			return m_RecordSkillStates;
		}
	}
	
	SORTTYPE m_CurrentSortType;
	UIGrid m_CurrentGrid;
	
	GameObject m_RecordLoadGameObject;
	
	[HideInInspector]
	static Mercenary g_Self = null;
	
	public static Mercenary self{
		get{
			return g_Self;
		}
	}

	List<PurchaseableDiscount> m_CurrentPurchaseDiscountList = new List<PurchaseableDiscount>();

	public List<PurchaseableDiscount> CurrentPurchaseDiscount 
	{
		get{ return m_CurrentPurchaseDiscountList ;}
	}
	
	void Awake()
	{
		// Destroys any earlier instance before this one takes over the static reference.
		Unity3DTools.DestroyGameObject(g_Self);
		// PlayerPrefs.GetInt returns 0 when the key was never saved, which selects the
		// soldier-count sort.
		int SortType = PlayerPrefs.GetInt("MercenarySortType");
		GetSortTypeByInt(SortType);
		g_Self = (Mercenary)this;
	}
	
	/// <summary>
	/// Maps a saved integer back to a sort type; anything outside 0 to 5, such as 7 or -1, falls
	/// back to MercSoldierCount.
	/// </summary>
	void GetSortTypeByInt(int type)
	{
		switch(type)
		{
			case 0:
				m_CurrentSortType = SORTTYPE.MercSoldierCount;
				break;
			case 1:
				m_CurrentSortType = SORTTYPE.MercAttack;
				break;
			case 2:
				m_CurrentSortType = SORTTYPE.MercDefin;
				break;
			case 3:
				m_CurrentSortType = SORTTYPE.MercHP;
				break;
			case 4:
				m_CurrentSortType = SORTTYPE.MercRarity;
				break;
			case 5:
				m_CurrentSortType = SORTTYPE.MercLV;
				break;
			default:
				m_CurrentSortType = SORTTYPE.MercSoldierCount;
				break;
		}
	}
	
	public void setInterfaceScence(bool bActive)
	{
		m_InterfaceScence.SetGameObjectActive(bActive);
	}

	/// <summary>
	/// Builds or rebuilds the card list. It does nothing until SQLiteManager.self exists. On first
	/// use the drag panel is loaded asynchronously and cards load from its callback; afterwards the
	/// existing panel is simply reactivated.
	/// </summary>
	void displayActive()
	{
	
		if( !SQLiteManager.self )
		{
			return;
		}
		
		if( !m_DragPanel )
		{
			DownLoadManage.LoadUI(this, TargetLayer.Third, "MercenaryPrefab", "MercenaryCardDrag", delegate (GameObject recivedDarg) {
				recivedDarg.name = "MercenaryCardDrag_Mercenary";
				m_DragPanel = recivedDarg.GetComponentInChildren<UIDraggablePanel>();
				m_DragPanel.transform.localPosition = m_DragOffset;
				loadCards();
			});
		}
		else
		{
			m_DragPanel.SetGameObjectActive();
			loadCards();
		}

	}
	
	public void loadCards()
	{
		// Cards are loaded only while the panel is live in the hierarchy, so calls made while the
		// details window hides it are skipped.
		if (!m_DragPanel || !m_DragPanel.IsGameObjectActiveInHierarchy())
		{
			return;
		}
		
		// Stops coroutines running on the panel before the old cards are destroyed and replaced.
		m_DragPanel.StopAllCoroutines();
		
		CleanUpCardList();
		
		DownLoadManage.LoadUI(m_DragPanel, TargetLayer.Third, "MercenaryPrefab", typeof(MercenaryCard).Name, InstantiateCard);
	}
	
	List<MercenaryCard> m_CurrentMercenaryCardList = new List<MercenaryCard>();
	
	void CleanUpCardList()
	{
		foreach( MercenaryCard theCard in m_CurrentMercenaryCardList )
		{
			theCard.DestroyGameObject();
		}
		
		m_CurrentMercenaryCardList.Clear();
	}
	
	/// <summary>
	/// Receives the loaded card prefab and uses it only as a template: it is hidden, cloned once
	/// per listed unit and destroyed at the end.
	/// </summary>
	void InstantiateCard(GameObject receivedCardObject)
	{
		m_RecordLoadGameObject = receivedCardObject;
		m_RecordLoadGameObject.SetGameObjectActive(false);
		
		m_CurrentGrid = m_DragPanel.GetComponentInChildren< UIGrid >() as UIGrid;
		
		MercenariesParams tempMercenaryParams =  GData.Instance.GetParam<MercenariesParams>();
		GameRecordsParams recordPrams = GData.Instance.GetParam<GameRecordsParams>();
		// 更新兵团数据 ++[再计算傭兵数]
		MercCount.text = string.Format("{0}/{1}", tempMercenaryParams.Count - tempMercenaryParams.RentMercenaries.Count , recordPrams.maxMercenariesSlot);
		
		List<MercenaryUnit> needCreateList = tempMercenaryParams.GetMercenaryList(InitializeLimitFunction);
		
		foreach (MercenaryUnit theMercData in needCreateList) 
		{
			GameObject _CardObject = Instantiate(m_RecordLoadGameObject) as GameObject;
			_CardObject.transform.parent = m_CurrentGrid.transform;
			_CardObject.transform.localPosition = Vector3.zero;
			
			UIEventListener tempListener = _CardObject.AddComponent<UIEventListener>();
			// Taps on any card go to openDetails, which reads the unit back from the card
			// component.
			tempListener.onClick = openDetails;
			
			UIDragPanelContents contents = _CardObject.AddComponent<UIDragPanelContents>();
			// Lets drags that start on a card scroll the shared panel.
			contents.draggablePanel = m_DragPanel;
			
			_CardObject.SetGameObjectActive(true);
			
			MercenaryCard theCard = _CardObject.GetComponent<MercenaryCard>();
			
			m_CurrentMercenaryCardList.Add(theCard);
			
			theCard.currentMercUnit = theMercData;
			
		}	   
		
		m_RecordLoadGameObject.DestroyGameObject();
		// Sorting runs only after every card exists, so the first sort covers the full list.
		setPopupList();
		BaseFlow.interLudeObject.DestroyGameObject();
	}
	
	/// <summary>
	/// Filter for which units get a card. A finished exchange activity with a positive counter
	/// first stores that counter on the unit as uAddConscriptCount. Units held by any activity
	/// other than training finish, promotion, exchange or fund training are excluded. Outside the
	/// world map window, meaning now is after its close time or before its start time, rented units
	/// are excluded; inside it every remaining unit is shown.
	/// </summary>
	bool InitializeLimitFunction(MercenaryUnit merc)
	{
		 ActivitiesManager.ActivitiesPackage tempActivityPackage = ActivitiesManager.getActivityPackageWithMercenaryID(merc.uId);
		if(tempActivityPackage != null)
		{
			uint CounterId = tempActivityPackage.GetParam1ByMercenaryUID(merc.uId);
			if(tempActivityPackage.CheckFinishTimeByID(merc.uId) && tempActivityPackage.type == MERCENARYSTATE.MercenaryExchange && CounterId > 0)
			{
				merc.uAddConscriptCount = CounterId;
			}
		}
	 	
		if( tempActivityPackage != null && tempActivityPackage.type != MERCENARYSTATE.TrainingFinish
			                            && tempActivityPackage.type != MERCENARYSTATE.Promotion
			                            && tempActivityPackage.type != MERCENARYSTATE.MercenaryExchange
			                            && tempActivityPackage.type != MERCENARYSTATE.FundTraining	)	
		
		{
		
			return false;
		}
		
		if(RequestFlowManager.WorldMapCloseTime < ClientParams.NOWSERVERUTCTIME || 
			RequestFlowManager.WorldMapStartTime > ClientParams.NOWSERVERUTCTIME)
		{	
			return !merc.mercenaryData.bIsRent;
		}
		else
		{
			return true;
		}

	}
	
	/// <summary>
	/// On first call loads the sort popup and fills it with six labels in SORTTYPE order; later
	/// calls only re-sort with the current type.
	/// </summary>
	void setPopupList()
	{
		
		if( !m_PopupList )
		{
			DownLoadManage.LoadUI(this, TargetLayer.Second, "MercenaryPrefab", "MercenaryCommand", delegate (GameObject Popup) {
				m_PopupList = Popup.GetComponent< UIPopupListEXX >();
 				m_PopupList.transform.localPosition = m_PopupListOffset;
				m_PopupList.items.Clear();
				m_PopupList.textLabel.text = SQLString._STRINGDATA_.GetString (4003);
				
				m_PopupList.items.Add(SQLString._STRINGDATA_.GetString (4003));
				m_PopupList.items.Add(SQLString._STRINGDATA_.GetString (4004));
				m_PopupList.items.Add(SQLString._STRINGDATA_.GetString (4005));
				m_PopupList.items.Add(SQLString._STRINGDATA_.GetString (4006));
				m_PopupList.items.Add(SQLString._STRINGDATA_.GetString (4007));
				m_PopupList.items.Add(SQLString._STRINGDATA_.GetString (4008));
				
				
				m_PopupList.onSelectionChange = delegate(string change)
				{
					List<string> list = m_PopupList.items;
				
					// The item index is cast straight to SORTTYPE; an unmatched label gives -1,
					// which reaches the default soldier-count branch.
					UpdateCardSorting((SORTTYPE)list.IndexOf(change));
				};
				
				// Picks the label matching the restored sort, for example MercHP (3) selects
				// string 4006.
				m_PopupList.selection = SQLString._STRINGDATA_.GetString (4003 + (uint)m_CurrentSortType);
			});
		}
		else
		{
			UpdateCardSorting (m_CurrentSortType);
		}
	}

	/// <summary>
	/// Saves the choice, sorts the card list and renames each card from its new position before
	/// repositioning the grid.
	/// </summary>
	void UpdateCardSorting( SORTTYPE theSortType )
	{
		m_CurrentSortType = (SORTTYPE)theSortType;

		PlayerPrefs.SetInt("MercenarySortType", (int)m_CurrentSortType);
		PlayerPrefs.Save();
		
		switch(theSortType)
		{
			case SORTTYPE.MercAttack:
				m_CurrentMercenaryCardList.Sort(CompareMercenaryAttack);
				break;
			case SORTTYPE.MercDefin:
				m_CurrentMercenaryCardList.Sort(CompareMercenaryDefin);
				break;
			case SORTTYPE.MercHP:
				m_CurrentMercenaryCardList.Sort(CompareMercenaryHP);
				break;
			case SORTTYPE.MercRarity:
				m_CurrentMercenaryCardList.Sort(CompareMercenaryRarity);
				break;
			case SORTTYPE.MercLV:
				m_CurrentMercenaryCardList.Sort(CompareMercenaryLV);
				break;
			case SORTTYPE.MercSoldierCount:
			default:
				// Rarity compares x to y and so ascends; the other comparers compare y to x and
				// order from highest to lowest.
				m_CurrentMercenaryCardList.Sort(CompareMercenaryLeader);
				break;
		}
		
		int nIndex = 0; 
		foreach(MercenaryCard theCard in m_CurrentMercenaryCardList)
		{
			theCard.name = SQLMercenary._MERCENARYDATA_.getCardFormatName(nIndex);
			nIndex++;
		}
		if (m_CurrentGrid)
		{
			m_CurrentGrid.Reposition();
		}
	}
	
	/// <summary>
	/// Hides the main frame, plays the confirm sound and records the open time in ticks, then loads
	/// the details window. The list is hidden only once that window has loaded, and the window is
	/// given the tapped card's unit.
	/// </summary>
	void openDetails(GameObject receivedCard)
	{
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
		
		SoundManage.LoadSE(DownLoadManage.SoundEffect.OK, receivedCard);
		
		MercenaryCard displayTarget = receivedCard.GetComponent<MercenaryCard>();

		MainMercenary.LastOpenTime = ClientParams.NOWSERVERUTCTIME.Ticks;
		// 顯示分頁
		DownLoadManage.LoadUI(this, true, TargetLayer.Third, "MercenaryPrefab", typeof(MercenaryDetails).Name, delegate (GameObject recivedOpen) {
			setDetailActive(false);
			
			MercenaryDetails displayDetails = recivedOpen.GetComponent<MercenaryDetails>();
			displayDetails.mercenaryUnit = displayTarget.currentMercUnit;
			displayDetails.mercUpDate();
		});

	}
	

	/// <summary>
	/// Entry point for when the details window closes: restores the command frame, shows the list
	/// again and rebuilds the cards so any changed data is redrawn.
	/// </summary>
	public void subWndDestoryActive()
	{
		MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW);
		setDetailActive(true);
		displayActive();
	}

	public void connectServerForDismissState()
	{

		MercenariesParams tempMercenaryParams =  GData.Instance.GetParam<MercenariesParams>();
		Dictionary<string, string> prams = new Dictionary<string, string>(); 
		prams.Add("mercCountClient", tempMercenaryParams.Count.ToString());
		// The client's own mercenary count goes with the session id; the reply is handled by
		// OnCheckCountFinish.
		RequestFlowManager.postRequest("merc_dismiss_check_.php", ClientParams.pushSID(prams), OnCheckCountFinish);

	}

	/// <summary>
	/// Stores every part of the server reply in GData before the list is rebuilt, since
	/// InitializeLimitFunction and InstantiateCard read from it.
	/// </summary>
	void OnCheckCountFinish(BaseParams receivedParams)
	{
		BaseFlow.interLudeObject.DestroyGameObject();
		MercenaryCountCheckResponse RecivedResponse = new MercenaryCountCheckResponse(receivedParams.jsonObject);

		//取得傭兵租用參數
		RentMercenariesParams tempRentMercenaries = new RentMercenariesParams(receivedParams.jsonObject);		
		GData.Instance.SetParam<RentMercenariesParams>(tempRentMercenaries);

		GameActivityRecordResponseParams tempActivity = new GameActivityRecordResponseParams(receivedParams.jsonObject);
		GData.Instance.SetParam<GameActivityRecordParams>(tempActivity.gameActivityParam);
		

		// 读取服务器返回的折扣列表
		PurchaseableResponse tempDiscountList = new PurchaseableResponse(receivedParams.jsonObject);
		if (null != tempDiscountList.allDiscountParams)
		{
			m_CurrentPurchaseDiscountList = tempDiscountList.allDiscountParams.GetAll ();
		}


		if( RecivedResponse != null )
		{
			// New activity data resets the activity manager and closes its current window, but
			// only when that manager exists.
			if( RecivedResponse.mercNewActivitiesParams != null && ActivitiesManager.self != null)
			{
				GData.Instance.SetParam<MercenariesActivitiesParams>(RecivedResponse.mercNewActivitiesParams);
				ActivitiesManager.self.CleanUpAndResetActivities();
				ActivitiesManager.self.setNeedLateUpdate();
				ActivitiesManager.clearAndDestroyCurrentWnd();
			}
			
			if( RecivedResponse.mercAllParams != null )
			{
				GData.Instance.SetParam<MercenariesParams>(RecivedResponse.mercAllParams);
			}


		}

		//需要重新更新兵團
		if(RecivedResponse.bNeedUpdate)
		{
			
			GameRecordsParams tempGameRecord = GData.Instance.GetParam< GameRecordsParams >();
			tempGameRecord.replace(RecivedResponse.userGameRecord);
			
			MercenariesParams tempMercenaryParams =  GData.Instance.GetParam<MercenariesParams>();
			MercenarySkillsParams MercenarySkills = GData.Instance.GetParam<MercenarySkillsParams>();
			List<MercenaryUnit> allGameRecords = tempMercenaryParams.GetAll();
			
			foreach (MercenaryUnit theMerc in allGameRecords) 
			{
				if(!RecivedResponse.mercenarIDS.Contains(theMerc.uId))
				{
					tempMercenaryParams.Remove(theMerc.uId);
					MercenarySkills.removeWithMercenaryID(theMerc.uId);
				}
			}
		}
		
		// Skill states are rebuilt from the same reply before displayActive is called.
		m_RecordSkillStates = new CompoundSkillStates( receivedParams.jsonObject );
		
		displayActive();
	}
	
	void setDetailActive(bool bActiveValue)
	{
		MercenaryList.SetGameObjectActive(bActiveValue);
		m_DragPanel.SetGameObjectActive(bActiveValue);
		m_PopupList.SetGameObjectActive(bActiveValue);
	}
	
	
	/// <summary>
	/// Destroys the card template if it is still alive and clears the atlas preloader's list.
	/// </summary>
	void OnDestroy()
	{
		m_RecordLoadGameObject.DestroyGameObject();
		AtlasPreLoader.CleanUpList();
	}
	
	
	static int CompareMercenaryLeader(MercenaryCard x, MercenaryCard y)
	{
		return y.currentMercUnit.uMilitaryCount.CompareTo(x.currentMercUnit.uMilitaryCount);
	}

	static int CompareMercenaryAttack(MercenaryCard x, MercenaryCard y)
	{
		return y.currentMercUnit.uAttack.CompareTo(x.currentMercUnit.uAttack);
	}
	
	static int CompareMercenaryDefin(MercenaryCard x, MercenaryCard y)
	{
		return y.currentMercUnit.uDefence.CompareTo(x.currentMercUnit.uDefence);
	}
	
	static int CompareMercenaryHP(MercenaryCard x, MercenaryCard y)
	{
		return y.currentMercUnit.nHP.CompareTo(x.currentMercUnit.nHP);
	}
	
	public static int CompareMercenaryRarity(MercenaryCard x, MercenaryCard y) 
	{
		return x.mercenaryRarity.CompareTo(y.mercenaryRarity);
	}
	
	public int CompareMercenaryLV(MercenaryCard x, MercenaryCard y) 
	{
		return y.currentMercUnit.uLevel.CompareTo(x.currentMercUnit.uLevel);
	}
	
}
