/*
 * Manages the assault-force strip of the main control UI: a five-slot grid of mercenary slots, the
 * ordered list of picked cards, and the attack button that turns the picks into a server request.
 * Start loads a slot template asynchronously, clones it into five slots and then calls
 * rebuildRoceUnit. That method redraws the slots and header sprites from the picked list or, when
 * the current world-map unit already holds mercenaries, from that unit's list instead.
 * pushAssaultForce and slot clicks change the picks, and the m_bLoading flag makes them ignore
 * input until a rebuild finishes. onAttackButtonClick either acts on the world map directly or,
 * when a BattleReadiness screen exists, posts a request chosen by its war type and routes success
 * or failure back to the world map or to a reload of the town scene.
 */
using UnityEngine;
using System.Collections.Generic;

using ObleFen.GameManager;
using ObleFen.GameManager.Town;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.RequestManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.UserBattle;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameData.SQLMap;
using ObleFen.GameData;

using ObleFen.Utilities.Common;

/// <summary>
/// Needs a MainControll_Base on the same object and removes that component again in OnDestroy; the
/// empty menu path keeps it out of the Add Component menu.
/// </summary>
[AddComponentMenu("")]
[RequireComponent(typeof(MainControll_Base))]
public class MainControll_AssaultForce : MonoBehaviour
{
	[HideInInspector, SerializeField] UISprite m_PicTitle;
	[HideInInspector, SerializeField] UISprite m_PicDescription;
	[HideInInspector, SerializeField] UISprite m_PicGo;
	[HideInInspector, SerializeField] UIEventListener m_Attacklistener;
	[HideInInspector, SerializeField] UIDraggablePanel m_DragPanel;
	[HideInInspector, SerializeField] UIGrid m_CurrentGrid;

	/// <summary>
	/// Slot components cloned from the loaded template, five once onMainControllForceUnitLoadfinish
	/// has run; empty until then, so a rebuild before the load touches no slots.
	/// </summary>
	List<MainControll_ForceUnit> m_GridList = new List<MainControll_ForceUnit>();
	
	/// <summary>
	/// Picked cards in pick order; pushAssaultForce caps it at five, while Start adds every
	/// garrison card it is given.
	/// </summary>
	private LinkedList<MercenaryCard> m_AssaultForceLinkedList = new LinkedList<MercenaryCard>();

    /// <summary>
    /// Holds the current map unit's mercenaries while a BattleReadiness screen opened by
    /// ResetBattleReadiness is active; finishAttackOtherTownListener puts them back.
    /// </summary>
    List<MercenaryUnit> m_CurrentWorldMapUnitMercenaryList = new List<MercenaryUnit>();
#region (propertys)
	
	public UISprite PicTitle
	{ get{ return m_PicTitle;} set{ m_PicTitle = value;} }
	
	public UISprite PicDescription
	{ get{ return m_PicDescription;} set{ m_PicDescription = value;} }
	
	public UISprite PicGo
	{ get{ return m_PicGo;} set{ m_PicGo = value;} }
	
	public UIEventListener attacklistener
	{ get{ return m_Attacklistener;} set{ m_Attacklistener = value;} }
	
	public UIDraggablePanel dragPanel
	{ get{ return m_DragPanel;} set{ m_DragPanel = value;} }
	
	public UIGrid CurrentGrid
	{ get{ return m_CurrentGrid; } set{ m_CurrentGrid = value; } }
	
	/// <summary>
	/// 获得参战佣兵队列
	/// </summary>
	public List<MercenaryUnit> strikeAssaultForces
	{
		// Builds a new list on each read, in pick order, so callers can change it without touching
		// the picks.
		get
		{
			List<MercenaryUnit> temp = new List<MercenaryUnit>();
			foreach(MercenaryCard card in m_AssaultForceLinkedList)
			{
				temp.Add(card.currentMercUnit);
			}
			
			return temp;
		}
	}
	
	/// <summary>
	/// 发送给服务器的参战佣兵队列参数
	/// </summary>
	public Dictionary<string, string> strikeMercenariesParams( _MAPDATA_ theTargetMap )
	{
		// Keys run mercid1, mercid2 and so on in pick order. merccount is taken after the loop,
		// when the dictionary holds only those keys, so with three cards it is "3"; mapid is added
		// after that.
		Dictionary<string, string> temp = new Dictionary<string, string>();
		int count = 1;
		foreach(MercenaryCard card in m_AssaultForceLinkedList)
		{
			temp. Add(string.Format("mercid{0}", count) ,card.currentMercUnit.uId.ToString() );
			count++;
		}
		
		temp.Add("merccount", temp.Count.ToString());
		temp.Add("mapid", theTargetMap.uId.ToString());
		
		return temp;
	}
	
	public Dictionary<string, string> pushMercenaryGarrison(Dictionary<string, string> theReturnList)
	{
		// Adds only cards marked selected, but numbering follows list position: with cards A
		// (selected), B (not) and C (selected) the keys are mercid1 and mercid3. The passed
		// dictionary is filled and returned.
		int count = 1;
		foreach(MercenaryCard card in m_AssaultForceLinkedList)
		{
			if(card.isSelect)
			{
				theReturnList. Add(string.Format("mercid{0}", count) ,card.currentMercUnit.uId.ToString() );
			}
			
			count++;
		}
		
		return theReturnList;
	}
	
	/// <summary>
	/// True while slots are being built or rebuilt; pushAssaultForce and slot clicks ignore input
	/// while it is set. Start sets it and the end of rebuildRoceUnit clears it.
	/// </summary>
	volatile bool m_bLoading = false;
	public bool isLoading
	{get{return m_bLoading;} }
	
#endregion
	
	void Awake()
	{
		// Runs the same teardown as OnDestroy so the component starts with no slots and no picks.
		CleanUpMainControllAssaultForce();
	}
	
	void CleanUpMainControllAssaultForce()
	{
		// Destroys each slot's object before both lists are emptied; the cards are only dropped
		// from the list.
		foreach(var item in m_GridList)
		{
			Unity3DTools.DestroyGameObject(item);
		}
		
	    m_GridList.Clear();
		m_AssaultForceLinkedList.Clear();
	}
	
	public void pushAssaultForce(MercenaryCard theCard)
	{
		// Toggles a card. A picked card is removed and unselected; an unpicked one is appended and
		// selected if fewer than five are picked. A sixth pick, or any call while m_bLoading is
		// set, returns with no change.
		bool bFlag = m_AssaultForceLinkedList.Contains(theCard);
		
		if(m_bLoading)
		{
			return;
		}
		else if(bFlag)
		{
			m_AssaultForceLinkedList.Remove(theCard);
			theCard.isSelect = false;
		}
		else if(m_AssaultForceLinkedList.Count < 5 && !bFlag)
		{
			m_AssaultForceLinkedList.AddLast(theCard);
			theCard.isSelect = true; 
		}
		else
		{
			return;
		}
		
		// Blocks further input until the rebuild finishes; rebuildRoceUnit clears the flag at its
		// end.
		m_bLoading = true;
		rebuildRoceUnit();
	}
	
	void onMainControllForceUnitLoadfinish(GameObject receivedActive)
	{
		// The loaded object serves only as a template: it is hidden, cloned, then destroyed.
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		
		// Five slots, matching the five-card cap in pushAssaultForce; they are named ForceUnit_00
		// to ForceUnit_04.
		for (int i = 0; i < 5; ++i)
        {
            GameObject go = GameObject.Instantiate(receivedActive) as GameObject;
            go.transform.parent = m_CurrentGrid.transform;
            go.transform.localPosition = Vector3.zero;
            go.name = string.Format("ForceUnit_{0:00}", i);
			
			// add drag panel
            UIDragPanelContents panel = go.AddComponent<UIDragPanelContents>();
            // Lets a drag on a slot scroll the shared drag panel.
            panel.draggablePanel = m_DragPanel;
			Unity3DTools.SetGameObjectActive(go, true);

            MainControll_ForceUnit unit = go.GetComponent<MainControll_ForceUnit>();
            m_GridList.Add(unit);
		}

		Unity3DTools.DestroyGameObject(receivedActive);
		
        // Asks the grid to lay out the new children, then fills them from the picks gathered so
        // far, including any garrison cards added in Start.
        m_CurrentGrid.repositionNow = true;

        rebuildRoceUnit();
	}
	
	void onAttackButtonClick(GameObject receivedActive)
	{
		// With no BattleReadiness screen the click acts on the world map's current unit; otherwise
		// it commits the picks through a request chosen by the screen's war type.
		BattleReadiness theReadiness = BattleReadiness.self;
		
		if(theReadiness == null)
		{
			if(WorldMapManager.self == null || WorldMapManager.self.currentMapUnit == null)
			{
				return;
			}
			
			// The attack button stays shown for a unit in another country or for the player's
			// default town; for any other unit its click handler is removed.
			if(WorldMapManager.self.CurrentCountry != WorldMapManager.self.currentMapUnit.worldUnit.uCountry)
			{
				Unity3DTools.SetGameObjectActive(m_Attacklistener, true);
			}
			else if(WorldMapManager.self.UserInfoUI.currentDefaultTown.uId == WorldMapManager.self.currentMapUnit.worldUnit.uTargetID) //garrisone apoint
			{
				Unity3DTools.SetGameObjectActive(m_Attacklistener, true);
			}
			else
			{
				m_Attacklistener.onClick = null;
			}
			
			if(WorldMapManager.self != null)
			{
				// _defaultTown is used only by the second branch below, which skips the recall for
				// the default town.
				TownParams _TownParams = GData.Instance.GetParam<TownParams>();
				TownUnit _defaultTown = _TownParams.GetDefaultTown();
				if(WorldMapManager.self.currentMapUnit != null)
				{
					// Enemy-held unit (both countries set and different): stash its mercenaries
					// and open a readiness screen for an occupy war. Own-country unit other than
					// the default town: recall its mercenaries. With either country at 0, nothing
					// happens.
					if(	WorldMapManager.self.currentMapUnit.worldUnit.uCountry != WorldMapManager.self.CurrentCountry &&
						WorldMapManager.self.currentMapUnit.worldUnit.uCountry > 0 &&
						WorldMapManager.self.CurrentCountry > 0)
					{
						ResetBattleReadiness(BattleReadiness.WARTYPE.OccupyMapWar);
					}
					else if(WorldMapManager.self.currentMapUnit.worldUnit.uCountry == WorldMapManager.self.CurrentCountry &&
							WorldMapManager.self.currentMapUnit.worldUnit.uCountry > 0 &&
							WorldMapManager.self.CurrentCountry > 0 &&
							_defaultTown.wId != WorldMapManager.self.currentMapUnit.worldUnit.ID )
					{
						WorldMapManager.self.currentMapUnit.CallMercenaryBack(null);
					}
				}
			}
		}
		else
		{
            // Hides the frame and the readiness screen before the request;
            // onFailureResponeReceived shows the attack button and the readiness screen again.
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.HIDE);
            ActivitiesManager.instantiateSelf(true, true);
            Unity3DTools.SetGameObjectActive(theReadiness, false);
			// Taken once here; the world-map cases send this snapshot.
			List<MercenaryUnit> mercenaryList = strikeAssaultForces;
			
			switch(theReadiness.WarType)
			{
			case BattleReadiness.WARTYPE.ArmyEventMapWar:
				{
					// Sends the mercid keys, merccount and mapid from strikeMercenariesParams,
					// plus the war type name as battletype.
					Dictionary<string, string> sendingParams = strikeMercenariesParams( theReadiness.mapData );
					sendingParams.Add("battletype", BattleReadiness.WARTYPE.ArmyEventMapWar.ToString());
					
                    // Shows the waiting message with the string loaded by id; its callback hides
                    // the readiness grid.
                    Message.processMessage(this, SQLString._STRINGDATA_.GetString(259), () =>
					{
						Unity3DTools.SetGameObjectActive(theReadiness.CurrentGrid, false);
					});
					RequestFlowManager.postRequest("atkarmybattleconsume_.php", ClientParams.pushSID(sendingParams),
						(BaseParams receivedParams) => {
	                    // On success the campaign entry for the map's campaign is given to ArmyWND
	                    // as an event unit, and the returned activities and game records replace
	                    // local state. The readiness screen's finishCallBack runs last.
	                    Message.destroyCurrent();
						
						CampaignEventUnitsParams _CampaignEventUnitsParams = GData.Instance.GetParam<CampaignEventUnitsParams>();
	                    CampaignEventUnit _CampaignEventUnit = _CampaignEventUnitsParams.getTargetUnit(theReadiness.mapData.uMapCampagin);
	                    ArmyWND.staticSetup(null, _CampaignEventUnit);
						
						ArmyBattleRequestResponseParams ArmyBattleRequestResponse = new ArmyBattleRequestResponseParams(receivedParams.jsonObject);
						ActivitiesManager.pushActivityPackageWith(ArmyBattleRequestResponse.activities);
                        ActivitiesManager.instantiateSelf(false, true);
						
						GameRecordsParams _GameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
						_GameRecordsParams.replace(ArmyBattleRequestResponse.effectGameRecords);
						
						Unity3DTools.DestroyGameObject(theReadiness);
						theReadiness.finishCallBack();
					}, onFailureResponeReceived);
				}
				break;
			case BattleReadiness.WARTYPE.ArmyNormalMapWar:
				{
					// Same flow as the event case, except that the campaign comes from the normal
					// table and is passed as ArmyWND's first argument.
					Dictionary<string, string> sendingParams = strikeMercenariesParams( theReadiness.mapData );
					sendingParams.Add("battletype", BattleReadiness.WARTYPE.ArmyNormalMapWar.ToString());
					
                    Message.processMessage(this, SQLString._STRINGDATA_.GetString(259), () =>
					{
						Unity3DTools.SetGameObjectActive(theReadiness.CurrentGrid, false);
					});
					
					RequestFlowManager.postRequest("atkarmybattleconsume_.php", ClientParams.pushSID(sendingParams),
						(BaseParams receivedParams) => {
	                    Message.destroyCurrent();
						
						CampaignNormalUnitsParams _CampaignNormalUnitsParams = GData.Instance.GetParam<CampaignNormalUnitsParams>();
	                    CampaignNormalUnit _CampaignNormalUnit = _CampaignNormalUnitsParams.getTargetUnit(theReadiness.mapData.uMapCampagin);
	                    ArmyWND.staticSetup(_CampaignNormalUnit, null);
						
						ArmyBattleRequestResponseParams ArmyBattleRequestResponse = new ArmyBattleRequestResponseParams(receivedParams.jsonObject);
						ActivitiesManager.pushActivityPackageWith(ArmyBattleRequestResponse.activities);
                        ActivitiesManager.instantiateSelf(false, true);

						GameRecordsParams _GameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
						_GameRecordsParams.replace(ArmyBattleRequestResponse.effectGameRecords);
						
						Unity3DTools.DestroyGameObject(theReadiness);
						theReadiness.finishCallBack();
					}, onFailureResponeReceived);
				}
				break;
			case BattleReadiness.WARTYPE.WorldMapWar:
				{
					// World-map wars clear ArmyWND's static campaign setup before sending.
					ArmyWND.clearStaticSetup();
					
					WorldMapUnit messageUnit = theReadiness.currentSelect;
					
					// The world unit builds its own request parameters from the mercenary
					// snapshot.
					Dictionary<string, string> sendingParams = messageUnit.worldUnit.worldBattleParams(mercenaryList);
					
                    Message.processMessage(this, SQLString._STRINGDATA_.GetString(259), () =>
					{
						Unity3DTools.SetGameObjectActive(theReadiness.CurrentGrid, false);
					});
					
					RequestFlowManager.postRequest("worldbattleconfirm_.php", ClientParams.pushSID(sendingParams),
						(receivedParams) =>
						{
			                Message.destroyCurrent();
							
							WorldActivitysResponseParams body = new WorldActivitysResponseParams(receivedParams.jsonObject);
	                        ActivitiesManager.pushActivityPackageWith(body.activitys);
							
							WorldParams _WorldParams = GData.Instance.GetParam<WorldParams>();
							// The returned world unit goes through replaceOne, and its result is
							// written back to the selected map unit.
							messageUnit.worldUnit = _WorldParams.replaceOne(body.worldUnit);
							
							GameRecordsParams _GameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
							_GameRecordsParams.replace(body.effectGameRecords);
							
							// Unchecks the map unit's checkbox, if it has one, then drops the
							// readiness screen and checks whether the world map may still be
							// shown.
							UICheckbox theCheck = messageUnit.GetComponentInChildren<UICheckbox>();
							if(theCheck != null)
							{
								theCheck.isChecked = false;
							}
							
							Unity3DTools.DestroyGameObject(theReadiness);
							CheckBackToWorldMap();
						}, onFailureResponeReceived);
				}
				break;
			case BattleReadiness.WARTYPE.OccupyMapWar:
				{
					ArmyWND.clearStaticSetup();
					
					WorldMapUnit messageUnit = theReadiness.currentSelect;
					
					Dictionary<string, string> sendingParams = messageUnit.worldUnit.worldBattleParams(mercenaryList);
					
                    Message.processMessage(this, SQLString._STRINGDATA_.GetString(259), () =>
					{
						Unity3DTools.SetGameObjectActive(theReadiness.CurrentGrid, false);
					});
					// Same as the world-map war but posted to the occupy endpoint; success also
					// refreshes the world-map UI and closes the frame before the world-map check.
					RequestFlowManager.postRequest("occupybattleconfirm_.php", ClientParams.pushSID(sendingParams),
						(receivedParams) =>
						{
			                Message.destroyCurrent();
							
							WorldActivitysResponseParams body = new WorldActivitysResponseParams(receivedParams.jsonObject);
	                        ActivitiesManager.pushActivityPackageWith(body.activitys);
							
							WorldParams _WorldParams = GData.Instance.GetParam<WorldParams>();
							messageUnit.worldUnit = _WorldParams.replaceOne(body.worldUnit);
							
							GameRecordsParams _GameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
							_GameRecordsParams.replace(body.effectGameRecords);
							
							Unity3DTools.DestroyGameObject(theReadiness);
							UpdateWorldMapUI();
							MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.None, MainControll_Frame.STATUS.DISAPPEAR);
							CheckBackToWorldMap();
						}, onFailureResponeReceived);
				}
				break;
            case BattleReadiness.WARTYPE.ArmyGarrison:
                {
                    // Garrison sends the session parameters plus mercid keys for selected cards.
                    // Its failure handler is OnGarrisonReceived, so a failed request runs the same
                    // routing as a successful one, minus the activity update.
                    Dictionary<string, string> sendingParams = ClientParams.pushSID();
                    pushMercenaryGarrison(sendingParams);

                    Message.processMessage(this, SQLString._STRINGDATA_.GetString(259), () =>
                    {
                        Unity3DTools.SetGameObjectActive(theReadiness.CurrentGrid, false);
                    });

                    RequestFlowManager.postRequest("garrisonselect_.php", sendingParams, OnGarrisonSuccess, OnGarrisonReceived);
                }
                break;
			}
		}
	}
	private void UpdateWorldMapUI()
	{
		// Does nothing outside the world map. There it closes the frame and, when the user-info
		// panel exists, shows and refreshes it and reopens the map unit UI.
		if(WorldMapManager.self != null)
		{
			MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.None, MainControll_Frame.STATUS.DISAPPEAR);
		
			//重新加载数据
			if(WorldMapManager.self.UserInfoUI != null)
			{
				Unity3DTools.SetGameObjectActive(WorldMapManager.self.UserInfoUI, true);
				WorldMapManager.self.UserInfoUI.UpdateUI();
				WorldMapManager.self.OpenWorldMapUnitUI();
			}
		}
	}
	private void CheckBackToWorldMap()
	{
		// When the world map is no longer allowed, shows the message loaded by that string id; its
		// callback loads the MainTown scene and hides the frame.
		if(!RequestFlowManager.bAllowedOpenWorldMap && WorldMapManager.self != null)
		{
            string messageContent = SQLString._STRINGDATA_.GetString(5138);
            Message.StatusMessage(this, messageContent, () =>
			{
				ObleFen.GameManager.GLoader.startBeforeLoadLevel("MainTown");
				MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
			});
		}
	}
    void OnGarrisonSuccess(BaseParams receivedParams)
    {
        Message.destroyCurrent();
        // Re-shows the interlude object if one exists.
        if(BaseFlow.interLudeObject != null)
            Unity3DTools.SetGameObjectActive(BaseFlow.interLudeObject, true);  
        WorldActivitysResponseParams body = new WorldActivitysResponseParams(receivedParams.jsonObject);
        
        // For each garrison mercenary, removes the activity package found for it before the
        // returned packages are pushed.
        foreach(MercenaryCard mercenary in BattleReadiness.self.m_GarrisonList)
        {
            ActivitiesManager.ActivitiesPackage Package = ActivitiesManager.getActivityPackageWithMercenaryID(mercenary.currentMercUnit.uId);
            if(Package != null)
                ActivitiesManager.removeActivityPackage(Package);
        }

        ActivitiesManager.pushActivityPackageWith(body.activitys);
        OnGarrisonReceived();
    }
    void OnGarrisonReceived()
    {
        Message.destroyCurrent();
        // Checks whether any picked mercenary's activity package has type Attach; after the first
        // hit the loop keeps running but skips the lookup.
        bool isAssault = false;
        foreach(MercenaryCard mercenary in m_AssaultForceLinkedList)
        {
            if(!isAssault)
            {
                ActivitiesManager.ActivitiesPackage Package = ActivitiesManager.getActivityPackageWithMercenaryID(mercenary.currentMercUnit.uId);
                if(Package != null && Package.type == MERCENARYSTATE.Attach)
                {
                    isAssault = true;
                }
            }
        }

        UpdateWorldMapUI();

        // If any mercenary is attached, closes the readiness screen and enters the world map when
        // an interlude exists; otherwise reloads the town scene.
        if(isAssault)
        {
            ArmyWND.clearStaticSetup();
            Unity3DTools.DestroyGameObject(BattleReadiness.self);
            if(BaseFlow.interLudeObject != null)
                WorldMapManager.self.getWorldMap();//直接进入地图
        }
        else
        {
            ObleFen.GameManager.GLoader.startBeforeLoadLevel("MainTown");
        }
    }
	void onFailureResponeReceived()
	{
        // Undoes the hiding done before the request: restores the attack button and the readiness
        // screen and clears the ArmyWND setup.
        Message.destroyCurrent();
		Unity3DTools.SetGameObjectActive(m_Attacklistener, true);
		Unity3DTools.SetGameObjectActive(BattleReadiness.self, true);
		ArmyWND.clearStaticSetup();
		
		// For world-map war types only, when the world map is no longer allowed: drops the
		// readiness screen and sends the player back to MainTown after the message.
		if(!RequestFlowManager.bAllowedOpenWorldMap && BattleReadiness.self.WarType != BattleReadiness.WARTYPE.ArmyEventMapWar&& BattleReadiness.self.WarType != BattleReadiness.WARTYPE.ArmyNormalMapWar && WorldMapManager.self != null)
		{
			if(BattleReadiness.self != null)
			{
				Unity3DTools.DestroyGameObject(BattleReadiness.self);
			}
			
            string messageContent = SQLString._STRINGDATA_.GetString(5138);
			
            Message.StatusMessage(this, messageContent, () =>
			{
				ObleFen.GameManager.GLoader.startBeforeLoadLevel("MainTown");
			});
		}
		
		// Refreshes the world-map panels when on the map; otherwise shows the frame again.
		if(WorldMapManager.self != null)
		{
			Unity3DTools.SetGameObjectActive(WorldMapManager.self.UserInfoUI, true);
			WorldMapManager.self.UserInfoUI.UpdateUI();
			WorldMapManager.self.OpenWorldMapUnitUI();
		}
        else
        {
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
        }
	}
	
	void Start()
	{
		// Blocks input until the slot template has loaded and the first rebuild has run. Without a
		// drag panel the method stops here, so the template is never loaded, the attack click is
		// never bound and the flag stays set.
		m_bLoading = true;
		
		if(m_DragPanel == null)
		{
			return;
		}
		
        // For a garrison readiness screen, prefills the picks with its garrison cards so they
        // appear once the slots exist.
        if(BattleReadiness.self != null && BattleReadiness.self.m_GarrisonList.Count > 0 && BattleReadiness.self.WarType == BattleReadiness.WARTYPE.ArmyGarrison)
        {
            foreach(MercenaryCard card in BattleReadiness.self.m_GarrisonList)
            {
                m_AssaultForceLinkedList.AddLast(card);
            }
        }
        // Loads the slot template asynchronously; onMainControllForceUnitLoadfinish builds the
        // slots when it arrives.
        DownLoadManage.LoadUI(m_DragPanel, TargetLayer.LocalLayer, "MainControll", typeof(MainControll_ForceUnit).Name, onMainControllForceUnitLoadfinish);
		m_Attacklistener.onClick = onAttackButtonClick;
	}
	
    void CheckAndRestMercListInfor()
    {
		// Shows the current map unit's mercenaries in the slots instead of the picks, with their
		// clicks removed.
		SetGarrisonInfor(WorldMapManager.self.currentMapUnit.m_CurrentMercenaryList);

		// Enemy-held unit: attack sprites. Own-country unit: back and garrison-list sprites, with
		// a description that depends on whether it is a war-town map and whether it is the default
		// town. With country 0 neither branch runs, and the sprites keep what rebuildRoceUnit set.
		if(WorldMapManager.self.currentMapUnit.worldUnit.uCountry != WorldMapManager.self.CurrentCountry &&
			WorldMapManager.self.currentMapUnit.worldUnit.uCountry > 0)
		{
			PicGo.spriteName = "attackother";
			PicTitle.spriteName = "garrisonenemy";
			PicDescription.spriteName = "garrisonselect";
		}
		else
        if(WorldMapManager.self.currentMapUnit.worldUnit.uCountry > 0)
		{
			PicGo.spriteName = "back";
			PicTitle.spriteName = "garrisonlist";
		
            if(WorldMapManager.self.currentMapUnit.worldUnit.Type != WorldUnit.MAPTYPE.MtWarTownWar)
            {
                if(WorldMapManager.self.currentMapUnit.worldUnit.uTargetID == WorldMapManager.self.UserInfoUI.currentDefaultTown.uId)
                    PicDescription.spriteName = "garrisonback";
                else
                    PicDescription.spriteName = "garrisonclick";
            }
            else
            {
                PicDescription.spriteName = string.Empty;
            }
		}
		
		// The attack button shows only when the unit holds mercenaries.
		NGUITools.SetActive(attacklistener.gameObject, WorldMapManager.self.currentMapUnit.m_CurrentMercenaryList.Count > 0);
		
        PicGo.MakePixelPerfect();
        PicTitle.MakePixelPerfect();
        PicDescription.MakePixelPerfect();
    }
    void rebuildRoceUnit()
	{	
        // Starts from the assault sprites and switches to garrison sprites when on the world map
        // without a user-info panel.
        PicGo.spriteName = "Go";
        PicTitle.spriteName = "AssaultForce";
        PicDescription.spriteName = "Description";
		
		if(WorldMapManager.self != null && WorldMapManager.self.UserInfoUI == null)
		{
			PicGo.spriteName = "back";
			PicTitle.spriteName = "garrisonlist";
			PicDescription.spriteName = "garrisonback";
		}
		
		// A map unit that already holds mercenaries is shown as a garrison instead; this path
		// returns before the slot loop and before m_bLoading is cleared.
		if(WorldMapManager.self != null && WorldMapManager.self.currentMapUnit != null && WorldMapManager.self.currentMapUnit.m_CurrentMercenaryList.Count > 0)
		{
            CheckAndRestMercListInfor();
            return;
		}
		else if(WorldMapManager.self != null && WorldMapManager.self.currentMapUnit != null 
				&& WorldMapManager.self.UserInfoUI != null
				&& WorldMapManager.self.currentMapUnit.worldUnit.ID == WorldMapManager.self.UserInfoUI.currentDefaultTown.wId)
		{
			// The player's default town with no stationed mercenaries gets the garrison title and
			// description.
			PicTitle.spriteName = "garrisonlist";
			PicDescription.spriteName = "garrisonclick";
		}
		
		PicGo.MakePixelPerfect();
		PicTitle.MakePixelPerfect();
		PicDescription.MakePixelPerfect();
        // Pairs slots with cards in order. With two picks, slots 0 and 1 get cards, and slots 2 to
        // 4 are cleared along with their click handlers.
        LinkedListNode<MercenaryCard> linkNode = m_AssaultForceLinkedList.First;

        foreach (MainControll_ForceUnit allreadyhad in m_GridList)
        {
			if(linkNode == null)
			{
				UIEventListener.Get(allreadyhad.gameObject).onClick = null;
				allreadyhad.mercenaryForce = null;
				continue;
			}
			
            MercenaryCard dataPushIn = linkNode.Value;
			
            // The slot's UIEventListener component is reused on every rebuild.
            UIEventListener onClickEvent = UIEventListener.Get(allreadyhad.gameObject);
			if(dataPushIn == null)
			{
				onClickEvent.onClick = null;
				allreadyhad.mercenaryForce = null;
			}
			else
			{
				// Clicking a filled slot removes its card, unselects it and rebuilds; dataPushIn
				// is declared inside the loop, so each handler removes its own card. Clicks while
				// m_bLoading is set are ignored.
				onClickEvent.onClick =
					(GameObject received) => {
                        if (m_bLoading)
                        {
                            return;
                        }
                        
						onClickEvent.onClick = null;
						allreadyhad.mercenaryForce = null;
						m_bLoading = true;
	                    m_AssaultForceLinkedList.Remove(dataPushIn);
						dataPushIn.isSelect = false;
	                    rebuildRoceUnit();
                    };
				
				
				allreadyhad.mercenaryForce = dataPushIn.currentMercUnit;
			}
			
            linkNode = linkNode.Next;
        }

        // Rebuild done: input is accepted again, and the attack button shows only when at least
        // one card is picked.
        m_bLoading = false;
		
		NGUITools.SetActive(attacklistener.gameObject, m_AssaultForceLinkedList.Count > 0);
    }
	
	public void SetGarrisonInfor(List<MercenaryUnit> mercUnitList)
	{
        int iIndex = 0;
		// Removes every slot's click and fills the first slots in list order. Slots past the
		// list's length keep their previous mercenaryForce, and units past the slot count are not
		// shown.
		foreach(MainControll_ForceUnit item in m_GridList)
		{
			UIEventListener.Get(item.gameObject).onClick = null;
            if (iIndex < mercUnitList.Count)
            {
                item.mercenaryForce = mercUnitList[iIndex];
                iIndex ++;
            }
		}
	}
	
	void OnDestroy()
	{
		CleanUpMainControllAssaultForce();
		// Also removes the required MainControll_Base, so both components go away together.
		MainControll_Base thisComponent = gameObject.GetComponent<MainControll_Base>();
		Unity3DTools.DestroyMonoBehaviour(thisComponent);
	}
    void ResetBattleReadiness(BattleReadiness.WARTYPE targetWordType)
    {
        // Moves the map unit's mercenaries into the stash and empties the unit's list, so the
        // rebuild below shows the picks rather than the garrison; finishAttackOtherTownListener
        // restores them.
        m_CurrentWorldMapUnitMercenaryList.Clear();
        foreach (MercenaryUnit item in WorldMapManager.self.currentMapUnit.m_CurrentMercenaryList)
        {
            m_CurrentWorldMapUnitMercenaryList.Add(item); 
        }
        WorldMapManager.self.currentMapUnit.m_CurrentMercenaryList.Clear();
        rebuildRoceUnit();

        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
        // Loads the readiness screen under the map unit and, when it arrives, sets its war type,
        // target unit and finish callback.
        DownLoadManage.LoadUI(WorldMapManager.self.currentMapUnit, TargetLayer.LocalLayer, "BattleGUI", typeof(BattleReadiness).Name,
            (GameObject received) =>
            {
                BattleReadiness theReadiness = received.GetComponent<BattleReadiness>();
                theReadiness.WarType = targetWordType;
                theReadiness.currentSelect = WorldMapManager.self.currentMapUnit;
                theReadiness.finishCallBack = finishAttackOtherTownListener;
            });
    }
    void finishAttackOtherTownListener()
    {
        // Puts the stashed mercenaries back on the current map unit, empties the stash and asks
        // the world map to update; with no current map unit the stash is kept.
        if (WorldMapManager.self.currentMapUnit != null)
        {
            WorldMapManager.self.currentMapUnit.m_CurrentMercenaryList.Clear();
            foreach (MercenaryUnit item in m_CurrentWorldMapUnitMercenaryList)
            {
                WorldMapManager.self.currentMapUnit.m_CurrentMercenaryList.Add(item);
            }
            m_CurrentWorldMapUnitMercenaryList.Clear();

            WorldMapManager self = WorldMapManager.self;
            if (self != null)
            {
                self.setNeedLadeUpdate();
            }
        }
    }
}
