/*
 * Pop-up menu for acting on another chat member. It is opened by name, positioned at the caller,
 * and fills three items: the name item closes it, the friend-invite label depends on the existing
 * friend relation, and send-mail opens the mail window with the name filled in. Awake destroys any
 * previous menu, so at most one stays open. Each action clears the click handlers first so one
 * press cannot fire twice. After the invite reply, setListener runs again to rebuild labels and
 * handlers. All three backgrounds are scaled to the widest label.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Friend;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using System.Collections.Generic;
using ObleFen.GameManager.Client;
using Newtonsoft.Json.Linq;
using STRINGDATA = ObleFen.GameData.SQLString._STRINGDATA_;

[AddComponentMenu(null)]
public class ChatMemberFunction: MonoBehaviour
{
    public UIEventListener m_NameListener;
    public UILabel m_NameLabel;
    public UISprite m_NameBackground;

    public UIEventListener m_InviteFriendListener;
    public UILabel m_InviteFriendLabel;
    public UISprite m_InviteFriendBackground;

    public UIEventListener m_SendMailListener;
    public UILabel m_SendMailLabel;
    public UISprite m_SendMailBackground;

    public UIEventListener m_CloseBtn;

    [HideInInspector]
    private static ChatMemberFunction g_Self = null;

    public static void openFunction(string pName, MonoBehaviour pCaller)
    {
        UserParams authParams = GData.Instance.GetParam<UserParams>();
        // No menu is loaded for an empty name, a null caller, or the user's own name, so the menu
        // never opens on oneself.
        if (string.IsNullOrEmpty(pName) || pCaller == null || authParams.pName == pName)
        {
            return;
        }
        // The position is taken before the asynchronous load, so the callback places the menu
        // where the caller was when the load was requested.
        Vector3 finalPosition = pCaller.gameObject.getGameObjectLocalPositionFromPanel(Vector3.zero);
        DownLoadManage.LoadUI(
            pCaller,
            GLoader.TargetLayer.Pop_Layer,
            "Chat",
            typeof(ChatMemberFunction).Name,
            delegate(GameObject receivedActive)
            {
                ChatMemberFunction newFunction = receivedActive.GetComponent<ChatMemberFunction>();
                newFunction.openWith(pName, finalPosition);
            }
        );
    }

    public static ChatMemberFunction self
    {
        get
        {
            return g_Self;
        }
    }

    void Awake()
    {
        // Destroys the previously open menu, if any, before this instance replaces it in g_Self.
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }

    public void openWith(string pName, Vector3 position)
    {
        transform.localPosition = new Vector3(position.x, position.y, -40f);
        m_AuthName = pName;
        setListener();
    }

    private void setListener()
    {
        // The order matters: the three label steps grow m_MaxScale before processBackground
        // applies it, and handlers are cleared then assigned again. This runs on open and again
        // after each invite reply.
        clearListener();
        onProcessNameLabel();
        onInviteFriendLabel();
        onSendMailLabel();
        processBackground();
        resetListener();
        m_CloseBtn.onClick = MemberWndClose;
    }

    [HideInInspector]
    private string m_AuthName;

    [HideInInspector]
    private FriendUnit m_FriendTarget;

    /// <summary>
    /// Only ever grows within one instance. A second setListener keeps backgrounds at least as wide
    /// as the widest earlier label.
    /// </summary>
    [HideInInspector]
    private Vector3 m_MaxScale = Vector3.zero;
    private void onProcessNameLabel()
    {
        m_NameLabel.text = m_AuthName;
        Vector3 tmpScaleVector = m_NameLabel.currentLocalScale;
        // Size is the label scale times its relative size, plus 10 on each axis. For example, x
        // scale 20 and relative width 5 give a width of 110. The whole vector, including height,
        // is taken from whichever label is widest.
        Vector3 tmpMaxScale = new Vector3(
            ((tmpScaleVector.x * m_NameLabel.relativeSize.x) + 10),
            ((tmpScaleVector.y * m_NameLabel.relativeSize.y) + 10),
            1f);

        if ( m_MaxScale.x < tmpMaxScale.x)
        {
            m_MaxScale = tmpMaxScale;
        }
    }

    private void onInviteFriendLabel()
    {
        FriendUnitsParams friendUnitsParams = GData.Instance.GetParam<FriendUnitsParams>();
        STRINGDATA _StringData = null;

        if (friendUnitsParams != null)
        {
            UserParams pUserParams = GData.Instance.GetParam<UserParams>();
            // Looks first in the user's friend list by userName, then in requests sent from the
            // user by friendName.
            List<FriendUnit> tmpFriendUnit = friendUnitsParams.findFriends(pUserParams.pName);

            m_FriendTarget = tmpFriendUnit.Find(delegate (FriendUnit searchTarget)
            {
                return searchTarget.userName == m_AuthName;
            });

            if (m_FriendTarget == null)
            {
                List<FriendUnit> tmpFriendRequest = friendUnitsParams.findFriendsRequestFrom(pUserParams.pName);

                m_FriendTarget = tmpFriendRequest.Find(delegate (FriendUnit searchTarget)
                {
                    return searchTarget.friendName == m_AuthName;
                });
            }
        }

        // No relation or Ignore selects one text, and Accept and None each select another. Any
        // other response value leaves _StringData null, so the label becomes empty.
        if (m_FriendTarget == null || m_FriendTarget.respones == ResponesType.Ignore)
        {
            _StringData = STRINGDATA.GetData(11521);
        }
        else if (m_FriendTarget.respones == ResponesType.Accept)
        {
            _StringData = STRINGDATA.GetData(11523);
        }
        else if (m_FriendTarget.respones == ResponesType.None)
        {
            _StringData = STRINGDATA.GetData(11522);
        }
        
        m_InviteFriendLabel.text = _StringData == null ? string.Empty : _StringData.pString;
        Vector3 tmpScaleVector = m_InviteFriendLabel.currentLocalScale;
        Vector3 tmpMaxScale = new Vector3(
            ((tmpScaleVector.x * m_InviteFriendLabel.relativeSize.x) + 10),
            ((tmpScaleVector.y * m_InviteFriendLabel.relativeSize.y) + 10),
            1f);

        if (m_MaxScale.x < tmpMaxScale.x)
        {
            m_MaxScale = tmpMaxScale;
        }
    }

    private void onSendMailLabel()
    {
        //寄信給 THE_NAME
        STRINGDATA _StringData = STRINGDATA.GetData(11524);
        m_SendMailLabel.text = _StringData == null ? string.Empty : _StringData.pString;
        Vector3 tmpScaleVector = m_SendMailLabel.currentLocalScale;
        Vector3 tmpMaxScale = new Vector3(
            ((tmpScaleVector.x * m_SendMailLabel.relativeSize.x) + 10),
            ((tmpScaleVector.y * m_SendMailLabel.relativeSize.y) + 10),
            1f);

        if (m_MaxScale.x < tmpMaxScale.x)
        {
            m_MaxScale = tmpMaxScale;
        }
    }

    private void processBackground()
    {
        m_NameBackground.transform.localScale = m_MaxScale;
        m_InviteFriendBackground.transform.localScale = m_MaxScale;
        m_SendMailBackground.transform.localScale = m_MaxScale;
    }

    private void clearListener()
    {
        m_NameListener.onClick = null;
        m_InviteFriendListener.onClick = null;
        m_SendMailListener.onClick = null;
    }

    private void resetListener()
    {
        m_NameListener.onClick = onNameClick;
        m_InviteFriendListener.onClick = onInviteFriendClick;
        m_SendMailListener.onClick = onSendMailClick;
    }

    private void onNameClick(GameObject receivedActive)
    {
        clearListener();
        Unity3DTools.DestroyGameObject(this);
    }

    private void onInviteFriendClick(GameObject receivedActive)
    {
        // The invite is blocked for Accept or None. Only no relation, Ignore or other values
        // continue to the confirmation message.
        if (m_FriendTarget != null)
        {
            if (m_FriendTarget.respones == ResponesType.Accept || m_FriendTarget.respones == ResponesType.None)
            {
                return;
            }
        }
        clearListener();
        STRINGDATA _StringData = STRINGDATA.GetData(259);
        Message.processMessage(this, _StringData == null ? string.Empty : _StringData.pString, onProcessSendInvite);
    }

    private void onProcessSendInvite()
    {
        // The request carries the session id, the time field from pushNewTime, and the target
        // name.
        Dictionary<string, string> sendParams = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
        RequestFlowManager.postRequest("userfriendrequest_.php",
            FriendUserUnit.pushTargetName(m_AuthName, sendParams),
            onConnectServerFinish
            );
    }

    private void onConnectServerFinish(BaseParams receivedParams)
    {
        FriendDataResponseParams responseParams = new FriendDataResponseParams(receivedParams.jsonObject);
        FriendDataResponseParams.updateAllResponse(responseParams);
        Message.destroyCurrent();
        // Reading the friend data again updates the invite label to the new response and restores
        // the handlers that were cleared before the invite.
        setListener();
    }

    private void onSendMailClick(GameObject receivedActive)
    {
        clearListener();
        DownLoadManage.LoadUI(
            this,
            true,
            GLoader.TargetLayer.Pop_Layer,
            "Mail",
            typeof(SendMailWND).Name,
            onSendMailWNDLoadFinish
        );
    }

    /// <summary>
    /// Fills the receiver, disables the list button, then destroys this menu so only the mail
    /// window remains.
    /// </summary>
    private void onSendMailWNDLoadFinish(GameObject recievedActive)
    {
        SendMailWND tmpMail = recievedActive.GetComponent<SendMailWND>();
        tmpMail.ReceiverInput.text = m_AuthName;
        tmpMail.setOpenListButton(false);
        Unity3DTools.DestroyGameObject(this);
    }

    private void MemberWndClose(GameObject receivedActive)
    {
        // Only the close button's handler is cleared; the other items keep theirs while the
        // closing coroutine runs.
        UIEventListener.Get(receivedActive).onClick = null;
        StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject));
    }
}
