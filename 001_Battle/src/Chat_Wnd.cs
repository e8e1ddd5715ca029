/*
 * Runs the in-game chat panel: it fetches new messages from the server, stores them in the shared
 * ChatParams, and shows the ones that fit the chosen send channel as rows in a scrollable grid.
 * getNewMessages shows a message and posts a request; onConnectServerFinish merges the reply into
 * ChatParams and passes the rows to CreateChat. CreateChat turns off the channel buttons and size
 * buttons while the row template loads, and onChatContentsLoadFinish builds the rows and then
 * turns them back on through SetListener. The channel checkboxes clear the grid, set
 * sendChannelFlag and rebuild the rows from every stored chat. The size buttons step baseSize, and
 * its setter resizes the background, clip range, scrollbar and input box in changeSize.
 */
using System;


using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Chat;
using ObleFen.Utilities.Common;
using Newtonsoft.Json.Linq;

/// <summary>
/// Unity also runs Awake in the editor, so the grid lookup there happens outside play mode too.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu(null)]
public class Chat_Wnd :
    MonoBehaviour
{
    /// <summary>
    /// Step in panel height for each Add or Reduce click.
    /// </summary>
    private const int g_FixedWordSize = 23;
    [HideInInspector]
    private CHANNELFLAG m_SendChannelFlag = CHANNELFLAG.WORLD;

    public UIEventListener ScalBtn;
    public UISprite m_ScaleBtnBG;

    public UICheckbox m_SendRaceChannelButton;
    public UISprite m_SendRaceBackground;
    public UILabel m_SendRaceTitle;

    public UICheckbox m_SendWorldChannelButton;
    public UISprite m_SendWorldBackground;
    public UILabel m_SendWorldTitle;

    public UICheckbox m_SendGuildChannelButton;
    public UISprite m_SendGuildBackground;
    public UILabel m_SendGuildTitle;

    public UIEventListener AddBtn;

    public UIEventListener ReduceBtn;

    public ChatTalking m_ChatTlakWnd;

    public GameObject ChatBack;

    public GameObject ChatBackground;

    public UIDraggablePanel m_Drag;

    public UIScrollBar m_ScrollBar;

    /// <summary>
    /// Panel height that changeSize applies; Add only grows it while it is under 371 and Reduce
    /// only shrinks it while it is over 92.
    /// </summary>
    private int m_BaseSize = 371;
    /// <summary>
    /// Cached in Awake, so m_Drag must already hold a UIGrid child; new rows are parented here.
    /// </summary>
    private UIGrid m_Grid;

    /// <summary>
    /// Cap on rows kept by one build in onChatContentsLoadFinish.
    /// </summary>
    public int maxChatCount = 30;

    private void Awake()
    {
        m_Grid = m_Drag.GetComponentInChildren<UIGrid>();
    }

    /// <summary>
    /// True when the two flag values share any set bit; for example, a value with both WORLD and
    /// GUILD set contains GUILD.
    /// </summary>
    public bool ChatFlowsContain(CHANNELFLAG chatUnitFlows, CHANNELFLAG containFlows)
    {
        return (chatUnitFlows & containFlows) != 0;
    }

    public CHANNELFLAG sendChannelFlag
    {
        get
        {
            return m_SendChannelFlag;
        }
        set
        {
            // Setting the channel also destroys whatever ChatMemberFunction.self holds, so it does
            // not stay open across a channel switch.
            m_SendChannelFlag = value;

            Unity3DTools.DestroyGameObject(ChatMemberFunction.self);
        }
    }

    public int baseSize
    {
        get
        {
            return m_BaseSize;
        }
        set
        {
            // Any assignment resizes the whole layout at once through changeSize, even when the
            // value is not one the Add and Reduce steps produce.
            m_BaseSize = value;

            changeSize();
        }
    }

    /// <summary>
    /// Starts a fetch: shows the localized message on the scale button, and the request is only
    /// posted once that message calls onProcessStart.
    /// </summary>
    public void getNewMessages()
    {
        _STRINGDATA_ tMessageData = _STRINGDATA_.GetData(__STRINGDATA__.OBTAIN_NEW_MESSAGE_);

        Message.processMessage(ScalBtn, tMessageData == null ? string.Empty : tMessageData.pString, onProcessStart);
    }

    private void onProcessStart()
    {
        // The session id from ClientParams is sent together with the time value that
        // ChatsSetParams.pushNewTime adds.
        Dictionary<string, string> getData = ClientParams.pushSID();

        RequestFlowManager.postRequest("chatget_.php", ChatsSetParams.pushNewTime(getData), onConnectServerFinish);
    }

    private void onConnectServerFinish(BaseParams receivedParams)
    {
        // Closes the message that getNewMessages opened, now that the reply has arrived.
        Message.destroyCurrent();

        ChatCheck.SetNewCheckClose();

        // Parses the reply's JSON into the new chats carried by the result.
        ChatsSetParams tResult = new ChatsSetParams((JToken)receivedParams.jsonObject);

        // Turns the buttons back on here, because the reply may lead to no rebuild at all.
        SetListener();

        var tChatParams = GData.Instance.GetParam<ChatParams>();

        List<ChatUnit> tResultLists = new List<ChatUnit>();

        // On the first fetch the store is created from the reply, and every chat in it is shown.
        if (tChatParams == null)
        {
            GData.Instance.SetParam<ChatParams>(tResult.dataNewChats);

            tChatParams = GData.Instance.GetParam<ChatParams>();

            tResultLists = tChatParams.GetAll();
        }
        else
        {
            // Later fetches add to the existing store, and only the list that Add returns is
            // drawn.
            tResultLists = tChatParams.Add(tResult.dataNewChats);
        }

        if (tResultLists.Count > 0)
        {
            CreateChat(tResultLists);
        }
        else
        {
            // With nothing to draw, the input box is only shown again and the layout refreshed.
            Unity3DTools.SetGameObjectActive(m_ChatTlakWnd, true);

            changeSize();
        }
    }

    private void SetChannelColor()
    {
        // Each background turns black while its button is disabled, blue while it is enabled and
        // its channel is the current one, and gray otherwise.
        TweenColor.Begin(m_SendWorldBackground.gameObject, 0.1f, Unity3DTools.IsMonoBehaviourActive(m_SendWorldChannelButton) ? sendChannelFlag == CHANNELFLAG.WORLD ? Color.blue : Color.gray : Color.black);
        TweenColor.Begin(m_SendGuildBackground.gameObject, 0.1f, Unity3DTools.IsMonoBehaviourActive(m_SendGuildChannelButton) ? sendChannelFlag == CHANNELFLAG.GUILD ? Color.blue : Color.gray : Color.black);
        TweenColor.Begin(m_SendRaceBackground.gameObject, 0.1f, Unity3DTools.IsMonoBehaviourActive(m_SendRaceChannelButton) ? sendChannelFlag == CHANNELFLAG.RACE ? Color.blue : Color.gray : Color.black);
    }

    /// <summary>
    /// Disables all input while the row template loads so a channel switch or resize can't run in
    /// the middle of a build; SetListener turns it back on.
    /// </summary>
    private void clearActive()
    {
        Unity3DTools.SetMonoBehaviourActive(m_SendWorldChannelButton, false);
        Unity3DTools.SetMonoBehaviourActive(m_SendGuildChannelButton, false);
        Unity3DTools.SetMonoBehaviourActive(m_SendRaceChannelButton, false);

        AddBtn.onClick = null;
        ReduceBtn.onClick = null;

        // Unlinks the input box from this window until SetListener links it again.
        m_ChatTlakWnd.chatWND = null;
    }

    /// <summary>
    /// Fills in the localized button titles, hooks up the handlers, enables the buttons and
    /// recolours them; a missing string entry leaves a title empty.
    /// </summary>
    private void SetListener()
    {
        _STRINGDATA_ tWorldData = _STRINGDATA_.GetData(__STRINGDATA__.CHAT_BUTTON_WORLD);
        m_SendWorldTitle.text = tWorldData == null ? string.Empty : tWorldData.pString;
        m_SendWorldChannelButton.onStateChange = onWorldStateChange;
        Unity3DTools.SetMonoBehaviourActive(m_SendWorldChannelButton, true);

        _STRINGDATA_ tGuildData = _STRINGDATA_.GetData(__STRINGDATA__.CHAT_BUTTON_GUILD);
        m_SendGuildTitle.text = tGuildData == null ? string.Empty : tGuildData.pString;
        m_SendGuildChannelButton.onStateChange = onGuildStateChange;
        Unity3DTools.SetMonoBehaviourActive(m_SendGuildChannelButton, true);

        _STRINGDATA_ tRaceData = _STRINGDATA_.GetData(__STRINGDATA__.CHAT_BUTTON_RACE);
        m_SendRaceTitle.text = tRaceData == null ? string.Empty : tRaceData.pString;
        m_SendRaceChannelButton.onStateChange = onRaceStateChange;
        Unity3DTools.SetMonoBehaviourActive(m_SendRaceChannelButton, true);

        AddBtn.onClick = onAddButtonClick;
        ReduceBtn.onClick = onReduceButtonClick;

        m_ChatTlakWnd.chatWND = this;

        SetChannelColor();
    }

    private void onRaceStateChange(bool bChangeState)
    {
        // Only a change to checked does anything more; a change to unchecked just keeps the input
        // box visible.
        Unity3DTools.SetGameObjectActive(m_ChatTlakWnd.gameObject, true);
        if (bChangeState)
        {
            // Rows are destroyed before the flag changes, and the rebuild then filters every
            // stored chat against the new channel.
            clearAllObjects();
            sendChannelFlag = CHANNELFLAG.RACE;
            SetChannelColor();

            ChatParams tChatParams = GData.Instance.GetParam<ChatParams>();

            if (tChatParams != null && tChatParams.Count > 0)
            {
                CreateChat(tChatParams.GetAll());
            }
        }
    }

    private void onGuildStateChange(bool bChangeState)
    {
        GuildMemberUnit tGuildUnit = GData.Instance.GetParam<GuildMemberUnit>();

        // With no guild membership, checking Guild hides the input box and leaves the current
        // channel and rows as they are.
        Unity3DTools.SetGameObjectActive(m_ChatTlakWnd.gameObject, tGuildUnit != null || bChangeState == false);

        if (bChangeState && tGuildUnit != null)
        {
            clearAllObjects();
            sendChannelFlag = CHANNELFLAG.GUILD;
            SetChannelColor();

            ChatParams tChatParams = GData.Instance.GetParam<ChatParams>();

            if (tChatParams != null && tChatParams.Count > 0)
            {
                CreateChat(tChatParams.GetAll());
            }
        }
    }

    private void onWorldStateChange(bool bChangeState)
    {
        Unity3DTools.SetGameObjectActive(m_ChatTlakWnd.gameObject, true);
        if (bChangeState)
        {
            clearAllObjects();
            sendChannelFlag = CHANNELFLAG.WORLD;
            SetChannelColor();

            ChatParams tChatParams = GData.Instance.GetParam<ChatParams>();

            if (tChatParams != null && tChatParams.Count > 0)
            {
                CreateChat(tChatParams.GetAll());
            }
        }
    }

    private void onAddButtonClick(GameObject receivedActive)
    {
        // Starting from 371, Reduce steps go 348, 325 and so on to 95 and then 72, where Reduce
        // stops; Add climbs back through the same values and stops at 371.
        if (baseSize < 371)
            baseSize += g_FixedWordSize;
    }

    private void onReduceButtonClick(GameObject receivedActive)
    {
        if (baseSize > 92)
            baseSize -= g_FixedWordSize;
    }

    /// <summary>
    /// Signature that a tween callback can use; it only refreshes whether the size buttons are
    /// shown.
    /// </summary>
    public void stateChange(UITweener received)
    {
        stateChange();
    }

    private void stateChange()
    {
        // The size buttons are shown only while Chat_Frame is in SHOW status, and each one is
        // hidden when its own limit is reached.
        if (Chat_Frame.self.mainStatus == Chat_Frame.STATUS.SHOW)
        {
            Unity3DTools.SetGameObjectActive(AddBtn, m_BaseSize < 371);
            Unity3DTools.SetGameObjectActive(ReduceBtn, m_BaseSize > Chat_Wnd.g_FixedWordSize);
        }
        else
        {
            Unity3DTools.SetGameObjectActive(AddBtn, false);
            Unity3DTools.SetGameObjectActive(ReduceBtn, false);
        }
    }

    private void changeSize()
    {
        // Without Chat_Frame.self nothing is laid out, because stateChange reads its status.
        if (Chat_Frame.self == null)
            return;

        m_Drag.relativePositionOnReset = Vector2.one;

        stateChange();

        Vector3 tChatBackgroundScale = ChatBackground.transform.localScale;
        Vector3 tChatBackPosition = ChatBack.transform.localPosition;

        // Integer division: at 371, 371/2 = 185, and 185 - 104 = 81 gives y = -81.
        ChatBack.transform.localPosition = new Vector3(tChatBackPosition.x, -(m_BaseSize / 2 - 104), tChatBackPosition.z);

        // The background height and the clip height both take baseSize, so the visible area
        // matches the background.
        ChatBackground.transform.localScale = new Vector3(tChatBackgroundScale.x, m_BaseSize, tChatBackgroundScale.z);

        m_Drag.panel.clipRange = new Vector4(m_Drag.panel.clipRange.x, m_Drag.panel.clipRange.y, m_Drag.panel.clipRange.z, m_BaseSize);

        // Updates the scrollbars right after the clip range changes, so they match the new clip
        // height.
        m_Drag.UpdateScrollbars(true);

        m_ScrollBar.background.transform.localScale = new Vector3(m_ScrollBar.background.transform.localScale.x, m_BaseSize, m_ScrollBar.background.transform.localScale.z);

        // At 371 the scrollbar sits at y = -265 and the input box below at y = -302.
        m_ScrollBar.transform.localPosition = new Vector3(m_ScrollBar.transform.localPosition.x, -(m_BaseSize - 106), m_ScrollBar.transform.localPosition.z);

        m_ChatTlakWnd.transform.localPosition = new Vector3(m_ChatTlakWnd.transform.localPosition.x, -(m_BaseSize - 69), m_ChatTlakWnd.transform.localPosition.z);

        UIGrid tGrid = m_Drag.GetComponentInChildren<UIGrid>();

        // Asks the grid to reposition its rows for the new size.
        tGrid.repositionNow = true;
    }

    /// <summary>
    /// Oldest first, so the queue trimming in the load callback drops the oldest rows.
    /// </summary>
    private static int speakTimeCompare(ChatUnit a, ChatUnit b)
    {
        return a.speakTime.CompareTo(b.speakTime);
    }

    /// <summary>
    /// The build is async: buttons stay disabled until the template loads and
    /// onChatContentsLoadFinish runs with this same list.
    /// </summary>
    public void CreateChat(List<ChatUnit> createLists)
    {
        clearActive();

        m_ChatTlakWnd.clearButton();

        DownLoadManage.LoadUI(this,
                              TargetLayer.SCR_NT,
                             "Chat",
                             typeof(ChatContents).Name,
                             (GameObject receivedActive) => { onChatContentsLoadFinish(receivedActive, createLists); },
                             null);
    }

    /// <summary>
    /// Filter for the current channel. Guild keeps only guild chats from the player's guild. Race
    /// keeps race chats from the player's race. Any other flag keeps every non-guild chat, plus
    /// guild chats from the guild held in GuildUnit when one is set.
    /// </summary>
    private bool checkList(ChatUnit checkTarget)
    {
        switch (m_SendChannelFlag)
        {
            case CHANNELFLAG.GUILD:
                GuildMemberUnit tGuildUnit = GData.Instance.GetParam<GuildMemberUnit>();
                return checkTarget.channelType == CHANNELFLAG.GUILD && tGuildUnit != null && checkTarget.nGuildId == tGuildUnit.guildID;
            case CHANNELFLAG.RACE:
                UserParams tUserParams = GData.Instance.GetParam<UserParams>();
                return checkTarget.channelType == CHANNELFLAG.RACE && checkTarget.race == tUserParams.race;
            default:
                GuildUnit tUnit = GData.Instance.GetParam<GuildUnit>();
                return tUnit == null ? checkTarget.channelType != CHANNELFLAG.GUILD :
                            checkTarget.channelType == CHANNELFLAG.GUILD ? tUnit.nId == checkTarget.nGuildId : true;
        }
    }

    private void onChatContentsLoadFinish(GameObject receivedActive, List<ChatUnit> createLists)
    {
        // The loaded template is hidden so that only its copies show.
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        List<ChatUnit> tChatLists = createLists.FindAll(checkList);

        Queue<ChatContents> newSaveListss = new Queue<ChatContents>();

        tChatLists.Sort(speakTimeCompare);

        // Fixed far-future reference: subtracting each speak time from it gives newer messages a
        // smaller leading number in the row name.
        DateTime timeAdd = new DateTime(2100, 1, 1);

        foreach (ChatUnit tempChat in tChatLists)
        {
            GameObject objEffect = Instantiate(receivedActive) as GameObject;

            // The name is that tick difference followed by the formatted speak time, so rows come
            // out newest first when the grid sorts them by name.
            objEffect.name = string.Format("{0}-{1}", (timeAdd.Ticks - tempChat.speakTime.Ticks).ToString(), tempChat.speakTime.ToString("yyyy/MM/dd HH:mm:ss"));

            // The row is placed under the grid so the grid lays it out.
            objEffect.transform.parent = m_Grid.transform;

            objEffect.transform.localPosition = Vector3.zero;

            UIEventListener tEventListener = objEffect.AddComponent<UIEventListener>();
            // A click on a row opens the member actions for its speaker through onLabelClick.
            tEventListener.onClick = onLabelClick;

            Unity3DTools.SetGameObjectActive(objEffect, true);

            ChatContents tChatContents = objEffect.GetComponent<ChatContents>();

            // The row gets the drag panel and its chat data.
            tChatContents.currentDraggablePanel = m_Drag;

            tChatContents.chatUnit = tempChat;

            newSaveListss.Enqueue(tChatContents);

            // Keeps at most maxChatCount rows; since the list is oldest first, each extra row
            // evicts the oldest one created.
            if (newSaveListss.Count > maxChatCount)
            {
                ChatContents tChatContents2 = newSaveListss.Dequeue();
                tChatContents2.destroySelf();
            }

            m_Grid.repositionNow = true;
        }

        // Sorts the grid's rows when it next repositions them.
        m_Grid.sorted = true;

        // Empties the list the caller passed to CreateChat, so callers must not use it afterwards.
        createLists.Clear();

        // Only the copies are kept; the template is destroyed.
        Unity3DTools.DestroyGameObject(receivedActive);

        // Turns input back on after clearActive and links the input box again before the final
        // resize.
        SetListener();

        m_ChatTlakWnd.resetButton();

        changeSize();
    }

    private void clearAllObjects()
    {
        UIGrid tGrid = m_Drag.GetComponentInChildren<UIGrid>();

        // Includes inactive rows, so hidden rows are removed too.
        ChatContents[] tEquipButtons = m_Drag.GetComponentsInChildren<ChatContents>(true);

        foreach (ChatContents tEquipButton in tEquipButtons)
        {
            tEquipButton.destroySelf();
        }

        tGrid.repositionNow = true;
    }

    private static void onLabelClick(GameObject receivedActive)
    {
        ChatContents tEntryUnit = receivedActive.GetComponent<ChatContents>();

        // Passes the speaker and the clicked row itself to ChatMemberFunction.openFunction.
        ChatMemberFunction.openFunction(tEntryUnit.chatUnit.pSpeaker, tEntryUnit);
    }
}
