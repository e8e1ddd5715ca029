/*
 * Runs the compose-mail window. Start binds the buttons, fills the title labels from string table
 * entries and decides whether the friend and guild list buttons show. Send checks the receiver,
 * subject and content in that order, asks for confirmation and posts them with the chosen emotion
 * sprite name. Opening a friend or guild list destroys any list already open, unbinds both list
 * buttons and hides this window. The list receives this object and setReceiverName as its reply
 * target, and the reply rebinds the buttons. On destruction it calls the method named in
 * m_TargetMethod on m_TargetGameObject and destroys any list still open.
 */
using ObleFen.GameManager;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using System.Collections.Generic;

[AddComponentMenu(null)]
public class SendMailWND : MonoBehaviour
{
	public UIEventListener ExitBtn;               // 離開
	public UIEventListener SendBtn;				  // 確定
	public UIEventListener EmotBtn;				  // 表情
	public UIEventListener SaveMailBtn;			  // 保存信件
	public UILabel m_FriendListTitle;             // 朋友清單
	public UIEventListener m_OpenFriendListButton;      // 按鈕：開啟朋友清單
	public UILabel m_GuildMembersTitle;           // 公會成員
	public UIEventListener m_OpenGuildMembersButton;    // 按鈕：開啟公會成員
	[HideInInspector]
	public GameObject m_TargetGameObject;		  // 指定的物件
    public UILabel m_ReceiverTitle;               // 收件人標籤
    public UILabel m_SubjectTitle;                // 主旨標籤
    public UILabel m_EmotSelectTitle;             // 選擇表情標籤
    public UIInput ReceiverInput;                 // 收件人
	public UIInput SubjectInput;                  // 主旨
	public UIInput ContentInput;				  // 文字輸入檔
	public UISprite EmotIcon;					  // 表情icon
	public GameObject Bool;						  // 贊助用
	public EmotScroll m_EmotScroll;				  // 表情滾輪
	
	[HideInInspector]
	private GameObject m_ListTarget;                // 展開的列表
    private bool m_OpenFriendList = true;         // 是否開啟朋友清單
    private bool m_OpenGuildMembers = true;       // 是否開啟公會成員
	[HideInInspector]
	public string m_TargetMethod = string.Empty;	// 指定的方法
	private bool m_bOpenListButton = true;          // 開啟清單按鈕
	
	// 開啟清單按鈕
	public void setOpenListButton(bool bSetupStates)
	{
		m_bOpenListButton = bSetupStates;
		
        UserParams tLocalPlayer = GData.Instance.GetParam<UserParams>();
		FriendUnitsParams tData = GData.Instance.GetParam<FriendUnitsParams>();
		
		// 判定是否具有朋友
		List<FriendUnit> tFriends = tData.findFriends(tLocalPlayer.pName);
		Unity3DTools.SetGameObjectActive(m_OpenFriendListButton, bSetupStates && (tFriends.Count > 0) && m_OpenFriendList);
		m_OpenFriendListButton.onClick = onOpenFriendListButtonClick;

        GuildUnit tInGuildData = GData.Instance.GetParam<GuildUnit>();
		Unity3DTools.SetGameObjectActive(m_OpenGuildMembersButton, bSetupStates && (tInGuildData != null) && m_OpenGuildMembers);
		m_OpenGuildMembersButton.onClick = onOpenGuildMembersButtonClick;
	}

	// 設定監聽
	private void setListener()
	{
		ExitBtn.onClick = onExitButtonClick;
		EmotBtn.onClick = onEmotButtonClick;
		SendBtn.onClick = onSendButtonClick;
		// 開啟清單按鈕
		setOpenListButton(m_bOpenListButton);

        // 朋友清單
        SQLString._STRINGDATA_ tFriendListMsg = SQLString._STRINGDATA_.GetData(15114);
        m_FriendListTitle.text = (tFriendListMsg == null) ? string.Empty : tFriendListMsg.pString;

        // 公會成員
        SQLString._STRINGDATA_ tGuildMemberMsg = SQLString._STRINGDATA_.GetData(15115);
        m_GuildMembersTitle.text = (tGuildMemberMsg == null) ? string.Empty : tGuildMemberMsg.pString;

        // 收件人
        SQLString._STRINGDATA_ tReceiverMsg = SQLString._STRINGDATA_.GetData(15102);
        m_ReceiverTitle.text = (tReceiverMsg == null) ? string.Empty : tReceiverMsg.pString;

        // 主旨
        SQLString._STRINGDATA_ tSubjectMsg = SQLString._STRINGDATA_.GetData(15112);
        m_SubjectTitle.text = (tSubjectMsg == null) ? string.Empty : tSubjectMsg.pString;

        // 信件表情
        SQLString._STRINGDATA_ tEmotionMsg = SQLString._STRINGDATA_.GetData(15104);
        m_EmotSelectTitle.text = (tEmotionMsg == null) ? string.Empty : tEmotionMsg.pString;
	}
	
	// 清除所有輸入數據
	private void clearAllInputData()
	{
		ReceiverInput.text = string.Empty;
		ContentInput.text = string.Empty;
        SubjectInput.text = string.Empty;
    }
	
	// 離開名條選單
	private void onExitButtonClick(GameObject receivedActive)
	{
		// The clicked button is unbound before the close sound plays, so repeated clicks cannot
		// start more coroutines.
		UIEventListener tButton = UIEventListener.Get(receivedActive);
		tButton.onClick = null;
        StartCoroutine(DownLoadManage.CloseUISoundEffect(receivedActive, delegate
        {
            // Destroying this object runs OnDestroy, which notifies the opener.
            Unity3DTools.DestroyGameObject(gameObject);
        }));
    }
	
	// 開啟表情
	private void onEmotButtonClick(GameObject receivedActive)
	{
		Unity3DTools.SetGameObjectActive(m_EmotScroll, true);
		m_EmotScroll.m_Target = gameObject;
		// EmotScroll is given this object and a method name; resetEmotionSprite is public and
		// takes the chosen sprite name.
		m_EmotScroll.m_TargetMethod = "resetEmotionSprite";
		m_EmotScroll.SetEmot();
	}
	
	public void resetEmotionSprite(string pTarget)
	{
		EmotIcon.spriteName = pTarget;
		EmotIcon.MakePixelPerfect();
	}
	
	// 傳送信件
	private void onSendButtonClick(GameObject receivedActive)
	{
		// Zero means every field is filled. The first empty field in the order receiver, subject,
		// content picks the id; with receiver filled and subject and content empty, the subject id
		// is used.
		uint tCheckMsg = 0u;
		
		// 若是收件人為未輸入
		if (string.IsNullOrEmpty(ReceiverInput.text))
		{
            tCheckMsg = 15102u;
		}
		else if (string.IsNullOrEmpty(SubjectInput.text))
		{
			tCheckMsg = 15112u;
		}
        else if (string.IsNullOrEmpty(ContentInput.text))
        {
            tCheckMsg = 15103u;
        }

		// 是否包含未輸入訊息
        if (tCheckMsg > 0u)
		{
			// 系統訊息
			SQLString._STRINGDATA_ tSystemMsg = SQLString._STRINGDATA_.GetData(15111);
			SQLString._STRINGDATA_ tNotSendMsg = SQLString._STRINGDATA_.GetData(tCheckMsg);
			// The system message is a format string with the missing field's text placed into it;
			// if either entry is missing, an empty message is shown.
			Message.StatusMessage(this, (tSystemMsg == null || tNotSendMsg == null) ? string.Empty : string.Format(tSystemMsg.pString, tNotSendMsg.pString));

            return;
        }

        // 系統訊息
        SQLString._STRINGDATA_ tMsg = SQLString._STRINGDATA_.GetData(15113);
        // Nothing is sent here; the request goes out only from onConfirmSendMailClick after the
        // player confirms.
        Message.ChooseMessage(this, (tMsg == null) ? string.Empty : tMsg.pString, onConfirmSendMailClick, onCancelSendMailClick, false);
	}

	// 確定發送名條
	private void onConfirmSendMailClick()
	{
		// The session parameters come first and the four mail fields are added to the same
		// dictionary; face carries the current emotion sprite name.
		Dictionary<string, string> tDictionary = ClientParams.pushSID();
		tDictionary.Add("receiver", ReceiverInput.text);
		tDictionary.Add("content", ContentInput.text);
        tDictionary.Add("subject", SubjectInput.text);
        tDictionary.Add("face", EmotIcon.spriteName);

        RequestFlowManager.postRequest("mailsend_.php", tDictionary, onLetterReceivedFinish);
	}

    // 信件接收完畢
    private void onLetterReceivedFinish(BaseParams receivedParams)
    {
        // An empty result message means the send succeeded, so the inputs are cleared and the
        // confirmation message is closed. The receiver-not-found message is shown with a callback
        // that closes the current message. No other result message has a branch here.
        if (string.IsNullOrEmpty(receivedParams.ResultMessage))            
        {
			clearAllInputData();

			// 解除群組裝置
			Message.destroyCurrent();
		}
		else if (receivedParams.ResultMessage == "Receiver do not exist.")
		{
			Message.StatusMessage(this, receivedParams.ResultMessage, onCancelSendMailClick);
		}
    }

    private void onCancelSendMailClick()
    {
        Message.destroyCurrent();
    }

    // 開啟擴展後的清單
    private void onListOpen(bool bOpen)
	{
		// False re-runs setOpenListButton, which rebinds and re-evaluates both list buttons. True
		// destroys any open list, unbinds both list buttons and hides the emotion scroll before a
		// new list loads.
		if (!bOpen)
		{
			// 開啟清單按鈕
			setOpenListButton(m_bOpenListButton);
		}
		else
		{
			// 關閉已開啟的清單
			Unity3DTools.DestroyGameObject(m_ListTarget);
			
			// 關閉清單開啟按鈕
			m_OpenFriendListButton.onClick = null;
			m_OpenGuildMembersButton.onClick = null;
			
			// 關閉表情
			Unity3DTools.SetGameObjectActive(m_EmotScroll, false);
		}
	}

    // 開啟朋友清單
    private void onOpenFriendListButtonClick(GameObject receivedActive)
    {		
		// 當開啟時，先做釋放
		onListOpen(true);

        DownLoadManage.LoadUI(this, GLoader.TargetLayer.Secondary, "Mail", typeof(AllConfrimFriendList).Name, onAllConfrimFriendListLoadFinish);
    }

    private void onAllConfrimFriendListLoadFinish(GameObject receivedActive)
    {
        m_ListTarget = receivedActive;

        // The list is given this object and a method name as its reply target, then this window is
        // hidden while the list is shown.
        AllConfrimFriendList tAllConfrimFriendList = m_ListTarget.GetComponent<AllConfrimFriendList>();
        tAllConfrimFriendList.m_MessageTarget = gameObject;
        tAllConfrimFriendList.m_MessageMethod = "setReceiverName";
        tAllConfrimFriendList.GetFriendList();

        // 關閉發件
        Unity3DTools.SetGameObjectActive(gameObject, false);
    }

    // 開啟公會成員清單
    private void onOpenGuildMembersButtonClick(GameObject receivedActive)
    {
		// 當開啟時，先做釋放
		onListOpen(true);

        // 系統訊息
        SQLString._STRINGDATA_ tSystemMsg = SQLString._STRINGDATA_.GetData(259);

        // The guild list loads only from the message's callback, and it is loaded under the guild
        // button rather than this component.
        Message.processMessage(m_OpenGuildMembersButton, (tSystemMsg == null) ? string.Empty : tSystemMsg.pString, onGuildMembersStartLoad);
    }

    // 開始讀取公會成員
    private void onGuildMembersStartLoad()
    {
        DownLoadManage.LoadUI(m_OpenGuildMembersButton, GLoader.TargetLayer.Secondary, "Mail", typeof(MailGuildMembers).Name, onMailGuildMembersLoadFinish);
    }

    private void onMailGuildMembersLoadFinish(GameObject receivedActive)
    {
        // 設定名稱
        m_ListTarget = receivedActive;

        // 設定指定接受對象物件與方法
        MailGuildMembers tAllConfrimFriendList = m_ListTarget.GetComponent<MailGuildMembers>();
        tAllConfrimFriendList.m_MessageTarget = gameObject;
        tAllConfrimFriendList.m_MessageMethod = "setReceiverName";
        tAllConfrimFriendList.GetGuildMembers();

        // 關閉發件
        Unity3DTools.SetGameObjectActive(gameObject, false);
    }

    // MessageBox回傳訊息
    private void setReceiverName(string pReceiver)
	{
		// 若之前接受物件為有效路徑
        if (!string.IsNullOrEmpty(pReceiver))
		{
			ReceiverInput.text = pReceiver;
		}
		
		onListOpen(false);
	}
	
	// 初始化執行
	void Start()
	{
        setListener();
	}

    // 刪除此物件執行
    void OnDestroy()
    {
        // 如果有指定的接受物件路徑
        if (m_TargetGameObject != null && !string.IsNullOrEmpty(m_TargetMethod))
        {
            // 設定接受物件開啟功能按鈕
            m_TargetGameObject.SendMessage(m_TargetMethod, SendMessageOptions.DontRequireReceiver);
        }
		
		// 如果其中一個清單未被關閉
		Unity3DTools.DestroyGameObject(m_ListTarget);
    }
}
