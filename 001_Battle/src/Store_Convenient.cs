/*
 * Lists the convenience-store items and carries out their purchase. Start runs Init and, if the
 * PROP_CITYSHOP_PACKAGE store is open, sets the titles and shows the loading window.
 * LoadStoreItemBtn clears the old buttons and loads one ConvenientItemBtn template, which
 * loadItemBtn clones for each on-sale store row and attaches that row's discounts to. A click
 * checks the purchase rules and then either opens SelectConvenientMerc for commission items or
 * shows a confirm dialog priced by the first usable discount; confirming posts itemstorebuy_.php.
 * The server reply updates game records, mercenaries, user and town data, then rebinds the
 * StoreWND labels. m_CurrentSelect holds the clicked row until onFinish restores the grid and exit
 * button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameData;

[AddComponentMenu(null)]
public class Store_Convenient : StoreBase 
{
    [HideInInspector]
    static Store_Convenient g_Self = null;
    /// <summary>
    /// For this book easy to reference, need to know which is the object,
    /// use the way of the singleton design pattern.
    /// </summary>
    public static Store_Convenient self
    {
        get { return g_Self; }
    }

    void Awake()
    {
        Unity3DTools.DestroyGameObject(g_Self);
        // Like StoreWND, the newest instance takes the static slot after the previous one's object
        // is destroyed.
        g_Self = this;
    }

    void Start()
    {
        Init();
        // When the store type is closed, the component stops after Init and no titles or loading
        // window are shown.
        if (CheckStoreOpen(ObleFen.Utilities.Common.StoreType.PROP_CITYSHOP_PACKAGE) == false)
            return;

        SetTitleLabel();
        OpenLoadWnd();
    }

    private void SetTitleLabel()
    {
        SetTitleLabel(ObleFen.GameData.SQLString._STRINGDATA_.GetString(13007),
                ObleFen.GameData.SQLString._STRINGDATA_.GetString(13008),
                ObleFen.GameData.SQLString._STRINGDATA_.GetString(13010));
    }
    
    protected override void LoadStoreItemBtn()
    {
        base.LoadStoreItemBtn();
        // Stops this component's running coroutines and destroys the earlier buttons before the
        // template is loaded again, so a reload does not stack duplicate buttons.
        StopAllCoroutines();
        CleanUpList();
        DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.TOP_LAYER, "Store", typeof(ConvenientItemBtn).Name, loadItemBtn);
    }

    /// <summary>
    /// Holds every cloned button so CleanUpList can destroy them and onFinish can reset their late
    /// updates.
    /// </summary>
    List<ConvenientItemBtn> m_ConvenienceItemList = new List<ConvenientItemBtn>();

    void CleanUpList()
    {
        foreach (ConvenientItemBtn recordBtn in m_ConvenienceItemList)
        {
            Unity3DTools.DestroyGameObject(recordBtn);
        }
        m_ConvenienceItemList.Clear();
    }

    private void loadItemBtn(GameObject receivedGameObject)
    {
        // Nothing is built until a purchaseable response is present.
        if (this.CurrentPurchaseableResponse == null)
            return;

        // The template is hidden, each clone is activated on its own, and the template is
        // destroyed once the loop ends.
        Unity3DTools.SetGameObjectActive(receivedGameObject, false);

        ArrayParams<PurchaseableDiscount> tDiscountParams = CurrentPurchaseableResponse.allDiscountParams;
        // A null discount collection is treated as an empty list, so the lookups below still run.
        List<PurchaseableDiscount> tDiscountList = (tDiscountParams == null) ? new List<PurchaseableDiscount>() : tDiscountParams.GetAll();

        //parse the _STOREDATA_ list.
        //取得所有Storedata資料
        foreach (SQLStore._STOREDATA_ recordStoreData in SQLStore._STOREDATA_.GetDataList())
        {
            // Skips rows that are not on sale, and skips world-map items while the world map is
            // not allowed.
            if (recordStoreData.bOnSale == false)
                continue;

            // 如果這東西是世界地圖限定, 而現在無法使用世界地圖.
            if (!RequestFlowManager.bAllowedOpenWorldMap && recordStoreData.IsWorldMapUse == true)
                continue;

            // 把 itemstorebutton 複製出來，並放置在面板裡。
            GameObject tGameObject = Instantiate(receivedGameObject) as GameObject;
            tGameObject.transform.parent = m_Grid.transform;
            tGameObject.transform.localPosition = Vector3.zero;
            UIDragPanelContents tContent = tGameObject.AddComponent<UIDragPanelContents>();
            // Linking the clone to m_Drag lets dragging on the button scroll the panel.
            tContent.draggablePanel = m_Drag;

            UIEventListener tButtonListener = UIEventListener.Get(tGameObject);
            tButtonListener.onClick = onButtonClick;

            //load整個StoreItemBtn
            
            Unity3DTools.SetGameObjectActive(tGameObject, true);
            //設定整個StoreItemBtnClass
            ConvenientItemBtn tConvenientItemBtn = tGameObject.GetComponent<ConvenientItemBtn>();

            if (recordStoreData != null)
            {
                tConvenientItemBtn.storeData = recordStoreData;
                // Stores the discounts that match this row's uId under PROP_CITYSHOP_PACKAGE,
                // taken from the response loaded at build time.
                tConvenientItemBtn.purchaseableDiscount = PurchaseableResponse.findTargetDiscount(tDiscountList, ObleFen.Utilities.Common.StoreType.PROP_CITYSHOP_PACKAGE, recordStoreData.uId);
                tConvenientItemBtn.SetUpStoreItemSpriteLatest(recordStoreData.pProductTag, recordStoreData.uId);
                // Sets this while building; onFinish later calls SetNeedLateUpdate on every button
                // in the list.
                tConvenientItemBtn.NeedSelfLateUpdate = true;
            }

            m_ConvenienceItemList.Add(tConvenientItemBtn);
        }

        CleanUpLoadWnd();
        // Once all clones are parented, the loading window is closed and the grid lays them out.
        m_Grid.Reposition();

        Unity3DTools.DestroyGameObject(receivedGameObject);
    }

    SQLStore._STOREDATA_ m_CurrentSelect;

    private void onButtonClick(GameObject receivedActive)
    {
         //讀取並設定StoreItemBtn全部檔案
        ConvenientItemBtn tConvenientItemBtn = receivedActive.GetComponent<ConvenientItemBtn>();
        m_CurrentSelect = tConvenientItemBtn.storeData;

        // The server's UTC time is used both for the purchase check and for each discount's time
        // window.
        DateTime tTouchTime = ClientParams.NOWSERVERUTCTIME;
        GameRecordsParams tGameRecordParam = GData.Instance.GetParam<GameRecordsParams>();

        // 傳送這個商品是可以購買的.
        if (!SQLStore._STOREDATA_.purchaseCheck(m_CurrentSelect, tGameRecordParam,tTouchTime))
        {
            // A failed check goes straight to onFinish, which clears the selection and re-shows
            // the grid.
            onFinish();
            return;
        }

        m_Drag.StopAllCoroutines();

        switch (m_CurrentSelect.Type)
        {
            case SQLStore.EFFECTTYPE.COMMISION:
                
                // Commission items open the mercenary selection window. loadSelectWnd sets it up,
                // and onFinish is passed as the second callback.
                DownLoadManage.LoadUI(m_Drag, ObleFen.GameManager.GLoader.TargetLayer.UIPANEL_LAYER, "Store", typeof(SelectConvenientMerc).Name, loadSelectWnd, onFinish);
                break;

            case SQLStore.EFFECTTYPE.LOCATION:
            case SQLStore.EFFECTTYPE.CHALLENGE:
            case SQLStore.EFFECTTYPE.ZENY:
            case SQLStore.EFFECTTYPE.UP:
            case SQLStore.EFFECTTYPE.FREE:
            case SQLStore.EFFECTTYPE.REDUCE:
            case SQLStore.EFFECTTYPE.ENERGY:
                // Re-reads the current PurchaseableResponse at click time rather than using the
                // discounts stored on the button.
                PurchaseableResponse tPurchaseableResponse = GData.Instance.GetParam<PurchaseableResponse>();
                ArrayParams<PurchaseableDiscount> tDiscountParams = tPurchaseableResponse.allDiscountParams;
                List<PurchaseableDiscount> tDiscountList = (tDiscountParams == null) ? new List<PurchaseableDiscount>() : tDiscountParams.GetAll();
                List<PurchaseableDiscount> tMatchStoreItemList = PurchaseableResponse.findTargetDiscount(tDiscountList, ObleFen.Utilities.Common.StoreType.PROP_CITYSHOP_PACKAGE, m_CurrentSelect.uId);

                PurchaseableDiscount tMatchDiscount = null;

                //確認Discount不會過期
                foreach (PurchaseableDiscount tDiscount in tMatchStoreItemList)
                {
                    if (tMatchDiscount != null)
                        break;

                    if (tDiscount.startTime <= tTouchTime && tDiscount.endTime >= tTouchTime)
                    {
                        GameRecordUnit tRecordDaily = tGameRecordParam.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.COMMEND_COMSUME_GOLD_SHOP_ID, tDiscount.rowID);
                        if (tDiscount.isDaily && GameRecordUnit.isDailyUsed(tTouchTime, tRecordDaily))
                            continue;

                        tMatchDiscount = tDiscount;
                    }
                }

                // The charged price is nPrice reduced by the chosen discount, or plain nPrice when
                // none applies. With a discount, its description follows the sell text in
                // parentheses.
                int tDiscountPrice = (tMatchDiscount != null) ? PurchaseableDiscount.GetDiscountPrice(m_CurrentSelect.nPrice, tMatchDiscount) : m_CurrentSelect.nPrice;
                string tDescription = (tMatchDiscount == null) ? m_CurrentSelect.sellInfo(tDiscountPrice) : string.Format("{0}( {1} )", m_CurrentSelect.sellInfo(tDiscountPrice), PurchaseableDiscount.GetDiscountDescription(tMatchDiscount));

                Message.ChooseMessage(m_Drag, tDescription, delegate()
                {
                    // Confirming sends the purchase with exparam 0. Declining runs onFinish.
                    onConfirmToBuy(m_CurrentSelect.uId, 0);
                }, onFinish);
                break;
            case SQLStore.EFFECTTYPE.GOLD:
            case SQLStore.EFFECTTYPE.AUTOBUY_GOLD:
            // The same discount selection as above, but confirming uses the request variant that
            // gives no failure callback.
            case SQLStore.EFFECTTYPE.GOLD_TO_DIAMOND:
            case SQLStore.EFFECTTYPE.CURRENCY:
                PurchaseableResponse tPurchaseableResponse2 = GData.Instance.GetParam<PurchaseableResponse>();
                ArrayParams<PurchaseableDiscount> tDiscountParams2 = tPurchaseableResponse2.allDiscountParams;
                List<PurchaseableDiscount> tDiscountList2 = (tDiscountParams2 == null) ? new List<PurchaseableDiscount>() : tDiscountParams2.GetAll();
                List<PurchaseableDiscount> tMatchStoreItemList2 = PurchaseableResponse.findTargetDiscount(tDiscountList2, ObleFen.Utilities.Common.StoreType.PROP_CITYSHOP_PACKAGE, m_CurrentSelect.uId);

                PurchaseableDiscount tMatchDiscount2 = null;

                //確認Discount不會過期
                foreach (PurchaseableDiscount tDiscount in tMatchStoreItemList2)
                {
                    if (tMatchDiscount2 != null)
                        break;

                    if (tDiscount.startTime <= tTouchTime && tDiscount.endTime >= tTouchTime)
                    {
                        GameRecordUnit tRecordDaily2 = tGameRecordParam.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.COMMEND_COMSUME_GOLD_SHOP_ID, tDiscount.rowID);
                        if (tDiscount.isDaily && GameRecordUnit.isDailyUsed(tTouchTime, tRecordDaily2))
                            continue;

                        tMatchDiscount2 = tDiscount;
                    }
                }

                int tDiscountPrice2 = (tMatchDiscount2 != null) ? PurchaseableDiscount.GetDiscountPrice(m_CurrentSelect.nPrice, tMatchDiscount2) : m_CurrentSelect.nPrice;
                string tDescription2 = (tMatchDiscount2 == null) ? m_CurrentSelect.sellInfo(tDiscountPrice2) : string.Format("{0}( {1} )", m_CurrentSelect.sellInfo(tDiscountPrice2), PurchaseableDiscount.GetDiscountDescription(tMatchDiscount2));

                Message.ChooseMessage(m_Drag, tDescription2, () =>
                {
                    onConfirmToBuyWithNullFinish(m_CurrentSelect.uId, 0);
                }, onFinish);
                break;
            default:
                break;
        }
        // Runs for every type that passes the check, including the default branch, and hides the
        // grid and exit button while a dialog or the selection window is open.
        Unity3DTools.SetGameObjectActive(this.m_Grid, false);
        Unity3DTools.SetGameObjectActive(StoreWND.self.EixtButton, false);
    }

    private void loadSelectWnd(GameObject receivedActive)
    {
        SelectConvenientMerc tMercSelect = receivedActive.GetComponent<SelectConvenientMerc>();
        // The negative z places the selection window in front of the list.
        tMercSelect.transform.localPosition = new Vector3(0, 0, -50);
        tMercSelect.storeSelect = m_CurrentSelect;
        tMercSelect.targetObject = this.gameObject;
        // The window is told to call back by method name, so renaming onFinish would break its
        // return path.
        tMercSelect.targetMethod = "onFinish";
        // Closes whatever message is currently shown before the selection window is used.
        Message.destroyCurrent();
    }

    #region request data
    private void onConfirmToBuy(uint uItemId, uint uExParam)
    {
        // The request carries the session data from pushSID plus the store row id and the extra
        // parameter. onFinish is the failure callback.
        Dictionary<string, string> tParamJsonFormat = ClientParams.pushSID();
        tParamJsonFormat.Add("itemstoreid", uItemId.ToString());
        tParamJsonFormat.Add("exparam", uExParam.ToString());
        RequestFlowManager.postRequest("itemstorebuy_.php",
                                       tParamJsonFormat,
                                       onConnectedToServerFinish,
                                       onFinish);
    }

    private void onConfirmToBuyWithNullFinish(uint uItemId, uint uExParam)
    {
        Dictionary<string, string> tParamJsonFormat = ClientParams.pushSID();
        tParamJsonFormat.Add("itemstoreid", uItemId.ToString());
        tParamJsonFormat.Add("exparam", uExParam.ToString());
        // No failure callback is given here, unlike onConfirmToBuy.
        RequestFlowManager.postRequest("itemstorebuy_.php",
                                       tParamJsonFormat,
                                       onConnectedToServerFinish);
    }

    private void onConnectedToServerFinish(BaseParams receivedParams)
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.Sound23, gameObject);

        //1. 取得所有server傳來的資料.
        ObleFen.GameManager.Purchase.StorePurcahseResponse purcahseResponse = new ObleFen.GameManager.Purchase.StorePurcahseResponse(receivedParams.jsonObject);

        // 取得傭兵牌GameRecord
        GameRecordsParams tGameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        tGameRecordsParams.replace(purcahseResponse.effectGameRecords);

        // 取得傭兵狀態
        MercenariesParams tMercenariesParams = GData.Instance.GetParam<MercenariesParams>();
        tMercenariesParams.replace(purcahseResponse.effectMercenaries);

        // 取得玩家金錢,經驗值,血值等等
        UserParams tUserParams = GData.Instance.GetParam<UserParams>();
        purcahseResponse.updateAboutUserParams(tUserParams);

        // 取得city地點等等狀態
        TownParams tBornCity = GData.Instance.GetParam<TownParams>();
        purcahseResponse.updateAboutTownParams(tBornCity.GetDefaultTown());

        // Rebinds the StoreWND labels so the updated user values are shown.
        StoreWND.resetCallBack();
        // Shows a status message and runs onFinish after it.
        Message.StatusMessage(this, ObleFen.GameData.SQLString._STRINGDATA_.GetString(262), onFinish);
    }

    #endregion

    public void onFinish()
    {
        // Clears the selection, re-shows the grid and exit button, and tells each listed button to
        // run its late update again.
        m_CurrentSelect = null;
        Unity3DTools.SetGameObjectActive(this.m_Grid, true);
        Unity3DTools.SetGameObjectActive(StoreWND.self.EixtButton, true);
        foreach (ConvenientItemBtn recordBtn in m_ConvenienceItemList)
        {
            recordBtn.SetNeedLateUpdate();
        }
    }
}
