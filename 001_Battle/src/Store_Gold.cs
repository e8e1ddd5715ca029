/*
 * Builds the gold store. A button template is loaded and cloned for each on-sale gold store entry,
 * and any entry missing its button component or data aborts the build with an error. A click
 * checks the mailbox gate and package and normal-post capacity. It then picks a discount that is
 * in its window and has a used-purchase record (rejecting daily ones already used today), checks
 * the player's POINTS against the resulting price, and shows a confirmation. Confirming posts a
 * gold store purchase; the reply may replace the whole item list, refreshes user and post data,
 * and resets the store window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Purchase;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameData;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ObleFen.GameManager.User;

//*-*-*-*-*-*-*-Store_Gold*-*-*-*-*-*-**-
public class Store_Gold : StoreBase 
{
    #region Monobehavior

    /// <summary>
    /// Setup runs in this order: initialise, stop if the gold store is closed, then set the title
    /// and open the loading window.
    /// </summary>
    void Start()
    {
        Init ();

        if (!CheckStoreOpen (StoreType.GoldStore))
            return;

        SetTitleLabel(SQLString._STRINGDATA_.GetString(13007), SQLString._STRINGDATA_.GetString(13008), SQLString._STRINGDATA_.GetString(13010));
        
        OpenLoadWnd ();
    }

    protected override void LoadStoreItemBtn()
    {
        base.LoadStoreItemBtn ();

        // The loaded GoldStoreItemBtn object becomes the template cloned in loadBtn.
        DownLoadManage.LoadUI (this, GLoader.TargetLayer.Common3, "Store", typeof(GoldStoreItemBtn).Name, loadBtn, null);
    }

    #endregion

    #region Method

    void loadBtn(GameObject receivedActive)
    {
        // No purchase response means no catalogue, so nothing is built.
        if(CurrentPurchaseableResponse == null)
            return;

        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(receivedActive, false);

        ArrayParams<PurchaseableDiscount> discountParams = CurrentPurchaseableResponse.allDiscountParams;
        ArrayParams<GoldStoreItemUnit> goldStoreItemParams = CurrentPurchaseableResponse.goldStoreItemUnitList;

        List<PurchaseableDiscount> discountList =  (discountParams == null) ? new List<PurchaseableDiscount>() : discountParams.GetAll();
        // Missing discount or catalogue sets become empty lists. An empty catalogue produces no
        // buttons, but the loading window and template are still removed.
        List<GoldStoreItemUnit> goldStoreItemList = (goldStoreItemParams == null) ? new List<GoldStoreItemUnit>() : goldStoreItemParams.GetAll();

        foreach (var goldStoreItemUnit in goldStoreItemList)
        {
            // Entries not on sale get no button.
            if (!goldStoreItemUnit.bOnSale)
            {
                continue;
            }
                
            GoldStoreItemBtn goldStoreItemBtn = ((GameObject)UnityEngine.Object.Instantiate(receivedActive)).GetComponent<GoldStoreItemBtn>();
            // One broken entry stops the whole build: the clone and loading window are destroyed
            // and an error is shown. Buttons already made stay in the grid, and the template is
            // not destroyed.
            if (goldStoreItemBtn == null || goldStoreItemUnit.GoldStoreData == null || goldStoreItemUnit.itemData == null)
            {
                ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(goldStoreItemBtn);
                ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(LoadWnd);
                Message.ErrorMessage(this, SQLString._STRINGDATA_.GetString(17015), null);
                return;
            }

            goldStoreItemBtn.transform.parent = m_Grid.transform;
            goldStoreItemBtn.transform.localPosition = Vector3.zero;
            UIDragPanelContents drag = goldStoreItemBtn.gameObject.AddComponent<UIDragPanelContents>();
            drag.draggablePanel = m_Drag;
            ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(goldStoreItemBtn, true);

            // Discounts are matched by the gold store ID, not the item ID.
            goldStoreItemBtn.purchaseableDiscount = PurchaseableResponse.findTargetDiscount(discountList, StoreType.GoldStore, goldStoreItemUnit.GoldStoreData.uID);
            // uSort is passed where the equipment store passes the item uId.
            goldStoreItemBtn.SetUpStoreItemSpriteLatest(goldStoreItemUnit.GoldStoreData.pProductTag, goldStoreItemUnit.uSort);
            goldStoreItemBtn.Initialize(goldStoreItemUnit);

            // UIEventListener.Get adds a listener when the clone has none, so the click handler is
            // attached either way.
            UIEventListener.Get(goldStoreItemBtn.gameObject).onClick = OnStoreItemBtnClick;
        }

        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(LoadWnd);
        // Flags the grid to lay out its children on its next update rather than at once.
        m_Grid.repositionNow = true;

        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(receivedActive);
    }

    //-*-*-*-*-*-*-*Button Event*-*-*-*-*-*-*-*-

    void OnStoreItemBtnClick(GameObject receivedActive)
    {
        // When mailbox items must be collected first, no purchase starts. The message callback
        // marks the post button, loads the post screen and hides the main frame.
        if (StoreItemBase.CheckIfNeedGoToPostForItem ()) {
            Message.StatusMessage (this, string.Format(SQLString._STRINGDATA_.GetString(17011), SQLString._STRINGDATA_.GetString(17009), 0), () => {
                MainControll_MenuUnit.onButtonClickCheckForNew( MenuButton.MainPost );
                GLoader.startBeforeLoadLevel(MenuButton.MainPost.ToString(), null);
                MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
            });
            return;
        }

        GoldStoreItemBtn target = receivedActive.GetComponent<GoldStoreItemBtn>();
        // Ignores clicks on objects without a loaded gold store entry.
        if (target == null || target.CurrentGoldStoreItemUnit == null)
            return;

        // 取得物品格和郵箱格數
        var gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();

        var postParams = GData.Instance.GetParam<PostParams> ();
        // A missing post data set or post list is treated as an empty list of normal posts.
        var nowPostList = postParams != null && postParams.allPosts != null ? postParams.allPosts.GetPostWithPostExistType (POSTTYPE.NORMAL) : new List<PostUnit> ();

        // 計算商品格
        AllItemsParams itemsParams = GData.Instance.GetParam<AllItemsParams>();

        // 物品格和郵箱都滿的話
        if (itemsParams.Count >= gameRecordsParams.maxItemPackageSlot
            && nowPostList.Count >= postParams.uMaxNormalCount)
        {
            // Both the package and the normal post box are full. For example, 50 of 50 slots with
            // 20 of 20 posts stops here.
            Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(6012));
            return;
        }

        // 取得目前金幣購買商品適用的折扣
        PurchaseableResponse purchaseableResponse = GData.Instance.GetParam<PurchaseableResponse>();
        List<PurchaseableDiscount> discountList = (purchaseableResponse != null && purchaseableResponse.allDiscountParams != null) ? purchaseableResponse.allDiscountParams.GetAll () : new List<PurchaseableDiscount> ();
        // Narrows all discounts to those for this gold store ID.
        discountList = PurchaseableResponse.findTargetDiscount(discountList, StoreType.GoldStore, target.CurrentGoldStoreItemUnit.GoldStoreData.uID);

        DateTime nowServerTime = ClientParams.NOWSERVERUTCTIME;

        // Find returns the first discount that is inside its server-time window and has a
        // used-purchase record for its row ID. A daily one already used today is skipped, and a
        // discount with no record is never chosen.
        PurchaseableDiscount currentDiscount = discountList.Find((x) => { 
            if(x.startTime <= nowServerTime && x.endTime >= nowServerTime){

                // Records
                GameRecordUnit usedRecord = gameRecordsParams.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.USEDPRUCHASEIDS, x.rowID);
                if(usedRecord != null){

                    if(x.isDaily && GameRecordUnit.isDailyUsed(nowServerTime, usedRecord))
                        return false;
                    
                    return true;
                }
            }

            return false;
        });

        // Without a discount, uItemPrice is the price; otherwise GetDiscountPrice derives it. Both
        // branches end as an int.
        int priceAfterDiscout = (currentDiscount == null) ? 
            (int)target.CurrentGoldStoreItemUnit.GoldStoreData.uItemPrice : 
            PurchaseableDiscount.GetDiscountPrice((int)target.CurrentGoldStoreItemUnit.GoldStoreData.uItemPrice, currentDiscount);

        // 確認使用者金幣是否足夠購買現在的選擇

        AccountParams accountParams = GData.Instance.GetParam<AccountParams> ();

        // The purchase stops before any prompt when POINTS is below the final price, e.g. 90
        // points against a price of 100.
        if (accountParams.POINTS < priceAfterDiscout) {
            Message.StatusMessage (target, SQLString._STRINGDATA_.GetString(4327));
            return;
        }

        // The text is built once, so both confirmation paths show the same wording, with the
        // discount description in parentheses when one applies.
        string pMessage = (currentDiscount == null) ? target.CurrentGoldStoreItemUnit.GoldStoreData.SellMessage (priceAfterDiscout) : string.Format("{0}( {1} )", target.CurrentGoldStoreItemUnit.GoldStoreData.SellMessage(priceAfterDiscout), PurchaseableDiscount.GetDiscountDescription(currentDiscount));

        // 進行購買的動作
        if (itemsParams.Count < gameRecordsParams.maxItemPackageSlot) {
            // With free package slots the price prompt shows directly. With a full package the
            // warning comes first, and declining it closes the message through destroyCurrent.
            Message.ChooseMessage (this, pMessage, () => RequestGoldStoreItem(target.CurrentGoldStoreItemUnit));
        }else {
            
            Message.ChooseMessage (target, SQLString._STRINGDATA_.GetString(6024), () => { 
                
                Message.ChooseMessage (target, pMessage, () => RequestGoldStoreItem(target.CurrentGoldStoreItemUnit));
            }, Message.destroyCurrent);
        }
    }

    //-*-*-*-*-*-*-*Request Event*-*-*-*-*-*-*-*-

    void RequestGoldStoreItem( GoldStoreItemUnit goldStoreItemUnit)
    {
        // A null entry sends nothing.
        if(goldStoreItemUnit == null)
            return;
        
        Dictionary<string, string> dataDictionary = ClientParams.pushSID ();
        dataDictionary.Add ("goldstoreid", goldStoreItemUnit.GoldStoreData.uID.ToString ());

        dataDictionary.Add ("currencytype", 4.ToString());

        // The request carries the session data and the gold store ID, passed through pushNewTime,
        // and replies go to OnResponseGoldStoreItemSuccess.
        RequestFlowManager.postRequest ("itempurchase_GoldStore_.php", PostsSetParams.pushNewTime (dataDictionary), OnResponseGoldStoreItemSuccess);
    }

    void OnResponseGoldStoreItemSuccess (BaseParams receivedParams)
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.UIBuyItem, gameObject, null);

        JToken itemJToken = null;
        // When the reply carries the full item list, the shared AllItemsParams is replaced with a
        // new instance rather than merged.
        if (receivedParams.tryGetValue ("dataallitem", out itemJToken)) {
            GData.Instance.SetParam <AllItemsParams> (new AllItemsParams ( itemJToken));
        }

        var receivedParamsDecode = new ComplexPointResponseWithItemParams(receivedParams.jsonObject);
        var userParams = GData.Instance.GetParam<UserParams>();
        receivedParamsDecode.updateAboutUserParams(userParams);

        var receivedPostSetParams = receivedParamsDecode.receivedPosts;
        var receivedPosts = receivedPostSetParams.receivedPosts;
        // Post counts and the post list are overwritten with the server's copies only when posts
        // came back.
        if (receivedPosts != null) {
            PostParams postParams = GData.Instance.GetParam<PostParams> ();

            postParams.uMaxNormalCount      = receivedPosts.uMaxNormalCount;
            postParams.uWarningNormalCount  = receivedPosts.uWarningNormalCount;
            postParams.uMaxSpecialCount     = receivedPosts.uMaxSpecialCount;
            postParams.uWarningSpecialCount = receivedPosts.uWarningSpecialCount;
            postParams.uNormalCount         = receivedPosts.uNormalCount;
            postParams.uSpecialCount        = receivedPosts.uSpecialCount;

            postParams.allPosts.Replace(receivedPosts.allPosts);
        }

        // Closes the open message before resetting the store window and showing the success text.
        Message.destroyCurrent ();
        StoreWND.resetCallBack ();
        Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(262));
    }
    #endregion
}
