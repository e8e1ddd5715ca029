/*
 * Runs the purchase screen. startLoading asks the server for the purchasable list and records each
 * entry with IabHelper. It then asks the platform store for products and builds one BuyGoldBtn per
 * entry of the current store type. Pending purchases are then handled one at a time by
 * HandlePurchaseProcess, which posts each receipt to the server and consumes or releases it before
 * taking the next. Platform results arrive through callback methods named by string on this game
 * object. processFinishProcess ends every path, and m_IabHelper being non-null marks a purchase in
 * progress and blocks the store's buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using ObleFen.Common;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Guild;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Purchase;

[AddComponentMenu(null)]
public class IABStore : MonoBehaviour {

    /// <summary>
    /// 是否為訂閱選項
    /// </summary>
    public bool m_bIsForSubs;

    /// <summary>
    /// The backing field starts as inapp, the enum's zero value, so a store shows one-time items
    /// unless subs is set before startLoading.
    /// </summary>
    public IABStore.IABStoreType CurrentIABStoreType {
        get {
            return m_CurrentIABStoreType;
        }
        set {
            m_CurrentIABStoreType = value;
        }
    }
    public UIDraggablePanel m_PurchaseableDrag;
    public UIGrid m_PurchaseableGrid;
    public UIEventListener m_ExitListener;
    public UIEventListener m_LawListener;
    public UILabel m_LawFontLabel;
    public UIEventListener m_InAppPurchaseListener;
    public UILabel m_InAppPurchaseFontLabel;
    public GameObject m_RefreshBtn;
    public UIEventListener m_PurchaseItemListener;
    public UILabel m_PurchaseItemFontLabel;

    public UIEventListener m_NoahButton;

    /// <summary>
    /// Buttons built for the current list; they are destroyed on rebuild and walked again to
    /// re-enable clicks or grey out active subscriptions.
    /// </summary>
    private List<BuyGoldBtn> m_CurrentBuyGoldBtnList = new List<BuyGoldBtn>();
    /// <summary>
    /// Only its null state is read here: it is set when a buy click starts a purchase and cleared
    /// in processFinishProcess, and while set the buy, exit, law and log buttons do nothing.
    /// </summary>
    private IabHelper m_IabHelper;
    /// <summary>
    /// Kept after the list arrives so later steps can filter by store type and look up an entry by
    /// product number.
    /// </summary>
    private IabHalper.IabHalperParams m_ReceivedDataParams;

    [HideInInspector]
    public GLoader.voidListener m_OnCloseOutSideActive;
    [HideInInspector]
    private ArrayParams<IabHalper.IabHalperUnit> m_AblePurchases;
    private IABStore.IABStoreType m_CurrentIABStoreType;
    /// <summary>
    /// True from Awake until the refresh button is pressed; it decides whether an empty queue after
    /// a subscription finishes silently or shows a message.
    /// </summary>
    private bool m_StartCheck;
    /// <summary>
    /// Built from one pending purchase, read for purchase tracking when the server answers, then
    /// reset to null at the end of that response.
    /// </summary>
    private PurchaseParams m_CurrentPurchaseParams;

    /// <summary>
    /// ToString of these members is passed as the store-type filter, and the same words are
    /// compared with soldType elsewhere, so the member names carry meaning.
    /// </summary>
    public enum IABStoreType : byte
    {
        inapp,
        subs
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake() {
        // The Noah button is hidden first and then handed to the SDK helper.
        Unity3DTools.SetGameObjectActive(m_NoahButton, false);
        OblefenSDKTools.NoahSetIABStoreNoahButtonActive(m_NoahButton.gameObject);

        // On the review server type the law button is hidden.
        if (InternetManager.currentPatchManage.connectType == InternetManager.SERVERTYPE.gReview) {
            Unity3DTools.SetGameObjectActive(m_LawListener, false);
        }
        m_StartCheck = true;
    }

    /// <summary>
    /// 開始讀取
    /// </summary>
    public void startLoading() {
        // Shows a waiting message with no continuation while the list loads, then fills the three
        // button captions from the string table.
        Message.processMessage(this, _STRINGDATA_.GetString(259), null);
        m_LawFontLabel.text = _STRINGDATA_.GetString(9055);
        m_InAppPurchaseFontLabel.text = _STRINGDATA_.GetString(277);
        m_PurchaseItemFontLabel.text = _STRINGDATA_.GetString(278);
        SetBtn();
    }
    /// <summary>
    /// 設定按鈕
    /// </summary>
    private void SetBtn() {
        // IabHelper is prepared before any other IabHelper call in this flow.
        IabHelper.instanceIab();

        // Asks for the purchasable list with the session id; a network failure goes to netError.
        RequestFlowManager.postRequest(PURCHASE_DEFINE.PurchasePostDomain.PURCHASEDATAS_REQUEST, ClientParams.pushSID(), onPurchaseDatasReceived, netError);
    }

    /// <summary>
    /// 網絡錯誤
    /// </summary>
    protected void netError() {
        // Shows the error with processFinishProcess as its callback so the buttons get bound, and
        // removes the interlude object.
        Message.StatusMessage(this, _STRINGDATA_.GetString(258), processFinishProcess);
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
    }

    /// <summary>
    /// 接收到購買該單
    /// </summary>
    /// <param name="receivedParams"></param>
    private void onPurchaseDatasReceived(BaseParams receivedParams) {
        m_ReceivedDataParams = new IabHalper.IabHalperParams(receivedParams.jsonObject);
        m_AblePurchases = m_ReceivedDataParams.receivedParams;

        // With no entries there is nothing to sell, so the flow stops here with a status message.
        if (m_AblePurchases.Count <= 0) {
            Message.StatusMessage(this, _STRINGDATA_.GetString(255), processFinishProcess);
            Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
            return;
        }

        //將內容記下來，以防止Consume結束後要拿取內容
        IabHelper.eraseOblefenDeatail();
        foreach (IabHalper.IabHalperUnit iabHalperUnit in m_AblePurchases.GetAll()) {
            IabHelper.pushOblefenDeatail(iabHalperUnit.pNumeral, (int)iabHalperUnit.uId, iabHalperUnit.soldType);
        }

        // The two names must match the methods below, because the platform result is delivered by
        // method name.
        IabHelper.requestProduct(this.gameObject, "requestProductSuccess", "requestProductFailed");
    }

    /// <summary>
    /// 取得產品失敗
    /// </summary>
    /// <param name="receivedParams"></param>
    protected virtual void requestProductFailed(string receivedParams) {
        Message.StatusMessage(this, string.Format(_STRINGDATA_.GetString(254), Enum.GetName(typeof(RuntimePlatform), Application.platform)), processFinishProcess);
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
    }

    /// <summary>
    /// 取得產品成功
    /// </summary>
    /// <param name="receivedParams"></param>
    protected virtual void requestProductSuccess(string receivedParams) {
        // Loads one BuyGoldBtn template under the drag panel; onBuyGoldBtnLoadFinish clones it per
        // entry.
        DownLoadManage.LoadUI(m_PurchaseableDrag, true, TargetLayer.nowLevel, "Store", typeof(BuyGoldBtn).Name, onBuyGoldBtnLoadFinish);
    }

    /// <summary>
    /// 清除目前清單
    /// </summary>
    private void CleanUpCurrentList() {
        foreach (BuyGoldBtn buyGoldBtn in m_CurrentBuyGoldBtnList) {
            Unity3DTools.DestroyGameObject(buyGoldBtn);
        }
        m_CurrentBuyGoldBtnList.Clear();
    }

    /// <summary>
    /// 迴圈：取得可產品後清單轉出
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onBuyGoldBtnLoadFinish(GameObject receivedActive) {
        // The template is hidden so only the clones show, and it is destroyed after the loop.
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        // Clearing first keeps a second load from leaving duplicate buttons.
        CleanUpCurrentList();
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);

        // Only entries whose type matches the current store type get a button.
        List<IabHalper.IabHalperUnit> iabHalperUnitList = m_ReceivedDataParams.GetIabHelperUnitListByIABStoreType(m_CurrentIABStoreType.ToString());

        GameRecordsParams theGameRecord = GData.Instance.GetParam<GameRecordsParams>();

        foreach (IabHalper.IabHalperUnit iabHalperUnit in iabHalperUnitList) {
            BuyGoldBtn theItem = (Instantiate(receivedActive) as GameObject).GetComponent<BuyGoldBtn>();
            theItem.transform.parent = m_PurchaseableGrid.transform;
            theItem.transform.localPosition = Vector3.zero;
            UIDragPanelContents tempContents = theItem.gameObject.AddComponent<UIDragPanelContents>();
            tempContents.draggablePanel = m_PurchaseableDrag;

            m_CurrentBuyGoldBtnList.Add(theItem);
            Unity3DTools.SetGameObjectActive(theItem, true);

            theItem.iabItemData = iabHalperUnit;

            // A subscription whose group is already active is greyed and gets no click handler, so
            // it cannot be bought again.
            if (string.Equals(iabHalperUnit.soldType, "subs")) {
                if (!theGameRecord.isGroupNotActive(iabHalperUnit.uFirstEffect, ClientParams.NOWSERVERUTCTIME)) {
                    theItem.BtnBack.color = new Color(0.3f, 0.3f, 0.3f);
                    continue;
                }
            }
            UIEventListener theListener = UIEventListener.Get(theItem.gameObject);
            theListener.onClick = onBuyButtonClick;
            // The handler is attached but its listener is disabled, so clicks do nothing until
            // processFinishProcess turns every listener back on.
            Unity3DTools.SetMonoBehaviourActive(theListener, false);
        }

        //銷毀樣板
        Unity3DTools.DestroyGameObject(receivedActive);

        // Sorting and repositioning run once, after every child has been added.
        m_PurchaseableGrid.sorted = true;
        m_PurchaseableGrid.repositionNow = true;

        // Purchases left pending are settled before the user may buy; with none pending,
        // HandlePurchaseProcess goes straight to processFinishProcess.
        HandlePurchaseProcess(IabHelper.getNextProcessPurchase());
    }

    /// <summary>
    /// 開始購買某單
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onBuyButtonClick(GameObject receivedActive) {
        // Ignores a click while another purchase is running.
        if (m_IabHelper != null) {
            return;
        }
        BuyGoldBtn theClickBtn = receivedActive.GetComponent<BuyGoldBtn>();
        // Set before the message appears, so a second tap during the wait is ignored by the check
        // above.
        m_IabHelper = new IabHelper(IabActive.tryToStartPurchaseActive);

        // The platform purchase starts only as the message's continuation; its result comes back
        // by name to the two methods below.
        GLoader.voidListener tryToStartPurchaseFlowProcessActive = () => {
            IabHelper.tryToStartPurchaseFlow(theClickBtn.iabItemData.pNumeral, theClickBtn.iabItemData.soldType, this.gameObject, "tryToStartPurchaseFlowSuccess", "tryToStartPurchaseFlowFailed");
        };

        Message.processMessage(this, _STRINGDATA_.GetString(259), tryToStartPurchaseFlowProcessActive);


    }

    /// <summary>
    /// 開始購買流程成功
    /// </summary>
    /// <param name="receivedParams"></param>
    private void tryToStartPurchaseFlowSuccess(string receivedParams) {
        // After a successful start the new purchase sits in the pending queue and is taken from
        // there like any other.
        GLoader.voidListener tryToStartPurchaseFlowSuccessProcessActive = () => {
            HandlePurchaseProcess(IabHelper.getNextProcessPurchase());
        };

        Message.processMessage(this, _STRINGDATA_.GetString(260), tryToStartPurchaseFlowSuccessProcessActive);

    }

    /// <summary>
    /// 開始購買流程失敗
    /// </summary>
    /// <param name="receivedParams"></param>
    private void tryToStartPurchaseFlowFailed(string receivedParams) {
        string tempShowMessage = string.Empty;

        // An empty platform message gets a generic text; otherwise the message is inserted into a
        // formatted one.
        if (string.IsNullOrEmpty(receivedParams)) {
            tempShowMessage = _STRINGDATA_.GetString(256);
        }
        else {
            tempShowMessage = string.Format(_STRINGDATA_.GetString(257), receivedParams);
        }

        Message.StatusMessage(this, tempShowMessage, processFinishProcess);
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
    }

    /// <summary>
    /// 處理目前購買流程
    /// </summary>
    /// <param name="pPurchase"></param>
    private void HandlePurchaseProcess(string pPurchase) {
        // An empty key ends the queue loop: the message is removed and the buttons are bound.
        if (string.IsNullOrEmpty(pPurchase)) {
            Message.destroyCurrent();
            processFinishProcess();
            return;
        }

        //如果目前還沒有Message則需要有一個Message
        if (Message.currentExist == null) {
            Message.processMessage(this, _STRINGDATA_.GetString(259), null);
        }
        Debug.Log("HandlePurchaseProcess Send To:" + PURCHASE_DEFINE.PurchasePostDomain.PURCHASE_REQUEST);

        // Product details, the receipt and its signature are fetched for the same queue key and
        // posted together.
        string receivedProductDetail = IabHelper.getProductDetail(pPurchase);
        string receivedOrigin = IabHelper.getProcessPurchase(pPurchase);
        string receivedSignature = IabHelper.getProcessPurchaseSignature(pPurchase);


        // money param
        m_CurrentPurchaseParams = new PurchaseParams(receivedOrigin, receivedSignature, receivedProductDetail);

        Dictionary<string, string> thePostParams = m_CurrentPurchaseParams.postParams();

        // The server's answer comes to onServerResponsePurchase; a network failure goes to
        // netError.
        RequestFlowManager.postRequest(PURCHASE_DEFINE.PurchasePostDomain.PURCHASE_REQUEST, ClientParams.pushSID(thePostParams), onServerResponsePurchase, netError);

    }

    /// <summary>
    /// 伺服器接收到購買資訊
    /// </summary>
    /// <param name="receivedParams"></param>
    private void onServerResponsePurchase(BaseParams receivedParams) {
        IabHalper.IabHalperResponse theParams = new IabHalper.IabHalperResponse(receivedParams.jsonObject);

        // When the server does not process this purchase, it is neither consumed nor released
        // here, and the next one is taken.
        if (!theParams.bProcess) {
            HandlePurchaseProcess(IabHelper.getNextProcessPurchase());
            return;
        }

        UserParams theUser = GData.Instance.GetParam<UserParams>();
        theParams.updateAboutUserParams(theUser);

        //如果有回傳GameRecord表示購買成功
        if(theParams.effectGameRecords != null){
            GameRecordsParams theGameRecord = GData.Instance.GetParam<GameRecordsParams>();
            theGameRecord.replace(theParams.effectGameRecords);

            //刷新按鈕顯示
            foreach (BuyGoldBtn item in m_CurrentBuyGoldBtnList) {
                if (!string.Equals(item.iabItemData.soldType, "subs"))
                    continue;

                if (theGameRecord.isGroupNotActive(item.iabItemData.uFirstEffect, ClientParams.NOWSERVERUTCTIME))
                    continue;

                UIEventListener.Get(item.gameObject).onClick = null;
                item.BtnBack.color = new Color(0.3f, 0.3f, 0.3f);
            }

            if (m_CurrentPurchaseParams != null) {
                OblefenSDKTools.MetapsTracePurchase(m_CurrentPurchaseParams.pProductID, m_CurrentPurchaseParams.price, m_CurrentPurchaseParams.pCurrency);
            }
        }   //theParams.effectGameRecords != null

        // The sold type of the entry found by product name decides between consuming and only
        // releasing the purchase.
        IabHalper.IabHalperUnit tempIabHalper = m_ReceivedDataParams.receivedParams.Find(x=>x.pNumeral == theParams.pName);

        // One-time purchases are consumed, and the consume callbacks continue the queue;
        // subscriptions are only removed from the wait list.
        if (!string.Equals(tempIabHalper.soldType, "subs")) {
            IabHelper.tryToConsumePurchase(theParams.pName, this.gameObject, "tryToConsumePurchaseSuccess", "tryToConsumePurchaseFailed");

            if (m_CurrentPurchaseParams != null) {
                OblefenSDKTools.MetapsTracePurchase(m_CurrentPurchaseParams.pProductID, m_CurrentPurchaseParams.price, m_CurrentPurchaseParams.pCurrency);
            }
        } else {
            IabHelper.erasePurchaseWaitFor(theParams.pName);

            //購買&檢查下一個
            string theNextPurchaseItem = IabHelper.getNextProcessPurchase();

            // In this branch the sold type is "subs", so with an empty queue the success message
            // shows whenever game records came back.
            if (string.IsNullOrEmpty(theNextPurchaseItem) &&
                ((theParams.effectGameRecords != null && string.Equals(tempIabHalper.soldType, "subs")) ||
                (theParams.effectGameRecords == null && string.Equals(tempIabHalper.soldType, "inapp")))) {   //訂閱有 || 內購卻沒有
                Message.StatusMessage(this, _STRINGDATA_.GetString(262), processFinishProcess);
            } else {
                // With an empty queue, the refresh path shows message 265, while the first check
                // on opening finishes without a message; otherwise the next purchase is handled.
                if (string.IsNullOrEmpty(theNextPurchaseItem) && !m_StartCheck){ //沒有東西 && 不是一開始的檢查
                    Message.StatusMessage(this, _STRINGDATA_.GetString(265), processFinishProcess);                
                }
                else if (string.IsNullOrEmpty(theNextPurchaseItem) && m_StartCheck) {   //沒有東西 && 是一開始的檢查
                    processFinishProcess();
                    Message.destroyCurrent();
                }
                else if(!string.IsNullOrEmpty(theNextPurchaseItem)){
                    HandlePurchaseProcess(theNextPurchaseItem);
                }
            }
        }

        // Cleared so the next response cannot track this purchase again.
        m_CurrentPurchaseParams = null;
    }

    /// <summary>
    /// 消除購買無法處理該次成功
    /// </summary>
    /// <param name="receivedParams"></param>
    protected virtual void tryToConsumePurchaseFailed(string receivedParams) {
        // A failed consume stops the queue and shows either a generic or a formatted message.
        Debug.Log("tryToConsumePurchaseFailed" + receivedParams);
        string tempShowMessage = string.Empty;

        if (string.IsNullOrEmpty(receivedParams)) {
            tempShowMessage = _STRINGDATA_.GetString(261);
        }
        else {
            tempShowMessage = string.Format(_STRINGDATA_.GetString(257), receivedParams);
        }
        Message.StatusMessage(this, tempShowMessage, processFinishProcess);
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
    }

    /// <summary>
    /// 消除購買無法處理該次成功
    /// </summary>
    /// <param name="receivedParams"></param>
    protected virtual void tryToConsumePurchaseSuccess(string receivedParams) {

        Debug.Log("tryToConsumePurchaseSuccess" + receivedParams);
        // After a consume the queue continues; once it is empty the success message closes the
        // flow.
        string theNextPurchaseItem = IabHelper.getNextProcessPurchase();

        if (!string.IsNullOrEmpty(theNextPurchaseItem)) {
            HandlePurchaseProcess(theNextPurchaseItem);
        }
        else {
            Message.StatusMessage(this, _STRINGDATA_.GetString(262), processFinishProcess);
        }
    }

    /// <summary>
    /// 處理離開商店的後續動作
    /// </summary>
    public void processFinishProcess() {
        // Every path ends here, and it binds all store buttons, so they stay inactive until the
        // first pass through the pending queue is done.
        Debug.Log("ProcessFinishProcess");
        //讓所有監聽者看到進度條時才可以按下按鈕
        foreach (BuyGoldBtn item in m_CurrentBuyGoldBtnList) {
            Unity3DTools.SetMonoBehaviourActive(UIEventListener.Get(item.gameObject), true);
        }

        //解除Helper
        m_IabHelper = null;

        //讓離開可以生效
        m_ExitListener.onClick = onExitButtonClick;
        UIEventListener.Get(m_RefreshBtn).onClick = OnRefreshBtnClick;

        // The law, purchase-log and item-log buttons share one guard: nothing happens during a
        // purchase or before the list has arrived.
        m_LawListener.onClick = (receivedActive)=>{
            if (m_IabHelper != null || m_AblePurchases == null) {
                return;
            }
            
            Message.processMessage(this, _STRINGDATA_.GetString(259), onProcessLaw);
        };

        m_InAppPurchaseListener.onClick = (receivedActive)=>{
            if (m_IabHelper != null || m_AblePurchases == null) {
                return;
            }
            Message.processMessage(this, _STRINGDATA_.GetString(259), onProcessInAppPurchase);
        };

        m_PurchaseItemListener.onClick = (receivedActive) => {
            if (m_IabHelper != null || m_AblePurchases == null) {
                return;
            }
            Message.processMessage(this, _STRINGDATA_.GetString(259), onProcessPurchaseItem);
        };

        OblefenSDKTools.SetNoahIABStoreNoahBtnFunction(m_NoahButton, onNoahButtonClick);

    }

    /// <summary>
    /// 清除監聽者功能
    /// </summary>
    private void clickClearActive(){
        Debug.Log("Clean up listener");
        m_ExitListener.onClick = null;
        m_LawListener.onClick = null;
        m_InAppPurchaseListener.onClick = null;
        m_PurchaseItemListener.onClick = null;
        m_NoahButton.onClick = null;
        UIEventListener.Get(m_RefreshBtn).onClick = null;
    }

    /// <summary>
    /// 按下Noah商店
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onNoahButtonClick(GameObject receivedActive) {
        ClientParams tempClientParams = GData.Instance.GetParam<ClientParams>();
        // The serial is "1", "GAME" and the user's nId joined, so nId 42 gives "1GAME42".
        string tempSerial = string.Format("{0}{1}{2}", "1", "GAME", tempClientParams.user.nId.ToString());
        OblefenSDKTools.NoahOffer(tempSerial);
    }

    /// <summary>
    /// 按下離開按鈕
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onExitButtonClick(GameObject receivedActive) {
        // Exit is refused during a purchase or before the list has arrived.
        if (m_IabHelper != null || m_AblePurchases == null) {
            return;
        }

        clickClearActive();
        Unity3DTools.DestroyGameObject(this);
    }

    /// <summary>
    /// 按下刷新購買檢查按鈕
    /// </summary>
    /// <param name="receivedActive"></param>
    private void OnRefreshBtnClick(GameObject receivedActive){
        // Marks later queue runs as user-started, so an empty queue after a subscription shows
        // message 265.
        m_StartCheck = false;

        clickClearActive();
        
        Debug.Log("Refresh Purchase by click");
        // Success and failure both continue with the pending queue, which ends in
        // processFinishProcess and binds the listeners cleared above again.
        IabHelper.refreshAllInventory(this.gameObject, "OnRefreshPurchaseSuccess", "OnRefreshPurchaseFailed");
    }

    /// <summary>
    /// 刷新成功
    /// </summary>
    /// <param name="pReceivedMessage"></param>
    private void OnRefreshPurchaseSuccess(string pReceivedMessage){
        Debug.Log("Refresh Purchase Success");
        HandlePurchaseProcess(IabHelper.getNextProcessPurchase());
    }

    /// <summary>
    /// 刷新失敗
    /// </summary>
    /// <param name="pReceivedMessage"></param>
    private void OnRefreshPurchaseFailed(string pReceivedMessage) {
        Debug.Log("Refresh Purchase Failed");
        HandlePurchaseProcess(IabHelper.getNextProcessPurchase());
    }

    /// <summary>
    /// 讀取
    /// </summary>
    private void onProcessLaw() {
        // Binds the buttons again before leaving, since the message that called this may have
        // followed a cleared state.
        processFinishProcess();
        DownLoadManage.LoadUI(this, TargetLayer.nowLevel, "Store", typeof(LawScrollView).Name, onLawScrollViewFinish);
    }

    /// <summary>
    /// 讀取
    /// </summary>
    private void onLawScrollViewFinish(GameObject receivedActive) {
        // The child view gets a reference to this store, and the store is hidden while the child
        // is shown.
        LawScrollView temp = receivedActive.GetComponent<LawScrollView>();
        temp.currentIABStore = this;
        
        Unity3DTools.SetGameObjectActive(this, false);        
    }

    /// <summary>
    /// 讀取
    /// </summary>
    private void onProcessInAppPurchase() {
        DownLoadManage.LoadUI(this, TargetLayer.nowLevel, "Store", typeof(PurchasedLog).Name, onPurchasedLogLoadFinish);
    }

    /// <summary>
    /// 讀取
    /// </summary>
    private void onPurchasedLogLoadFinish(GameObject receivedActive) {
        PurchasedLog temp = receivedActive.GetComponent<PurchasedLog>();
        temp.currentIABStore = this;

        Unity3DTools.SetGameObjectActive(this, false);
    }

    /// <summary>
    /// 讀取
    /// </summary>
    private void onProcessPurchaseItem() {
        DownLoadManage.LoadUI(this, TargetLayer.nowLevel, "Store", typeof(ItemPurchasedLog).Name, onItemPurchasedLogLoadFinish);
    }

    /// <summary>
    /// 讀取
    /// </summary>
    private void onItemPurchasedLogLoadFinish(GameObject receivedActive) {
        ItemPurchasedLog temp = receivedActive.GetComponent<ItemPurchasedLog>();
        temp.currentIABStore = this;

        Unity3DTools.SetGameObjectActive(this, false);
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy() {
        // Notifies the opener that the store closed, then removes any interlude object still
        // showing.
        if (m_OnCloseOutSideActive != null) {
            m_OnCloseOutSideActive();
        }

        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
    }
}
