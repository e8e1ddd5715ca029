/*
 * Shows the player's own invite code and how many players have entered it, then lets the player
 * enter a friend's code. Start puts up a wait message and requests the code data with the session
 * from ClientParams.pushSID. When the reply arrives, onInviteCodeReceived fills the labels and
 * binds the confirm button, so clicks made before then do nothing. onConfirmClick unbinds the
 * button while its request is in flight and hides the input once the reply comes back. The second
 * callback passed to postRequest binds the handler again.
 */
using System.Collections.Generic;
using UnityEngine;
using ObleFen.Common.INVITECODE_DEFINE;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;
using Newtonsoft.Json.Linq;

/// <summary>
/// The invite window: shows the player's own invite code and how many players entered it, and
/// takes a friend's code once (invitecodeinput_.php). The inviter's rewards arrive through
/// InvitedItemHandler.
/// </summary>
[AddComponentMenu("ObleFen/InviteCode/InviteCodeWnd")]
public class InviteCodeWnd : MonoBehaviour
{
	public UILabel m_MyCodeLabel;
	public UILabel m_InputCountLabel;
	public UIInput m_FriendCodeInput;
	public UIEventListener m_ConfirmBtn;
	public UIEventListener m_ExitBtn;

	void Start()
	{
		m_ExitBtn.onClick = onExitClick;
		// The code request is posted only from inside the wait message's callback, so the message
		// is already up when onInviteCodeReceived closes it with destroyCurrent.
		Message.processMessage(this, SQLString._STRINGDATA_.GetString(259), delegate
		{
			RequestFlowManager.postRequest(InviteCodePostDomain.INVITECODEGETSERVICE, ClientParams.pushSID(), onInviteCodeReceived);
		});
	}

	void onInviteCodeReceived(BaseParams receivedParams)
	{
		Message.destroyCurrent();
		JToken code, count, max, inputted;
		// If the reply has no code, the label is left blank and the window stays open.
		m_MyCodeLabel.text = receivedParams.tryGetValue(InviteCodePostKey.GETINVITECODERECEVIED, out code) ? code.ToString() : string.Empty;
		// A missing count or max shows as 0, so a reply with only a count of 3 reads "3/0".
		m_InputCountLabel.text = string.Format("{0}/{1}",
			receivedParams.tryGetValue(InviteCodePostKey.GETBEINPUTCOUNT, out count) ? count.ToString() : "0",
			receivedParams.tryGetValue(InviteCodePostKey.GETBEINPUTMAX, out max) ? max.ToString() : "0");
		// A friend's code can be entered only once.
		bool bInputted = receivedParams.tryGetValue(InviteCodePostKey.GETIPUTEDCHECK, out inputted) && inputted.ToString() != "0" &&
		                 !inputted.ToString().Equals("false", System.StringComparison.OrdinalIgnoreCase);
		// bInputted is false when the key is absent or its text is "0" or any casing of "false";
		// any other value, such as "1", hides the input and the button.
		Unity3DTools.SetGameObjectActive(m_FriendCodeInput, !bInputted);
		Unity3DTools.SetGameObjectActive(m_ConfirmBtn, !bInputted);
		// The button is bound even when it is hidden, so a later re-show makes it work without a
		// new reply.
		m_ConfirmBtn.onClick = onConfirmClick;
	}

	void onConfirmClick(GameObject receivedActive)
	{
		string friendCode = m_FriendCodeInput.text.Trim();
		// An input that is blank or only spaces sends nothing and keeps the button bound.
		if (string.IsNullOrEmpty(friendCode)) return;
		// The button is unbound before posting so a second tap can't send the code twice.
		m_ConfirmBtn.onClick = null;
		Dictionary<string, string> postData = ClientParams.pushSID();
		postData.Add(InviteCodePostKey.INPUTFRIENDCODEPARAMS, friendCode);
		RequestFlowManager.postRequest(InviteCodePostDomain.INVITECODEINPUTSERVICE, postData, delegate(BaseParams receivedParams)
		{
			Unity3DTools.SetGameObjectActive(m_FriendCodeInput, false);
			Unity3DTools.SetGameObjectActive(m_ConfirmBtn, false);
			Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(19100));
		}, delegate { m_ConfirmBtn.onClick = onConfirmClick; });
	}

	void onExitClick(GameObject receivedActive)
	{
		// The button is unbound first so a double tap can't restore the main frame twice or start
		// two close coroutines.
		m_ExitBtn.onClick = null;
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
		StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject));
	}
}
