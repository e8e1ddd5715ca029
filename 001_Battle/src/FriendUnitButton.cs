using System.Collections.Generic;
using UnityEngine;

using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Account;

[AddComponentMenu(null)]
public class FriendUnitButton : MonoBehaviour {
	
	#region Widget
	public UILabel				m_NameLabel;
	public UILabel				m_LevelLabel;
	public UILabel				m_LastLoginLabel;
	public UIEventListener		m_SendPowerButton;
	public UISprite				m_TheSendPowerFontLabel;
	public UIEventListener		m_DisFriendButton;
	public UISprite				m_TheDisFriendFontLabel;
	public UIEventListener		m_SendMailButton;
	#endregion
	
	#region Parameter
	/// <summary>
	/// Created on demand by the currentDragablePanel setter; the event handlers below assume it
	/// exists and that its panel is set.
	/// </summary>
	[HideInInspector]
	private UIDragPanelContents m_RecordUIDragPanelContents;
	public UIDraggablePanel currentDragablePanel {
		get { return (m_RecordUIDragPanelContents == null)? null : m_RecordUIDragPanelContents.draggablePanel; }
		set {
			if(m_RecordUIDragPanelContents == null) {
				m_RecordUIDragPanelContents = gameObject.AddComponent<UIDragPanelContents>();
			}
			m_RecordUIDragPanelContents.draggablePanel = value;
		}
	}
	
	[HideInInspector]
	private FriendUnit			m_FriendUnit;
	public FriendUnit friendUnit {
		get { return m_FriendUnit; }
		set { m_FriendUnit = value; }
	}
	
	[HideInInspector]
	private FriendPageType		m_FriendPageType;
	public FriendPageType friendPageType {
		get { return m_FriendPageType; }
		set { m_FriendPageType = value; }
	}
	
	private bool				m_bDisplayFunction = true;
	#endregion
	#region Methods
	private void setListener() {
		setListener(m_bDisplayFunction);
	}
	
	/// <summary>
	/// Clears handlers first so no stale click can fire while the font atlas loads;
	/// setupButtonActive reattaches them when the load finishes.
	/// </summary>
	public void setListener(bool bDisplayFunction) {
		clearButtonActive();
		
		m_bDisplayFunction = bDisplayFunction;
		
		// A row with no friend data blanks its labels and destroys itself rather than showing an
		// empty entry.
		if(m_FriendUnit == null) {
			m_NameLabel.text		= string.Empty;
			m_LevelLabel.text		= string.Empty;
			m_LastLoginLabel.text	= string.Empty;
			
			Unity3DTools.DestroyGameObject(gameObject);
			return;
		}
		
		DownLoadManage.LoadUnit(this,
								true,
								DownLoadManage.ResourceType.IMAGEFONT,
								"PictureFont",
								FriendWND.TargetFloder,
								"Word",
								onAllrFontAtlasLoadFinish);
	}
	
	private void onAllrFontAtlasLoadFinish(GameObject receivedActive) {
		string	resendSpriteName = string.Empty;
		string	disfriendSpriteName = string.Empty;
		// FRIENDLIST rows show the friend* fields, APPLICANT rows the user* fields; any other page
		// type leaves the labels and sprite names empty.
		switch(m_FriendPageType) {
		case FriendPageType.asConfirm:	{
				resendSpriteName	= "SendPower";
				disfriendSpriteName	= "DisFriend";
			
				m_NameLabel.text = m_FriendUnit.friendName;
				Vector3	boxSize = CommonTooltip.GetLabelTipBoxSize(m_NameLabel);
				Vector3		boxPos = CommonTooltip.GetLabelTipBoxPos(m_NameLabel);
				CommonTooltip.CreateTipWithBoxPosSize(
					m_NameLabel.gameObject, 
					m_FriendUnit.friendName, 
					false, 
					boxSize, 
					boxPos
					);
	
				m_LevelLabel.text		= m_FriendUnit.friendLevel.ToString();
				// Dates show as year/month/day, e.g. 2 March 2015 becomes "2015/03/02".
				m_LastLoginLabel.text	= m_FriendUnit.friendFinalLoginTime.ToString("yyyy/MM/dd");
				
				} break;
			case FriendPageType.askForConfirm:	{
				resendSpriteName	= "Accept";
				disfriendSpriteName	= "Refusal";
				
				m_NameLabel.text = m_FriendUnit.userName;
				Vector3	boxSize = CommonTooltip.GetLabelTipBoxSize(m_NameLabel);
				Vector3		boxPos = CommonTooltip.GetLabelTipBoxPos(m_NameLabel);
				CommonTooltip.CreateTipWithBoxPosSize(
					m_NameLabel.gameObject, 
					m_FriendUnit.userName, 
					false, 
					boxSize, 
					boxPos
					);
	
				m_LevelLabel.text		= m_FriendUnit.userLevel.ToString();
				m_LastLoginLabel.text	= m_FriendUnit.userFinalLoginTime.ToString("yyyy/MM/dd");
				
				} break;
		}
		
		UIAtlas sourceAtals			= receivedActive.GetComponent<UIAtlas>() as UIAtlas;
		
		m_TheSendPowerFontLabel.atlas		= sourceAtals;
		m_TheSendPowerFontLabel.spriteName	= resendSpriteName;
		m_TheSendPowerFontLabel.type		= UISprite.Type.Simple;
		m_TheSendPowerFontLabel.MakePixelPerfect();
		
		m_TheDisFriendFontLabel.atlas		= sourceAtals;
		m_TheDisFriendFontLabel.spriteName	= disfriendSpriteName;
		m_TheDisFriendFontLabel.type		= UISprite.Type.Simple;
		m_TheDisFriendFontLabel.MakePixelPerfect();
		
		// Handlers are attached only after the sprites are set, so a row cannot be clicked before
		// its labels are right.
		setupButtonActive();
	}
	
	public void clearButtonActive() {
		m_SendPowerButton.onClick		= null;
		m_DisFriendButton.onClick		= null;
		m_SendMailButton.onClick		= null;
	}
	
	public void setupButtonActive() {
		switch(m_FriendPageType) {
		case FriendPageType.asConfirm:
			m_SendPowerButton.onClick		= onSendFriendPowerButtonClick;
			m_DisFriendButton.onClick		= onFriendBreakOffButtonClick;
			break;
		case FriendPageType.askForConfirm:
			m_SendPowerButton.onClick		= onAcceptFriendButtonClick;
			m_DisFriendButton.onClick		= onRefusalFriendButtonClick;
			break;
		default:
			m_SendPowerButton.onClick		= null;
			m_DisFriendButton.onClick		= null;
			break;
		}
		
		// The mail button gets a handler for every page type, unlike the two action buttons.
		m_SendMailButton.onClick		= onSendMailButtonClick;
		
		Unity3DTools.SetGameObjectActive(m_SendMailButton, m_bDisplayFunction);
		Unity3DTools.SetGameObjectActive(m_SendPowerButton, m_bDisplayFunction);
		Unity3DTools.SetGameObjectActive(m_DisFriendButton, m_bDisplayFunction);
		
		// Also closes any open message box, since this ends every message flow that returns to the
		// list.
		Message.destroyCurrent();
	}
	#endregion
		
	#region FriendUnitButton.Event
	private void onSendFriendPowerButtonClick(GameObject receivedActive) {
		clearButtonActive();
		// Disables every row in the same panel, not just this one, so only one server request or
		// dialog runs at a time.
		FriendUnitButton[]	alllrFriendUnitButtons = m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<FriendUnitButton>(true) as FriendUnitButton[];
		foreach(FriendUnitButton theFriendUnitButton in alllrFriendUnitButtons) {
			theFriendUnitButton.clearButtonActive();
		}
		
		// If no gift can be sent now, a status message is shown and no request is made.
		if(FriendUnit.sendGiftable(m_FriendUnit, ClientParams.NOWSERVERUTCTIME)) {
			SQLString._STRINGDATA_ findString = SQLString._STRINGDATA_.GetData(259u);
			Message.processMessage(this, (findString == null)? string.Empty : string.Format(findString.pString, m_FriendUnit.friendName),
				onStartConnectserverForSendPower);
		} else {
			SQLString._STRINGDATA_ findString = SQLString._STRINGDATA_.GetData(11529u);
			Message.StatusMessage(this, (findString == null)? string.Empty : string.Format(findString.pString, m_FriendUnit.friendName),
				onFinishMessage);
		}
	}

	private void onStartConnectserverForSendPower() {
		Dictionary<string, string> pushDictionaryParams = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
		
		RequestFlowManager.postRequest(	"userfriendsendgiftservice_.php",
			FriendUnit.pushTargetName(m_FriendUnit.friendName, pushDictionaryParams),
			onSendPowerToServerFinish,
			onConnectServerFinishFailure);
	}
	
	private void onSendPowerToServerFinish(BaseParams receivedParams) {
		FriendDataResponseParams pushResponseParams = new FriendDataResponseParams(receivedParams.jsonObject);
		FriendDataResponseParams.updateAllResponse(pushResponseParams);
		
		FriendUnitsParams	getFriendUnitParams = GData.Instance.GetParam<FriendUnitsParams>() as FriendUnitsParams;
		// Swaps in the refreshed unit from the shared friend data after the response update, so
		// the row shows the new gift state.
		m_FriendUnit = getFriendUnitParams.findTarget(m_FriendUnit.userName, m_FriendUnit.friendName);
		
		SQLString._STRINGDATA_ findString	= SQLString._STRINGDATA_.GetData(11507u);
		Message.StatusMessage(	this, 
								(findString == null)? string.Empty : findString.pString,
								setListener
								);
	}
	
	private void onFriendBreakOffButtonClick(GameObject receivedActive) {
		clearButtonActive();
		FriendUnitButton[]	alllrFriendUnitButtons = m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<FriendUnitButton>(true) as FriendUnitButton[];
		foreach(FriendUnitButton theFriendUnitButton in alllrFriendUnitButtons) {
			theFriendUnitButton.clearButtonActive();
		}
		
		SQLString._STRINGDATA_ findString = SQLString._STRINGDATA_.GetData(11526u);
		// The confirm text names friendName, the friend the request sends.
		Message.ChooseMessage(this,	(findString == null)? string.Empty : string.Format(findString.pString, m_FriendUnit.friendName),
			 onFriendBreakOffConfirmButtonClick,
			 onFinishMessage,false);
	}
	
	private void onFriendBreakOffConfirmButtonClick() {
		Dictionary<string, string> pushDictionaryParams = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
		
		// Removing a friend shares the refusal completion path, so the row is removed from the
		// list afterward.
		RequestFlowManager.postRequest(	"userfriendrelationsbreakoffservice_.php",
			FriendUnit.pushTargetName(m_FriendUnit.friendName, pushDictionaryParams),
			onConnectServerRefusalFinish,
			onConnectServerFinishFailure);
	}
	
	private void onAcceptFriendButtonClick(GameObject receivedActive) {
		clearButtonActive();
		FriendUnitButton[]	alllrFriendUnitButtons = m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<FriendUnitButton>(true) as FriendUnitButton[];
		foreach(FriendUnitButton theFriendUnitButton in alllrFriendUnitButtons) {
			theFriendUnitButton.clearButtonActive();
		}
		
		SQLString._STRINGDATA_ findString	= SQLString._STRINGDATA_.GetData(11515u);
		Message.ChooseMessage(this,
			(findString == null)? string.Empty : string.Format(findString.pString, m_FriendUnit.userName),
				onAcceptFriendConfirmButtonClick,
				onFinishMessage,false);
	}
	
	private void onAcceptFriendConfirmButtonClick() {
		Dictionary<string, string> pushDictionaryParams = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
		
		// Accept and refuse send userName, the applicant, while friend-list actions send
		// friendName.
		RequestFlowManager.postRequest(	"userfriendrequestaccept_.php",
			FriendUnit.pushTargetName(m_FriendUnit.userName, pushDictionaryParams),
			onConnectServerAcceptFinish,
			onConnectServerFinishFailure);
	}
	
	private void onRefusalFriendButtonClick(GameObject receivedActive) {
		clearButtonActive();
		FriendUnitButton[]	alllrFriendUnitButtons = m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<FriendUnitButton>(true) as FriendUnitButton[];
		foreach(FriendUnitButton theFriendUnitButton in alllrFriendUnitButtons) {
			theFriendUnitButton.clearButtonActive();
		}
		
		SQLString._STRINGDATA_ findString	= SQLString._STRINGDATA_.GetData(11516u);
		Message.ChooseMessage(this, 
			(findString == null)? string.Empty : string.Format(findString.pString, m_FriendUnit.userName),
				onRefusalFriendConfirmButtonClick,
				onFinishMessage,false);
	}
	
	private void onRefusalFriendConfirmButtonClick() {
		Dictionary<string, string> pushDictionaryParams = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
		
		RequestFlowManager.postRequest(	"userfriendrequestrefusal_.php",
			FriendUnit.pushTargetName(m_FriendUnit.userName, pushDictionaryParams),
			onConnectServerRefusalFinish,
			onConnectServerFinishFailure);
	}
	
	private void onConnectServerAcceptFinish(BaseParams receivedParams) {
		SQLString._STRINGDATA_ findString	= SQLString._STRINGDATA_.GetData(11517u);
		onConnectServerFinish((findString == null)? string.Empty : string.Format(findString.pString, m_FriendUnit.userName), receivedParams);	
	}
	
	private void onConnectServerRefusalFinish(BaseParams receivedParams) {
		// The same string id is used for the gift result message.
		SQLString._STRINGDATA_ findString	= SQLString._STRINGDATA_.GetData(11507u);
		onConnectServerFinish((findString == null)? string.Empty : findString.pString , receivedParams);
	}
	
	/// <summary>
	/// Applies the server response to the shared friend data before the message, so other views
	/// read the new state.
	/// </summary>
	private void onConnectServerFinish(string theMessage, BaseParams receivedParams) {
		FriendDataResponseParams returnFriendDataResponseParams = new FriendDataResponseParams(receivedParams.jsonObject);
		FriendDataResponseParams.updateAllResponse(returnFriendDataResponseParams);

		Message.StatusMessage(this, 
			theMessage,
			onSuccessFinishMessage);
	}
	
	private void onSuccessFinishMessage() {
		// Detaching before repositioning keeps the grid from laying out this row, which is
		// destroyed just after.
		transform.parent = null;
		
		UIGrid	pushUIGrid = m_RecordUIDragPanelContents.draggablePanel.GetComponentInChildren<UIGrid>() as UIGrid;
		pushUIGrid.repositionNow = true;
		
		SearchForNewButton[]		allSearchForNewButton = m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<SearchForNewButton>(true) as SearchForNewButton[];
		foreach(SearchForNewButton theSearchForNewButton in allSearchForNewButton) {
			theSearchForNewButton.onButtonResetup();
		}
		
		// The panel reference is cleared before destruction, so nothing here may use
		// m_RecordUIDragPanelContents after this line.
		m_RecordUIDragPanelContents.draggablePanel	= null;
		Unity3DTools.DestroyGameObject(gameObject);
		
		Message.destroyCurrent();
	}

	/// <summary>
	/// On any failure the row stays; closing the message restores the handlers on all rows.
	/// </summary>
	private void onConnectServerFinishFailure() {
		SQLString._STRINGDATA_ findString	= SQLString._STRINGDATA_.GetData(11509u);
		Message.StatusMessage(	this,
			(findString == null)? string.Empty : string.Format(findString.pString, m_FriendUnit.userName),
			onFinishMessage);
	}
	
	private void onFinishMessage() {
		// The loop below also covers this row, since the panel search includes it; setting it up
		// twice is harmless.
		setupButtonActive();
		
		FriendUnitButton[]	alllrFriendUnitButtons = m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<FriendUnitButton>(true) as FriendUnitButton[];
		foreach(FriendUnitButton theFriendUnitButton in alllrFriendUnitButtons) {
			theFriendUnitButton.setupButtonActive();
		}
		
		Message.destroyCurrent();
	}

	private void onSendMailButtonClick(GameObject receivedActive) {
		if(FriendWND.self == null)
			return;
		
		// Only one send-mail window is kept: the previous one is destroyed before a new one loads.
		Unity3DTools.DestroyGameObject(FriendWND.self.m_RecordOpenMailWnd);
		DownLoadManage.LoadUI(	FriendWND.self,
							true,
							TargetLayer.WND,
							"Mail",
							typeof(SendMailWND).Name,
							onSendMailWNDLoadFinish,
							null);
	}

	private void onSendMailWNDLoadFinish(GameObject receivedActive) {
		SendMailWND pushSendMailWND = receivedActive.GetComponent<SendMailWND>() as SendMailWND;
		FriendWND.self.m_RecordOpenMailWnd = pushSendMailWND;
		
		// The list button is turned off so the receiver is fixed to this row's player.
		pushSendMailWND.setOpenListButton(false);
		
		// Other page types leave the receiver field empty.
		switch(m_FriendPageType) {
		case FriendPageType.asConfirm:	
			pushSendMailWND.ReceiverInput.text = m_FriendUnit.friendName;
			break;
		case FriendPageType.askForConfirm:
			pushSendMailWND.ReceiverInput.text = m_FriendUnit.userName;
			break;
		}
	}
	#endregion
}
