/*
 * Runs a window where the player enters a virtual item code or a serial code and gets the server's
 * result. A VTSTEP value decides which panel and which speech text are shown. Confirm checks bag
 * and mail capacity, then posts the code with the session data to one of two server scripts and
 * switches to WAIT. The response handlers update the shared item, user and post data in GData.
 * They then show a status message whose close returns the window to the main menu through
 * ResetMenu. Only one instance is kept, through g_Self, and m_ButtonLock stops click handlers from
 * running again while one is in progress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.GameRecord;

using STRINGDATA = ObleFen.GameData.SQLString._STRINGDATA_;
using FLOWMETHOD = ObleFen.GameManager.GLoader.voidListenerByBaseParams;
using _Void = ObleFen.GameManager.GLoader.voidListener;

public class VirtualTreasureWnd :MonoBehaviour
{
    public const string TARGETFLODER = "VirtualTreasureWnd";

    /// <summary>
    /// DEFAULT is the starting value of m_Step. SetMenuStep ignores it, so the scene layout stays
    /// as authored until the first menu click.
    /// </summary>
    private enum VTSTEP
    {
        DEFAULT = 0,
        MAINMENU,
        INPUTMENU,
        SERIALMENU,
        WAIT
    }

    public GameObject m_Menu;
    public GameObject m_InputMenu;

    public UIEventListener m_InputMenuBtn;
    public UIEventListener m_SerialMenuBtn;
    public UIEventListener m_GetEventVitemBtn;
    public UIEventListener m_ConfirmInputBtn;
    public UIEventListener m_CancelInputBtn;
    public UIEventListener m_ExitBtn;

    public UILabel m_SpeakContext;
    public UILabel m_SpeakName;
    public UILabel m_Label_InputMenuBtn;
    public UILabel m_Label_InputSerialBtn;
    public UILabel m_Label_ConfirmIputBtn;
    public UILabel m_Label_CancelInputBtn;
    public UILabel m_Label_GetEventVItemBtn;

    public UIInput m_InputMessage;

    //隻有內容則不需重起STRING
    STRINGDATA m_SpeakContext01;
    STRINGDATA m_SpeakContext02;
    STRINGDATA m_SpeakContext03;
    STRINGDATA m_SpeakContext04;
    STRINGDATA m_SpeakerNameContext;
    STRINGDATA m_InputMenuBtnContext;
    STRINGDATA m_InputSerialContext;
    STRINGDATA m_ConfirmBtnContext;
    STRINGDATA m_CancelBtnContext;
    STRINGDATA m_GetEventVItemBtnContext;
    STRINGDATA m_InputFailedContext01;
    STRINGDATA m_InputFailedContext02;
    STRINGDATA m_SucceedContext02;

    /// <summary>
    /// Each click handler that sets this lock releases it before returning, except Exit, which
    /// keeps it so nothing else reacts while the window closes.
    /// </summary>
    bool m_ButtonLock;
    /// <summary>
    /// Current screen. Besides picking the panel, it decides which server script Confirm calls.
    /// </summary>
    VTSTEP m_Step;

    private static VirtualTreasureWnd g_Self = null;
    public static VirtualTreasureWnd self
    {
        get
        {
            return g_Self;
        }
    }

    /// <summary>
    /// Destroys any earlier instance before taking the static slot, so the newest window replaces
    /// an open one.
    /// </summary>
    void Awake()
    {
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }

    void Start()
    {
        // Strings must load before the labels read them. Listeners are attached last, once the
        // labels are ready.
        StringContext_Initialize();
        SetLabel_Initialize();
        SetListener();
    }

    void OnDestroy()
    {
        // Shows the CommandSub control again whenever this window is destroyed, whatever path
        // closed it.
        MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.CommandSub, MainControll_Frame.STATUS.SHOW);
    }

    void SetListener()
    {
        m_InputMenuBtn.onClick = InputMenuBtnClick;
        // The serial button works only when the connection type is not PRESERVER and no serial has
        // been entered yet. Otherwise it is hidden.
        if (InternetManager.currentPatchManage.connectType != InternetManager.SERVERTYPE.PRESERVER)
        {
            if (ClientParams.IsInputSerial == false)
            {
                m_SerialMenuBtn.onClick = SerialMenuBtnClick;
            }
            else
            {
                Unity3DTools.SetGameObjectActive(m_SerialMenuBtn, false);
            }
        }
        else
        {
            Unity3DTools.SetGameObjectActive(m_SerialMenuBtn, false);
        }
        m_ConfirmInputBtn.onClick = ConfirmBtnClick;
        m_CancelInputBtn.onClick = CancelBtnClick;
        m_ExitBtn.onClick = ExitBtnClick;
        m_GetEventVitemBtn.onClick = GetEventVItem;
    }

    void StringContext_Initialize()
    {
        // Each GetData result may be null. The label code checks for that and uses a fallback
        // text.
        m_SpeakContext01 = STRINGDATA.GetData(13042);
        m_SpeakContext02 = STRINGDATA.GetData(13040);
        m_SpeakContext03 = STRINGDATA.GetData(259);
        m_SpeakContext04 = STRINGDATA.GetData(13041);
        m_InputMenuBtnContext = STRINGDATA.GetData(13023);
        m_InputSerialContext = STRINGDATA.GetData(13029);
        m_ConfirmBtnContext = STRINGDATA.GetData(13035);
        m_CancelBtnContext = STRINGDATA.GetData(13036);
        m_SpeakerNameContext = STRINGDATA.GetData(13034);
        m_InputFailedContext01 = STRINGDATA.GetData(13024);
        m_InputFailedContext02 = STRINGDATA.GetData(13025);
        m_SucceedContext02 = STRINGDATA.GetData(13046);
        m_GetEventVItemBtnContext = STRINGDATA.GetData(13049);
    }

    void SetLabel_Initialize()
    {
        // Starts on the main menu speech, the same text SetMenuStep uses for MAINMENU.
        m_SpeakContext.text = (m_SpeakContext01 == null) ? "No money, No Life" : m_SpeakContext01.pString;

        m_SpeakName.text = (m_SpeakerNameContext == null) ? "Kururu" : m_SpeakerNameContext.pString;

        m_Label_InputMenuBtn.text = (m_InputMenuBtnContext == null) ? "Input Virtual Item Code" : m_InputMenuBtnContext.pString;

        m_Label_InputSerialBtn.text = (m_InputSerialContext == null) ? "Input Serial Code" : m_InputSerialContext.pString;

        m_Label_ConfirmIputBtn.text = (m_ConfirmBtnContext == null) ? "Confirm" : m_ConfirmBtnContext.pString;

        m_Label_CancelInputBtn.text = (m_CancelBtnContext == null) ? "Cancel" : m_CancelBtnContext.pString;

        m_Label_GetEventVItemBtn.text = (m_GetEventVItemBtnContext == null) ? "Get Event VItem" : m_GetEventVItemBtnContext.pString;
    }

    /// <summary>
    /// Both INPUTMENU and SERIALMENU show the same input panel and differ only in the speech text.
    /// WAIT hides the input panel without showing the main menu, so no menu is open while a request
    /// runs.
    /// </summary>
    void SetMenuStep()
    {
        if (m_Step == VTSTEP.DEFAULT) { return; }

        switch (m_Step)
        {
            case VTSTEP.INPUTMENU :
                {
                    m_SpeakContext.text = (m_SpeakContext02 == null) ? "Please input virtual code" : m_SpeakContext02.pString;
                    m_Menu.gameObject.SetActive(false);
                    m_InputMenu.gameObject.SetActive(true);
                    break;
                }
            case VTSTEP.SERIALMENU:
                {
                    m_SpeakContext.text = (m_SpeakContext04 == null) ? "Please input serial code" : m_SpeakContext04.pString;
                    m_Menu.gameObject.SetActive(false);
                    m_InputMenu.gameObject.SetActive(true);
                    break;
                }
            case VTSTEP.MAINMENU :
                {
                    m_SpeakContext.text = (m_SpeakContext01 == null) ? "No money, No Life" : m_SpeakContext01.pString;
                    m_InputMenu.gameObject.SetActive(false);
                    m_Menu.gameObject.SetActive(true);
                    break;
                }
            case VTSTEP.WAIT:
                {
                    m_SpeakContext.text = (m_SpeakContext03 == null) ? "Please Wait" : m_SpeakContext03.pString;
                    m_InputMenu.gameObject.SetActive(false);
                    break;
                }
            default :
                {
                    break;
                }
        }
    }

    /// <summary>
    /// The lock is never released here. The coroutine closes the window, and OnDestroy restores
    /// CommandSub.
    /// </summary>
    void ExitBtnClick(GameObject receivedActive)
    {
        if (m_ButtonLock) { return; }
        m_ButtonLock = true;
        StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject));
    }

    void CancelBtnClick(GameObject receivedActive)
    {
        if (m_ButtonLock) { return; }
        m_ButtonLock = true;
        m_Step = VTSTEP.MAINMENU;
        SetMenuStep();
        m_ButtonLock = false;
    }

    /// <summary>
    /// Unlike the other handlers, this takes no lock and does not change the step.
    /// </summary>
    void GetEventVItem(GameObject recivedActive)
    {
        EventVirtualItemHandler.PostRequestForEventItem();
    }

    /// <summary>
    /// The exit button is hidden so the window cannot close mid-request. ResetMenu is the only
    /// place that shows it again.
    /// </summary>
    void ConfirmBtnClick(GameObject receivedActive)
    {
        if (m_ButtonLock) { return; }
        m_ButtonLock = true;

        m_ExitBtn.gameObject.SetActive(false);

        //Request response right code
        string inputMessage = m_InputMessage.text;

        GameRecordsParams inputGameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        PostParams inputPostParams = GData.Instance.GetParam<PostParams>();
        AllItemsParams allItemsParams = GData.Instance.GetParam<AllItemsParams>();
        PostArrayParams AllPostsParams = inputPostParams.allPosts;
        List<PostUnit> postUnitList = AllPostsParams.GetPostWithPostExistType(POSTTYPE.NormalPost);

        // Refuses only when the bag and the normal mail are both full. For example, a full bag
        // with 3 of 50 normal mails goes on, but the player then has to confirm below.
        if (allItemsParams.Count >= inputGameRecordsParams.maxItemPackageSlot && postUnitList.Count >= inputPostParams.uMaxNormalCount)
        {
            Message.StatusMessage(this, STRINGDATA.GetData(6012).pString, ResetMenu);
            m_ButtonLock = false;
            return;
        }

        if (m_InputMessage == null) 
        {
            m_Step = VTSTEP.MAINMENU;
            SetMenuStep();
        }
        else if (string.IsNullOrEmpty(inputMessage))
        {
            // An empty code goes straight to the failure path, with an error message and a reset
            // to the main menu.
            onReceivedVitemFailed();
        }
        else 
        {
            if (m_Step == VTSTEP.INPUTMENU)
            {
                // With a full bag, the player must accept a warning before the request is sent.
                // Declining calls ResetMenu.
                if (allItemsParams.Count >= inputGameRecordsParams.maxItemPackageSlot)
                {
                    Message.ChooseMessage(this, STRINGDATA.GetString(6024), () =>
                    {
                        Dictionary<string, string> pushDic = ClientParams.pushSID();
                        pushDic.Add("inputcode", inputMessage);

                        // Sends the session fields, inputcode and a fresh time stamp. A success
                        // calls onReceivedVitemResponse, and a failure calls
                        // onReceivedVitemFailed.
                        RequestFlowManager.postRequest("getvirtualitembycode_.php", PostsSetParams.pushNewTime(pushDic), new FLOWMETHOD(onReceivedVitemResponse), new _Void(onReceivedVitemFailed));
                    }
                        , ResetMenu);
                }
                else
                {
                    Dictionary<string, string> pushDic = ClientParams.pushSID();
                    pushDic.Add("inputcode", inputMessage);

                    RequestFlowManager.postRequest("getvirtualitembycode_.php", PostsSetParams.pushNewTime(pushDic), new FLOWMETHOD(onReceivedVitemResponse), new _Void(onReceivedVitemFailed));
                }
            }
            else if(m_Step == VTSTEP.SERIALMENU)
            {
                if (allItemsParams.Count >= inputGameRecordsParams.maxItemPackageSlot)
                {
                    Message.ChooseMessage(this, STRINGDATA.GetString(6024), () =>
                    {
                        Dictionary<string, string> pushDic = ClientParams.pushSID();
                        pushDic.Add("serialcode", inputMessage);

                        // Serial codes go to a different script and response handler, but share
                        // the same failure handler.
                        RequestFlowManager.postRequest("serialcodeinput_.php", PostsSetParams.pushNewTime(pushDic), new FLOWMETHOD(onReceivedSerialCodeResponse), new _Void(onReceivedVitemFailed));
                    }
                        ,ResetMenu);
                }
                else
                {
                    Dictionary<string, string> pushDic = ClientParams.pushSID();
                    pushDic.Add("serialcode", inputMessage);

                    RequestFlowManager.postRequest("serialcodeinput_.php", PostsSetParams.pushNewTime(pushDic), new FLOWMETHOD(onReceivedSerialCodeResponse), new _Void(onReceivedVitemFailed));
                }
            }

            // WAIT is set right after the request or the warning prompt is issued, before any
            // answer comes back. The handlers and the cancel path then return to the main menu
            // through ResetMenu.
            m_Step = VTSTEP.WAIT;
            SetMenuStep();
        }
        m_ButtonLock = false;
    }

    void InputMenuBtnClick(GameObject receivedActive)
    {
        if (m_ButtonLock) { return; }
        m_ButtonLock = true;
        m_Step = VTSTEP.INPUTMENU;
        SetMenuStep();
        m_ButtonLock = false;
    }

    void SerialMenuBtnClick(GameObject receivedActive)
    {
        if (m_ButtonLock) { return; }
        m_ButtonLock = true;
        m_Step = VTSTEP.SERIALMENU;
        SetMenuStep();
        m_ButtonLock = false;
    }
    
    /// <summary>
    /// Replaces the cached item list when the response carries dataitems. It then applies point
    /// changes to UserParams and copies the returned post limits, counts and list into the shared
    /// PostParams. Closing the success message returns to the main menu.
    /// </summary>
    void onReceivedVitemResponse(BaseParams receivedParams)
    {
        JToken receivedWorlds;
        if (receivedParams.tryGetValue("dataitems", out receivedWorlds))
        {
            AllItemsParams items = GData.Instance.GetParam<AllItemsParams>();
            AllItemsParams newItems = new AllItemsParams(receivedWorlds);

            items.Replace(newItems);
        }

        //獲得凱洛御魂值
        ComplexPointResponseWithItemParams getPointResponse = new ComplexPointResponseWithItemParams(receivedParams.jsonObject);
        UserParams userParams = GData.Instance.GetParam<UserParams>();
        getPointResponse.updateAboutUserParams(userParams);

        //以下for post panel check memory size limit at 2014/12/12
        PostsSetParams receivedPosts = getPointResponse.receivedPosts;
        PostParams postParams = receivedPosts.receivedPosts;
        if (postParams != null)
        {
            // Each limit and count is overwritten field by field, so the stored PostParams object
            // that other code holds is kept and only its values change.
            PostParams storagePostParams = GData.Instance.GetParam<PostParams>();
            storagePostParams.uMaxNormalCount = postParams.uMaxNormalCount;
            storagePostParams.uWarningNormalCount = postParams.uWarningNormalCount;
            storagePostParams.uMaxSpecialCount = postParams.uMaxSpecialCount;
            storagePostParams.uWarningSpecialCount = postParams.uWarningSpecialCount;
            storagePostParams.uNormalCount = postParams.uNormalCount;
            storagePostParams.uSpecialCount = postParams.uSpecialCount;
            storagePostParams.allPosts.Replace(postParams.allPosts);
        }

        string responseDes = (m_SucceedContext02 == null) ? "Input Virtual Item Code Success!!" : m_SucceedContext02.pString;
        Message.StatusMessage(this, responseDes, ResetMenu);
    }

    /// <summary>
    /// Picks the message in order: an invalid code shows failure text 02, a used code shows failure
    /// text 01, and otherwise, if posts came back, string 332 is shown and the post data is stored.
    /// With no posts, the message is empty.
    /// </summary>
    void onReceivedSerialCodeResponse(BaseParams receivedParams)
    {
        BaseParams jsonParams = new SerialCodeResponseParams(receivedParams.jsonObject);
        jsonParams.JSONReload(receivedParams.jsonObject);

        PostsSetParams receivedPosts = (jsonParams as SerialCodeResponseParams).receivedPosts;
        PostParams postParams = receivedPosts.receivedPosts;

        // The flag is kept in ClientParams, so SetListener also hides the serial button the next
        // time this window opens.
        if ((jsonParams as SerialCodeResponseParams).inputSerial)
        {
            ClientParams.IsInputSerial = true;
            Unity3DTools.SetGameObjectActive(m_SerialMenuBtn, false);
        }

        string responseDes = string.Empty;

        if (!(jsonParams as SerialCodeResponseParams).isValid)
        {
            responseDes = (m_InputFailedContext02 == null) ? "Input Code Failed" : m_InputFailedContext02.pString;
        }
        else if (!(jsonParams as SerialCodeResponseParams).isUnused)
        {
            responseDes = (m_InputFailedContext01 == null) ? "Input Code had been Inputed" : m_InputFailedContext01.pString;
        }
        else if (postParams != null)
        {
            responseDes = STRINGDATA.GetData(332).pString;
            PostParams storagePostParams = GData.Instance.GetParam<PostParams>();
            storagePostParams.uMaxNormalCount = postParams.uMaxNormalCount;
            storagePostParams.uWarningNormalCount = postParams.uWarningNormalCount;
            storagePostParams.uMaxSpecialCount = postParams.uMaxSpecialCount;
            storagePostParams.uWarningSpecialCount = postParams.uWarningSpecialCount;
            storagePostParams.uNormalCount = postParams.uNormalCount;
            storagePostParams.uSpecialCount = postParams.uSpecialCount;
            storagePostParams.allPosts.Replace(postParams.allPosts);
        }

        Message.StatusMessage(this, responseDes, ResetMenu);
    }

    /// <summary>
    /// Shared exit path for the status message close, the warning decline and failures. It clears
    /// the input, shows Exit and returns to the main menu.
    /// </summary>
    void ResetMenu()
    {
        m_ExitBtn.gameObject.SetActive (true);
        m_InputMessage.text = string.Empty;
        m_Step = VTSTEP.MAINMENU;
        SetMenuStep();
    }

    /// <summary>
    /// Handles both an empty input and a request failure from either script. The reset happens at
    /// once, without waiting for the error message to close.
    /// </summary>
    void onReceivedVitemFailed()
    {
        string pTitle = (m_InputFailedContext02 == null) ? "Input Code Failed" : m_InputFailedContext02.pString;

        Message.ErrorMessage(this , pTitle, null);
        ResetMenu();
    }
}
