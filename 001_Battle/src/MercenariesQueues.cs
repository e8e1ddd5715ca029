/*
 * Drives a mercenary activity button and a badge counting finished activities, and opens a
 * scrollable queue window that lists the running activities. Start loads two atlases
 * asynchronously, and each callback sets a flag. LateUpdate does nothing until both flags are set;
 * it then syncs visibility with ActivitiesManager.self, passes its automatic messages to the
 * request handler and shows the confirmation count. A click loads the queue window, which in turn
 * loads a row prefab that is cloned once per running activity. m_RequestTarget allows one activity
 * request at a time until clearSelf resets it.
 */
using UnityEngine;

using ObleFen.Utilities.Common;

using ObleFen.GameData;
using ObleFen.GameManager;


using MercenaryState = ObleFen.GameManager.MercenariesActivities.MERCENARYSTATE;
using ObleFen.GameManager.User;

[AddComponentMenu(null)]
public class MercenariesQueues : MonoBehaviour
{
	#region CONST
	private const string NEWQUEWND = "ActivityQueWnd";
	private const string NEWBTN = "ActivtyQueBtnNew";
	#endregion CONST

	#region PRIVATE MEMBER
	private UIEventListener m_OnCLickActive = null;
		
	private QueWND m_CurrentQueWND = null;

	public GameObject m_ButtonRoot = null;
	public UISprite   m_ButtonBackGround = null;
	
	public GameObject m_FinishRoot = null;
	public UISprite   m_FinishBackGround = null;
	public UILabel    m_FinishCount = null;
	/// <summary>
	/// Set only inside the two atlas callbacks in Start; LateUpdate skips all work until both are
	/// true.
	/// </summary>
	private bool m_bFinishAtlasProcess = false,
	             m_bButtonAtlasProcess = false;
	#endregion PRIVATE MEMBER

	#region GETTER SETTER
	public QueWND currentQueWND
	{
		get{ return m_CurrentQueWND; }
		set{ m_CurrentQueWND = value; }
	}
	#endregion GETTER SETTER

	#region PUBLIC FUNCTION
	void Start() 
	{
        // Button visibility first follows manager.displayButton only after this atlas arrives; the
        // sprite is applied in the same callback.
        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.Atlas, "Battle_Common", "MercenaryActiveButton", delegate(GameObject atlasReceivedObject)
		{
			ActivitiesManager manager = ActivitiesManager.self;
			if(manager != null) Unity3DTools.SetGameObjectActive(m_ButtonRoot,manager.displayButton);
            UIAtlas tempAtlas = atlasReceivedObject.GetComponent<UIAtlas>();
			m_ButtonBackGround.atlas = tempAtlas;
			m_ButtonBackGround.spriteName = "MOVE";
			m_ButtonBackGround.MakePixelPerfect();

			m_bButtonAtlasProcess = true; 
		});
		
		// The badge stays hidden until its atlas callback checks the confirmation count.
		Unity3DTools.SetGameObjectActive(m_FinishRoot,false);
		
        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.Atlas, "FrameTown_Common", "Unit_Anima", delegate(GameObject atlasReceivedObject)
		{
			int neddConfirmCount = 0;
			ActivitiesManager manager = ActivitiesManager.self;
			if(manager != null)
			{
				neddConfirmCount = manager.needConfirmByClient();
				// Shown only when display is allowed and at least one activity needs confirmation,
				// e.g. displayButton true and a count of 2 shows it, while a count of 0 hides it.
				Unity3DTools.SetGameObjectActive(m_FinishRoot,manager.displayButton && neddConfirmCount > 0);
			}
			else Unity3DTools.SetGameObjectActive(m_FinishRoot,false);
			
			UIAtlas tempAtlas = (UIAtlas)atlasReceivedObject.GetComponent<UIAtlas>();
			m_FinishBackGround.atlas = tempAtlas;
			m_FinishBackGround.spriteName = "Lv";
			m_FinishBackGround.MakePixelPerfect();
			
			m_bFinishAtlasProcess = true;
		});

		m_FinishCount.text = string.Empty;

        // The click handler on this listener is swapped between onClickForDetail (open) and
        // destroyCurrentQueWND (close).
        m_OnCLickActive = m_ButtonRoot.AddComponent<UIEventListener>();
		m_OnCLickActive.onClick = onClickForDetail;
	}

	void onClickForDetail(GameObject receivedActiver)
	{
		if(WorldMapManager.self == null) MainControll_Frame.setStatus(MainControll_Frame.STATUS.HIDE);
		// Clearing the handler while the window loads stops a second click from starting another
		// load; onQueWNDLoadFinish rebinds it to close the window.
		m_OnCLickActive.onClick = null;

		// With a world map, the window comes from the "WorldMap" bundle under NEWQUEWND; otherwise
		// it comes from "Queues" under the QueWND type name.
		string queWNDLoadBundleType = WorldMapManager.self != null ? "WorldMap" : "Queues";
		string queWNDLoadBundleName = WorldMapManager.self != null ? NEWQUEWND : typeof(QueWND).Name;
		
		// Worldmap UI is Different
		if(WorldMapManager.self != null)
		{
			if(WorldMapUnitUI.Self != null) WorldMapUnitUI.Self.OnExitBtnClick(null);
			WorldMapManager.self.UserInfoUI.CheckCloseOtherDetail();
			WorldMapManager.self.UserInfoUI.CheckOpenOtherDetailByState(UserTownPos.UIOpenState.mercactivitydetail);
            // The world map manager owns this load rather than this component.
            DownLoadManage.LoadUI(WorldMapManager.self, GLoader.TargetLayer.UI, queWNDLoadBundleType, queWNDLoadBundleName, onQueWNDLoadFinish);
		}
        else DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, queWNDLoadBundleType, queWNDLoadBundleName, onQueWNDLoadFinish);
	}

	// QueWND
	void onQueWNDLoadFinish(GameObject receivedActive)
	{
		SQLString._STRINGDATA_ title = SQLString._STRINGDATA_.GetData(5110);
		SQLString._STRINGDATA_ contetn = SQLString._STRINGDATA_.GetData(3202);
			
		m_CurrentQueWND = receivedActive.GetComponent<QueWND>();
		m_CurrentQueWND.TitleLable.text = title == null ? string.Empty : title.pString;
		// The content is entry 3202 used as a format string with the title as its argument; if
		// either entry is missing, the text is empty.
		m_CurrentQueWND.ContentLable.text = title == null || contetn == null ? string.Empty : string.Format(contetn.pString,title.pString);
		
		string queWNDBtnLoadBundleType = WorldMapManager.self != null ? NEWBTN : typeof(ActivityStatusQueBtn).Name;
        // The row prefab always comes from the "WorldMap" bundle; only the asset name depends on
        // the world map.
        DownLoadManage.LoadUI(m_CurrentQueWND, GLoader.TargetLayer.UI, "WorldMap", queWNDBtnLoadBundleType, onActivityStatusQueBtnLoadFinish);
        m_OnCLickActive.onClick = destroyCurrentQueWND;
		m_CurrentQueWND.ExitBtn.onClick = destroyCurrentQueWND;
	}

	void onActivityStatusQueBtnLoadFinish(GameObject receivedActive)
	{
		// The loaded prefab acts only as a hidden template: it is cloned per activity and
		// destroyed at the end of this method.
		Unity3DTools.SetGameObjectActive(receivedActive,false);

		ActivitiesManager manager = ActivitiesManager.self;
		if(manager != null && m_CurrentQueWND != null)
		{
			UIGrid grid = m_CurrentQueWND.m_Drag.GetComponentInChildren<UIGrid>();
			int index = 0;
			foreach(ActivitiesManager.ActivitiesPackage package in manager.recordList)
			{
				// Activities waiting for their reward or finished get no entry; every running one does.
				if(package.type == MercenaryState.waitReward || package.type == MercenaryState.finish) continue;
				index ++;

                GameObject tempActiveBtn = UnityEngine.Object.Instantiate(receivedActive) as GameObject;
				// Each row is named after its activity's finish time.
				tempActiveBtn.name = package.finishTime.ToString("yyyy/MM/dd HH:mm:ss");
				tempActiveBtn.transform.parent = grid.transform;
				tempActiveBtn.transform.localPosition = Vector3.zero;
				# region ADD_EVENT_PROCESS
				// Lets dragging a row scroll the window's draggable panel.
				UIDragPanelContents dragPanelContent = tempActiveBtn.AddComponent<UIDragPanelContents>();
				dragPanelContent.draggablePanel = m_CurrentQueWND.m_Drag;
				# endregion ADD_EVENT_PROCESS
				Unity3DTools.SetGameObjectActive(tempActiveBtn,true);
				ActivityStatusQueBtn queBtnInstance = tempActiveBtn.GetComponent<ActivityStatusQueBtn>();
				queBtnInstance.currentActivitiesPackage = package;
				// On the world map the click is bound to the inner status button, so buttonActive
				// reads the component from that button's parent.
				if(WorldMapManager.self != null && queBtnInstance.m_StatusQueBtn != null) UIEventListener.Get(queBtnInstance.m_StatusQueBtn).onClick = buttonActive;
				else UIEventListener.Get(tempActiveBtn).onClick = buttonActive;
			}
			// Asks the grid to lay out the newly parented rows.
			grid.repositionNow = true;
		}
		
		Unity3DTools.DestroyGameObject(receivedActive);
	}
	
	void buttonActive(GameObject activeTarget)
	{
		// Ignores taps while an earlier request is still pending.
		if(m_RequestTarget != null) return;
		ActivityStatusQueBtn tempQueBtn = WorldMapManager.self == null ? activeTarget.GetComponent<ActivityStatusQueBtn>() 
		                                                               : activeTarget.transform.parent.gameObject.GetComponent<ActivityStatusQueBtn>();
		if(tempQueBtn == null || tempQueBtn.currentActivitiesPackage == null) return;
		mercenariesActivitiesProcess(tempQueBtn.currentActivitiesPackage);
	}

	void destroyCurrentQueWND(GameObject receivedObject)
	{
		// When closed by a click, the world map's user info UI is also reset to the none state.
		if(WorldMapManager.self != null && WorldMapManager.self.UserInfoUI != null) 
		{
			WorldMapManager.self.UserInfoUI.CheckCloseOtherDetail();
			WorldMapManager.self.UserInfoUI.CheckOpenOtherDetailByState(UserTownPos.UIOpenState.none);
		}
		
		destroyCurrentQueWND();
	}
	
	public void destroyCurrentQueWND()
	{
		// The window reference is cleared only after the close-sound coroutine finishes; the
		// request reset and the rebinding to open happen immediately.
		if(m_CurrentQueWND != null) StartCoroutine(DownLoadManage.CloseUISoundEffect(m_CurrentQueWND.gameObject,
		                                                                             () => { m_CurrentQueWND = null; }));
		clearSelf();
        m_OnCLickActive.onClick = onClickForDetail;
	}

    void LateUpdate()
    {
        ActivitiesManager manager = ActivitiesManager.self;
        // The whole frame is skipped while a message is displayed.
        if (manager == null || Message.currentExist != null) return;
		if(!m_bFinishAtlasProcess || !m_bButtonAtlasProcess) return;
		
		// The state of m_FinishRoot set here is overwritten below by the confirmation count.
		Unity3DTools.SetGameObjectActive(m_FinishRoot,manager.displayButton);
		Unity3DTools.SetGameObjectActive(m_ButtonRoot,manager.displayButton);
		// A null package, or a request already pending, is ignored by
		// mercenariesActivitiesProcess.
		mercenariesActivitiesProcess(manager.sendAutoMessages());

		int neddConfirmCount = manager.needConfirmByClient();
		Unity3DTools.SetGameObjectActive(m_FinishRoot,neddConfirmCount > 0);
		// For example, a count of 3 shows the badge with "3", while 0 hides it.
		m_FinishCount.text = neddConfirmCount.ToString();
	}
    #endregion PUBLIC FUNCTION

    #region PRIVATE FUNCTION
    /// <summary>
    /// The package whose request is in progress; while it is non-null, new requests are dropped.
    /// </summary>
    private ActivitiesManager.ActivitiesPackage m_RequestTarget = null;
	void mercenariesActivitiesProcess(ActivitiesManager.ActivitiesPackage theActivityPackage)
    {
		if(m_RequestTarget != null || theActivityPackage == null) return;
		m_RequestTarget = theActivityPackage;
        // clearSelf is handed over as the completion callback, and the world map manager is used
        // as the owner when one exists.
        if (WorldMapManager.self != null) m_RequestTarget.selfMessageActive(WorldMapManager.self, clearSelf);
        else m_RequestTarget.selfMessageActive(this, clearSelf);
	}

	public void clearSelf() { m_RequestTarget = null; }

    /// <summary>
    /// Drops any pending request and destroys an open queue window along with this component.
    /// </summary>
    public void OnDestroy()
    {
		clearSelf();
        Unity3DTools.DestroyGameObject(m_CurrentQueWND);
    }
    #endregion PRIVATE FUNCTION

    #region COMMON FUNCTION
    /// <summary>
    /// Resets the world map user info state before destroying this component.
    /// </summary>
    public void CallDestroy()
    {
		if(WorldMapManager.self != null && WorldMapManager.self.UserInfoUI != null) WorldMapManager.self.UserInfoUI.CheckOpenOtherDetailByState(UserTownPos.UIOpenState.none);
        Unity3DTools.DestroyGameObject(this);
    }
    #endregion COMMON FUNCTION
}
