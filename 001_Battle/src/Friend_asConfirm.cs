/*
 * Lists the player's confirmed friends and offers one button that sends power to all of them.
 * OnEnable fills the column titles from the string table, setListener loads the button's word
 * sprite, and reFlash rebuilds the rows from the shared FriendUnitsParams. While work is in
 * progress, onClick clears the button handler. onCancel restores it, either from a status message
 * or at the end of a row rebuild. A send goes through a processing message, posts the friend
 * names, merges the server response into shared data and then rebuilds the list.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.User;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Client;
using ObleFen.GameManager;
using ObleFen.GameData.SQLString;
using ObleFen.Utilities.Common;

[AddComponentMenu("")]
public class Friend_asConfirm : MonoBehaviour{
	
	public UIDraggablePanel m_DragPanel;
	
	public UIEventListener m_AllSendPowerButton;
	public UISprite m_AllSendPowerBackground;
	public UISprite m_AllSendPowerFontSprite;
	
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
		
		DownLoadManage.LoadUnit(m_AllSendPowerButton,true,DownLoadManage.ResourceType.UIAtlasType,
		                        "PictureFont",FriendWND.TargetFloder,"Word",
		                        onAllSendPowerFontAtlasLoadFinish);
	}
	
	void onAllSendPowerFontAtlasLoadFinish(GameObject receivedActive){
		
		// The atlas arrives as a loaded GameObject. Its UIAtlas supplies the "AllSendPower"
		// sprite, and MakePixelPerfect sizes the sprite to that image.
		UIAtlas hAtlas = receivedActive.GetComponent<UIAtlas>();
		
		m_AllSendPowerFontSprite.atlas = hAtlas;
		m_AllSendPowerFontSprite.spriteName = "AllSendPower";
		m_AllSendPowerFontSprite.type = UISprite.Type.Simple;
		
		m_AllSendPowerFontSprite.MakePixelPerfect();
	}


	public void reFlash(){
	
		// The button stays without a handler until onFriendUnitAskButtonLoadFinish has built the
		// new rows.
		onClick();

		// Passing true also collects inactive rows, so hidden ones are removed too.
		FriendUnitButton[] hUnitButtons = m_DragPanel.GetComponentsInChildren<FriendUnitButton>(true);

		foreach(FriendUnitButton hUnitButton in hUnitButtons){

			// Detaching takes the row out of the grid's children at once, so the later reposition
			// arranges only the new rows.
			hUnitButton.transform.parent = null;

			Unity3DTools.DestroyGameObject(hUnitButton);
		}

		DownLoadManage.LoadUI(this,GLoader.TargetLayer.LocalLayer,
		                      "Friend",typeof(FriendUnitButton).Name,
		                      onFriendUnitAskButtonLoadFinish);

	}

	void onCancel(){
	
		m_AllSendPowerButton.onClick = onSendPowerButtonClick;
	}

	void onClick(){
	
		m_AllSendPowerButton.onClick = null;
	}

	void onSendPowerButtonClick(GameObject receivedActive){
	
		onClick();

		UserParams hUser = GData.Instance.GetParam<UserParams>();

		FriendUnitsParams hFriendsUnit = GData.Instance.GetParam<FriendUnitsParams>();
		
		// Only friends matched against the current server UTC time count here. A null or empty
		// list ends in a status message.
		List<FriendUnit> hFriendsList = hFriendsUnit.findFriendsWithDateTime(hUser.pName,ClientParams.NOWSERVERUTCTIME) ;

        GameRecordsParams hGameRecord = GData.Instance.GetParam<GameRecordsParams>();

		if(hFriendsList == null ||
		   hFriendsList.Count <= 0){
		
			_STRINGDATA_ hFriendsIsNotExist = _STRINGDATA_.GetData(11528u);
			
			Message.StatusMessage(m_AllSendPowerButton,
			                      hFriendsIsNotExist == null ? string.Empty : hFriendsIsNotExist.pString,
			                      onCancel);

		}else if(hGameRecord.friendSendGiftDailyCount >= hGameRecord.friendParamsMaxCount){

			_STRINGDATA_ hClubStatusWarn = _STRINGDATA_.GetData(11531u);
			
			Message.StatusMessage(m_AllSendPowerButton,
			                      hClubStatusWarn == null ? string.Empty : hClubStatusWarn.pString,
			                      onCancel);
		}
		else{
			
			_STRINGDATA_ hLoadConnect = _STRINGDATA_.GetData(259u);
			
			Message.processMessage(m_AllSendPowerButton,
			                       hLoadConnect == null ? string.Empty : hLoadConnect.pString,
			                       onConnectServerForSendPower);
		}
	}
	
	void onConnectServerForSendPower(){
	
		UserParams hUser = GData.Instance.GetParam<UserParams>();
		
		FriendUnitsParams hFriendsUnit = GData.Instance.GetParam<FriendUnitsParams>();
		
		// The list is computed again when the processing message calls back, so the request uses
		// the data as it is at that moment.
		List<FriendUnit> hFriendsList = hFriendsUnit.findFriendsWithDateTime(hUser.pName,ClientParams.NOWSERVERUTCTIME) ;

        Dictionary<string, string> hSIDs = FriendDataSetParams.pushNewTime(ClientParams.pushSID());

		RequestFlowManager.postRequest("userfriendsendgiftservice_.php",
		                               FriendUnitsParams.pushFriendName(hFriendsList,hSIDs),
		                               onConnectServeFinish,
		                               onConnectServerFinishFailure);
	}
	
	void onConnectServeFinish(BaseParams receivedParams){
		
		FriendDataResponseParams hFriend = new FriendDataResponseParams(receivedParams.jsonObject);

		// The response is merged into shared data before reFlash, which rebuilds the rows from it.
		FriendDataResponseParams.updateAllResponse(hFriend);

		reFlash();
	}
	
	void onConnectServerFinishFailure(){
		
		_STRINGDATA_ hBINDFriendsERROR = _STRINGDATA_.GetData(11507u);
		
		Message.StatusMessage(this,
		                      hBINDFriendsERROR == null ? string.Empty : hBINDFriendsERROR.pString,
		                      onCancel);
	}
	
	void onFriendUnitAskButtonLoadFinish(GameObject receivedActive){
	
		Unity3DTools.SetGameObjectActive(receivedActive,false);

		UserParams hUser = GData.Instance.GetParam<UserParams>();

		FriendUnitsParams hFriendsUnit = GData.Instance.GetParam<FriendUnitsParams>();

		UIGrid hGrid = m_DragPanel.GetComponentInChildren<UIGrid>();

		foreach(FriendUnit hFriend in hFriendsUnit.findFriends(hUser.pName)){
		
			GameObject hButton = Instantiate(receivedActive) as GameObject;
			
			hButton.transform.parent = hGrid.transform;
			hButton.transform.localPosition = Vector3.zero;

			// Each row is named by its friend's update time, so two friends with the same
			// timestamp give rows with the same name.
			hButton.name = hFriend.updateTime.ToString("yyyy/MM/dd HH:mm:ss");
			
			Unity3DTools.SetGameObjectActive(hButton,true);
			
			FriendUnitButton hUnitButton = hButton.GetComponent<FriendUnitButton>();
			
			hUnitButton.currentDragablePanel = m_DragPanel;
			
			hUnitButton.friendUnit = hFriend;
			
			hUnitButton.friendPageType = FriendPageType.asConfirm;

			hUnitButton.setListener(true);

		}

		Unity3DTools.DestroyGameObject(receivedActive);

		// Layout is left to the grid's next update instead of running here.
		hGrid.repositionNow = true;

		// Restores the button, and the next line closes the processing message opened on the send
		// path.
		onCancel();
		
		Message.destroyCurrent();
	}
}
