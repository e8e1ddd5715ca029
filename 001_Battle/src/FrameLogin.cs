/*
 * Runs the login screen, from the start button through to loading either the main town or
 * character creation. A click hides the buttons, shows a message, and then signs in through the
 * SDK. After sign-in, a loading frame is shown, the login check and in-game server requests run in
 * sequence, and the second response fills GData. Before the town loads, pending in-app purchases
 * are posted to the server one at a time. Each one is either consumed or, for subscriptions,
 * dropped from the wait list. BaseFlow.interLudeObject holds the shared loading frame, and each
 * end of the flow destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;
using ObleFen.Common;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.IabHalper;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class FrameLogin : MonoBehaviour
{
    public const string TARGETFLOADER = "Login";

    private const string PREFERENCE_KEY = "ELDROAD_SMARTPHONE";

    /// <summary>
    /// Start wires the start button only when it is assigned, but it uses the announce label,
    /// announce button and cutover button with no null check, so those must be set on the prefab.
    /// </summary>
    [HideInInspector]
    [SerializeField] private UIEventListener m_CallForStartEvent;
    public UIEventListener callForStart
    {
        get { return m_CallForStartEvent; }
        set { m_CallForStartEvent = value; }
    }
    [HideInInspector]
    [SerializeField] private UILabel m_ConnentWebAnnounceLabel;
    public UILabel connentWebAnnounceLabel
    {
        get { return m_ConnentWebAnnounceLabel; }
        set { m_ConnentWebAnnounceLabel = value; }
    }
  
    [HideInInspector]
    [SerializeField] private UIEventListener m_ConnectWebAnnounceButton;
    public UIEventListener connentWebAnnounce
    {
        get { return m_ConnectWebAnnounceButton; }
        set { m_ConnectWebAnnounceButton = value; }
    }
   

    [HideInInspector]
    [SerializeField] private UILabel m_CutoverButtonLabel;
    public UILabel cutoverButtonLabel
    {
        get { return m_CutoverButtonLabel; }
        set { m_CutoverButtonLabel = value; }
    }

    [SerializeField] [HideInInspector] private UIEventListener m_CutoverButton;
    public UIEventListener cutoverButton
    {
        get { return m_CutoverButton; }
        set { m_CutoverButton = value; }
    }

    /// <summary>
    /// Purchase list returned by the purchase data request. It is read to match each purchase
    /// response to its SKU entry and is cleared in onGameStart.
    /// </summary>
    private IabHalperParams m_ReceivedIABDatas = null;
    /// <summary>
    /// The purchase currently posted to the server, kept so its product ID, price and currency can
    /// be traced after a processed response. It is reset to null once that response is handled.
    /// </summary>
    private PurchaseParams m_CurrentPurchaseParams = null;

    

    void Start()
    {
        if (m_CallForStartEvent != null)
        {
            m_CallForStartEvent.onClick = this.clickForGameStart;
        }

        m_ConnectWebAnnounceButton.onClick = this.onClickWebAnnounce;

        // String 336 fills the announce label; a missing row leaves the label empty instead of
        // throwing.
        var pString = SQLString._STRINGDATA_.GetData(336);
        m_ConnentWebAnnounceLabel.text = pString == null ? String.Empty : pString.pString;


        // The cutover button starts hidden, and each click adds another ValidCutoverActivty
        // component to this object.
        Unity3DTools.SetGameObjectActive(m_CutoverButton, false);
        m_CutoverButton.onClick = delegate(GameObject x) { this.gameObject.AddComponent<ObleFen.GameManager.ValidCutover.ValidCutoverActivty>(); };
    }

    /// <summary>
    /// Only hides the login buttons; the announce click does nothing else.
    /// </summary>
    private void onClickWebAnnounce(GameObject receivedActive)
    {
        this.setObjectActive(false);
    }

    /// <summary>
    /// Hides the buttons before anything else, then shows message 301 and starts the SDK login only
    /// from that message's callback.
    /// </summary>
    protected void clickForGameStart(GameObject receivedCaller)
    {
        this.setObjectActive(false);

        String pString = SQLString._STRINGDATA_.GetData(301).pString;
        Message.processMessage(this,pString, onStartConnectToLoginService);
    }

    void onStartConnectToLoginService()
    {
        // onAuthFinishFunction receives the auth result, and onLoginCallbackReceived is also
        // passed directly as the second callback.
        OblefenSDKTools.GarnorexLogin(this.gameObject, onAuthFinishFunction, onLoginCallbackReceived);
    }

    /// <summary>
    /// Maps a failed auth to a message string: permission cancelled gives 327, a missing account
    /// gives 326, a network error gives 328, and anything else gives 334. The loading frame is then
    /// removed and the message is shown with onLoginFailed as its callback.
    /// </summary>
    void onAuthFinishFunction(GarnorexSDK.AUTH_RESULT result)
    {
        if (result != GarnorexSDK.AUTH_RESULT.SUCCESS)
        {
            String strResult = string.Empty;

            if (result == GarnorexSDK.AUTH_RESULT.ERROR_PERMISSION_CANCELLED)
            {
                strResult = SQLString._STRINGDATA_.GetString(327);
            }
            else if (result == GarnorexSDK.AUTH_RESULT.ERROR_CANT_FIND_GOOGLE_ACCOUNT)
            {
                strResult = SQLString._STRINGDATA_.GetString(326);
            }
            else if (result == GarnorexSDK.AUTH_RESULT.ERROR_NETWORK)
            {
                strResult = SQLString._STRINGDATA_.GetString(328);
            }
            else
            {
                strResult = SQLString._STRINGDATA_.GetString(334);
            }


            Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
            Message.StatusMessage(this, strResult, this.onLoginFailed);
        }
        else
        {
            onLoginCallbackReceived();
        }
    }

    /// <summary>
    /// Shared failure handler for the login steps: it signs out of the SDK and shows the buttons
    /// again, subject to the overrides in setObjectActive.
    /// </summary>
    void onLoginFailed()
    {
        OblefenSDKTools.GarnorexLogout();
        this.recoverActive();
    }

    /// <summary>
    /// Replaces any existing loading frame with a new Interlude/Loading UI on the FRAME layer. The
    /// login check starts only once that UI has loaded; a load failure goes to onLoginFailed.
    /// </summary>
    void onLoginCallbackReceived()
    {
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
        DownLoadManage.LoadUI(this,
                              GLoader.TargetLayer.FRAME,
                              "Interlude",
                              "Loading",
                              OnRequestCheckServerRecived,
                              this.onLoginFailed);
    }

    /// <summary>
    /// Closes the current message and records the loaded frame as BaseFlow.interLudeObject so later
    /// steps can destroy it. It then posts the login check with a RequestURL entry holding the
    /// current local time in ticks, passed through SQLiteManager.loginParams.
    /// </summary>
    void OnRequestCheckServerRecived(GameObject receivedActive)
    {
        Message.destroyCurrent();

        BaseFlow.interLudeObject = receivedActive;
        Dictionary<String, String> pLoginParams = new Dictionary<String, String>();
        pLoginParams.Add("RequestURL", DateTime.Now.Ticks.ToString());

        RequestFlowManager.postRequest("server_check_login_.php", 
                                       SQLiteManager.loginParams(pLoginParams), 
                                       onAccountSuccessReceived, 
                                       this.onLoginFailed);
    }

    /// <summary>
    /// If the check response carries targetIP, its text becomes the map control URL; otherwise the
    /// existing URL stays. The patch manager's server version parameters are then posted to the
    /// in-game server, and onReceivedBaseParams parses the reply.
    /// </summary>
    void onAccountSuccessReceived(BaseParams receivedParams)
    {
        string strURL = string.Empty;

        JToken jToken = null;
        if (receivedParams.tryGetValue("targetIP", out jToken))
        {
            strURL = jToken.ToString();
            InternetManager.SetMapControlUrl(strURL);
        }

        var loginParams = InternetManager.currentPatchManage.serverVersionParams();

        RequestFlowManager.postRequest(RequestFlowManager.PostDomain.INGAMESERVER, 
                                       SQLiteManager.loginParams(loginParams), 
                                       this.onReceivedBaseParams,
                                       this.onLoginFailed);
    }

    /// <summary>
    /// Stores the parsed ClientParams in GData and reads it back. If either step fails, the buttons
    /// come back and the loading frame is removed. A null user sends the flow to onCreateStart
    /// instead of the town.
    /// </summary>
    void onReceivedBaseParams(BaseParams receivedParams)
    {
        ClientParams pClientParams = null;

        if (false == GData.Instance.SetParam<ClientParams>(new ClientParams(receivedParams.jsonObject)) ||
            null == (pClientParams = GData.Instance.GetParam<ClientParams>()))
        {
            this.recoverActive();
            Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);

            return;
        }

        ClientParams.IsGM = pClientParams.account.ISGM;
        NotifyRegistration.chkRegistrationID();

        if (null == pClientParams.user)
        {
            onCreateStart();

            return;
        } 


        // These sections are stored as one && chain, which stops at the first SetParam that
        // returns false. For example, if GameRecordParams fails, the six sections after it are
        // never set and login stops with only the loading frame removed.
        bool bState = true;

        bState = bState && GData.Instance.SetParam<Account.AccountParams>(pClientParams.account);
        bState = bState && GData.Instance.SetParam<User.UserParams>(pClientParams.user);
        bState = bState && GData.Instance.SetParam<GameRecord.GameRecordParams>(pClientParams.gameRecord);
        bState = bState && GData.Instance.SetParam<GameRecord.GameRecordsParams>(pClientParams.userGameRecord);
        bState = bState && GData.Instance.SetParam<Town.TownParams>(pClientParams.townUnits);
        bState = bState && GData.Instance.SetParam<Build.BuildParams>(pClientParams.buildUnits);
        bState = bState && GData.Instance.SetParam<ObleFen.GameManager.Mercenary.MercenariesParams>(pClientParams.mercenaries);
        bState = bState && GData.Instance.SetParam<MercenarySkills.MercenarySkillsParams>(pClientParams.mercenariesSkills);
        bState = bState && GData.Instance.SetParam<Convenience.ConvenienceParams>(pClientParams.convenienceParams);

        if (false == bState)
        {
            Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);

            return;
        }

        // The results here are not checked, so a failed section does not stop login.
        GData.Instance.SetParam<MercenariesActivities.MercenariesActivitiesParams>(pClientParams.mercenariesActivities);
        GData.Instance.SetParam<Item.AllItemsParams>(pClientParams.allItemUnits);
        GData.Instance.SetParam<Quest.QuestsParams>(pClientParams.questUnits);
        GData.Instance.SetParam<Friend.FriendUnitsParams>(pClientParams.newFriend.dataAllFriendes);
        GData.Instance.SetParam<Friend.FriendGiftUnit>(pClientParams.currentFriendGiftUnit);
        GData.Instance.SetParam<WorldParams>(pClientParams.worldUnits);
        GData.Instance.SetParam<TechnologyForBuild.TechnologyForBuildParams>(pClientParams.technologyForBuilds);
        GData.Instance.SetParam<NewRequest.AllNewRequestParams>(pClientParams.newRequest.dataAllNewRequest);

        GData.Instance.SetParam<Post.PostParams>(pClientParams.newPosts.receivedPosts);
        GData.Instance.SetParam<Guild.GuildUnit>(pClientParams.guildUnit);
        GData.Instance.SetParam<Guild.GuildMemberUnit>(pClientParams.selfMemberDetail);

        GData.Instance.SetParam<UserBattle.CampaignEventUnitsParams>(pClientParams.campaignEvents);
        // Campaign normal records, activity records and rented mercenaries are built again from
        // the raw JSON rather than read from ClientParams.
        GData.Instance.SetParam<UserBattle.CampaignNormalUnitsParams>(new CampaignNormalRecordParams(receivedParams.jsonObject).openCampaignUnits);

        GameActivityRecord.GameActivityRecordResponseParams pGameActivityRecord = new GameActivityRecord.GameActivityRecordResponseParams(receivedParams.jsonObject);
        GData.Instance.SetParam<GameActivityRecord.GameActivityRecordParams>(pGameActivityRecord.gameActivityParam);

        RentMercenaries.RentMercenariesParams pRentUnits = new RentMercenaries.RentMercenariesParams(receivedParams.jsonObject);
        GData.Instance.SetParam<RentMercenaries.RentMercenariesParams>(pRentUnits);

        // Sets the chat cutoff one hour before the server base time; a base of 12:00 gives 11:00.
        Chat.ChatsSetParams.lastUpdateTime = ClientParams.receivedSystemBase.AddHours(-1);



        // Each technology unit whose EndTime is still later than the server's UTC now is queued on
        // a TechnologyTimer on the SQLiteManager object. The component is added only if such a
        // unit exists and none is attached yet, and UpdateList runs only when a timer exists.
        TechnologyTimer technologyTimer = SQLiteManager.self.GetComponent<TechnologyTimer>();
        TechnologyForBuild.TechnologyForBuildParams pTechnologyForBuildUnits = GData.Instance.GetParam<TechnologyForBuild.TechnologyForBuildParams>();
        foreach(var pUnit in pTechnologyForBuildUnits.GetAll())
        {
            if(ClientParams.NOWSERVERUTCTIME < pUnit.EndTime)
            {
                if(null == technologyTimer)
                {
                    technologyTimer = SQLiteManager.self.gameObject.AddComponent<TechnologyTimer>();
                }

                technologyTimer.technologyForBuildUnitList.Add(pUnit);
            }
        }

        if(null != technologyTimer)
        {
            technologyTimer.UpdateList();
        }


        // The callbacks are passed as strings naming this component's methods, so
        // requestProductSuccess and requestProductFailed must keep these exact names. On failure
        // the purchase check is skipped and the town loads.
        ObleFen.Utilities.IabHelper.requestProduct(this.gameObject, "requestProductSuccess", "requestProductFailed");
    }

    private void requestProductFailed(string receivedParams)
    {
        this.onGameStart();
    }

    private void requestProductSuccess(string receivedParams)
    {
        this.CheckIABListBeforeLogin();
    }

    /// <summary>
    /// Initialises the IAB helper and asks the server for the stored purchase list; if the request
    /// fails, the flow goes straight to onGameStart.
    /// </summary>
    private void CheckIABListBeforeLogin()
    {
        ObleFen.Utilities.IabHelper.instanceIab();
        

        RequestFlowManager.postRequest(PURCHASE_DEFINE.PurchasePostDomain.PURCHASEDATAS_REQUEST, 
                                       ClientParams.pushSID(), 
                                       OnCheckIABListBeforeLogin,
                                       this.onGameStart);
    }

    /// <summary>
    /// A null or empty list means there is nothing to reconcile, so the town loads. Otherwise
    /// pending purchases are handled one per server round trip.
    /// </summary>
    private void OnCheckIABListBeforeLogin(BaseParams receivedParams)
    {
        this.m_ReceivedIABDatas = new IabHalperParams(receivedParams.jsonObject);

        if (null == this.m_ReceivedIABDatas.receivedParams)
        {
            // 구매 데이터가 없음
            this.onGameStart();
            return;
        }

        if(this.m_ReceivedIABDatas.receivedParams.Count <= 0)
        {
            this.onGameStart();
            return;
        }
        
        this.CheckIABSkuListBeforeLogin();
    }

    /// <summary>
    /// Takes the next pending purchase from the helper, and an empty result ends the loop and
    /// starts the game. Otherwise the purchase's product detail, data and signature are posted to
    /// the purchase endpoint, and they are kept in m_CurrentPurchaseParams for the response.
    /// </summary>
    private void CheckIABSkuListBeforeLogin()
    {
        string pNumeral = ObleFen.Utilities.IabHelper.getNextProcessPurchase();

        if(string.IsNullOrEmpty(pNumeral) == true)
        {
            this.onGameStart();
            return;
        }

        Debug.Log("HandlePurchaseProcess Send To: " + PURCHASE_DEFINE.PurchasePostDomain.PURCHASE_REQUEST);
        var productDetail = ObleFen.Utilities.IabHelper.getProductDetail(pNumeral);
        var purchaseDatas = ObleFen.Utilities.IabHelper.getProcessPurchase(pNumeral);
        var purchaseSignature = ObleFen.Utilities.IabHelper.getProcessPurchaseSignature(pNumeral);

        this.m_CurrentPurchaseParams = new PurchaseParams(purchaseDatas, purchaseSignature, productDetail);

        Dictionary<string, string> pAddParams = this.m_CurrentPurchaseParams.postParams();

        RequestFlowManager.postRequest(PURCHASE_DEFINE.PurchasePostDomain.PURCHASE_REQUEST, 
                                       ClientParams.pushSID(pAddParams), 
                                       this.OnServerReponseCheckIabBeforLogin, 
                                       this.onGameStart);
    }

    /// <summary>
    /// For a processed purchase, the user params are updated from the response, the game records
    /// are replaced when the response sends them, and the purchase is traced. The SKU entry whose
    /// pNumeral matches the response name decides the next step. A "subs" entry is removed from the
    /// helper's wait list and the loop continues at once. Any other type is consumed, and the loop
    /// resumes from the consume callbacks.
    /// </summary>
    private void OnServerReponseCheckIabBeforLogin(BaseParams receivedParams)
    {
        IabHalperResponse pResponse = new IabHalperResponse(receivedParams.jsonObject);

        if (pResponse.bProcess == true)
        {
            User.UserParams pUserParams = GData.Instance.GetParam<User.UserParams>();
            pResponse.updateAboutUserParams(pUserParams);

            if (pResponse.effectGameRecords != null)
            {
                GameRecord.GameRecordsParams pGameRecordParam = GData.Instance.GetParam<GameRecord.GameRecordsParams>();
                pGameRecordParam.replace(pResponse.effectGameRecords);

                if (null != this.m_CurrentPurchaseParams)
                {
                    OblefenSDKTools.MetapsTracePurchase(this.m_CurrentPurchaseParams.pProductID,
                                                         this.m_CurrentPurchaseParams.price,
                                                         this.m_CurrentPurchaseParams.pCurrency);
                }
            }

            ArrayParams<IabHalperUnit> pIabSkuParams = null;
            pIabSkuParams = this.m_ReceivedIABDatas.receivedParams;
            IabHalperUnit pIabUnit = pIabSkuParams.GetAll().Find
            (
                x =>
                {
                    return x.pNumeral == pResponse.pName;
                }
            );

            Debug.Log("onServerResponsePurchase:" + pIabUnit.jsonObject.ToString());

            if (pIabUnit.soldType == "subs")
            {
                ObleFen.Utilities.IabHelper.erasePurchaseWaitFor(pResponse.pName);

                this.CheckIABSkuListBeforeLogin();
            }
            else
            {
                ObleFen.Utilities.IabHelper.tryToConsumePurchase(
                    pResponse.pName, 
                    this.gameObject, 
                    "tryToConsumePurchaseSuccess", 
                    "tryToConsumePurchaseFailed"
                );

                if (null != this.m_CurrentPurchaseParams)
                {
                    OblefenSDKTools.MetapsTracePurchase(this.m_CurrentPurchaseParams.pProductID,
                                                         this.m_CurrentPurchaseParams.price,
                                                         this.m_CurrentPurchaseParams.pCurrency);
                }
            }

            // Cleared so that a later response cannot trace this purchase again.
            this.m_CurrentPurchaseParams = null;
        }
    }

    /// <summary>
    /// Shows message 261 when no detail is passed, or message 257 formatted with the detail, then
    /// loads the town from the message callback. The purchase loop is not resumed from here.
    /// </summary>
    private void tryToConsumePurchaseFailed(string receivedParams)
    {
        Debug.Log("tryToConsumePurchaseFailed" + receivedParams);

        string pResultMessage = string.Empty;
        if (string.IsNullOrEmpty(receivedParams) == true)
        {
            var pTempDatas = SQLString._STRINGDATA_.GetData(261);

            pResultMessage = pTempDatas.pString;
        }
        else
        {
            var pTempDatas = SQLString._STRINGDATA_.GetData(257);

            pResultMessage = string.Format(pTempDatas.pString, receivedParams);
        }

        Message.StatusMessage(this, pResultMessage, onGameStart);

        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
    }

    /// <summary>
    /// A successful consume continues the loop with the next pending purchase.
    /// </summary>
    private void tryToConsumePurchaseSuccess(string receivedParams)
    {
        Debug.Log("tryToConsumePurchaseSuccess" + receivedParams);
        this.CheckIABSkuListBeforeLogin();
    }

    /// <summary>
    /// Common end of the purchase phase: it drops the purchase list, removes the loading frame and
    /// loads MainTown. onCreateStart does the same for MainCreate but leaves the purchase state
    /// untouched.
    /// </summary>
    private void onGameStart()
    {
        this.m_ReceivedIABDatas = null;
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);



        OblefenSDKTools.FiveRocksAddFiveRocksHandlerMonoBehavior();


        GLoader.startBeforeLoadLevel(LevelFlows.MainTown, null);
    }

    private void onCreateStart()
    {
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);


        OblefenSDKTools.FiveRocksAddFiveRocksHandlerMonoBehavior();


        GLoader.startBeforeLoadLevel(LevelFlows.MainCreate, null);
    }

    /// <summary>
    /// Sets the start, announce and cutover buttons together, then applies overrides. The announce
    /// button always ends hidden, and on an INDONESIA server the cutover button is also hidden,
    /// even when bSetActive is true.
    /// </summary>
    public void setObjectActive(bool bSetActive)
    {
        Unity3DTools.SetGameObjectActive(m_CallForStartEvent, bSetActive);
        Unity3DTools.SetGameObjectActive(m_ConnectWebAnnounceButton, bSetActive);
        Unity3DTools.SetGameObjectActive(m_CutoverButton, bSetActive);


        Unity3DTools.SetGameObjectActive(m_ConnectWebAnnounceButton, false);

        if (InternetManager.currentPatchManage.connectType == InternetManager.SERVERTYPE.INDONESIA)
            Unity3DTools.SetGameObjectActive(m_CutoverButton, false);
    }

    /// <summary>
    /// Used after failures to bring the buttons back under the same overrides.
    /// </summary>
    public void recoverActive()
    {
        this.setObjectActive(true);
    }
}
