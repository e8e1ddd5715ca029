/*
 * Drives the town screen. It lays out one clickable building tile per map entry inside a draggable
 * NGUI panel and attaches optional background, level and name overlays to those tiles. It also
 * runs a build-queue window, a camera zoom toggle and a manual resource refresh. enterTown is the
 * entry point: it clears earlier tiles and templates, then loads a BuildingUnit template whose
 * callback, mapUnitBuild, clones it per map entry, requests the toggle buttons and pushes the town
 * into each StringFramework. Selecting a building only sets a dirty flag, and Update calls
 * selfUpdate to swap the MainControll_Frame menu; Update also refreshes StringFramework text on
 * the resource record's period boundaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.Utilities;
using ObleFen.InterfaceManager;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.UserBattle;

/// <summary>
/// Reached through the static self property, which Awake sets. The required MainControll_Frame is
/// driven through its static status setters.
/// </summary>
[AddComponentMenu("")]
[RequireComponent(typeof(MainControll_Frame))]
public class FrameTown : MonoBehaviour
{
	//##########################private################################
	private const float CAMERA_ORIGIN_SIZE = 320f;
	/// <summary>
	/// Orthographic size for the whole-town view; the normal view uses 320, so the larger size
	/// shows more of the map.
	/// </summary>
	private const float CAMERA_CHANGE_SIZE = 435f;
	/// <summary>
	/// Camera and panel presets for the two view modes; ResetTownAllView picks the ORIGIN or CHANGE
	/// set from m_bAllTown, using PANEL_*_CENTER and PANEL_*_SIZE as the panel's clip center and
	/// size.
	/// </summary>
	private Vector2 CAMERA_ORIGIN_CENTER = new Vector2(0, 0);
	private Vector2 CAMERA_CHANGE_CENTER = new Vector2(0, 130);
	private Vector2 PANEL_ORIGIN_CENTER = new Vector2(0, 360);
	private Vector2 PANEL_CHANGE_CENTER = new Vector2(0, 480);
	private Vector2 PANEL_ORIGIN_SIZE = new Vector2(960, 640);
	private Vector2 PANEL_CHANGE_SIZE = new Vector2(1320, 900);
	/// <summary>
	/// Panel local position restored in both modes, so any drag offset is reset whenever the view
	/// is reapplied.
	/// </summary>
	private Vector2 PANEL_ORIGIN_POS = new Vector2(0, -360);

	private Camera m_TownCamera = null;

	[HideInInspector]
	private static FrameTown g_Self = null;
	public static FrameTown self
	{
		get { return g_Self; }
	}

	/// <summary>
	/// Null until enterTown has found a town; otherwise asks BuildParams for that town's survey on
	/// every read.
	/// </summary>
	public BuildUnitSurvey selectedBuildDataSuvery
	{ 
		get
		{
			if (m_SelectedTownUnit == null) 
			{ 
				return null; 
			}
			
			var allBuildingParams = GData.Instance.GetParam<BuildParams>();
			return allBuildingParams.GetBuildSurvey(m_SelectedTownUnit);
		}
	}

	[HideInInspector]
	private TownUnit m_SelectedTownUnit = null;
	public TownUnit selectedTownUnit { get { return m_SelectedTownUnit; } }
	
	[HideInInspector]
	private BuildingUnit m_SelectedBuildingUnit = null;
	/// <summary>
	/// Setting a different unit marks the frame dirty so the next Update runs selfUpdate; assigning
	/// the same unit again does nothing.
	/// </summary>
	public BuildingUnit selectedBuildingUnit
	{ 
		get { return m_SelectedBuildingUnit; }
		set 
		{
			if (m_SelectedBuildingUnit == value) { return; }
			m_SelectedBuildingUnit = value;
			m_bSetNeedUpdate = true;
		}
	}
	
	private bool m_bStarted = false;
	/// <summary>
	/// Dirty flag read by Update. selfUpdate leaves it set until Start has run, so a selection made
	/// earlier is applied on the first frame after Start.
	/// </summary>
	private bool m_bSetNeedUpdate = false;
	public void setNeedUpdate()
	{
		m_bSetNeedUpdate = true;
	}

	[HideInInspector]
	[SerializeField]
	private Vector3 m_TownUnitOffset = Vector3.zero;
	/// <summary>
	/// Per-tile step used by mapUnitBuild: x scales tileX - tileY, y scales tileX + tileY - 2, and
	/// z scales half of tileX + tileY - 1.
	/// </summary>
	public Vector3 townUnitOffset
	{
		get
		{
			return m_TownUnitOffset;
		}
		set
		{
			m_TownUnitOffset = value;
		}
	}

	[SerializeField]
	[HideInInspector]
	private Vector3 m_TownUnitPanelPosition = Vector3.zero;
	/// <summary>
	/// The getter refreshes the cached value from the live panel transform when a panel is assigned
	/// and otherwise returns the serialized copy; the setter writes both.
	/// </summary>
	public Vector3 townUnitPanelPosition
	{ 
		get
		{
			if (m_TownUnitPanel != null) { m_TownUnitPanelPosition = m_TownUnitPanel.transform.localPosition; }
			return m_TownUnitPanelPosition;
		}
		set
		{
			m_TownUnitPanelPosition = value;
			if (m_TownUnitPanel != null) { m_TownUnitPanel.transform.localPosition = m_TownUnitPanelPosition; }
		}
	}

	[HideInInspector]
	[SerializeField]
	private UIDraggablePanel m_TownUnitPanel = null;
	public UIDraggablePanel townUnitPanel
	{
		get
		{
			return m_TownUnitPanel;
		}
		set
		{
			m_TownUnitPanel = value;
		}
	}

	[HideInInspector]
	private UIEventListener m_BackgroundListener = null;
	public UIEventListener backgroundListener
	{ 
		get { return m_BackgroundListener; }
		// Reparents the listener under the panel's UIGrid, clears its click handler and gives it a
		// unit BoxCollider plus UIDragPanelContents, so dragging on the background scrolls the
		// town panel. This needs m_TownUnitPanel set, with a UIGrid child.
		set
		{
			m_BackgroundListener = value;
			if (m_BackgroundListener != null)
			{
				var unitPanel = m_TownUnitPanel.GetComponentInChildren<UIGrid>();
				m_BackgroundListener.transform.parent = unitPanel.transform;
				m_BackgroundListener.onClick = null;
				var collider = m_BackgroundListener.gameObject.AddComponent<BoxCollider>();
				collider.size = Vector3.one;
				collider.center = Vector3.zero;
				UIDragPanelContents uiDrag = m_BackgroundListener.gameObject.AddComponent<UIDragPanelContents>();
				uiDrag.draggablePanel = m_TownUnitPanel;
			}
		}
	}

	//##########################public################################
	private SortedList<string, BuildingUnit> m_CurrentTownUnit = new SortedList<string, BuildingUnit>();
	/// <summary>
	/// Templates currently being cloned. Each load callback adds its template here, then removes
	/// and destroys it when done; clearAllReadObject destroys anything still listed.
	/// </summary>
	private List<GameObject> m_CurrentReadObjects = new List<GameObject>();
	/// <summary>
	/// Destroys every tile GameObject and empties the sortKey map; runs before a town is rebuilt
	/// and on destroy.
	/// </summary>
	void clearCurrentTownUnits()
	{
		var enumerator = m_CurrentTownUnit.Values.GetEnumerator();
		while (enumerator.MoveNext())
		{
			var unit = enumerator.Current;
			Unity3DTools.DestroyGameObject(unit);
		}
		
		m_CurrentTownUnit.Clear();
	}
	void clearAllReadObject()
	{
		var enumerator = m_CurrentReadObjects.GetEnumerator();
		while (enumerator.MoveNext())
		{
			var go = enumerator.Current;
			Unity3DTools.DestroyGameObject(go);
		}
		m_CurrentReadObjects.Clear();
	}

	//TrunBG
	public void SetTrun()
	{
		// Each button is requested only while its field is still null; the load callbacks fill
		// those fields.
		if (BgBtn == null)
		{
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.FRONT, "Town", "BgTrunBtn", setBgTrunListener);
		}
		if (LvBtn == null)
		{
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.FRONT, "Town", "LvTrunBtn", SetLvTrunListener);
		}
		if (m_CameraBtn == null)
		{
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.FRONT, "Town", "ChangeCameraBtn", SetCameraBtnListener);
		}
		if (m_UpdateResourceBtn == null)
		{
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.FRONT, "Town", "UpdateResourceBtn", SetUpdateResourceBtnListener);
		}
	}

	//Que
	public GameObject m_QueOpenBtn = null;
	public QueWND m_QueWnd = null;
	public void setQueOpenBtn()
	{
		if (m_QueOpenBtn == null)
		{
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.FRONT, "Queues", "QueOpenBtn", onQueOpenBtnLoadFinish);
		}
	}
	/// <summary>
	/// The queue button is shown only when at least one build in BuildParams ends after the current
	/// server time. Those builds are copied into BuildingChkTime, which is added to the
	/// SQLiteManager object if none exists.
	/// </summary>
	void onQueOpenBtnLoadFinish(GameObject receivedActive)
	{
		m_QueOpenBtn = receivedActive;
		m_QueOpenBtn.transform.localPosition = new Vector3(430, 150, -10);
		var chkTime = BuildingChkTime.self;
		bool bActive = false;
		if (chkTime == null)
		{
			chkTime = SQLiteManager.self.gameObject.AddComponent<BuildingChkTime>();
		}
		
		var Builds = GData.Instance.GetParam<BuildParams>();
		// Cleared first so repeated loads do not duplicate entries.
		chkTime.buildDataList.Clear();
		foreach (var Build in Builds.GetAll())
		{
			if (Build.EndTime > ClientParams.NOWSERVERUTCTIME)
			{
				chkTime.buildDataList.Add(Build);
				chkTime.UpdateList();
				bActive = true;
			}
		}
		
		Unity3DTools.SetGameObjectActive(m_QueOpenBtn, bActive);
		m_QueOpenBtn.GetComponent<UIEventListener>().onClick = onQueOpenClick;
	}

	// Bg 按鈕
	public UIEventListener BgBtn = null;
	/// <summary>
	/// Places the background toggle, shows the saved on/off state and applies it at once to the
	/// existing tiles before wiring clicks.
	/// </summary>
	void setBgTrunListener(GameObject BTN)
	{
		this.BgBtn = BTN.GetComponent<UIEventListener>();
		this.BgBtn.transform.localPosition = new Vector3(-400, 210, -10);
		var trunBtn = this.BgBtn.GetComponent<TrunBtn>();
		trunBtn.Trun.spriteName = SystemSetting.getTownBuildBgStates() ? "on" : "off";
		this.bgBtnClick();
		this.BgBtn.onClick = onBgButtonClick;
	}

	/// <summary>
	/// Flips the saved background setting, updates the indicator sprite, then applies the new
	/// state.
	/// </summary>
	void onBgButtonClick(GameObject receivedActive)
	{
		var trunBtn = receivedActive.GetComponent<TrunBtn>();
		if(SystemSetting.getTownBuildBgStates())
		{
			SystemSetting.setTownBuildBgStates(false);
			trunBtn.Trun.spriteName = "off";
		}
		else
		{
			SystemSetting.setTownBuildBgStates(true);
			trunBtn.Trun.spriteName = "on";
		}
		this.bgBtnClick();
	}
	
	/// <summary>
	/// When the setting is off, this stops the button's coroutines and clears the backgrounds. When
	/// it is on, it loads the BuildUnit_Back template, which bgTurnAll clones onto every tile.
	/// </summary>
	public void bgBtnClick()
	{
		// 如果Trun在Off状态
		var trunBtn = this.BgBtn.GetComponent<TrunBtn>();
		if (!SystemSetting.getTownBuildBgStates())
		{
			trunBtn.StopAllCoroutines();
			this.clearBgTurn();
		}
		else
		{
			DownLoadManage.LoadUI(trunBtn, true, GLoader.TargetLayer.TIP, "Build", "BuildUnit_Back", bgTurnAll);
		}
	}

	public void clearBgTurn()
	{
		var clearList = m_TownUnitPanel.GetComponentsInChildren<BuildingUnit>(true);
		foreach (var item in clearList)
		{
			item.buildUnitBackGround = null;
		}
	}
	/// <summary>
	/// The template is hidden while held, cloned once per BuildingUnit under the panel (inactive
	/// ones included) with each clone parented to its tile, then destroyed.
	/// </summary>
	void bgTurnAll(GameObject receivedObject)
	{
		Unity3DTools.SetGameObjectActive(receivedObject, false);
		m_CurrentReadObjects.Add(receivedObject);

		var p = GData.Instance.GetParam<GameRecordParams>();
		// From tutorial step 46 onward the template gets the "Normal" sprite before cloning, so
		// every clone inherits it.
		if (p.theTutorialsSteps >= 46)
		{
			var bgSpr = receivedObject.GetComponent<UISprite>();
			bgSpr.spriteName = "Normal";
		}

		var currentClassList = m_TownUnitPanel.GetComponentsInChildren<BuildingUnit>(true);
		foreach (var item in currentClassList)
		{
			var go = UnityEngine.Object.Instantiate(receivedObject) as GameObject;
			go.name = "BuildUnit_Back";
			go.transform.parent = item.gameObject.transform;
			item.buildUnitBackGround = go;
		}
		m_CurrentReadObjects.Remove(receivedObject);
		Unity3DTools.DestroyGameObject(receivedObject);
	}

	// Lv 按鈕 
	public UIEventListener LvBtn = null;
	/// <summary>
	/// Sets the level/name toggle's sprites from the saved mode: TurnNumber shows "lv", TurnName
	/// shows "name", and any other mode shows "all" with the indicator off. The mode is then
	/// applied to the tiles.
	/// </summary>
	void SetLvTrunListener(GameObject receivedActive)
	{
		this.LvBtn = receivedActive.GetComponent<UIEventListener>();
		this.LvBtn.transform.localPosition = new Vector3(-300, 210, -10);
		var trunBtn = this.LvBtn.GetComponent<TrunBtn>();
		if (SystemSetting.getTownBuildLvStates() == SystemSetting.TurnLv.TurnNumber)
		{
			trunBtn.m_BG.spriteName = "lv";
			trunBtn.Trun.spriteName = "on";
		}
		else if (SystemSetting.getTownBuildLvStates() == SystemSetting.TurnLv.TurnName)
		{
			trunBtn.m_BG.spriteName = "name";
			trunBtn.Trun.spriteName = "on";
		}
		else
		{
			trunBtn.m_BG.spriteName = "all";
			trunBtn.Trun.spriteName = "off";
		}
		this.lvBtnClick();
		this.LvBtn.onClick = onLvButtonClick;
	}
	
	/// <summary>
	/// Cycles the saved mode from TurnAll to TurnNumber to TurnName and back to TurnAll; any mode
	/// other than the first two falls through to TurnAll.
	/// </summary>
	void onLvButtonClick(GameObject receivedActive)
	{
		var trunBtn = receivedActive.GetComponent<TrunBtn>();
		if(SystemSetting.getTownBuildLvStates() == SystemSetting.TurnLv.TurnAll)
		{
			SystemSetting.setTownBuildLvStates(SystemSetting.TurnLv.TurnNumber);
			trunBtn.m_BG.spriteName = "lv";
			trunBtn.Trun.spriteName = "on";
		}
		else if(SystemSetting.getTownBuildLvStates() == SystemSetting.TurnLv.TurnNumber)
		{
			SystemSetting.setTownBuildLvStates(SystemSetting.TurnLv.TurnName);
			trunBtn.m_BG.spriteName = "name";
			trunBtn.Trun.spriteName = "on";
		}
		else
		{
			SystemSetting.setTownBuildLvStates(SystemSetting.TurnLv.TurnAll);
			trunBtn.m_BG.spriteName = "all";
			trunBtn.Trun.spriteName = "off";
		}
		this.lvBtnClick();
	}
	
	/// <summary>
	/// TurnAll destroys the name labels, and TurnNumber loads the UnitLevel template. The remaining
	/// mode destroys the level labels first, then loads the UnitName template.
	/// </summary>
	public void lvBtnClick()
	{
		//如果Trun在Off状态
		var trunBtn = this.LvBtn.GetComponent<TrunBtn>();
		if (SystemSetting.getTownBuildLvStates() == SystemSetting.TurnLv.TurnAll)
		{
			trunBtn.StopAllCoroutines();
			this.CleanUpUnitName();
		}
		else if (SystemSetting.getTownBuildLvStates() == SystemSetting.TurnLv.TurnNumber)
		{
			DownLoadManage.LoadUI(trunBtn, true, GLoader.TargetLayer.TIP, "Build", typeof(UnitLevel).Name, setUnitLV);
		}
		else
		{
			trunBtn.StopAllCoroutines();
			this.clearUnitLv();
			DownLoadManage.LoadUI(trunBtn, true, GLoader.TargetLayer.TIP, "Build", typeof(UnitName).Name, setUnitName);
		}
	}
	
	public void clearUnitLv()
	{
		var clearList = m_TownUnitPanel.GetComponentsInChildren<BuildingUnit>(true);
		foreach (var item in clearList)
		{
			Unity3DTools.DestroyGameObject(item.levelDisplayer);
		}
	}
	/// <summary>
	/// Clones the hidden UnitLevel template once per tile (inactive tiles included), activates each
	/// clone and hands it to that tile's levelDisplayer; the template is destroyed afterward.
	/// </summary>
	void setUnitLV(GameObject receivedObject)
	{
		Unity3DTools.SetGameObjectActive(receivedObject, false);
		m_CurrentReadObjects.Add(receivedObject);
		
		var currentClassList = m_TownUnitPanel.GetComponentsInChildren<BuildingUnit>(true);
		foreach (var item in currentClassList)
		{
			var go = UnityEngine.Object.Instantiate(receivedObject) as GameObject;
			Unity3DTools.SetGameObjectActive(go, true);
			var unitLevel = go.GetComponent<UnitLevel>();
			item.levelDisplayer = unitLevel;
		}
		m_CurrentReadObjects.Remove(receivedObject);
		Unity3DTools.DestroyGameObject(receivedObject);
	}
	/// <summary>
	/// Same pattern as setUnitLV, using the UnitName template and assigning each clone to
	/// nameDisPlayer.
	/// </summary>
	void setUnitName(GameObject receivedActive)
	{
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		m_CurrentReadObjects.Add(receivedActive);
		var currentClassList = m_TownUnitPanel.GetComponentsInChildren<BuildingUnit>(true);
		foreach (var item in currentClassList)
		{
			var go = UnityEngine.Object.Instantiate(receivedActive) as GameObject;
			Unity3DTools.SetGameObjectActive(go, true);
			var unitName = go.GetComponent<UnitName>();
			item.nameDisPlayer = unitName;
		}
		m_CurrentReadObjects.Remove(receivedActive);
		Unity3DTools.DestroyGameObject(receivedActive);
	}
	void CleanUpUnitName()
	{
		var clearList = m_TownUnitPanel.GetComponentsInChildren<BuildingUnit>(true);
		foreach (var item in clearList)
		{
			Unity3DTools.DestroyGameObject(item.nameDisPlayer);
		}
	}

	// Move Camera 按鈕
	public UIEventListener m_CameraBtn = null;
	/// <summary>
	/// Static, so the chosen view outlives a FrameTown instance; Start reapplies it through
	/// ResetTownAllView.
	/// </summary>
	static bool m_bAllTown = false;
	/// <summary>
	/// The sprite shows "townViewClose" while the whole-town view is on and "townViewOpen"
	/// otherwise; MakePixelPerfect resizes it to the new sprite.
	/// </summary>
	void SetCameraBtnListener(GameObject receivedActive)
	{
		m_CameraBtn = UIEventListener.Get(receivedActive);
		m_CameraBtn.onClick = OnCameraControlBtnClick;
		var btnSpr = receivedActive.GetComponentInChildren<UISprite>();
		btnSpr.spriteName = m_bAllTown ? "townViewClose" : "townViewOpen";
		btnSpr.MakePixelPerfect();

		CommonTooltip.Create(m_CameraBtn.gameObject, SQLString._STRINGDATA_.GetString(3414u), true);
	}

	// Update Resource 按鈕
	public UIEventListener m_UpdateResourceBtn = null;
	UISprite m_UpdateResourceBtnPic = null;
	UISpriteAnimation m_UpdateResourceBtnAnim = null;
	/// <summary>
	/// Server time when the refresh hint last restarted; Update restarts the button animation once
	/// more than 180 seconds have passed since then.
	/// </summary>
	DateTime m_UpdateResourceBtnTime;

	void SetUpdateResourceBtnListener(GameObject receivedActive)
	{
		m_UpdateResourceBtn = UIEventListener.Get(receivedActive);
		m_UpdateResourceBtnPic = receivedActive.GetComponentInChildren<UISprite>();
		m_UpdateResourceBtnAnim = receivedActive.GetComponentInChildren<UISpriteAnimation>();
		// A new DateTime with the same ticks as the current server time.
		m_UpdateResourceBtnTime = new DateTime(ClientParams.NOWSERVERUTCTIME.Ticks);
		m_UpdateResourceBtn.onClick = OnUpdateResourceBtnClick;
		CommonTooltip.Create(m_UpdateResourceBtn.gameObject, SQLString._STRINGDATA_.GetString(3415u), true);
	}

#region Unity functions
	/// <summary>
	/// Passes any previous instance to Unity3DTools.DestroyGameObject before registering this one
	/// as self.
	/// </summary>
	void Awake()
	{
		Unity3DTools.DestroyGameObject(g_Self);

		g_Self = this;
	}
	
	/// <summary>
	/// The camera must be found before ResetTownAllView moves and resizes it; m_bStarted then lets
	/// selfUpdate run.
	/// </summary>
	void Start()
	{
		// find the camera for this object
		m_TownCamera = NGUITools.FindCameraForLayer(gameObject.layer);

		// Update Camerad
		ResetTownAllView();

		m_bStarted = true;
	}

	DateTime m_lastUpdateInterFaceTime = DateTime.MinValue;
	void Update()
	{
		// Runs before the record check, so selection changes apply even when there is no
		// GameRecordsParams.
		if (m_bSetNeedUpdate) { selfUpdate(); }
		
		var effectRecords = GData.Instance.GetParam<GameRecordsParams>();
		if (effectRecords == null) 
		{
			return;
		}
		
		DateTime current = ClientParams.NOWSERVERUTCTIME;
		TimeSpan spanTime = current - m_UpdateResourceBtnTime;
		// Example: a button time of 12:00:00 and a server time of 12:03:01 give 181 s, so the
		// animation restarts and the button time becomes 12:03:01.
		if (spanTime.TotalSeconds > 180.0d)
		{
			m_UpdateResourceBtnTime = new DateTime(current.Ticks);
			Unity3DTools.SetMonoBehaviourActive(m_UpdateResourceBtnAnim, true);
		}

		var gameResourceEffectUnit = effectRecords.resourceUpdateRecord;
		// While this flag is set, the periodic text refresh below is skipped; the animation check
		// above has already run. Otherwise m_lastUpdateInterFaceTime holds the next period
		// boundary, and nothing refreshes until server time passes it.
		if (GameRecordUnit.UpdateResourceByUpdateResourceBtn) { return; }

		// 要求更新UI款示
		if (gameResourceEffectUnit == null || current <= m_lastUpdateInterFaceTime)
		{
			return;
		}
		
		DateTime recordTime = gameResourceEffectUnit.time;
		// Only a record at or before the current time is used. A record later than that is
		// skipped until a later frame.
		if(recordTime > current) { return; }

		// uParam1 is the period in seconds. The next boundary is recordTime + (floor(elapsed /
		// period) + 1) * period, which for a positive period lies after current. Example: with a
		// record at 10:00:00, a period of 60 and current time 10:02:30, elapsed is 150 and
		// floor(2.5) is 2, so (2 + 1) * 60 = 180 and the next refresh is at 10:03:00.
		double updatePeriod = Convert.ToDouble(gameResourceEffectUnit.uParam1);
		double secondUpdatePeriod = ((Math.Floor((current - recordTime).TotalSeconds / updatePeriod) + 1) * updatePeriod);
		m_lastUpdateInterFaceTime = recordTime.AddSeconds(secondUpdatePeriod);
		// Every StringFramework on this object re-reads its parameters; effects expired by the
		// current time are then removed from the records.
		var spriteFrames = GetComponents<StringFramework>();
		foreach (var updateSprite in spriteFrames)
		{
			updateSprite.updateParamsCallBack();
		}

		effectRecords.removeOutoffDealEffect(current);
	}
	
#endregion

#region self function
	/// <summary>
	/// Does nothing before Start, and leaves the flag set. Otherwise it closes any open queue
	/// window and shows the queue button again. With a tile selected, it destroys BuildingActiveWND
	/// and shows BuildInfo for a tile with a built record or Building for an empty lot. With no
	/// selection it shows Command.
	/// </summary>
	void selfUpdate()
	{
		if(!this.m_bStarted) { return; }
		this.m_bSetNeedUpdate = false;

		// destroy and open que button and wnd
		if (m_QueWnd != null)
		{
			Unity3DTools.SetGameObjectActive(m_QueOpenBtn, true);
			Unity3DTools.DestroyGameObject(m_QueWnd);
		}

		//开放/关闭 SwitchListener
		if (m_SelectedBuildingUnit != null)
		{
			// 关闭升级功能表
			Unity3DTools.DestroyGameObject(BuildingActiveWND.self);
			
			// 开启
			if (m_SelectedBuildingUnit.recordBuildUnit != null)
			{	// 已建造的建筑
				MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.BuildInfo, MainControll_Frame.STATUS.SHOW);
			}
			else
			{	// 建地
				MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Building, MainControll_Frame.STATUS.SHOW);
			}
		}
		else
		{
			MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW);
		}
	}
	
	/// <summary>
	/// An unknown id sets the selected town to null and returns before anything is cleared.
	/// Otherwise the refresh clock resets to now, coroutines stop, leftover templates and old tiles
	/// are destroyed, the queue button is requested, and the BuildingUnit template load hands the
	/// rebuild to mapUnitBuild.
	/// </summary>
	public void enterTown(int townId)
	{
		var townParams = GData.Instance.GetParam<TownParams>();
		m_SelectedTownUnit = townParams.GetTown(townId);
		if (m_SelectedTownUnit == null) 
		{
			return;
		}
		
		m_lastUpdateInterFaceTime = ClientParams.NOWSERVERUTCTIME;
		
		StopAllCoroutines();
		clearAllReadObject();
		clearCurrentTownUnits();
		setQueOpenBtn();

		DownLoadManage.LoadUI(m_TownUnitPanel, true, GLoader.TargetLayer.TIP, "Build", typeof(BuildingUnit).Name, mapUnitBuild);
	}
	
	/// <summary>
	/// Clones one tile per SQLMapUnit entry into the panel's UIGrid, naming each BuildingUnit_ plus
	/// its sortKey.
	/// </summary>
	void mapUnitBuild(GameObject receivedObject)
	{
		Type type = typeof(BuildingUnit);
		Unity3DTools.SetGameObjectActive(receivedObject, false);
		m_CurrentReadObjects.Add(receivedObject);
		
		var allDatas = SQLMapUnit._MAPUNITDATA_.GetDataList();
		UIGrid gird = m_TownUnitPanel.GetComponentInChildren<UIGrid>();
		foreach (var data in allDatas)
		{
			GameObject go = UnityEngine.Object.Instantiate(receivedObject) as GameObject;
			go.name = type.Name + "_" + data.sortKey;
			go.transform.parent = gird.transform;
			// Isometric placement. With offset (50, 25, 2) and tile (3, 1): x = 50 * 2 = 100, y =
			// 25 * 2 = 50, z = 2 * 3 / 2 - 60 = -57. Tile (1, 1) sits at x 0, y 0.
			go.transform.localPosition = new Vector3(m_TownUnitOffset.x * (data.tileX - data.tileY),
			                                         m_TownUnitOffset.y * (data.tileX + data.tileY - 2),
			                                         m_TownUnitOffset.z * (data.tileY + data.tileX - 1) / 2 -60);
			var uiDrag = go.AddComponent<UIDragPanelContents>();
			uiDrag.draggablePanel = m_TownUnitPanel;
			
			Unity3DTools.SetGameObjectActive(go, true);
			var buildingUnit = go.GetComponent<BuildingUnit>();
			buildingUnit.ownerTownUnit = m_SelectedTownUnit;
			buildingUnit.currentMapData = data;
			
			BuildingUnit tempUnit = null;
			// A repeated sortKey replaces the earlier tile and destroys it, so the last map entry
			// with that key wins.
			if (m_CurrentTownUnit.TryGetValue(data.sortKey, out tempUnit))
			{
				m_CurrentTownUnit.Remove(data.sortKey);
				Unity3DTools.DestroyGameObject(tempUnit.gameObject);
			}
			
			m_CurrentTownUnit.Add(data.sortKey, buildingUnit);
			// Rooting every checkbox at the grid makes the tiles one radio group that starts
			// unchecked and may have none selected; state changes go to the tile's
			// scriptBuildingUnitActive.
			var uicheckBox = go.AddComponent<UICheckbox>();
			uicheckBox.radioButtonRoot = gird.transform;
			uicheckBox.checkSprite = buildingUnit.m_CheckGameObject;
			uicheckBox.onStateChange = buildingUnit.scriptBuildingUnitActive;
			uicheckBox.startsChecked = false;
			uicheckBox.beOpen = false;
			uicheckBox.optionCanBeNone = true;
		}
		
		gird.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
		m_CurrentReadObjects.Remove(receivedObject);
		Unity3DTools.DestroyGameObject(receivedObject);
		
		// Requested only after the tiles exist, because the button callbacks apply overlays to the
		// tiles found under the panel.
		SetTrun();
		arrangeTown();
	}
	
	/// <summary>
	/// Hides the queue button, closes the building menu and any previous queue window, hides the
	/// main control frame, then loads a new QueWND.
	/// </summary>
	void onQueOpenClick(GameObject receivedActive)
	{
		Unity3DTools.SetGameObjectActive(m_QueOpenBtn, false);
		Unity3DTools.DestroyGameObject(BuildingActiveWND.self);
		Unity3DTools.DestroyGameObject(m_QueWnd);
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.UIBASE, "Queues", typeof(QueWND).Name, onQueWndLoadFinish);
	}
	
	void onQueWndLoadFinish(GameObject receivedActive)
	{
		// Title and content come from string records; a missing record yields empty text, and the
		// content format receives the title string as its argument. Both are set only when no
		// WorldMapManager exists.
		SQLString._STRINGDATA_ data = SQLString._STRINGDATA_.GetData(3201u);
		SQLString._STRINGDATA_ contentFormat = SQLString._STRINGDATA_.GetData(3202u);
		m_QueWnd = receivedActive.GetComponent<QueWND>();
		if (WorldMapManager.self == null)
		{
			m_QueWnd.TitleLable.text = data == null ? string.Empty : data.pString;
			m_QueWnd.ContentLable.text = data == null || contentFormat == null ? string.Empty : string.Format(contentFormat.pString, data.pString);
		}
		m_QueWnd.transform.localPosition = new Vector3(290, -40, 0);
		DownLoadManage.LoadUI(m_QueWnd, GLoader.TargetLayer.UIBASE, typeof(BuildQueBtn).Name, onBuildQueBtnLoadFinish);
		// Closing shows the open button again and lets CloseUISoundEffect close the window.
		m_QueWnd.ExitBtn.onClick = close => {
			Unity3DTools.SetGameObjectActive(m_QueOpenBtn, true);
			StartCoroutine(DownLoadManage.CloseUISoundEffect(m_QueWnd.gameObject, null));
		};
	}

	/// <summary>
	/// Adds one row per build in BuildingChkTime, placed at zero and laid out by repositionNow.
	/// Without a BuildingChkTime the grid stays empty. The template is destroyed either way.
	/// </summary>
	void onBuildQueBtnLoadFinish(GameObject receivedActive)
	{
		UIGrid grid = m_QueWnd.m_Drag.GetComponentInChildren<UIGrid>();
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		var chkTime = BuildingChkTime.self;
		if (chkTime != null)
		{
			foreach (var item in chkTime.buildDataList)
			{
				GameObject go = UnityEngine.Object.Instantiate(receivedActive) as GameObject;
				go.transform.parent = grid.transform;
				go.transform.localPosition = Vector3.zero;
				var uiDrag = go.AddComponent<UIDragPanelContents>();
				uiDrag.draggablePanel = m_QueWnd.m_Drag;
				
				Unity3DTools.SetGameObjectActive(go, true);
				BuildQueBtn buildQue = go.GetComponent<BuildQueBtn>();
				buildQue.currentBuildUnit = item;
			}

			grid.repositionNow = true;
		}
		Unity3DTools.DestroyGameObject(receivedActive);
	}

	/// <summary>
	/// Looks the tile up by the build's map sortKey; returns null when no tile has that key.
	/// </summary>
	public BuildingUnit findBuildingUnit(BuildUnit buildData)
	{
		BuildingUnit target = null;
		if (m_CurrentTownUnit.TryGetValue(buildData.mapUnitData.sortKey, out target))
		{
			return target;
		}
		return null;
	}

	/// <summary>
	/// Pushes the selected town, as a ParamsCallBackInterface, into every StringFramework on this
	/// object; nothing is pushed when no town is selected.
	/// </summary>
	void arrangeTown()
	{
		// 初始化字符串
		if (m_SelectedTownUnit == null) { return; }
		ParamsCallBackInterface target = m_SelectedTownUnit;
		var frames = GetComponents<StringFramework>();
		foreach (var frameItem in frames)
		{
			frameItem.PushParamsInterface(target);
		}
	}

	/// <summary>
	/// Same teardown as enterTown, so tiles and held templates do not outlive this component.
	/// </summary>
	void OnDestroy()
	{
		StopAllCoroutines();
		clearAllReadObject();
		clearCurrentTownUnits();
	}
#endregion

	#region map function
	/// <summary>
	/// Flips the static view flag, swaps the button sprite and reapplies the camera and panel view.
	/// </summary>
	private void OnCameraControlBtnClick(GameObject receivedActive)
	{
		m_bAllTown = !m_bAllTown;
		var btnSpr = receivedActive.GetComponentInChildren<UISprite>();
		btnSpr.spriteName = m_bAllTown ? "townViewClose" : "townViewOpen";
		btnSpr.MakePixelPerfect();
		ResetTownAllView();
	}

	/// <summary>
	/// clipRange is (center x, center y, width, height). In the whole-town view the clip is
	/// centered at (0, 480) with size 1320x900, and the camera sits at (0, 130) with size 435. In
	/// the normal view the clip is centered at (0, 360) with size 960x640, and the camera sits at
	/// (0, 0) with size 320. Camera and panel z are kept.
	/// </summary>
	private void ResetTownAllView()
	{
		UIPanel mPanel = m_TownUnitPanel.gameObject.GetComponent<UIPanel>();
		if (m_bAllTown)
		{
			mPanel.clipRange = new Vector4(PANEL_CHANGE_CENTER.x, PANEL_CHANGE_CENTER.y, 
			                               PANEL_CHANGE_SIZE.x, PANEL_CHANGE_SIZE.y);
			m_TownCamera.transform.localPosition = new Vector3(CAMERA_CHANGE_CENTER.x, CAMERA_CHANGE_CENTER.y, 
			                                                   m_TownCamera.transform.localPosition.z);
			m_TownCamera.orthographicSize = CAMERA_CHANGE_SIZE;
		}
		else
		{
			mPanel.clipRange = new Vector4(PANEL_ORIGIN_CENTER.x, PANEL_ORIGIN_CENTER.y, 
			                               PANEL_ORIGIN_SIZE.x, PANEL_ORIGIN_SIZE.y);
			m_TownCamera.transform.localPosition = new Vector3(CAMERA_ORIGIN_CENTER.x, CAMERA_ORIGIN_CENTER.y, 
			                                                   m_TownCamera.transform.localPosition.z);
			m_TownCamera.orthographicSize = CAMERA_ORIGIN_SIZE;
		}
		
		mPanel.gameObject.transform.localPosition = new Vector3(PANEL_ORIGIN_POS.x, PANEL_ORIGIN_POS.y, 
		                                                        mPanel.gameObject.transform.localPosition.z);
	}

	#endregion

	#region update resource function
	/// <summary>
	/// Stops the hint animation, shows the pressed sprite and opens a message, passing
	/// RequestUpdateResource as its callback.
	/// </summary>
	private void OnUpdateResourceBtnClick(GameObject receivedActive)
	{
		Unity3DTools.SetMonoBehaviourActive(m_UpdateResourceBtnAnim, false);
		m_UpdateResourceBtnPic.spriteName = "updateresource_1";
		Message.processMessage(this, SQLString._STRINGDATA_.GetString(259u), RequestUpdateResource);
	}

	void RequestUpdateResource()
	{
		// Besides the response handler, postRequest receives a lambda that restarts the hint
		// animation and closes the current message.
		RequestFlowManager.postRequest("updateResource_.php", ClientParams.pushSID(), OnReceivedUpdateResource, () => {
			Unity3DTools.SetMonoBehaviourActive(m_UpdateResourceBtnAnim, true);
			Message.destroyCurrent();
		});
	}

	/// <summary>
	/// Replaces the effect records from the response, then compares the default town's four
	/// resources before and after updateAboutTownParams. Only gains are listed, each as a coloured
	/// amount in its localized line; if no resource grew, the message is closed.
	/// </summary>
	void OnReceivedUpdateResource(BaseParams receivedParam)
	{
		var battleResult = new BattleResultParams(receivedParam.ToString());
		var effectRecords = GData.Instance.GetParam<GameRecordsParams>();
		effectRecords.replace(battleResult.effectGameRecords);
		
		var townParams = GData.Instance.GetParam<TownParams>();
		var currentTown = townParams.GetDefaultTown();

		int food = currentTown.nFood;
		int water =	currentTown.nWater;
		int wood = currentTown.nWood;
		int material = currentTown.nMaterial;

		battleResult.updateAboutTownParams(currentTown);

		string msg = string.Empty;
		// Example: food at 100 before and 130 after gives "[00FF00]30[FFFFFF]", NGUI colour markup
		// for a green 30 followed by white text. The later lines each start with a newline, even
		// when the earlier lines are absent.
		if (currentTown.nFood - food > 0) {
			msg += string.Format(SQLString._STRINGDATA_.GetString(15208u), "[00FF00]" + (currentTown.nFood - food) + "[FFFFFF]"); 
		}
		if (currentTown.nWater - water > 0) {
			msg += "\n" + string.Format(SQLString._STRINGDATA_.GetString(15209u), "[00FF00]" + (currentTown.nWater - water) + "[FFFFFF]"); 
		}
		if (currentTown.nWood - wood > 0) {
			msg += "\n" + string.Format(SQLString._STRINGDATA_.GetString(15210u), "[00FF00]" + (currentTown.nWood - wood) + "[FFFFFF]"); 
		}
		if (currentTown.nMaterial - material > 0) {
			msg += "\n" + string.Format(SQLString._STRINGDATA_.GetString(15211u), "[00FF00]" + (currentTown.nMaterial - material) + "[FFFFFF]"); 
		}

		if(!string.IsNullOrEmpty(msg)) {
			Message.StatusMessage(this, msg);
		} else {
			Message.destroyCurrent();
		}
	}
	#endregion
}
