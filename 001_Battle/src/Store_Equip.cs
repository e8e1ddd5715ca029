/*
 * Builds the crystal-priced equipment store. After the base store opens, a button template is
 * loaded and cloned once for each sellable item, and each clone carries its item data and matching
 * discounts. A click checks package and normal-post capacity, picks the first discount that is
 * inside its time window (and, if daily, not yet used today), and shows a price confirmation.
 * Confirming posts a purchase request. The success handler refreshes user data, then either
 * replaces the bought item in the shared item list and refreshes the store, or copies the returned
 * post counts and posts into the shared post data.
 */
using UnityEngine;
using System.Collections.Generic;

using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.User;

[AddComponentMenu(null)]
//*-*-*-*-*-*-*-Store_Equip*-*-*-*-*-*-**-
public class Store_Equip : StoreBase 
{
    #region Field
    /// <summary>
    /// Collects every button created in loadBtn. Entries are only added here and never removed.
    /// </summary>
    private List<StoreItemBtn> m_StoreItemBtnList = new List<StoreItemBtn>();
    #endregion

    #region Monobehavior
    /// <summary>
    /// Setup runs in order: base initialisation, then an early return when the equipment store is
    /// closed, so a closed store never gets a title or loading window.
    /// </summary>
    void Start()
    {
        Init ();

        if (!CheckStoreOpen (StoreType.Equip))
            return;

        SetTitleLabel(SQLString._STRINGDATA_.GetString(13007), SQLString._STRINGDATA_.GetString(13008), SQLString._STRINGDATA_.GetString(13010));

        OpenLoadWnd ();
    }

    protected override void LoadStoreItemBtn()
    {
        base.LoadStoreItemBtn ();

        // Passes loadBtn as the callback that receives the loaded StoreItemBtn object, which
        // becomes the template for every item button.
        DownLoadManage.LoadUI (this, GLoader.TargetLayer.Common3, "Store", typeof(StoreItemBtn).Name, loadBtn, null);
    }
    #endregion

    #region Method

    void loadBtn( GameObject receivedObj)
    {
        // Without the purchase response there are no discounts to attach, so no buttons are built
        // and the template is left as received.
        if(CurrentPurchaseableResponse == null)
            return;

        // The template is hidden so it never shows in the grid. Each clone is switched on
        // separately below, and the template is destroyed after the loop.
        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(receivedObj, false);

        ArrayParams<PurchaseableDiscount> discountParams = CurrentPurchaseableResponse.allDiscountParams;
        // A missing discount set becomes an empty list, so findTargetDiscount always has a list to
        // search.
        List<PurchaseableDiscount> discountList = (discountParams == null) ? new List<PurchaseableDiscount>() : discountParams.GetAll();
        foreach (var itemData in SQLItem._ITEMDATA_.GetSellDataList())
        {
            // Only items with a sell title and a crystal sell type get a button. For example, an
            // item with a title but another currency is skipped.
            if(string.IsNullOrEmpty(itemData.SellTypeTitle))
                continue;

            if(itemData.SellType != CurrencyType.Crystal)
                continue;

            GameObject weaponObj = Object.Instantiate(receivedObj) as GameObject;
            // Each clone is parented to the grid at a zero local position, leaving the layout to
            // the grid's Reposition call after the loop.
            weaponObj.transform.parent = m_Grid.transform;
            weaponObj.transform.localPosition = Vector3.zero;
            // Lets dragging a button scroll the store's draggable panel.
            UIDragPanelContents drag = weaponObj.AddComponent<UIDragPanelContents>();
            drag.draggablePanel = m_Drag;
            ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(weaponObj, true);

            StoreItemBtn storeItemBtn = weaponObj.GetComponent<StoreItemBtn>();
            storeItemBtn.itemData = itemData;
            // The button keeps every discount found for this item, whether or not it is active
            // now. Activity is checked again on click.
            storeItemBtn.purchaseableDiscount = PurchaseableResponse.findTargetDiscount(discountList, StoreType.Equip, itemData.uId);
            storeItemBtn.SetUpStoreItemSpriteLatest(itemData.pProductTag, itemData.uId);
            storeItemBtn.NeedSelfLateUpdate = true;

            m_StoreItemBtnList.Add(storeItemBtn);

            // The click handler later reads the item back from this clone's StoreItemBtn
            // component.
            weaponObj.GetComponent<UIEventListener>().onClick = itemBtnClick;
        }

        CleanUpLoadWnd ();
        // Reposition runs only after all clones are parented, so the grid lays them out once.
        m_Grid.Reposition ();

        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(receivedObj);
    }

    private void itemBtnClick(GameObject Open)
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

        var gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();

        PostParams postParams = GData.Instance.GetParam<PostParams>();
        PostArrayParams allPostParams = postParams.allPosts;

        var nowPostList = allPostParams.GetPostWithPostExistType(POSTTYPE.NORMAL);

        AllItemsParams itemsParams = GData.Instance.GetParam<AllItemsParams>();
        // Buying is blocked only when both are full. With 50 of 50 package slots and 20 of 20
        // normal posts the message shows; with 19 posts the purchase continues to the extra
        // warning below.
        if (itemsParams.Count >= gameRecordsParams.maxItemPackageSlot
            && nowPostList.Count >= postParams.uMaxNormalCount)
        {
            Message.StatusMessage(this, SQLString._STRINGDATA_.GetData(6012).pString);
            return;
        }

        //-*-*-*-*-*-*-初始化部分有關購買優惠子判斷使用-*-*-*-*-*-*-*-*-*-
        PurchaseableResponse purchaseableResponse = GData.Instance.GetParam<PurchaseableResponse>();
        // Server time, not device time, decides whether a discount window is open.
        System.DateTime nowDate = ClientParams.NOWSERVERUTCTIME;

        var purchaseableParams = purchaseableResponse.allDiscountParams;
        List<PurchaseableDiscount> discountList = (purchaseableParams == null) ? new List<PurchaseableDiscount>() : purchaseableParams.GetAll();

        StoreItemBtn btn = Open.GetComponent<StoreItemBtn>();
        SQLItem._ITEMDATA_ targetItemData = btn.itemData;
       
        List<PurchaseableDiscount> targetDiscountList = PurchaseableResponse.findTargetDiscount(discountList, StoreType.Equip, targetItemData.uId);

        PurchaseableDiscount currentDiscount = null;
        // The first discount that is inside its window and, if daily, not yet used today wins. The
        // check at the top ends the loop on the next pass once one is chosen.
        foreach (var item in targetDiscountList)
        {
            if (currentDiscount != null)
                break;

            if (!(item.startTime <= nowDate && item.endTime >= nowDate))
                continue;

            // isDailyUsed reads the used-purchase record keyed by the discount's row ID to tell
            // whether a daily discount was already taken today.
            GameRecordUnit usedRecord = gameRecordsParams.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.USEDPRUCHASEIDS, item.rowID);
            if (item.isDaily && GameRecordUnit.isDailyUsed(nowDate, usedRecord))
                continue;

            currentDiscount = item;
        }

        // Without an active discount the listed price is used as is; otherwise GetDiscountPrice
        // computes it from the chosen discount.
        int priceAfterDiscout = (currentDiscount == null) ? 
            (int)targetItemData.nPrice :
            PurchaseableDiscount.GetDiscountPrice((int)targetItemData.nPrice, currentDiscount);
        //-------------------------------------------------------------------

        if (itemsParams.Count >= gameRecordsParams.maxItemPackageSlot)
        {

            // A full package first triggers a warning. Accepting it opens the normal price
            // confirmation, and declining closes the current message.
            Message.ChooseMessage(this, SQLString._STRINGDATA_.GetString(6024), 
                                  () => {
                
                // With a discount, its description is appended in parentheses after the sell text.
                Message.ChooseMessage(this, (currentDiscount == null) ? targetItemData.sellInfo(priceAfterDiscout) : string.Format("{0}( {1} )", targetItemData.sellInfo(priceAfterDiscout), PurchaseableDiscount.GetDiscountDescription(currentDiscount)), 
                    						  () => postRequest(btn.itemData));
            },
                                     ()=>{ 
                Message.destroyCurrent(); 
            });

        }else
        {

            Message.ChooseMessage(this, (currentDiscount == null) ? targetItemData.sellInfo (priceAfterDiscout) : string.Format("{0}( {1} )", targetItemData.sellInfo(priceAfterDiscout), PurchaseableDiscount.GetDiscountDescription(currentDiscount)), 
                                  () => postRequest(btn.itemData));
        }

    }


    /// <summary>
    /// Sends the purchase with the session data and the item's uId; success handles the server
    /// reply.
    /// </summary>
    void postRequest(SQLItem._ITEMDATA_ itemData)
    {
        Dictionary<string, string> postDic = ClientParams.pushSID ();
        postDic.Add ("datanumber", itemData.uId.ToString ());

        RequestFlowManager.postRequest("itempurchase_.php", PostsSetParams.pushNewTime(postDic), success);

    }

    void success(BaseParams receivedParams)
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.UIBuyItem, gameObject, null);

        // The decoded reply both refreshes the user data and may carry the bought item or the
        // updated post box.
        var receivedParamsDecode = new ComplexPointResponseWithItemParams(receivedParams.jsonObject);

        var userParams = GData.Instance.GetParam<UserParams>();
        receivedParamsDecode.updateAboutUserParams(userParams);

        var receivedPostSetParams = receivedParamsDecode.receivedPosts;
        var receivedPosts = receivedPostSetParams.receivedPosts;

        // An item in the reply is merged into the shared item list once the status message's
        // callback runs. Otherwise, when posts came back, the local post counts and post list are
        // overwritten with the server's copies.
        if (receivedParamsDecode.responseItem != null)
        {
            Message.StatusMessage (this, SQLString._STRINGDATA_.GetString(262), () => { 
                BagUpdate(receivedParamsDecode.responseItem);
            });
        }else if(receivedPosts != null)
        {
            PostParams postParams = GData.Instance.GetParam<PostParams> ();

            postParams.uMaxNormalCount      = receivedPosts.uMaxNormalCount;
            postParams.uWarningNormalCount  = receivedPosts.uWarningNormalCount;
            postParams.uMaxSpecialCount     = receivedPosts.uMaxSpecialCount;
            postParams.uWarningSpecialCount = receivedPosts.uWarningSpecialCount;
            postParams.uNormalCount         = receivedPosts.uNormalCount;
            postParams.uSpecialCount        = receivedPosts.uSpecialCount;

            postParams.allPosts.Replace(receivedPosts.allPosts);
            
            Message.StatusMessage (this, SQLString._STRINGDATA_.GetString(262));
        }
    }

    /// <summary>
    /// Replaces the matching entry in the shared item list, then asks the store window to refresh.
    /// A null item does nothing.
    /// </summary>
    void BagUpdate(ItemUnit Data) 
    {
        if (Data == null) return;

        var itemsParams = GData.Instance.GetParam<AllItemsParams>();
        if (itemsParams != null)
        {
            itemsParams.Replace(Data);
        }

        StoreWND.resetCallBack(); // 刷新 類別
        
    }
    #endregion
}
