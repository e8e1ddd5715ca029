/*
 * Lists friend requests sent to the player and offers accept-all and refuse-all buttons. OnEnable
 * fills the column titles, and setListener loads one word atlas that both button sprites use.
 * reFlash clears and rebuilds one row per request from the shared FriendUnitsParams. onClick
 * disables both buttons together and onCancel restores them together, also closing the current
 * message, so only one action runs at a time. Each action checks for requests, asks for
 * confirmation, posts the request names, merges the response into shared data and rebuilds the
 * rows. A failed post shows a status message and restores the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.User;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.Client;
using ObleFen.GameManager;
using ObleFen.GameData.SQLString;

[AddComponentMenu("")]
public class Friend_askForConfirm : MonoBehaviour{
	
	public UIDraggablePanel m_DragPanel;
	
	public UIEventListener m_AcceptAllButton;
	public UISprite m_AcceptAllBackground;
	public UISprite m_AcceptAllFontSprite;
	
	public UIEventListener m_RefusalAllButton;
	public UISprite m_RefusalAllBackground;
	public UISprite m_RefusalAllFontSprite;
	
	public UILabel m_RequestTargetNameTitle;
	public UILabel m_RequestTargetLevelTitle;
	public UILabel m_RequestTargetLastLoginTitle;
	
	void OnEnable(){
		
		_STRINGDATA_ hRequestTarget = _STRINGDATA_.GetData(11501u);
		
		m_RequestTargetNameTitle.text = hRequestTarget == null ? string.Empty : hRequestTarget.pString;
		
		_STRINGDATA_ hRequestLevel = _STRINGDATA_.GetData(11502u);
		
		m_RequestTargetLevelTitle.text = hRequestLevel == null ? string.Empty : hRequestLevel.pString;
		
		_STRINGDATA_ hRequestLastLogin = _STRINGDATA_.GetData(11525u);
		
		m_RequestTargetLastLoginTitle.text = hRequestLastLogin == null ? string.Empty : hRequestLastLogin.pString;
	}
	
	public void setListener(){
		
		DownLoadManage.LoadUnit(m_AcceptAllButton,true,DownLoadManage.ResourceType.UIAtlasType,
		                        "PictureFont",FriendWND.TargetFloder,"Word",
		                        onAllFontAtlasLoadFinish);
	}
	
	void onAllFontAtlasLoadFinish(GameObject receivedActive){
		
		// Both sprites come from the same loaded UIAtlas, and MakePixelPerfect sizes each one to
		// its image.
		UIAtlas hAtlas = receivedActive.GetComponent<UIAtlas>();
		
		m_AcceptAllFontSprite.atlas = hAtlas;
		m_AcceptAllFontSprite.spriteName = "AcceptAll";
		m_AcceptAllFontSprite.type = UISprite.Type.Simple;
		
		m_AcceptAllFontSprite.MakePixelPerfect();
		
		
		m_RefusalAllFontSprite.atlas = hAtlas;
		m_RefusalAllFontSprite.spriteName = "RefusalAll";
		m_RefusalAllFontSprite.type = UISprite.Type.Simple;
		
		m_RefusalAllFontSprite.MakePixelPerfect();
	}



	public void reFlash(){

		// Both buttons stay without handlers until onFriendUnitButtonLoadFinish calls onCancel
		// after the rows exist.
		onClick();

		// The panel is made active before its rows are gathered and before new rows are added
		// under its grid.
		Unity3DTools.SetGameObjectActive(m_DragPanel,true);

		FriendUnitButton[] hUnitButtons = m_DragPanel.GetComponentsInChildren<FriendUnitButton>(true);

		foreach(FriendUnitButton hUnitButton in hUnitButtons){
		
			// Detaching takes each row out of the grid's children at once, so the reposition after
			// loading arranges only the new rows.
			hUnitButton.transform.parent = null;

			Unity3DTools.DestroyGameObject(hUnitButton);
		}


		DownLoadManage.LoadUI(this,GLoader.TargetLayer.LocalLayer,
		                      "Friend",typeof(FriendUnitButton).Name,
		                      onFriendUnitButtonLoadFinish);
		
	}
	
	void onFriendUnitButtonLoadFinish(GameObject receivedActive){
		
		// The template is hidden so clones start inactive. Each clone is shown once it is
		// parented, and the template is destroyed after the loop.
		Unity3DTools.SetGameObjectActive(receivedActive,false);
		
		UserParams hUser = GData.Instance.GetParam<UserParams>();
		
		FriendUnitsParams hFriendsUnit = GData.Instance.GetParam<FriendUnitsParams>();
		
		UIGrid hGrid = m_DragPanel.GetComponentInChildren<UIGrid>();
		
		// Builds one row per pending request to the player. With no requests the grid is left
		// empty, but the buttons are still restored.
		foreach(FriendUnit hFriend in hFriendsUnit.findFriendsRequestTo(hUser.pName)){
			
			GameObject hButton = Instantiate(receivedActive) as GameObject;
			
			hButton.transform.parent = hGrid.transform;
			hButton.transform.localPosition = Vector3.zero;
			
			Unity3DTools.SetGameObjectActive(hButton,true);
			
			FriendUnitButton hUnitButton = hButton.GetComponent<FriendUnitButton>();
			
			hUnitButton.currentDragablePanel = m_DragPanel;
			
			hUnitButton.friendUnit = hFriend;
			
			hUnitButton.friendPageType = FriendPageType.askForConfirm;

			hUnitButton.setListener(true);
			
		}
		
		Unity3DTools.DestroyGameObject(receivedActive);
		
		hGrid.repositionNow = true;
	
		// Restores both handlers and closes whatever message is current, including the processing
		// state left from a successful post.
		onCancel();
	}

	void onAcceptAllButtonClick(GameObject receivedActive){
	
		onClick();

		UserParams hUser = GData.Instance.GetParam<UserParams>();

		FriendUnitsParams hFriendsUnit = GData.Instance.GetParam<FriendUnitsParams>();

		List<FriendUnit> hFriendsList = hFriendsUnit.findFriendsRequestTo(hUser.pName) ;

		// With no request, an error message appears and its callback restores the buttons.
		if(hFriendsList.Count <= 0){
		
			_STRINGDATA_ hHaveFriendRequest = _STRINGDATA_.GetData(11520u);

			Message.ErrorMessage(m_AcceptAllButton,
			                     hHaveFriendRequest == null ? string.Empty : hHaveFriendRequest.pString,
			                     onCancel);
		}
		else{
		
			_STRINGDATA_ hBindFriendTips = _STRINGDATA_.GetData(11518u);

			// Confirming goes to onAcceptAllConfirmButtonClick; the other choice goes to onCancel.
			Message.ChooseMessage(m_AcceptAllButton,
			                      hBindFriendTips == null ? string.Empty : hBindFriendTips.pString,
			                      onAcceptAllConfirmButtonClick,
			                      onCancel);
		}
	}

	void onAcceptAllConfirmButtonClick(){

		
		UserParams hUser = GData.Instance.GetParam<UserParams>();
		
		FriendUnitsParams hFriendsUnit = GData.Instance.GetParam<FriendUnitsParams>();

		// Both lists are read again on confirm, so the checks use the data as it is then rather
		// than at the first tap.
		List<FriendUnit> hFriendsRequestedList = hFriendsUnit.findFriendsRequestTo(hUser.pName) ;

		List<FriendUnit> hFriendsList = hFriendsUnit.findFriends(hUser.pName) ;
		
		GameRecordsParams hGameRecord = GData.Instance.GetParam<GameRecordsParams>();

		if(hFriendsRequestedList == null ||
		   hFriendsRequestedList.Count <= 0){
		
			_STRINGDATA_ hRequestOverTimes = _STRINGDATA_.GetData(11532u);
			
			Message.StatusMessage(m_AcceptAllButton,
			                      hRequestOverTimes == null ? string.Empty : hRequestOverTimes.pString,
			                      onCancel);

		}else if(hFriendsList != null &&
		         hFriendsList.Count >= hGameRecord.friendParamsMaxCount){
		
			_STRINGDATA_ hFriendMaxCount = _STRINGDATA_.GetData(11530u);
			
			Message.StatusMessage(m_AcceptAllButton,
			                      hFriendMaxCount == null ? string.Empty : hFriendMaxCount.pString,
			                      onCancel);

		}else{
			
			Dictionary<string,string> hSIDs = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
			
			// pushUserName adds the names from the request list to the session params built just
			// above.
			RequestFlowManager.postRequest("userfriendrequestaccept_.php",
			                               FriendUnitsParams.pushUserName(hFriendsRequestedList,hSIDs),
			                               onConnectServeFinish,
			                               onConnectServerFinishFailure);
		}
		
	}


	/// <summary>
	/// Follows the same flow as accept-all, with its own confirmation text and the refusal handler.
	/// </summary>
	void onRefusalAllButtonClick(GameObject receivedActive){
	
		onClick();

		UserParams hUser = GData.Instance.GetParam<UserParams>();
		
		FriendUnitsParams hFriendsUnit = GData.Instance.GetParam<FriendUnitsParams>();

		List<FriendUnit> hFriendsList = hFriendsUnit.findFriendsRequestTo(hUser.pName) ;
		
		if(hFriendsList.Count <= 0){
			
			_STRINGDATA_ hHaveFriendRequest = _STRINGDATA_.GetData(11520u);
			
			Message.ErrorMessage(m_AcceptAllButton,
			                     hHaveFriendRequest == null ? string.Empty : hHaveFriendRequest.pString,
			                     onCancel);
		}
		else{
			
			_STRINGDATA_ hBindFriendTips = _STRINGDATA_.GetData(11519u);
			
			Message.ChooseMessage(m_AcceptAllButton,
			                      hBindFriendTips == null ? string.Empty : hBindFriendTips.pString,
			                      onRefusalAllConfirmButtonClick,
			                      onCancel);
		}

	}

	void onRefusalAllConfirmButtonClick(){
	
		UserParams hUser = GData.Instance.GetParam<UserParams>();
		
		FriendUnitsParams hFriendsUnit = GData.Instance.GetParam<FriendUnitsParams>();

		// This path makes no empty or cap check of its own and posts the request list as it is
		// read now.
		List<FriendUnit> hFriendsRequestedList = hFriendsUnit.findFriendsRequestTo(hUser.pName) ;
		
		Dictionary<string,string> hSIDs = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
		
		RequestFlowManager.postRequest("userfriendrequestrefusal_.php",
		                               FriendUnitsParams.pushUserName(hFriendsRequestedList,hSIDs),
		                               onConnectServeFinish,
		                               onConnectServerFinishFailure);
	}

	void onConnectServeFinish(BaseParams receivedParams){
		
		FriendDataResponseParams hFriend = new FriendDataResponseParams(receivedParams.jsonObject);

		FriendDataResponseParams.updateAllResponse(hFriend);

		// Rebuilds the rows from the merged data; the buttons come back when the rebuild finishes.
		reFlash();

	}
	
	void onConnectServerFinishFailure(){
		
		// Uses the same string id as the failure handler in Friend_asConfirm; its onCancel
		// callback restores both buttons.
		_STRINGDATA_ hBINDFriendsERROR = _STRINGDATA_.GetData(11507u);
		
		Message.StatusMessage(this,
		                      hBINDFriendsERROR == null ? string.Empty : hBINDFriendsERROR.pString,
		                      onCancel);
	}
	
	/// <summary>
	/// Clearing both handlers at once stops a second tap, on either button, from starting another
	/// action while one runs.
	/// </summary>
	void onClick(){
	
		m_AcceptAllButton.onClick = null;
		m_RefusalAllButton.onClick = null;
	}

	void onCancel(){
		
		// Both handlers are reassigned on every restore, so either button works again after any
		// message or rebuild ends.
		m_AcceptAllButton.onClick  = onAcceptAllButtonClick;
		
		m_RefusalAllButton.onClick = onRefusalAllButtonClick;
		
		Message.destroyCurrent();
	}
}
