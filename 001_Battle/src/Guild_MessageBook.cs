/*
 * Runs the guild message board: fetches messages, lists them in a draggable grid and offers
 * delete, post and reply-to-member modes. Each mode starts in onButtonClick, which hides the three
 * action buttons and shows Cancel, and ends in onFinishActive, which restores them. Posting loads
 * a Guild_MessageEdit window whose result, a GuildChatMessageResponse, reaches
 * onMessageEditFinish, which rebuilds rows through setListener. Deletions are only collected while
 * the board is open and are sent in one request from OnDestroy.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using ObleFen.Utilities.Common;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData;
using ObleFen.GameManager.Guild;

[AddComponentMenu(null)]
public class Guild_MessageBook : MonoBehaviour {

	public UIEventListener m_DeleteMessage;
	public UIEventListener m_PostNewMessage;
	public UIEventListener m_PostNewMessageToTarget;
	public UIEventListener m_CancelActive;
	
	public UIDraggablePanel m_MessageDragPanel;

	public UILabel m_Title;

	public GameObject m_OpearateRoots;
	
	/// <summary>
	/// Holds messages waiting to be turned into rows; it is cleared after each build so the same
	/// units are not added twice.
	/// </summary>
	private ObleFen.GameManager.ArrayParams<GuildChatMessageUnit> m_RecordMessageUnits;
	private Guild_MessageEdit m_MessageEditWindows;
	private Guild_MessageContent m_MessageTarget;
	
	/// <summary>
	/// DateTime.MinValue marks that no reply has arrived yet. Afterwards the field holds the server
	/// time of the last reply, which is sent with the next fetch and handed to the editor.
	/// </summary>
	private DateTime m_RecordFinalRequestTime = DateTime.MinValue;
	
	/// <summary>
	/// Collects the message IDs picked for deletion, sent as one JSON array when this component is
	/// destroyed.
	/// </summary>
	private JArray m_DeleteRecordJSONArray = new JArray();
	
	/// <summary>
	/// Lists the rows currently highlighted and clickable in delete or reply mode, so that
	/// cancelling can undo both.
	/// </summary>
	private List<Guild_MessageContent> m_RecordActiveButtonArray = new List <Guild_MessageContent> ();
	
	/// <summary>
	/// Cancel's listener is cleared here; the delete and reply modes install onCancelActives after
	/// highlighting their rows.
	/// </summary>
	private void onButtonClick()
	{
		m_DeleteMessage.onClick = null;
		m_PostNewMessage.onClick = null;
		m_PostNewMessageToTarget.onClick = null;
		m_CancelActive.onClick = null;
		
		Unity3DTools.SetGameObjectActive(m_DeleteMessage, false);
		Unity3DTools.SetGameObjectActive(m_PostNewMessage, false);
		Unity3DTools.SetGameObjectActive(m_PostNewMessageToTarget, false);
		Unity3DTools.SetGameObjectActive(m_CancelActive, true);
	}

	private void onFinishActive()
	{
		m_DeleteMessage.onClick = onDeleteMessageClick;
		m_PostNewMessage.onClick = onPostNewMessageClick;
		m_PostNewMessageToTarget.onClick = onPostNewMessageToTargetClick;
		m_CancelActive.onClick = null;
		
		Unity3DTools.SetGameObjectActive(m_DeleteMessage, true);
		Unity3DTools.SetGameObjectActive(m_PostNewMessage, true);
		Unity3DTools.SetGameObjectActive(m_PostNewMessageToTarget, true);
		Unity3DTools.SetGameObjectActive(m_CancelActive, false);
	}
	
	private void onDeleteMessageClick(GameObject receivedActive)
	{
		onButtonClick();
		
		var _self = ObleFen.GameManager.GData.Instance.GetParam<GuildMemberUnit>();
	
		// Passing true includes inactive rows. Only the player's own messages are highlighted,
		// with a one-second ping-pong fade toward clear plus a click listener.
		foreach (var _messageContent in m_MessageDragPanel.GetComponentsInChildren<Guild_MessageContent>(true)) {
			
			if (_self != null && _self.userID == _messageContent.recordMessageUnit.userID) {
				
				var _buttonTween = TweenColor.Begin(_messageContent.gameObject, 1, Color.clear);
				_buttonTween.method = UITweener.Method.EaseInOut;
				_buttonTween.style = UITweener.Style.PingPong;

				var _eventListener = _messageContent.gameObject.AddComponent<UIEventListener>();
				
				_eventListener.onClick = onDeleteMessageSelected;
				
				m_RecordActiveButtonArray.Add(_messageContent);
			}
		}
		
		m_CancelActive.onClick = onCancelActives;
	}
	
	private void onDeleteMessageSelected(GameObject receivedActive)
	{
		// The row is detached from the panel and its parent before it is destroyed, then the grid
		// is repositioned to close the gap.
		var _dragPanelContent = receivedActive.GetComponent<UIDragPanelContents>();
		
		_dragPanelContent.draggablePanel = null;
		
		receivedActive.transform.parent = null;
		
		var _messageContent = receivedActive.GetComponent<Guild_MessageContent>();

		// The deletion is only recorded here; the server request waits for OnDestroy.
		m_DeleteRecordJSONArray.Add(_messageContent.recordMessageUnit.messageID);
		
		Unity3DTools.DestroyGameObject(receivedActive);
		
		UIGrid _grid = m_MessageDragPanel.GetComponentInChildren<UIGrid>();
		
		_grid.repositionNow = true;
	}
	
	private void onPostNewMessageClick(GameObject receivedActive)
	{
		onButtonClick();
		
		// The list, its scroll bars and the action root stay hidden while the editor is open;
		// onEditFinish shows them again.
		Unity3DTools.SetGameObjectActive(m_OpearateRoots, false);
		Unity3DTools.SetGameObjectActive(m_MessageDragPanel, false);
		Unity3DTools.SetGameObjectActive(m_MessageDragPanel.horizontalScrollBar, false);
		Unity3DTools.SetGameObjectActive(m_MessageDragPanel.verticalScrollBar, false);
		
		Unity3DTools.DestroyGameObject(m_MessageEditWindows);
		DownLoadManage.LoadUI(this, TargetLayer.UI, "Guild", typeof(Guild_MessageEdit).Name, onGuild_MessageEditLoadFinishForPostNew);
	}
	
	private void onPostNewMessageToTargetClick(GameObject receivedActive)
	{
		onButtonClick();
		
		var _self = ObleFen.GameManager.GData.Instance.GetParam<GuildMemberUnit>();
	
		foreach (var _messageContent in m_MessageDragPanel.GetComponentsInChildren<Guild_MessageContent>(true)) {
			
			// Reply mode highlights every message not written by the player; with no own member
			// record, nothing is highlighted.
			if (_self != null && _self.userID != _messageContent.recordMessageUnit.userID) {
				
				var _buttonTween = TweenColor.Begin(_messageContent.gameObject, 1, Color.clear);
				_buttonTween.method = UITweener.Method.EaseInOut;
				_buttonTween.style = UITweener.Style.PingPong;

				var _eventListener = _messageContent.gameObject.AddComponent<UIEventListener>();
				
				_eventListener.onClick = onPostNewMessageToTargetButtonSelect;
				
				m_RecordActiveButtonArray.Add(_messageContent);
			}
		}
		
		m_CancelActive.onClick = onCancelActives;
	}

	private void onPostMessageSelected()
	{
		foreach (var _took in m_RecordActiveButtonArray) {
			
			// Rows destroyed in delete mode stay in the list. Unity's overloaded null check makes
			// them compare equal to null, so they are skipped.
			if (_took == null || _took.gameObject == null) continue;
			
			// Fades the row back to white over half a second and removes the click listener that
			// the mode added.
			var _buttonTween = TweenColor.Begin(_took.gameObject, 0.5f, Color.white);
			
			_buttonTween.method = UITweener.Method.Linear;
			_buttonTween.style = UITweener.Style.Once;
			var _eventListener = _took.gameObject.GetComponent<UIEventListener>();
				
			Unity3DTools.DestroyMonoBehaviour(_eventListener);
		}
	
		m_RecordActiveButtonArray.Clear();
	}
	
	private void onCancelActives(GameObject receivedActive)
	{
		onPostMessageSelected();
	
		m_MessageTarget = null;
	
		onFinishActive();
	}

	private void onPostNewMessageToTargetButtonSelect(GameObject receivedActive)
	{
		onPostMessageSelected();
		
		// The chosen row is kept so the editor can receive its message as targetReader;
		// onMessageEditFinish and onCancelActives clear it.
		m_MessageTarget = receivedActive.GetComponent<Guild_MessageContent>();

		onPostNewMessageClick(null);
	}
	
	private void onEditFinish()
	{
		Unity3DTools.SetGameObjectActive(m_OpearateRoots, true);
		Unity3DTools.SetGameObjectActive(m_MessageDragPanel, true);
		Unity3DTools.SetGameObjectActive(m_MessageDragPanel.horizontalScrollBar, true);
		Unity3DTools.SetGameObjectActive(m_MessageDragPanel.verticalScrollBar, true);
		
		Unity3DTools.DestroyGameObject(m_MessageEditWindows);
		onFinishActive();
	}
	
	private void onGuild_MessageEditLoadFinishForPostNew(GameObject receivedActive)
	{
		m_MessageEditWindows = receivedActive.GetComponent<Guild_MessageEdit>();
		// The editor gets the last reply time, this GameObject and the method name
		// onMessageEditFinish as a string, which must stay in step with the method's name.
		m_MessageEditWindows.recordTime = m_RecordFinalRequestTime;
		m_MessageEditWindows.m_MessageTarget = gameObject;
		m_MessageEditWindows.m_MessageTargetMethod = "onMessageEditFinish";
		// A null target means a plain post; otherwise the editor gets the message being answered.
		m_MessageEditWindows.targetReader = (m_MessageTarget == null) ? null: m_MessageTarget.recordMessageUnit;
		m_MessageEditWindows.setListener();
		m_MessageEditWindows.setLabel();
	}	
	
	private void onMessageEditFinish(GuildChatMessageResponse receivedGuildChatMessageResponse)
	{
		m_RecordMessageUnits = receivedGuildChatMessageResponse.receivedMessageUnits;
		m_RecordFinalRequestTime = receivedGuildChatMessageResponse.receivedTime;
		
		m_MessageTarget = null;
		
		setListener();
	}
	
	public void GetGuildMessages()
	{
		var _params = new Dictionary<string, string>();
		// The first request sends the current timestamp; later ones send the time of the last
		// reply.
		_params.Add("finalrequesttime", (m_RecordFinalRequestTime == DateTime.MinValue) ? ObleFen.GameManager.Client.ClientParams.NOWTIMESTAMP : Localize.GenerateTimeStamp(m_RecordFinalRequestTime));

		RequestFlowManager.postRequest("guildmessageget_.php", ObleFen.GameManager.Client.ClientParams.pushSID(_params), (receivedParams) => {
		
			GuildChatMessageResponse _chatUnit = new GuildChatMessageResponse(receivedParams.jsonObject);
			
			onMessageEditFinish(_chatUnit);
			Message.destroyCurrent();
		});
	}
	
	void Start () {

		SQLString._STRINGDATA_ _data = SQLString._STRINGDATA_.GetData(259);
			
		Message.processMessage(this, (_data == null) ? string.Empty : _data.pString, GetGuildMessages);
	}

	/// <summary>
	/// onEditFinish restores the board and re-enables the action buttons before the row prefab
	/// loads.
	/// </summary>
	private void setListener()
	{
		onEditFinish();
		DownLoadManage.LoadUI(this, TargetLayer.UI, "Guild", typeof(Guild_MessageContent).Name, onGuild_MessageContentLoadFinish);
	}
	private void onGuild_MessageContentLoadFinish(GameObject receivedActive)
	{
		UIGrid _grid = m_MessageDragPanel.GetComponentInChildren<UIGrid>();
		
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		
		// Existing rows are kept. Each build appends clones for the stored units, then destroys
		// the prefab template and repositions the grid.
		if (m_RecordMessageUnits != null && m_RecordMessageUnits.Count > 0) {

			List<GuildChatMessageUnit> _units = m_RecordMessageUnits.GetAll();
			
			foreach (var _unit in _units) {
		
				GameObject _itemClone = Instantiate(receivedActive) as GameObject;
				
				_itemClone.transform.parent = _grid.transform;
				
				_itemClone.transform.localPosition = Vector3.zero;
		
				var _dragPanelContents = _itemClone.AddComponent<UIDragPanelContents>();
				
				_dragPanelContents.draggablePanel = m_MessageDragPanel;
				
				Unity3DTools.SetGameObjectActive(_itemClone, true);

				Guild_MessageContent _messageContentBtn = _itemClone.GetComponent<Guild_MessageContent>();

				// Setting the unit fills the row and chooses its own-message or other-message
				// layout.
				_messageContentBtn.recordMessageUnit = _unit;
			}
		}
		
		m_RecordMessageUnits = null;
		
		Unity3DTools.DestroyGameObject(receivedActive);
		
		_grid.repositionNow = true;
	}
	
	void OnDestroy()
	{
		// All picked IDs go out in a single delete request, as the JArray's JSON text in the
		// processmessageid field; if none were picked, no request is made.
		if (m_DeleteRecordJSONArray != null && m_DeleteRecordJSONArray.Count > 0) {
			
			Dictionary<string, string> _params = new Dictionary<string, string>();
			_params.Add("processmessageid", m_DeleteRecordJSONArray.ToString());
			RequestFlowManager.postRequest("guildmessagedelete_.php", ObleFen.GameManager.Client.ClientParams.pushSID(_params));
		}
	}
}
