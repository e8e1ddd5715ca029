/*
 * Drives one tile on the world map, showing its picture and its status, mark and battle
 * animations, and answering taps and garrison or recall requests for it. setupWorldData stores the
 * WorldUnit, its wild-map row and the base atlas, then draws the picture. Setting worldUnit raises
 * a dirty flag that LateUpdate checks against the ActivitiesManager package targeting this unit to
 * choose the walk, occupy or no animation. Server replies from the garrison and recall requests
 * update the shared GData params, fill m_CurrentMercenaryList and switch MainControll_Frame
 * panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.RentMercenaries;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;
using ObleFen.GameManager.UserBattle;

[AddComponentMenu(null)]
public class WorldMapUnit : MonoBehaviour {
	public enum MapUnitStatus : int {
		none = 0,
		walk,
		occupy	
	};

	/// <summary>
	/// Method name the UICheckbox calls by message when this tile's checked state changes; it must
	/// match scriptWorldMapUnitActive.
	/// </summary>
	private const string WORLDMAPUNITTOUCHMETHOD = "scriptWorldMapUnitActive";
	private const string FOLDER = "World_Common";
	private const string ANIMATION = "World_Animation";

	public UIControllSpriteAnimation m_StatusAnimation = null;
	public UISprite UnitSprite = null;
	public UIControllSpriteAnimation m_MarkAnimation = null; // 跡地マーク用
	public UIControllSpriteAnimation m_BattleAnimaion = null; // バトルマーク用
	

	[HideInInspector]
	private UIDragPanelContents m_TheDragPanelContents =  null;	
	
	[HideInInspector]
	private UIGrid m_Grid = null;	
	
	[HideInInspector]
	private WorldUnit m_WorldUnit =  null;	
	
	[HideInInspector]
	private SQLWildMap._WILDMAPUNITDATA_ m_WorldData =  null;	
	
	[HideInInspector]
	private UIAtlas m_WorldUnitAtlas =  null;	
	
	[HideInInspector]
	private bool m_bNeedLateUpdate =  false;	
	
	private MapUnitStatus m_MapUnitStatus = MapUnitStatus.none;
	private ActivitiesManager.ActivitiesPackage m_worldmapUnitActivtyPackage =  null;
	[HideInInspector]
	private MERCENARYSTATE m_SelfPacakgetMercenaryState = MERCENARYSTATE.none;
	
	/// <summary>
	/// Filled from the "datamerc" array of the last garrison reply and cleared by each reply and by
	/// the recall finish.
	/// </summary>
	public List<MercenaryUnit> m_CurrentMercenaryList = new List<MercenaryUnit>();
	
	/// <summary>
	/// Only the first assignment adds a UIDragPanelContents and binds the panel; later assignments
	/// are ignored, and the getter returns null until then.
	/// </summary>
	public UIDraggablePanel dragPanelContents{
		get{ return m_TheDragPanelContents == null ? null : m_TheDragPanelContents.draggablePanel;}
		set{ 
			if(m_TheDragPanelContents == null)
			{
				m_TheDragPanelContents = this.gameObject.AddComponent<UIDragPanelContents>();
				m_TheDragPanelContents.draggablePanel = value;				
			}
		}
	}
	
	/// <summary>
	/// Needs a UICheckbox on this GameObject; rooting it at the grid makes the tiles under that
	/// grid act as one radio group, so only one tile is selected.
	/// </summary>
	public UIGrid grid{
		get{ return m_Grid;}
		set{ 
			m_Grid = value;
			UICheckbox tempCheckBox = this.gameObject.GetComponent<UICheckbox>();
			tempCheckBox.radioButtonRoot = m_Grid == null ? null : m_Grid.transform;
			tempCheckBox.eventReceiver = this.gameObject;
			tempCheckBox.functionName = WORLDMAPUNITTOUCHMETHOD;
		}
	}

	public WorldUnit worldUnit{
		get{ return m_WorldUnit;}
		set{ 
			m_WorldUnit = value;
			setNeedToLateUpdate();
		}
	}

	public SQLWildMap._WILDMAPUNITDATA_ worldData{
		get{ return m_WorldData;}
	}
	

	public UIAtlas worldUnitAtlas{
		get{ return m_WorldUnitAtlas;}
	}
	
	/// <summary>
	/// Sets worldUnit through its property so LateUpdate runs for the new unit, then redraws the
	/// picture from the stored data.
	/// </summary>
	public void setupWorldData(WorldUnit targetWorldUnit,SQLWildMap._WILDMAPUNITDATA_ targetWorldData, UIAtlas baseMapAtlas)
	{
		worldUnit = targetWorldUnit;
		m_WorldData = targetWorldData;
		m_WorldUnitAtlas = baseMapAtlas;
		UpdatePics();
	}

	public void setNeedToLateUpdate()
	{
		m_bNeedLateUpdate = true;
	}
	
	public MapUnitStatus MapUnitCurrentStatus{
		get{ return m_MapUnitStatus;}
	}
	
	/// <summary>
	/// Without a package for this unit, a unit with uCountry above 0 shows occupy and any other
	/// shows nothing. With a move or moveAccident package, walk starts once and polling continues
	/// each frame. With any other package, occupy shows only for uCountry above 0; otherwise the
	/// animation is left as it is.
	/// </summary>
	void LateUpdate()
	{
		if(m_bNeedLateUpdate == false || m_WorldUnit == null){return;}
		m_bNeedLateUpdate = false;
		
		ActivitiesManager.ActivitiesPackage tempPackage = ActivitiesManager.getActivityPackageWithWorldActiveTargetID(m_WorldUnit.ID.ToString());
		if(tempPackage == null){
			m_SelfPacakgetMercenaryState = MERCENARYSTATE.none;
			if(m_WorldUnit.uCountry > 0){
				SetOccupyAnim();				
			}else{
				StopAnim();
			}
		}else{
			if(CheckMove (tempPackage.type))
			{
			// Comparing with the previous state keeps a running walk animation from reloading its
			// atlas on every frame.
			if(!CheckMove(m_SelfPacakgetMercenaryState)){ SetWalkAnim(); }
			m_bNeedLateUpdate = true;
			}else if(m_WorldUnit.uCountry > 0){
				SetOccupyAnim();
			}
			
			// Stored after the checks so the next frame compares against this frame's state.
			m_SelfPacakgetMercenaryState = tempPackage.type;
		}
	}

	private bool CheckMove(MERCENARYSTATE type)
	{
		return (type == MERCENARYSTATE.move || type == MERCENARYSTATE.moveAccident);
	}
	
	
	/// <summary>
	/// Non-town tiles take their sprite from the base atlas and the wild-map row at once. Town
	/// tiles load the "WorldCity" atlas asynchronously and take the sprite from WorldUnit.PicName,
	/// so the town picture and its depth are set only when the load callback runs.
	/// </summary>
	void UpdatePics()
	{
		if((m_WorldData == null && m_WorldUnit == null) || m_WorldUnit.Type == WorldUnit.MAPTYPE.none)
		{
			UnitSprite.atlas = null;
			UnitSprite.spriteName = string.Empty;
			UnitSprite.MakePixelPerfect();
		} else if (m_WorldUnit.Type != WorldUnit.MAPTYPE.town)
		{
			UnitSprite.atlas = m_WorldUnitAtlas;
			UnitSprite.spriteName = m_WorldData.pPicSpriteName;
			UnitSprite.MakePixelPerfect();
		} else if (m_WorldUnit.Type == WorldUnit.MAPTYPE.town)
		{
			DownLoadManage.LoadUnit(this.UnitSprite, DownLoadManage.ResourceType.Local,FOLDER,  "WorldCity", 
			                	delegate(GameObject atlas) {
				UnitSprite.atlas = atlas.GetComponent<UIAtlas>();
				UnitSprite.spriteName = m_WorldUnit.PicName;
				UnitSprite.MakePixelPerfect();
				// Town pictures sit at world z 205, against 235 for other tiles.
				UnitSprite.transform.position = new Vector3(UnitSprite.transform.position.x,  UnitSprite.transform.position.y, 205f);
			});
		}
		
		if(m_WorldUnit.Type != WorldUnit.MAPTYPE.town)
		{
			UnitSprite.transform.position = new Vector3(UnitSprite.transform.position.x,  UnitSprite.transform.position.y, 235f);
		}
		
		// Keeps the status animation at local z -60, in front of the tile picture.
		m_StatusAnimation.transform.localPosition = new Vector3(m_StatusAnimation.transform.localPosition.x, m_StatusAnimation.transform.localPosition.y, -60f);
		
		
	}

	/// <summary>
	/// The atlas loads asynchronously, so the sprite and prefix are set in the callback, and the
	/// state flag changes before the picture does.
	/// </summary>
	void SetOccupyAnim()
	{	
		m_MapUnitStatus = MapUnitStatus.occupy;
		Unity3DTools.SetMonoBehaviourActive(m_StatusAnimation, true);
		
		UISprite theActiveSprite = m_StatusAnimation.GetComponent<UISprite>();
		// The occupy animation is shifted to local x 24; StopAnim moves it back to 0.
		m_StatusAnimation.transform.localPosition = new Vector3 (24 , m_StatusAnimation.transform.localPosition.y, m_StatusAnimation.transform.localPosition.z );
		
		DownLoadManage.LoadUnit(m_StatusAnimation, true, DownLoadManage.ResourceType.Local,FOLDER,  ANIMATION, 
		                        	delegate(GameObject receivedAtlas) {
			theActiveSprite.atlas = receivedAtlas.GetComponent<UIAtlas>();
			
			// uCountry 1 to 4 pick the "saint", "beast", "dark" and "monster" frame sets; any
			// other value, for example 5, falls back to the "occupy" frames.
			switch(m_WorldUnit.uCountry)
			{
			case 1:
				theActiveSprite.spriteName = "saint1";
				theActiveSprite.MakePixelPerfect();
				m_StatusAnimation.namePrefix = "saint";				
				break;
			case 2:
				theActiveSprite.spriteName = "beast1";
				theActiveSprite.MakePixelPerfect();
				m_StatusAnimation.namePrefix = "beast";
				break;
			case 3:
				theActiveSprite.spriteName = "dark1";
				theActiveSprite.MakePixelPerfect();
				m_StatusAnimation.namePrefix = "dark";
				break;
			case 4:
				theActiveSprite.spriteName = "monster1";
				theActiveSprite.MakePixelPerfect();
				m_StatusAnimation.namePrefix = "monster";
				break;
			default:
				theActiveSprite.spriteName = "occupy_01";
				theActiveSprite.MakePixelPerfect();
				m_StatusAnimation.namePrefix = "occupy";
				break;
			}
			
			// The occupy animation loops at 6 frames per second.
			m_StatusAnimation.anmationType = UIControllSpriteAnimation.AnimationType.Loop;
			m_StatusAnimation.framesPerSecond = 6;
		});				
	}

	/// <summary>
	/// The walk animation uses the Pinpon type at 2 frames per second, with frames named from
	/// "walk_01".
	/// </summary>
	void SetWalkAnim()
	{
		m_MapUnitStatus = MapUnitStatus.walk;
		Unity3DTools.SetMonoBehaviourActive(m_StatusAnimation, true);
		
		UISprite theActiveSprite = m_StatusAnimation.GetComponent<UISprite>();
		DownLoadManage.LoadUnit(m_StatusAnimation, true, DownLoadManage.ResourceType.Local,FOLDER,  ANIMATION, delegate(GameObject receivedAtlas) {
			theActiveSprite.atlas = receivedAtlas.GetComponent<UIAtlas>();
			theActiveSprite.spriteName = "walk_01";
			theActiveSprite.MakePixelPerfect();
			m_StatusAnimation.namePrefix = "walk";
			m_StatusAnimation.anmationType = UIControllSpriteAnimation.AnimationType.Pinpon;
			m_StatusAnimation.framesPerSecond = 2;
		});
		
	}

	/// <summary>
	/// Besides hiding the animation and clearing its sprite, resets the remembered package state so
	/// a later move starts the walk animation again.
	/// </summary>
	void StopAnim()
	{
		m_MapUnitStatus = MapUnitStatus.none;
		m_StatusAnimation.StopAllCoroutines();
		m_StatusAnimation.transform.localPosition = new Vector3 (0 , m_StatusAnimation.transform.localPosition.y, m_StatusAnimation.transform.localPosition.z );
		Unity3DTools.SetMonoBehaviourActive( m_StatusAnimation, false);
		UISprite tempSprite = m_StatusAnimation.GetComponent<UISprite>();
		tempSprite.spriteName = string.Empty;
		tempSprite.atlas = null;	
		
		this.m_SelfPacakgetMercenaryState = MERCENARYSTATE.none; 
	}

	void SetMarkAnim()
	{
		Unity3DTools.SetMonoBehaviourActive(m_MarkAnimation, true);
		
		UISprite theActiveSprite = m_MarkAnimation.GetComponent<UISprite>();
		DownLoadManage.LoadUnit(m_MarkAnimation, true, DownLoadManage.ResourceType.Local,FOLDER,  ANIMATION, delegate(GameObject receivedAtlas) {
			theActiveSprite.atlas = receivedAtlas.GetComponent<UIAtlas>();
			theActiveSprite.spriteName = "stigmatamark01";
			theActiveSprite.MakePixelPerfect();
			m_MarkAnimation.namePrefix = "stigmatamark";
			m_MarkAnimation.anmationType = UIControllSpriteAnimation.AnimationType.Pinpon;
			m_MarkAnimation.framesPerSecond = 2;
		});
		
	}

	/// <summary>
	/// Stops the running frames, hides the mark and clears its sprite and atlas so no old frame
	/// stays on screen.
	/// </summary>
	void StopMarkAnim()
	{
		m_MarkAnimation.StopAllCoroutines();
		Unity3DTools.SetMonoBehaviourActive( m_MarkAnimation, false);
		UISprite tempSprite = m_MarkAnimation.GetComponent<UISprite>();
		tempSprite.spriteName = string.Empty;
		tempSprite.atlas = null;	
	}

	void SetBattleAnim()
	{
		Unity3DTools.SetMonoBehaviourActive(m_BattleAnimaion, true);
		
		UISprite theActiveSprite = m_BattleAnimaion.GetComponent<UISprite>();
		DownLoadManage.LoadUnit(m_BattleAnimaion, true, DownLoadManage.ResourceType.Local,FOLDER,  ANIMATION, delegate(GameObject receivedAtlas) {
			theActiveSprite.atlas = receivedAtlas.GetComponent<UIAtlas>();
			theActiveSprite.spriteName = "battle01";
			theActiveSprite.MakePixelPerfect();
			m_BattleAnimaion.namePrefix = "battle";
			m_BattleAnimaion.anmationType = UIControllSpriteAnimation.AnimationType.Pinpon;
			m_BattleAnimaion.framesPerSecond = 2;
		});
		
	}

	void StopBattleAnim()
	{
		m_BattleAnimaion.StopAllCoroutines();
		Unity3DTools.SetMonoBehaviourActive( m_BattleAnimaion, false);
		UISprite tempSprite = m_BattleAnimaion.GetComponent<UISprite>();
		tempSprite.spriteName = string.Empty;
		tempSprite.atlas = null;	
	}

	/// <summary>
	/// Shows the mark animation for 60 seconds and then hides it.
	/// </summary>
	IEnumerator CallMarkAnime()
	{
		SetMarkAnim();
		yield return new WaitForSeconds(60f);	
		StopMarkAnim();
	}
	
	/// <summary>
	/// Stopping first resets the mark, so a repeated call restarts the full 60 seconds. The
	/// coroutine runs on the battle animation's UISprite, so it belongs to that component rather
	/// than to this one.
	/// </summary>
	public void CallMarkWorldMap()
	{
		UISprite tempSprite = m_BattleAnimaion.GetComponent<UISprite>();
		StopMarkAnim();
		tempSprite.StartCoroutine(CallMarkAnime());
	}

	IEnumerator CallBattleAnime()
	{
		SetBattleAnim();
		yield return new WaitForSeconds(60f);	
		StopBattleAnim();
	}
	
	/// <summary>
	/// Same pattern as CallMarkWorldMap: reset the battle mark, then show it for 60 seconds on a
	/// coroutine of its own sprite.
	/// </summary>
	public void CallBattleWorldMap()
	{
		UISprite tempSprite = m_BattleAnimaion.GetComponent<UISprite>();
		StopBattleAnim();
		tempSprite.StartCoroutine(CallBattleAnime());
	}
	
	/// <summary>
	/// Called by the UICheckbox set up in the grid setter; checking makes this tile
	/// WorldMapManager's current unit and unchecking clears it. It does nothing when no
	/// WorldMapManager exists.
	/// </summary>
	private void scriptWorldMapUnitActive(bool bReceivedBool)
	{
		WorldMapManager singleManager = WorldMapManager.self;
		if(singleManager == null){return;}
		
		singleManager.currentMapUnit = bReceivedBool ? this : null;
		
	}



	/// <summary>
	/// Sends the session parameters, the player's selected country and this unit's ID to
	/// getenemygarrison_.php; GetEnemyGarrisonInfor handles the reply.
	/// </summary>
	public void GetGarrison(GameObject receivedActive)
	{

		Dictionary<string, string> tempParams = ClientParams.pushSID();
		GameRecordsParams tempGameRecordsParam = GData.Instance.GetParam<GameRecordsParams>();
		tempParams.Add("countryparams",  tempGameRecordsParam.countrySelect + "");
		
		tempParams.Add("worldtargetparams", m_WorldUnit.ID + "");
		
		
		RequestFlowManager.postRequest("getenemygarrison_.php", tempParams, GetEnemyGarrisonInfor);
	}


	/// <summary>
	/// Same request as GetGarrison, sent to getselfgarrison_.php and handled by
	/// GetSelfGarrisonInfor.
	/// </summary>
	public void GetSelfGarrison(GameObject receivedActive)
	{

		Dictionary<string, string> tempParams = ClientParams.pushSID();
		GameRecordsParams tempGameRecordsParam = GData.Instance.GetParam<GameRecordsParams>();
		tempParams.Add("countryparams",  tempGameRecordsParam.countrySelect + "");
		
		tempParams.Add("worldtargetparams", m_WorldUnit.ID + "");
		
		
		RequestFlowManager.postRequest("getselfgarrison_.php", tempParams, GetSelfGarrisonInfor);
	}


	/// <summary>
	/// Merges the reply into the shared mercenary and activity params, lists the garrison from
	/// "datamerc" and opens the AssaultForce panel.
	/// </summary>
	private void GetSelfGarrisonInfor(BaseParams receivedParams)
	{

		BattleResultParams infor = new BattleResultParams(receivedParams.ToString());

		if(infor.allMercenaries != null)
		{
			MercenariesParams tempAllMercenary = GData.Instance.GetParam<MercenariesParams>();
			tempAllMercenary.replace(infor.allMercenaries);
		}
		
		if(infor.allActivities != null)
		{
			
			MercenariesActivitiesParams tempAllActivityParams = GData.Instance.GetParam<MercenariesActivitiesParams>();
			// Each returned activity replaces the stored one with the same uMid, so an activity
			// present in both lists is kept once.
			foreach(MercenaryActivityParams tempSingActivity in infor.allActivities.GetAll())
			{
				MercenaryActivityParams tempOld = tempAllActivityParams.getMercenaryActivitysWithID(tempSingActivity.uMid);
				tempAllActivityParams.Remove(tempOld);
				tempAllActivityParams.Add(tempSingActivity);
			}
			
			// The merged activities are stored back and the activity window refreshed only when an
			// ActivitiesManager exists.
			if(ActivitiesManager.self != null)
			{
				GData.Instance.SetParam<MercenariesActivitiesParams>(tempAllActivityParams);
				
				
				ActivitiesManager.self.CleanUpAndResetActivities();
				ActivitiesManager.self.setNeedLateUpdate();
				ActivitiesManager.clearAndDestroyCurrentWnd();		
				
			}
		}
		
		
		m_CurrentMercenaryList.Clear();
		
		JToken returnParam = null;
		receivedParams.jsonObject.TryGetValue("datamerc", out returnParam);	
		MercenariesParams tempMercParams = new MercenariesParams(returnParam);
		foreach(MercenaryUnit tempMercenaryUnit in tempMercParams.GetAll())
		{
			m_CurrentMercenaryList.Add(tempMercenaryUnit);
			
		}
		MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.AssaultForce, MainControll_Frame.STATUS.SHOW);
	}


	/// <summary>
	/// Stores the whole reply as the shared RentEnemyMercenarisParams before listing the garrison,
	/// so later screens can read it from GData.
	/// </summary>
	private void GetEnemyGarrisonInfor(BaseParams receivedParams)
	{
		m_CurrentMercenaryList.Clear();
		
		JToken returnParam = null;
		RentEnemyMercenarisParams singleRentEnmey = new RentEnemyMercenarisParams((JToken)receivedParams.jsonObject);
		GData.Instance.SetParam<RentEnemyMercenarisParams>(singleRentEnmey);
		
		receivedParams.jsonObject.TryGetValue("datamerc", out returnParam);	
		MercenariesParams tempMercParams = new MercenariesParams(returnParam);
		foreach(MercenaryUnit tempMercenaryUnit in tempMercParams.GetAll())
		{
			m_CurrentMercenaryList.Add(tempMercenaryUnit);
			
		}
		MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.AssaultForce, MainControll_Frame.STATUS.SHOW);
	}
	
	/// <summary>
	/// If this tile was the selected one, clears the selection and returns the control frame to the
	/// Command panel.
	/// </summary>
	void OnDestroy()
	{
		WorldMapManager singleManager = WorldMapManager.self;
		
		if(singleManager != null && singleManager.currentMapUnit == this)
		{
			singleManager.currentMapUnit = null;
			MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW);
		}
	}


	#region CallMercenaryBack

	/// <summary>
	/// Works only when ActivitiesManager holds an occupyReady package targeting this unit and a
	/// WorldMapManager exists. The confirmation text is string 8518 formatted with the leader
	/// title, or an empty string if it is null, and the package status. Confirming posts the
	/// package's battle parameters to occupychk_.php; backing out only runs the town check.
	/// </summary>
	public void CallMercenaryBack(GameObject receivedActive)
	{
		m_worldmapUnitActivtyPackage = ActivitiesManager.getActivityPackageWithTargetIDAndState(worldUnit.ID + "", MERCENARYSTATE.occupyReady);
		if(WorldMapManager.self != null && m_worldmapUnitActivtyPackage != null)
		{
			if(m_worldmapUnitActivtyPackage.type != MERCENARYSTATE.occupyReady){return;}

			voidListener backButtonListener = delegate() {
				WorldMapCheckBackToTown();
			};
			
			voidListener destroyFinishListener = delegate() {
				Message.destroyCurrent();
				WorldMapCheckBackToTown();
			};

			SQLString._STRINGDATA_ theTempMessae = SQLString._STRINGDATA_.GetData(8518);

			if(WorldMapManager.self != null)
			{
					Message.ChooseMessage(WorldMapManager.self, string.Format(theTempMessae.pString, 
							(m_worldmapUnitActivtyPackage.activityLeaderTitle ?? "" )+ " " + m_worldmapUnitActivtyPackage.activityStatusContents(false)), () => {
						Dictionary<string, string> tempParams = ClientParams.pushSID();
						m_worldmapUnitActivtyPackage.battleRequestParams(ref tempParams);
						RequestFlowManager.postRequest("occupychk_.php", tempParams, delegate(BaseParams receivedParams){
						
						// The reply is applied before the dialog is closed and the town check
						// runs.
						finishOccupyUpdate(receivedParams);
						destroyFinishListener();
						});

					

					}, backButtonListener, false);
				}				

		}
	}
	#endregion

	/// <summary>
	/// Closes any open message; when RequestFlowManager no longer allows the world map, shows
	/// string 5138 and loads the town once it is dismissed.
	/// </summary>
	void WorldMapCheckBackToTown()
	{	Message.destroyCurrent();
		if(RequestFlowManager.bAllowedOpenWorldMap == false && WorldMapManager.self != null)
		{
			string  tempNetErrorMessage = SQLString._STRINGDATA_.GetString(5138);				
			Message.StatusMessage(WorldMapManager.self, tempNetErrorMessage, LoadTown);
		}		
	}
	/// <summary>
	/// Loads MainTown and hides the control frame, but only when the current scene is not already
	/// MainTown.
	/// </summary>
	void LoadTown()
	{
		if(GLoader.g_CurrentSceneLevel != LevelFlows.MainTown)
		{
			GLoader.startBeforeLoadLevel("MainTown",null);
			MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);

		}
		
	}

	/// <summary>
	/// Applies the occupy result to the shared data in turn: default town, user, affected
	/// mercenaries, game records and the processed world unit. It then replaces the finished
	/// activity package with the returned activities and redraws the tile for that unit.
	/// </summary>
	private void finishOccupyUpdate(BaseParams receivedParams)
	{


		MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.CommandSub, MainControll_Frame.STATUS.SHOW);
		OccupyResultParams paramsData = new OccupyResultParams((JToken)receivedParams.jsonObject);

		TownParams tempTownParams = GData.Instance.GetParam<TownParams>();
		TownUnit  defaultTown = tempTownParams.GetDefaultTown();
		paramsData.updateAboutTownParams(defaultTown);

		UserParams tempUserParam = GData.Instance.GetParam<UserParams>();
		paramsData.updateAboutUserParams(tempUserParam);

		
		if(paramsData.effectMercs != null)
		{
			MercenariesParams tempAllMercenary = GData.Instance.GetParam<MercenariesParams>();
			tempAllMercenary.replace(paramsData.effectMercs);
		}
		

		GameRecordsParams tempGameRecordParam = GData.Instance.GetParam<GameRecordsParams>();
		tempGameRecordParam.replace(paramsData.effectGameRecords);

		WorldParams worldParams = GData.Instance.GetParam<WorldParams>();
		if(worldParams != null)
		{
			worldParams.replaceOne(paramsData.processWorldUnit);
		}

		// The package saved in CallMercenaryBack is removed before the new activities are added.
		ActivitiesManager.removeActivityPackage(m_worldmapUnitActivtyPackage);
		ActivitiesManager.pushActivityPackageWith(paramsData.allActivities);
		
		ActivitiesManager.clearAndDestroyCurrentWnd();


		if(WorldMapManager.self != null && worldParams != null)
		{
			WorldMapUnit recentWorldUnit = null;
			
			// Finds the tile whose key is the processed unit's ID; both that tile and this one
			// take the new WorldUnit, which sets their dirty flags so LateUpdate redraws their
			// animations.
			if(WorldMapManager.self.WorldMapUnitList.TryGetValue(paramsData.processWorldUnit.ID, out recentWorldUnit))
			{
				recentWorldUnit.worldUnit = paramsData.processWorldUnit;
				this.worldUnit = paramsData.processWorldUnit;
				recentWorldUnit.setNeedToLateUpdate();
			
			}			
		}
		
		if(WorldMapManager.self != null && WorldMapManager.self.UserInfoUI != null)
		{
			
			Unity3DTools.SetGameObjectActive(WorldMapManager.self.UserInfoUI, true);
			WorldMapManager.self.UserInfoUI.UpdateAreaCount();
		}
		

		// Clears the garrison list and the saved package so a later recall starts from a fresh
		// lookup.
		m_CurrentMercenaryList.Clear();
		m_worldmapUnitActivtyPackage = null;
		WorldMapCheckBackToTown();
	}
	

}
