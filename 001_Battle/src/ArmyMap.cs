/*
 * Shows a campaign map screen for either a normal or an event campaign unit; assigning either
 * property records the war type, wires the exit button and rebuilds the map. A rebuild loads the
 * background picture, removes earlier spawned objects, then loads a button template and clones it
 * once per map point returned for the unit's group and rank, joining consecutive points with road
 * pieces. Clicking a point fills the army info panel and hooks its attack button, which checks the
 * crusade count and opens the battle readiness screen while this map is hidden. When the battle
 * finishes the map is rebuilt, and Update keeps the crusade count and countdown labels current
 * while m_bNeedUpdae is set.
 */
using UnityEngine;
using System.Collections.Generic;

using ObleFen.Utilities.Common;

using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameData.SQLMap;

using ObleFen.GameManager.UserBattle;

//map攻略
[AddComponentMenu("")]
public class ArmyMap : MonoBehaviour 
{
	/// <summary>
	/// Sprite name given to the background once its atlas arrives; it is also passed to the loader
	/// as the asset name.
	/// </summary>
	private const string BattleMapName = "Map";
	/// <summary>
	/// Prefab loaded as the template that every map point is cloned from.
	/// </summary>
	private const string ArmyMapButtonName = "Army_MapButton";
	
	public GameObject mapObject;
	public GameObject titleObject;
	
	public UISprite mapBackgroundSprite;
	
	public Vector2 reSize = Vector2.zero;
	
	/// <summary>
	/// mapObject is reset to this position on every rebuild, and point positions are computed from
	/// mapObject's position.
	/// </summary>
	public Vector3 MapStartPos = new Vector3(0, 50f, -5);
	
	public UILabel mapName;
	
	public UILabel m_CrusadeCountLable;
	public UILabel m_CrusadeRecoverLable;
		
	public UIEventListener exitButtonListener;
	
	[HideInInspector]
	private CampaignNormalUnit m_ArmyNormalMap;
	[HideInInspector]
	private CampaignEventUnit  m_ArmyEventMap;
	
    [HideInInspector]
    private BattleReadiness.WARTYPE m_RecordReadinessType;
	
	/// <summary>
	/// Progress record of the shown unit, or null when none exists; its uMapRank picks the rank
	/// requested and which points get a mark.
	/// </summary>
	private CampaignRecordUnit m_CurrentCampaignRecord;
	
	/// <summary>
	/// Fetched lazily in Update and set back to null once recovery is complete, so the next rebuild
	/// reads fresh records.
	/// </summary>
	private GameRecordUnit m_GameRecordCrudseRecover;
	private GameRecordUnit m_GameRecordCrudseMax;
		
    /// <summary>
    /// Map point clones in the order the data returned them; each neighbouring pair is joined by a
    /// road.
    /// </summary>
    private List<GameObject> mapPoint = new List<GameObject> ();
	
	/// <summary>
	/// Icons of the current points, used to highlight the clicked one.
	/// </summary>
	private List<UISprite> m_CurrentMapSpriteList = new List<UISprite>();
		
	/// <summary>
	/// Loaded templates that are still alive; a rebuild destroys whatever is listed here.
	/// </summary>
	protected List<GameObject> m_CurrentReloadObjects = new List<GameObject>();
	
	public CampaignNormalUnit armyNormalMap
	{
		get{return m_ArmyNormalMap;}
		// A null value is stored but nothing else happens, so the previous map stays on screen.
		set
		{
			m_ArmyNormalMap = value;
			if(m_ArmyNormalMap == null) return;
			m_RecordReadinessType = BattleReadiness.WARTYPE.ArmyNormalMapWar;
			setupListener();
			UpdateMap();
		}
	}
	
	public CampaignEventUnit armyEventMap
	{
		get{return m_ArmyEventMap;}
		set
		{
			m_ArmyEventMap = value;
			if(m_ArmyEventMap == null) return;
			m_RecordReadinessType = BattleReadiness.WARTYPE.ArmyEventMapWar;
			setupListener();
			UpdateMap();
		}
	}
	
	private void setupListener()
	{
		ArmyWND wnd = ArmyWND.self;
		// The exit button is only wired when the army window exists.
		if(wnd == null) return;
		
		exitButtonListener.onClick = onExitButtonClick;
	}
	
    private void onExitButtonClick(GameObject receivedActive)
    {			
		ArmyWND.clearStaticSetup();
		// Clearing the handler means further clicks cannot start a second close while the sound
		// plays.
		UIEventListener.Get(receivedActive).onClick = null;
		
		StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject,() =>  {
			MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW);
			ArmyWND.self.mainGameObjectActive(true);
		}));
    }
	
	#region MapControll
	
	
	private void destroyLoadObjects()
	{
		foreach(GameObject destroyObject in m_CurrentReloadObjects)
		{
			Unity3DTools.DestroyGameObject(destroyObject);
		}
	}
	
	private void destroyCurrentMapObjects()
	{
		if(mapObject == null) return;
		
		// Each map point clone carries a UIEventListener, so the clones are found through these
		// listeners.
		foreach(UIEventListener listener in mapObject.GetComponentsInChildren<UIEventListener>())
		{
			Unity3DTools.DestroyGameObject(listener);
		}
	}
	
	
	private void UpdateMap()
	{
		string mapStr = string.Empty;
		// Returns without any change when the unit matching the current war type is null.
		if(m_RecordReadinessType == BattleReadiness.WARTYPE.ArmyEventMapWar && m_ArmyEventMap != null)
		{
			mapStr = m_ArmyEventMap.mapPicPath;
		}
		else if(m_RecordReadinessType == BattleReadiness.WARTYPE.ArmyNormalMapWar && m_ArmyNormalMap != null)
		{
			mapStr = m_ArmyNormalMap.mapPicPath;
		}
		else return;
		
       	DownLoadManage.LoadUnit(
			mapBackgroundSprite,DownLoadManage.ResourceType.Map
			,"BattleMaps",mapStr,BattleMapName
			,onBattleMapLoadFinish);
		
		// Turns on the crusade refresh in Update.
		m_bNeedUpdae = true;
		mapObject.transform.localPosition = MapStartPos;
		
		destroyLoadObjects();
		destroyCurrentMapObjects();
		
		// Stops coroutines running on this behaviour, such as a pending close sound, before the
		// new map is built.
		StopAllCoroutines();
		setMap();
	}
	
	private void onBattleMapLoadFinish(GameObject receivedActive)
	{
		mapBackgroundSprite.atlas = receivedActive.GetComponent<UIAtlas>();
		mapBackgroundSprite.spriteName = BattleMapName;
		mapBackgroundSprite.MakePixelPerfect();
	}
	#endregion
	
	private bool m_bNeedUpdae = false;
	
	private void Update()
	{
		if(!m_bNeedUpdae) return;
		// The crusade records are read from the game data only when no cached copy exists.
		if(m_GameRecordCrudseRecover == null)
		{
			GameRecordsParams gameRecordsParam = GData.Instance.GetParam<GameRecordsParams>();
			m_GameRecordCrudseRecover = gameRecordsParam.crusadeRecoverUnit;
		}
		
		if(m_GameRecordCrudseMax == null)
		{
			GameRecordsParams gameRecordsParam = GData.Instance.GetParam<GameRecordsParams>();
			m_GameRecordCrudseMax = gameRecordsParam.crusadeMaxCountUnit;
		}
		
		System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
		
		// A missing recovery record or a recovery time already reached means the count is full.
		if(m_GameRecordCrudseRecover == null || nowTime >= m_GameRecordCrudseRecover.time)
		{
			finishCrusadeUpdate();
			return;
		}
		else if(m_GameRecordCrudseRecover != null && m_bNeedUpdae)
		{
			normalCrusadeUpdate();
		}

	}
	
	private void finishCrusadeUpdate()
	{	
		// Shows the full count as max over max, for example "5 / 5".
		m_CrusadeCountLable.text = string.Format("{0} / {1}",m_GameRecordCrudseMax.uParam1, m_GameRecordCrudseMax.uParam1);
		m_CrusadeRecoverLable.text = STATICALLRECOVERSTRING;
		m_GameRecordCrudseMax = null;
		m_GameRecordCrudseRecover = null ;
		m_bNeedUpdae = false;
	}
	
	public static string STATICALLRECOVERSTRING
	{
		get
		{
			// String entry 7504 is used as a format with entry 7002 as its argument; empty if
			// either entry is missing.
			_STRINGDATA_ ComNumdata = _STRINGDATA_.GetData(7002);
			_STRINGDATA_ ComTimedata = _STRINGDATA_.GetData(7504);
			return ComNumdata != null && ComTimedata != null ? 
				string.Format(ComTimedata.pString, ComNumdata.pString) : string.Empty;
		}
	}
	
	private _STRINGDATA_ m_AddString;
	private _STRINGDATA_ m_TitleString;
	private _STRINGDATA_ m_SubString;
	
	/// <summary>
	/// uParam1 of the recovery record is seconds per point. Example: max 5, recovery 1500 s ahead
	/// at 600 s each gives ceil(1500/600)=3 pending, so "2 / 5", and 1500%600=300 s, shown as
	/// "5:0".
	/// </summary>
	private void normalCrusadeUpdate()
	{
		System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
		
		// Clamped to zero when the recovery time is not later than now.
		System.TimeSpan diffTime = m_GameRecordCrudseRecover.time.Ticks > nowTime.Ticks ? m_GameRecordCrudseRecover.time-nowTime: new System.TimeSpan(0);
		
		uint currentCrudse = diffTime.TotalSeconds <= 0 ? m_GameRecordCrudseMax.uParam1 : m_GameRecordCrudseMax.uParam1 - System.Convert.ToUInt32(System.Math.Ceiling(diffTime.TotalSeconds / m_GameRecordCrudseRecover.uParam1));
		
		double reTime = diffTime.TotalSeconds % m_GameRecordCrudseRecover.uParam1;
		
		// Round trip through DateTime turns the remaining seconds into a TimeSpan whose parts are
		// used below.
		System.DateTime newTime = nowTime.AddSeconds(reTime);
		
		System.TimeSpan secTime = newTime - nowTime;
		
		if(m_AddString == null)
			m_AddString = _STRINGDATA_.GetData(7502);
		
		// Falls back to a plain "1" when string 7502 is missing.
		string addStr = m_AddString == null ? "1" : string.Format(m_AddString.pString,"1");
		
		if(m_TitleString == null)
			m_TitleString = _STRINGDATA_.GetData(7002);
		
		if(m_SubString == null)
			m_SubString = _STRINGDATA_.GetData(7501);
		
		string timeStr = string.Empty;
		// Days are folded into hours, so 26 hours shows as "26:…"; under an hour only minutes and
		// seconds are shown. D1 adds no zero padding.
		if(secTime.Hours != 0 || secTime.Days != 0)
		{
			timeStr = string.Format("{0:D1}:{1:D1}:{2:D1}",secTime.Days*24 + secTime.Hours,secTime.Minutes,secTime.Seconds);
		}
		else
		{
			timeStr = string.Format("{0:D1}:{1:D1}",secTime.Minutes,secTime.Seconds);
		}

		
		m_CrusadeCountLable.text = string.Format("{0} / {1}",currentCrudse, m_GameRecordCrudseMax.uParam1);
		// Without both strings, the label falls back to the raw time and the add text.
		m_CrusadeRecoverLable.text = m_TitleString != null && m_SubString != null ? string.Format(m_SubString.pString,m_TitleString.pString,timeStr,addStr) : timeStr + " " + addStr;
	}
		
	/// <summary>
	/// uLastRank is the recorded rank plus one, or 1 when no record exists; for example a record at
	/// rank 3 requests rank 4.
	/// </summary>
	public void setMap()
	{
		string currentName = string.Empty;
		uint uTargetID = 0;
		uint uLastRank = 0;
		
		m_CurrentCampaignRecord = null;
		
		if(m_RecordReadinessType == BattleReadiness.WARTYPE.ArmyEventMapWar && m_ArmyEventMap != null)
		{
			CampaignEventUnitRecordsParams eventRecord = GData.Instance.GetParam<CampaignEventUnitRecordsParams>();
			
			m_CurrentCampaignRecord = eventRecord == null ? null : eventRecord.getTargetUnit(m_ArmyEventMap.uID);
			
			uLastRank = (uint)((m_CurrentCampaignRecord == null ? 0 : m_CurrentCampaignRecord.uMapRank)+1);
			uTargetID = m_ArmyEventMap.uGroup;
			currentName = m_ArmyEventMap.pName;
		}
		else if(m_RecordReadinessType == BattleReadiness.WARTYPE.ArmyNormalMapWar && m_ArmyNormalMap != null)
		{
			CampaignNormalUnitRecordsParams eventRecord = GData.Instance.GetParam<CampaignNormalUnitRecordsParams>();
			
			m_CurrentCampaignRecord = eventRecord == null ? null : eventRecord.getTargetUnit(m_ArmyNormalMap.uID);
			
			uLastRank = (uint)((m_CurrentCampaignRecord == null ? 0 : m_CurrentCampaignRecord.uMapRank)+1);
			uTargetID = m_ArmyNormalMap.uGroup;
			currentName = m_ArmyNormalMap.pName;
		}
		
		mapName.text = currentName;
		
		// The group and rank are captured here and handed to the load callback.
		DownLoadManage.LoadUI(this,TargetLayer.UI_7,"Army",ArmyMapButtonName,(GameObject receivedActive) =>
		{
			onArmyMapButtonLoadFinish(receivedActive,uTargetID,uLastRank);
		});
	}
	
	private void onArmyMapButtonLoadFinish(GameObject receivedActive,uint uTargetID,uint uLastRank)
	{
		// The template is listed while it is being used so a rebuild can remove it; it is hidden
		// so only its clones appear.
		m_CurrentReloadObjects.Add(receivedActive);
		
		Unity3DTools.SetGameObjectActive(receivedActive,false);
		
		List<_MAPDATA_> lastMapData = _MAPDATA_.GetDataByGroupWithRank(uTargetID,uLastRank);
		
		mapPoint.Clear();
		
		m_CurrentMapSpriteList.Clear();
		
		foreach(_MAPDATA_ recordMap in lastMapData)
		{
			GameObject receivedObject = Instantiate(receivedActive) as GameObject;
			
			// A local copy gives each click handler its own map entry.
			_MAPDATA_ receivedRecordMap = recordMap;
			
			receivedObject.name = receivedRecordMap.pName;
			receivedObject.transform.parent = mapObject.transform;
			// Point z is -100; road pieces take the point's z plus one, so they lie behind the
			// points.
			receivedObject.transform.localPosition = mapObject.transform.localPosition + new Vector3(receivedRecordMap.uPosX,receivedRecordMap.uPosY,-100);
			
			mapPoint.Add(receivedObject);
			
			Unity3DTools.SetGameObjectActive(receivedObject,true);
			
			ArmyMapUnit unit = receivedObject.GetComponent<ArmyMapUnit>();
			
			UISprite iconSprite = unit.m_Icon;
			
			iconSprite.spriteName = receivedRecordMap.pPicNum;
			iconSprite.MakePixelPerfect();
			
			if(m_CurrentCampaignRecord != null)
				Unity3DTools.SetGameObjectActive(unit.m_Mark,receivedRecordMap.uRank <= m_CurrentCampaignRecord.uMapRank);
			
			m_CurrentMapSpriteList.Add(iconSprite);
			
			UIEventListener listener = receivedObject.GetComponent<UIEventListener>();
			
			listener.onClick = (Btn) =>
			{
				unitButtonActive(receivedRecordMap);
				foreach(UISprite sprite in m_CurrentMapSpriteList)
				{
					// The clicked icon turns blue and every other icon white.
					sprite.color = sprite != iconSprite ? Color.white : Color.blue;
				}
			};
		}
			
		if(mapPoint.Count >= 2)
		{
			for(int i = 1;i < mapPoint.Count;i++)
			{	
				createRoad(mapPoint[i-1].transform.localPosition,mapPoint[i].transform.localPosition);
			}
		}
		
		// The template is dropped from the list before it is destroyed, as only its clones are
		// kept.
		m_CurrentReloadObjects.Remove(receivedActive);
		Unity3DTools.DestroyGameObject(receivedActive);
	}
		
	public void createRoad(Vector3 fromPos, Vector3 toPos)
	{
		// One piece per 20 units: a distance of 100 gives 5 pieces at steps of a fifth, the first
		// at fromPos and none at toPos. Under 20 the count is 0 and no piece is placed.
		float distance = Vector3.Distance(fromPos,toPos);
		
		int count = (int)(distance/20);
		
		float xCount = (fromPos.x - toPos.x)/count;
		float yCount = (fromPos.y - toPos.y)/count;
		
		DownLoadManage.LoadUI(this,TargetLayer.UI_7,"Army","MapRoad",(mapButtonObject) =>
		{
			
			Unity3DTools.SetGameObjectActive(mapButtonObject,false);
			
			for(int i = 0;i < count;i++)
			{
				GameObject normalSimulate = Instantiate(mapButtonObject) as GameObject;				
				
				normalSimulate.transform.parent = mapObject.transform;
				normalSimulate.transform.localPosition = new Vector3(fromPos.x - xCount*i,fromPos.y - yCount*i,fromPos.z+1);
				
				Unity3DTools.SetGameObjectActive(normalSimulate,true);
			}
			
			Unity3DTools.DestroyGameObject(mapButtonObject);
		});
	}
	
	
	//battle
	
    private void unitButtonActive(_MAPDATA_ recordMap)
    {
        // Returns silently when the frame, its main control or the info panel is missing;
        // otherwise it shows the point's details and routes the attack button here.
        MainControll_Frame frame = MainControll_Frame.self;
        
        if (frame == null) return;
        if (frame.mainControll == null) return;

        MainControll_ArmyInfo searchInfo = frame.mainControll.GetComponent<MainControll_ArmyInfo>();

        if (searchInfo == null) return;

        searchInfo.setupMapDetail(recordMap);
		
		if(searchInfo != null && searchInfo.AttackButton != null)
		{
        	searchInfo.AttackButton.onClick = onAttackButtonClick;
		}
    }
	
	private void onAttackButtonClick(GameObject receivedActive)
    {
		MainControll_Frame frame = MainControll_Frame.self;
        
        if (frame == null) return;

        MainControll_ArmyInfo searchInfo = frame.mainControll.GetComponent<MainControll_ArmyInfo>();

        if (searchInfo == null) return;
		
		#region 召唤卷
		
		// The check only runs while a recovery record is cached. Example: max 5, 1500 s left at
		// 600 s each gives 3 pending, so 2 attacks remain; at 0 message 7005 is shown and the
		// attack stops.
		if(m_GameRecordCrudseRecover != null)
		{
			System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
			
			System.TimeSpan diffTime =  m_GameRecordCrudseRecover.time-nowTime;
			
			uint currentCrudse = System.Convert.ToUInt32(System.Math.Ceiling(diffTime.TotalSeconds / m_GameRecordCrudseRecover.uParam1));
			
			uint nextCrudse = m_GameRecordCrudseMax.uParam1 < currentCrudse ? 0 : m_GameRecordCrudseMax.uParam1 - currentCrudse;
			
			if(nextCrudse <= 0)
			{
				Message.StatusMessage(this,_STRINGDATA_.GetString(7005),null);
				return;
			}
		}
		
		#endregion
		
        // The info panel is hidden and its attack button cleared before the readiness screen loads
        // with this war type, the chosen map and the finish callback.
        MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.ArmyInfo, MainControll_Frame.STATUS.DISAPPEAR);
		
        searchInfo.AttackButton = null;
        DownLoadManage.LoadUI(searchInfo, TargetLayer.UI_7, "BattleGUI", typeof(BattleReadiness).Name, (GameObject received) =>
		{
			
			BattleReadiness readiness = received.GetComponent<BattleReadiness>();
			
			readiness.WarType = m_RecordReadinessType;
			readiness.mapData = searchInfo.currentMapDetail;
			readiness.finishCallBack = onFinishCallBack;
			readiness.exitButton.onClick = readiness.DestroySelfWithGameObject;
		});
		
		// This map and its parts stay hidden until onFinishCallBack shows them again.
		Unity3DTools.SetGameObjectActive(gameObject,false);
		
		objectProcess(false);
    }
	
	private void onFinishCallBack()
	{
		MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.ArmyInfo, MainControll_Frame.STATUS.SHOW);

        // After the readiness screen is destroyed, the map is rebuilt so the marks follow the new
        // progress record.
        Unity3DTools.DestroyGameObject(BattleReadiness.self);
		Unity3DTools.SetGameObjectActive(gameObject,true);
		objectProcess(true);
		
		finishReLoadMap();
	}
	
	#region BaseData
	[HideInInspector]
	private static ArmyMap g_Self = null;
    public static ArmyMap self
    {
        get { return ArmyMap.g_Self; }
    }	
	
	
	 void Awake()
    {
        // Any earlier instance is destroyed so self always refers to the newest map.
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }

    void Start()
    {
        MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.ArmyInfo, MainControll_Frame.STATUS.SHOW);
    }
	#endregion
	
	private void objectProcess(bool bActive)
	{
		Unity3DTools.SetGameObjectActive(exitButtonListener,bActive);
		Unity3DTools.SetGameObjectActive(mapObject,bActive);
   		Unity3DTools.SetGameObjectActive(titleObject,bActive);
	}

	
	/// <summary>
	/// Reassigning both properties rebuilds the map: a null unit returns early, and if both are set
	/// the event map is assigned last and sets the war type.
	/// </summary>
	private void finishReLoadMap()
	{
		ArmyWND.self.mainGameObjectActive(false);
		armyNormalMap = m_ArmyNormalMap;
		armyEventMap = m_ArmyEventMap;
	}
}
