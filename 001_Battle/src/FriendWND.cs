/*
 * Runs the friend screen. On Start it shows a processing message, fetches the friend list from the
 * server and replaces the shared FriendUnitsParams held in GData with it. Only after that does it
 * build one tab per friend page. Choosing a page goes through selectedType, which only raises a
 * flag; the next Update destroys the open page window and loads the prefab for the new type. The
 * load callback then calls setListener and reFlash on that page's component. The static self
 * reference points at the latest instance, and the exit button plays a sound and leaves for the
 * main town level.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.Client;
using ObleFen.GameData.SQLString;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using System;

[AddComponentMenu("")]
public partial class FriendWND : MonoBehaviour{

	/// <summary>
	/// Shared prefix for the versioned atlas folder in TargetFloder and for page prefab names, so
	/// selecting searchForNew loads "Friend_searchForNew".
	/// </summary>
	private const string g_Floder = "Friend_";

	public UIEventListener m_ExitBtn;

	public UIDraggablePanel m_DragPanel;

	[HideInInspector]
	public SendMailWND m_RecordOpenMailWnd;

	[HideInInspector]
	private bool m_bNeedUpdate = false;

	[HideInInspector]
	private GameObject m_CurrentTypeWND;
	
	[HideInInspector]
	private FriendPageType m_SelectedType = FriendPageType.None;

	[HideInInspector]
	private static FriendWND g_Self = null;

	public static string TargetFloder{
		get{
			// The folder follows SQLiteManager's path version type, so page windows load their
			// word atlases from the folder that matches it.
			return g_Floder + SQLiteManager.self.m_PathVerisonType.ToString();
		}
	}

	public static FriendWND self{
		get{
			return g_Self;
		}
	}

	void Awake(){
	
		// The earlier instance is handed to DestroyGameObject before the static reference moves to
		// this one.
		Unity3DTools.DestroyGameObject(g_Self);

		g_Self = this;
	}

	public FriendPageType selectedType{
		get{ return m_SelectedType; }
		// The flag is raised even when the value is unchanged, so assigning the current page again
		// reloads it on the next Update.
		set{ m_SelectedType = value; m_bNeedUpdate = true; }
	}

	void Start(){
	
		_STRINGDATA_ hData = _STRINGDATA_.GetData(11505u);

		Message.processMessage(this, hData == null ? string.Empty : hData.pString, onProcessMessageCallFinish);
	}

	void onProcessMessageCallFinish(){
	
		Dictionary<string,string> hSIDs = ClientParams.pushSID() ;

		// The request carries the session params with pushNewTime added. Tabs are built only in
		// the response callback, so no page can open before the shared friend list is replaced.
		RequestFlowManager.postRequest("usersfrienddataget_.php",
		                               FriendDataSetParams.pushNewTime(hSIDs),
		                               (BaseParams receivedParams ) =>{
		
			FriendDataSetParams hFriend  = new FriendDataSetParams(receivedParams.jsonObject);

			FriendUnitsParams hOwnFriends = GData.Instance.GetParam<FriendUnitsParams>();

			hOwnFriends.replace(hFriend.dataAllFriendes) ;

			setListener();
		});
	}

	void setListener(){
	
		// Old tabs are removed first, so a second call does not leave duplicate tabs.
		FriendPageButton[] hPageButtons = m_DragPanel.GetComponentsInChildren<FriendPageButton>();

		foreach(FriendPageButton hPageButton in hPageButtons){
		
			Unity3DTools.DestroyGameObject(hPageButton);
		}

		m_ExitBtn.onClick = onExitButtonClick;

		DownLoadManage.LoadUI(m_DragPanel,true,GLoader.TargetLayer.LocalLayer,
		                      "Friend",typeof(FriendPageButton).Name,
		                      onFriendPageButtonLoadFinish);
		
	}

	/// <summary>
	/// One tab per friend page, in one radio group; the first tab starts checked and so opens its
	/// page. The loaded button is the template and is destroyed.
	/// </summary>
	void onFriendPageButtonLoadFinish(GameObject receivedActive){

		// The template is hidden before cloning, so clones start inactive and are shown only after
		// their checkbox and type are set.
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		UIGrid hGrid = m_DragPanel.GetComponentInChildren<UIGrid>();
		Transform hParent = hGrid == null ? m_DragPanel.transform : hGrid.transform;
		foreach(FriendPageType hType in Enum.GetValues(typeof(FriendPageType))){

			// Update treats None as no page, so None gets no tab.
			if(hType == FriendPageType.None) continue;
			GameObject hButton = Instantiate(receivedActive) as GameObject;
			hButton.name = hType.ToString();
			hButton.transform.parent = hParent;
			hButton.transform.localPosition = Vector3.zero;
			hButton.transform.localScale = Vector3.one;
			hButton.AddComponent<UIDragPanelContents>().draggablePanel = m_DragPanel;
			UICheckbox hCheckbox = hButton.GetComponent<UICheckbox>() ?? hButton.AddComponent<UICheckbox>();
			hCheckbox.radioButtonRoot = hParent;
			// Not allowing none keeps one tab in the radio group checked at all times.
			hCheckbox.optionCanBeNone = false;
			hCheckbox.startsChecked = hType == FriendPageType.askForConfirm;
			hCheckbox.onStateChange = FriendPageButton.onSelected;
			hButton.GetComponent<FriendPageButton>().targetType = hType;
			Unity3DTools.SetGameObjectActive(hButton, true);
		}
		if(hGrid != null) hGrid.Reposition();
		Unity3DTools.DestroyGameObject(receivedActive);
	}

	void onExitButtonClick(GameObject receivedActive){

        // The sound effect is named after the icon texture. If the icon or its texture is missing,
        // the exit goes on with no sound.
        _UNITYICON_ _pIcon_ = _UNITYICON_.GetIconWithUID(1180);
        if (_pIcon_ != null)
        {
            Texture hIcon = _pIcon_.pIcon;
            if (hIcon != null)
            {
                SoundManage.LoadSE(hIcon.name, gameObject, null);
            }
        }

		// The level change waits until the close effect coroutine calls back.
		StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject,() =>{
			
			GLoader.startBeforeLoadLevel(LevelFlows.MainTown);

		}));
	}

	void Update(){
	
		// The flag is consumed here, so several assignments within one frame cause a single load
		// for the last value.
		if(m_bNeedUpdate == false){
			return;
		}

		m_bNeedUpdate = false;
	
		// The old page goes first. With None nothing else is loaded, and the page area stays
		// empty.
		Unity3DTools.DestroyGameObject(m_CurrentTypeWND);
		
		if(m_SelectedType == FriendPageType.None){
			return ;
		}

		DownLoadManage.LoadUI(m_ExitBtn,true,GLoader.TargetLayer.LocalLayer,
		                      "Friend",g_Floder + Enum.GetName(typeof(FriendPageType), m_SelectedType),
		                      onSubFriendWNDLoadFinish);
	}

	void onSubFriendWNDLoadFinish(GameObject receivedActive){
		
		m_CurrentTypeWND = receivedActive;

		// Places the page at the origin in x and y, with z = -10.
		m_CurrentTypeWND.transform.localPosition = Vector3.back * 10f;
		
		// Each page needs setListener before reFlash. Types without a case keep the window as
		// loaded, with no setup.
		switch(m_SelectedType){
		
			case FriendPageType.askForConfirm:
				Friend_askForConfirm hRequestWND = m_CurrentTypeWND.GetComponent<Friend_askForConfirm>();
				
				hRequestWND.setListener();

				hRequestWND.reFlash();
			break;
			
			case FriendPageType.asConfirm:
				Friend_asConfirm hRefusalWND = m_CurrentTypeWND.GetComponent<Friend_asConfirm>();
				
				hRefusalWND.setListener();

				hRefusalWND.reFlash();
			break;

			case FriendPageType.searchForNew:
				Friend_searchForNew hSearchFor = m_CurrentTypeWND.GetComponent<Friend_searchForNew>();

				hSearchFor.setListener();

				hSearchFor.reFlash();
			break;

			default:
			
			break;
		}

	}

}
