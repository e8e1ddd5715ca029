/*
 * Runs the screen for a player with no guild, offering create, join by name, and exit. Every
 * button handler first calls onButtonClick to clear all three listeners, and buttonReset later
 * rewires them, closes the current Message box and removes the rank shortcut. Create posts the
 * typed name, stores the reply in GData as a GuildCheckResponse and loads GuildDetailDisplay,
 * whose setupListener reads that entry. Join shows a name prompt with a rank shortcut beside it,
 * confirms, then posts a join request. The static g_NeedToReturn records a trip to the rank scene
 * so that Exit then loads the main town.
 */
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using static FrameCreateUser;

[AddComponentMenu("")]
public class GuildCreate : MonoBehaviour
{
	public UIEventListener	Listener_Join,
							Listener_Exit,
							Listener_Create;
	public UISprite m_LieutenantFace;
	public UILabel m_LieutenantTalkLabel;
	UIEventListener	m_RankButton;
	
	/// <summary>
	/// Static, so it keeps its value across scene loads: set to MainTown by the rank shortcut and
	/// set back to NoneScene in the load callback when Exit takes the player to the main town.
	/// </summary>
	static LevelFlows	g_NeedToReturn = LevelFlows.NoneScene;
	
	/// <summary>
	/// Without a rank trip the player goes back to the last scene; after one, MainTown is loaded by
	/// name instead.
	/// </summary>
	void onExitButtonClick (GameObject receivedActive)
	{
		onButtonClick();
		if(g_NeedToReturn == LevelFlows.NoneScene) {
			StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, delegate() {
				BaseFlow.BackToLastScenes();
			}));
		}
		else {
			StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, delegate() {
				GLoader.startBeforeLoadLevel(LevelFlows.MainTown, delegate() {
					g_NeedToReturn = LevelFlows.NoneScene;
				});
			}));
		}
	}
	
	void onCreateButtonClick (GameObject receivedActive)
	{
		onButtonClick();
		// Confirm goes to onConnectServer and cancel to buttonResetWithClick, which restores the
		// listeners.
		Message.Instance(this, Message.WindowsType.MessageCreat
		                 , delegate () {
			Message.currentExist.MessageLabel.text = _STRINGDATA_.GetData(11004).pString;
		} , onConnectServer, buttonResetWithClick, null);
	}
	
	
	void onConnectServer (GameObject receivedConfirm)
	{
				// The message buttons are disabled so the name cannot be sent twice; buttonReset,
				// passed as the failure callback, destroys the box and rewires the screen.
				Message.setAllButtonActive (false);

		Dictionary<string, string> findParams = new Dictionary<string, string> ();
		
		findParams.Add ("guildname", Message.currentExist.FilledText.label.text);

		RequestFlowManager.postRequest ("guildcreate_.php", ClientParams.pushSID (findParams), onConnectServerFinish, buttonReset);
	}
	
	void onConnectServerFinish(BaseParams receivedParams) {
		// The old entry is removed first so GuildDetailDisplay reads the reply to this request.
		GData.Instance.removeParam<GuildCheckResponse> ();
		GuildCheckResponse getParams =  new GuildCheckResponse( receivedParams.jsonObject );
		GData.Instance.SetParam<GuildCheckResponse> (getParams);
		onOpenGuildDetailDisplay ();
	}
	
	void onOpenGuildDetailDisplay ()
	{
		DownLoadManage.LoadUI (this, GLoader.TargetLayer.UIPanel, "Guild", typeof(GuildDetailDisplay).Name, delegate(GameObject received) {
			GuildDetailDisplay getType = received.GetComponent<GuildDetailDisplay> ();
			getType.setupListener();
			
			// The screen is reset and destroyed only after the detail window has loaded and been
			// wired.
			buttonReset ();
			Unity3DTools.DestroyGameObject (this.gameObject);
		});
	}

	void onJoinButtonClick(GameObject receivedActive) {
		onButtonClick();
		// The rank shortcut is loaded alongside the join prompt and removed again by buttonReset.
		startLoatRankButton ();
		Message.Instance (Listener_Join, Message.WindowsType.MessageCreat, delegate() {
			Message.currentExist.MessageLabel.text = _STRINGDATA_.GetData(11004).pString;
		}, onConfirmSendRequest, buttonResetWithClick, null);
	}
	
	void onConfirmSendRequest (GameObject receivedActive)
	{
		Message.setAllButtonActive (false);
		
		_STRINGDATA_ getString = _STRINGDATA_.GetData (259);
		// The typed name is read now and captured by the closure, so the request uses it after
		// processMessage shows the next message.
		string pTargetGuildName = Message.currentExist.FilledText.label.text;
		
		Message.processMessage (Listener_Join, (getString == null) ? string.Empty : getString.pString, delegate() {
			onSendRequestConnectServer (pTargetGuildName);
		});
	}
	
	void onSendRequestConnectServer (string pTargetGuild)
	{
		Dictionary<string, string> findParams = new Dictionary<string, string> ();
		
		// Sent as the text of a bool, which is "True".
		findParams.Add ("processstates", true.ToString ());
		findParams.Add ("guildname", pTargetGuild);
		
		RequestFlowManager.postRequest ("guilduserjoinrequestprocess_.php", ClientParams.pushSID (findParams), onConnectToServerForProcessFinish, buttonReset);
	}
	
	void onConnectToServerForProcessFinish (BaseParams receivedParams)
	{
		GuildUserRequestProcessResponse getParams = new GuildUserRequestProcessResponse (receivedParams.jsonObject);
		
		if (getParams != null) {
			// The listeners and message box are restored once the join request finishes.
			buttonReset ();
		}else {
			buttonReset();
		}
	}
	
	void startLoatRankButton ()
	{
		// Any earlier shortcut is destroyed first, so at most one exists.
		Unity3DTools.DestroyGameObject (m_RankButton);
		
		DownLoadManage.LoadUI (Listener_Join, GLoader.TargetLayer.UIPanel_Small, "Guild", "GoGuildRank", delegate(GameObject receivedActive) {
			m_RankButton = receivedActive.AddComponent<UIEventListener>();
			m_RankButton.onClick = onRankScenesClick;
		});
	}
	
	void onRankScenesClick (GameObject receivedActive)
	{
		onButtonClick ();
		// Makes a later Exit load the main town; the load callback opens the rank screen on its
		// guild page.
		g_NeedToReturn = LevelFlows.MainTown;
		GLoader.startBeforeLoadLevel (LevelFlows.MainRank, delegate() {
			GameRank.g_RecordLastRankPage = Ranking_Frame.MAINTYPE.Guild;
		});
	}

	/// <summary>
	/// Public entry for whoever shows this screen: wires the buttons and shows the lieutenant's
	/// line, string 11001.
	/// </summary>
	public void setupListener ()
	{
		buttonReset ();
		_STRINGDATA_ getContext = _STRINGDATA_.GetData (11001);
		m_LieutenantTalkLabel.text = (getContext == null) ? string.Empty : getContext.pString;
	}

	void onButtonClick ()
	{
		Listener_Exit.onClick = null;
		Listener_Create.onClick = null;
		Listener_Join.onClick = null;
	}

	void buttonResetWithClick (GameObject receivedActive)
	{
		buttonReset ();
	}

	/// <summary>
	/// Also stops coroutines on Listener_Join, which is the owner passed to LoadUI and
	/// Message.Instance in the join flow.
	/// </summary>
	void buttonReset ()
	{
		Unity3DTools.DestroyGameObject (m_RankButton);
		Listener_Join.StopAllCoroutines ();
		
		Listener_Exit.onClick = onExitButtonClick;
		Listener_Create.onClick = onCreateButtonClick;
		Listener_Join.onClick = onJoinButtonClick;
	
		Message.destroyCurrent ();
	}

	void OnEnable ()
	{
		UserParams getParams = GData.Instance.GetParam<UserParams> ();
		byte getFace = (byte)getParams.lieutenant;
		// For lieutenant 3 the atlas "Lieutenant_3" is loaded and its "Owner" sprite is shown.
		DownLoadManage.LoadUnit (m_LieutenantFace, true, DownLoadManage.ResourceType.PIC, typeof(CreateUser).Name, string.Format ("Lieutenant_{0}", getFace.ToString ()), "select", delegate(GameObject receivedAtlas) {
			m_LieutenantFace.atlas = receivedAtlas.GetComponent<UIAtlas>();
			m_LieutenantFace.spriteName = "Owner";
			m_LieutenantFace.MakePixelPerfect ();
		});
	}
	
	void OnDestroy ()
	{
		// Keeps the rank shortcut from outliving this screen.
		Unity3DTools.DestroyGameObject (m_RankButton);
	}
}
