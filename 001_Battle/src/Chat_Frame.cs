/*
 * Owns the scene's chat window. It keeps a static reference to the newest instance, loads the chat
 * UI on Start, and toggles the panel from a scale button. Until the UI is loaded, status and
 * positions live in serialized fields. Once a Chat_Base exists, the properties read from and write
 * through to it. After loading, the stored positions are pushed into Chat_Base, and the panel is
 * first targeted at DISAPPEAR and then at the stored status.
 */
using UnityEngine;

using ObleFen.GameManager;
using ObleFen.Utilities.Common;

/// <summary> 聊天界面 </summary> 操作聊天窗口。
[AddComponentMenu("")]
public class Chat_Frame : MonoBehaviour
{
    /// <summary> 聊天视图。 </summary>
    public Chat_Wnd ChatWND;

    /// <summary>
    /// Newest instance, replaced in Awake and exposed through self.
    /// </summary>
    [HideInInspector]
    private static Chat_Frame g_Self = null;
    /// <summary> 聊天UI切换动画。 </summary>
    [HideInInspector, SerializeField]
    private Chat_Base m_ChatBase;

    /// <summary> 聊天界面状态。 </summary>
    public enum STATUS : byte { WAIT = 0X01, ACTIVE, SHOW, HIDE, DISAPPEAR }
    /// <summary>
    /// Cached status used before Chat_Base is loaded. Afterwards mainStatus reads the live status
    /// from Chat_Base instead.
    /// </summary>
    [HideInInspector, SerializeField]
    private STATUS m_MainStatus = STATUS.WAIT;

    //--------------------------------------

    /// <summary> 聊天界面起始坐标。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_WndStartPosion = Vector3.zero;

    /// <summary> 聊天界面UI起始坐标。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_ThisStartPosion = Vector3.zero;

    /// <summary> 聊天切换动画开始位置。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_MainControllStartPosion = Vector3.zero;

    /// <summary> 聊天切换动画结束位置。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_MainControllEndPosion = Vector3.zero;

    /// <summary> 聊天切换动画隐藏位置。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_MainControllHidePosion = Vector3.zero;

    //--------------------------------------

    /// <summary> 聊天界面状态 </summary>
    public STATUS mainStatus
    {
        get
        {
            if (m_ChatBase == null)
                return m_MainStatus;
            return m_ChatBase.currentStatus;
        }
        set
        {
            // WAIT or ACTIVE is cached here but ignored by the Chat_Base setter, so the getter may
            // then report a different value.
            m_MainStatus = value;
            if (m_ChatBase != null)
                m_ChatBase.currentStatus = m_MainStatus;
        }
    }

    /// <summary> 框架UI切换动画。 </summary>
    public Chat_Base chatBase { get { return m_ChatBase; } }

    /// <summary> UI起始坐标。 </summary>
    public Vector3 wndStartPosion
    {
        get
        {
            if (m_ChatBase == null)
                return m_WndStartPosion;
            // With Chat_Base loaded, this reads and writes Chat_Base.thisStartPosition, the same
            // value thisStartPosion uses; only the cached fields differ.
            return m_ChatBase.thisStartPosition;
        }
        set
        {
            m_WndStartPosion = value;
            if (m_ChatBase != null)
                m_ChatBase.thisStartPosition = value;
        }
    }

    /// <summary> 聊天界面起始坐标。 </summary>
    public Vector3 thisStartPosion
    {
        get
        {
            if (m_ChatBase == null)
                return m_ThisStartPosion;
            return m_ChatBase.thisStartPosition;
        }
        set
        {
            m_ThisStartPosion = value;
            if (m_ChatBase != null)
                m_ChatBase.thisStartPosition = value;
        }
    }

    /// <summary> 聊天切换动画开始位置。 </summary>
    public Vector3 startPosion
    {
        get
        {
            if (m_ChatBase == null)
                return m_MainControllStartPosion;
            return m_ChatBase.startPosition;
        }
        set
        {
            m_MainControllStartPosion = value;
            if (m_ChatBase != null)
                m_ChatBase.startPosition = value;
        }
    }

    /// <summary> 聊天切换动画结束位置。 </summary>
    public Vector3 endPosion
    {
        get
        {
            if (m_ChatBase == null)
                return m_MainControllEndPosion;
            // endPosion maps to Chat_Base.hidePosition, the half-hidden spot used by HIDE.
            return m_ChatBase.hidePosition;
        }
        set
        {
            m_MainControllEndPosion = value;
            if (m_ChatBase != null)
                m_ChatBase.hidePosition = value;
        }
    }

    /// <summary> 聊天切换动画隐藏位置。 </summary>
    public Vector3 hidePosion
    {
        get
        {
            if (m_ChatBase == null)
                return m_MainControllHidePosion;
            // hidePosion maps to disappearPosition, the fully hidden spot used by DISAPPEAR.
            return m_ChatBase.disappearPosition;
        }
        set
        {
            m_MainControllHidePosion = value;
            if (m_ChatBase != null)
                m_ChatBase.disappearPosition = value;
        }
    }

    /// <summary> 自身。 </summary>
    public static Chat_Frame self { get { return g_Self; } }

    #region 接口
    private void Awake()
    {
        // Any earlier instance is handed to Unity3DTools.DestroyGameObject before this one takes
        // its place in g_Self.
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }

    private void Start()
    {
        LoadChat();
    }
    #endregion

    #region 声明

    /// <summary> 加载聊天。 </summary>
    public void LoadChat()
    {
        // Loads only when no Chat_Wnd is assigned. The loaded root must carry both Chat_Base and
        // Chat_Wnd, since both are fetched from it without checks.
        if (ChatWND == null)
        {
            DownLoadManage.LoadUI(this, GLoader.TargetLayer.Normal, "Chat", "ChatWND", new GLoader.voidListenerByGameObject(received =>
            {
                m_ChatBase = received.GetComponent<Chat_Base>();
                ChatWND = m_ChatBase.GetComponent<Chat_Wnd>();

                ChatWND.transform.localPosition = m_ThisStartPosion;

                // Cleared so the setup moves below call no completion handler.
                m_ChatBase.SelfOnFinish = null;
                m_ChatBase.startPosition = m_MainControllStartPosion;
                m_ChatBase.hidePosition = m_MainControllEndPosion;
                m_ChatBase.disappearPosition = m_MainControllHidePosion;
                // Starts from the fully hidden target before the cached status is applied.
                m_ChatBase.currentStatus = STATUS.DISAPPEAR;

                // The send button stays off unless the panel is shown; the click handler enables
                // it together with SHOW.
                Unity3DTools.SetGameObjectActive(ChatWND.m_ChatTlakWnd.SendTalkBtn, false);

                ChatWND.ScalBtn.onClick = new UIEventListener.VoidDelegate(chatScaleButtonClick);

                // If the cached status is WAIT or ACTIVE, the setter ignores it and the DISAPPEAR
                // move stands. With the default WAIT, the panel keeps heading to the disappear
                // position.
                m_ChatBase.currentStatus = m_MainStatus;
            }), (GLoader.voidListener)null);
        }
    }

    /// <summary> 切换按钮按下。 </summary>
    private void chatScaleButtonClick(GameObject clickReceived)
    {
        // Only settled states react. While a move runs the status reads ACTIVE, and the click does
        // nothing; WAIT is ignored too.
        switch (m_ChatBase.currentStatus)
        {
            case STATUS.HIDE:
            case STATUS.DISAPPEAR:
                {
                    // Opening from either hidden state moves back to the start position, sets
                    // stateChange as the completion callback, swaps the button sprite and fetches
                    // new messages.
                    m_ChatBase.currentStatus = STATUS.SHOW;
                    m_ChatBase.SelfOnFinish = new UITweener.OnFinished(ChatWND.stateChange);
                    ChatWND.m_ScaleBtnBG.spriteName = "ChatClose";
                    ChatWND.getNewMessages();

                    Unity3DTools.SetGameObjectActive(ChatWND.m_ChatTlakWnd.SendTalkBtn, true);
                }
                break;
            case STATUS.SHOW:
                {
                    // Closing only half-hides with HIDE; the button never sends DISAPPEAR. The
                    // object from ChatMemberFunction.self is also passed to DestroyGameObject.
                    m_ChatBase.currentStatus = STATUS.HIDE;
                    m_ChatBase.SelfOnFinish = new UITweener.OnFinished(ChatWND.stateChange);
                    ChatWND.m_ScaleBtnBG.spriteName = "ChatOpen";
                    Unity3DTools.DestroyGameObject(ChatMemberFunction.self);

                    Unity3DTools.SetGameObjectActive(ChatWND.m_ChatTlakWnd.SendTalkBtn, false);
                }
                break;
        }
    }

    #endregion
}
