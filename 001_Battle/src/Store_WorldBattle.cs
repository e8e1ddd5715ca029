/*
 * Builds and runs the world-battle-point store screen. Start sets up the base store and leaves
 * early if the store is closed; otherwise it sets the title texts and opens the loading window.
 * LoadStoreItemBtn loads the WorldBattleItemBtn prefab, and loadBtn clones it once for each
 * on-sale entry into the grid, attaching the discounts for that entry and the click handler. A
 * click checks the post, bag and mailbox capacity. It then picks the first discount that is active
 * at the current server time and checks the player's points against the price. After one or two
 * confirmations it posts the purchase. The success handler copies the returned items, user values
 * and post counts into the shared GData caches.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.User;
using UOSC.ConstDefine;
using ObleFen.GameData.SQLString;

/// <summary>
/// 功能： Store_WorldBattle类，管理世界战商店的操作
/// </summary>
public class Store_WorldBattle : StoreBase {
	
 
    #region BASE
    private void Start()
    {
        this.Init();

        // When CheckStoreOpen returns false, no title is set and no load window opens.
        if (!this.CheckStoreOpen(StoreType.WORLDBATTLESTORE)) return;

        this.SetTitleLabel(
           _STRINGDATA_.GetString(13007),
            _STRINGDATA_.GetString(13008),
            _STRINGDATA_.GetString(13010));

        this.OpenLoadWnd();
    }

    protected override void LoadStoreItemBtn()
    {
        base.LoadStoreItemBtn();

        // The loaded prefab reaches loadBtn as a template to clone.
        DownLoadManage.LoadUI(
            this,
            TargetLayer.UI,
            DownLoadResourceType.Store.ToString(),
            typeof(WorldBattleItemBtn).Name,
            loadBtn);
    }

    private void loadBtn(GameObject receivedActive)
    {
        // Without a purchasable response, the method returns before any cloning.
        if (null == this.CurrentPurchaseableResponse)
            return;

        // The template is hidden so only clones show; each clone is activated below, and the
        // template is destroyed at the end.
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        ArrayParams<PurchaseableDiscount> _discountParams = this.CurrentPurchaseableResponse.allDiscountParams;

        ArrayParams<WorldBattleItemUnit> _itemParams =
            this.CurrentPurchaseableResponse.worldBattlePointStoreItemList;

        // A null list becomes an empty one, so the loop below simply runs zero times.
        var currentList = null == _discountParams ?
            new List<PurchaseableDiscount>() : _discountParams.GetAll();

        var foundList = null == _itemParams ?
            new List<WorldBattleItemUnit>() : _itemParams.GetAll();

        foreach (var worldBattleItemUnit in foundList)
        {
            // Entries that are off sale are skipped before anything is instantiated.
            if (!worldBattleItemUnit.bOnSale) continue;

            GameObject _storeItemBtn = Object.Instantiate(receivedActive) as GameObject;

            var _worldBattleItemBtn =
             _storeItemBtn.GetComponent<WorldBattleItemBtn>();

            // For an incomplete entry, the clone and the loading window are destroyed and an error
            // message is shown; the loop then moves on, so every bad entry shows its own message.
            if (null == _worldBattleItemBtn
                || null == worldBattleItemUnit.worldBattleStoreData
                || null == worldBattleItemUnit.itemData)
            {
                Unity3DTools.DestroyGameObject(_storeItemBtn);
                Unity3DTools.DestroyGameObject(this.LoadWnd);

                Message.ErrorMessage(
                    this,
                    _STRINGDATA_.GetString(17015),
                    null);

                continue;
            }

            // Each clone sits at the grid origin until the repositionNow request after the loop
            // lays the grid out.
            _worldBattleItemBtn.transform.parent = this.m_Grid.transform;
            _worldBattleItemBtn.transform.localPosition = Vector3.zero;

            UIDragPanelContents _uIDragPanelContents =
                _worldBattleItemBtn.gameObject.AddComponent<UIDragPanelContents>();

            // Links the button to the scroll panel so that dragging on it scrolls the list.
            _uIDragPanelContents.draggablePanel = m_Drag;

            Unity3DTools.SetGameObjectActive(_worldBattleItemBtn, true);

            // Holds every discount for this store and entry id, whether active or not; the click
            // handler does the time filtering.
            _worldBattleItemBtn.purchaseableDiscount =
                PurchaseableResponse.findTargetDiscount(
                    currentList,
                    StoreType.WORLDBATTLESTORE,
                    worldBattleItemUnit.worldBattleStoreData.uID);

            _worldBattleItemBtn.SetUpStoreItemSpriteLatest(
                worldBattleItemUnit.worldBattleStoreData.pProductTag,
                worldBattleItemUnit.uSort);

            _worldBattleItemBtn.InitializeData(worldBattleItemUnit);

            UIEventListener.Get(_worldBattleItemBtn.gameObject).onClick =
                this.OnWorldBattleItemClick;
        }

        Unity3DTools.DestroyGameObject(this.LoadWnd);

        // Set once, after all buttons are added, so the grid lays out its children in one pass.
        this.m_Grid.repositionNow = true;

        Unity3DTools.DestroyGameObject(receivedActive);
    }

    private void OnWorldBattleItemClick(GameObject receivedActive)
    {
        if (StoreItemBase.CheckIfNeedGoToPostForItem())
        {
            // The format gets 0 as its third argument; choosing the message goes to the post
            // screen and makes the frame disappear.
            string PostNotEnoughMessage = string.Format(
                                                _STRINGDATA_.GetString(17011),
                                                _STRINGDATA_.GetString(17009),
                                                0);

            Message.StatusMessage(this, PostNotEnoughMessage, () =>
            {
                MainControll_MenuUnit.onButtonClickCheckForNew(MenuButton.MainPost);

                GLoader.startBeforeLoadLevel(MenuButton.MainPost.ToString());

                MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
            });

            return;
        }

        var _worldBattleItemBtn = receivedActive.GetComponent<WorldBattleItemBtn>();

        if (null == _worldBattleItemBtn) return;

        if (null == _worldBattleItemBtn.CurrentWorldBattleItemUnit) return;

        GameRecordsParams _gameRecordsParams =
            GData.Instance.GetParam<GameRecordsParams>();

        PostParams _postParams =
            GData.Instance.GetParam<PostParams>();

        PostArrayParams _postArrayParams =
            _postParams.allPosts;

        var _postUnitList = _postArrayParams.GetPostWithPostExistType(POSTTYPE.NORMAL);

        var _allItemsParams =
             GData.Instance.GetParam<AllItemsParams>();

        // Blocks only when both the item bag and the normal mailbox are full; with only the bag
        // full, the flow reaches the extra warning dialog further down.
        if (_allItemsParams.Count >= _gameRecordsParams.maxItemPackageSlot &&
            _postUnitList.Count >= _postParams.uMaxNormalCount)
        {
            Message.StatusMessage(
                    this,
                    _STRINGDATA_.GetString(6012),
                    null);

            return;
        }

        var _purchasableResponse =
            GData.Instance.GetParam<PurchaseableResponse>();

        // Discounts here come from the PurchaseableResponse held in GData, not from
        // CurrentPurchaseableResponse.
        ArrayParams<PurchaseableDiscount> _discountParams = _purchasableResponse.allDiscountParams;

        var currentList = null == _discountParams ?
            new List<PurchaseableDiscount>() : _discountParams.GetAll();

        var foundList = PurchaseableResponse.findTargetDiscount(
                    currentList,
                    StoreType.WORLDBATTLESTORE,
                    _worldBattleItemBtn.CurrentWorldBattleItemUnit.worldBattleStoreData.uID);

        var SERVERTime = ClientParams.NOWSERVERUTCTIME;

        PurchaseableDiscount currentDiscount = null;

        // Picks the first discount whose start and end both include the server time (both ends
        // inclusive). A daily discount already used per its game record is skipped, e.g. with two
        // active discounts and the first one daily and used, the second is taken. The check at the
        // top stops the loop once one is chosen.
        foreach (var purchaseableDiscount in foundList)
        {
            if (null != currentDiscount) break;

            if (purchaseableDiscount.startTime <= SERVERTime
                && purchaseableDiscount.endTime >= SERVERTime)
            {
                var _fountGameRecordUnit =
                    _gameRecordsParams.findGameRecordsUnitWithParam(
                        GAMERECORDTYPEPARAMS.STOREDISCOUNT,
                        purchaseableDiscount.rowID);

                if (purchaseableDiscount.isDaily
                    && GameRecordUnit.isDailyUsed(
                            SERVERTime,
                            _fountGameRecordUnit))
                    continue;

                currentDiscount = purchaseableDiscount;
            }
        }

        // Without a discount this is uItemPrice, e.g. 500 stays 500; otherwise it is
        // GetDiscountPrice's result, cast through uint to int.
        int nPrice = (int)(
            null == currentDiscount ?
                     _worldBattleItemBtn.CurrentWorldBattleItemUnit.worldBattleStoreData.uItemPrice :
                     (uint)PurchaseableDiscount.GetDiscountPrice(
                                   (int)_worldBattleItemBtn.CurrentWorldBattleItemUnit.worldBattleStoreData.uItemPrice,
                                   currentDiscount));

        AccountParams _accountParams = GData.Instance.GetParam<AccountParams>();

        // Both branches compare the same point total; without a discount nPrice already equals
        // uItemPrice, so the threshold is the same either way.
        if (null != currentDiscount)
        {
            if (_accountParams.WORLDMAPPOINTS < nPrice)
            {
                Message.StatusMessage(
                    this,
                    _STRINGDATA_.GetString(5249),
                    null);

                return;
            }
        }
        else if (_accountParams.WORLDMAPPOINTS < ((int)_worldBattleItemBtn.CurrentWorldBattleItemUnit.worldBattleStoreData.uItemPrice))
        {
            Message.StatusMessage(
                this,
                _STRINGDATA_.GetString(5249),
                null);

            return;
        }

        // With a free bag slot, one confirmation leads to the request. Otherwise a warning comes
        // first; accepting it opens the same confirmation, and declining it closes the current
        // message.
        if (_allItemsParams.Count < _gameRecordsParams.maxItemPackageSlot)
		{
			Message.ChooseMessage (
				_worldBattleItemBtn,
				(null == currentDiscount) ?
                     _worldBattleItemBtn.CurrentWorldBattleItemUnit.worldBattleStoreData.SellMessage(nPrice)
                     : string.Format(
                             "{0}( {1} )",
                            _worldBattleItemBtn.CurrentWorldBattleItemUnit.worldBattleStoreData.SellMessage(nPrice),
							PurchaseableDiscount.GetDiscountDescription(currentDiscount)),
				() => {
					RequestWorldBattleItem(_worldBattleItemBtn.CurrentWorldBattleItemUnit);
				},
				false
			);
		}
        else
        {
            Message.ChooseMessage(
                _worldBattleItemBtn,
                _STRINGDATA_.GetString(6024),
                () =>
                {
                    Message.ChooseMessage(
                        _worldBattleItemBtn,
                        (null == currentDiscount) ?
                             _worldBattleItemBtn.CurrentWorldBattleItemUnit.worldBattleStoreData.SellMessage(nPrice)
                             : string.Format(
                             "{0}( {1} )",
                            _worldBattleItemBtn.CurrentWorldBattleItemUnit.worldBattleStoreData.SellMessage(nPrice),
                            PurchaseableDiscount.GetDiscountDescription(currentDiscount)),
                        () =>
                        {
                            RequestWorldBattleItem(_worldBattleItemBtn.CurrentWorldBattleItemUnit);
                        },
                        false);
                },
                () =>
                {
                    Message.destroyCurrent();
                },
                false);
        }
    }

    #endregion

    #region SEND

    /// <summary>
    /// The request carries the session values from pushSID plus the store entry id, and
    /// PostsSetParams.pushNewTime is applied to them; only a success handler is supplied.
    /// </summary>
    private void RequestWorldBattleItem(WorldBattleItemUnit worldBattleItemUnit)
    {
        if (null == worldBattleItemUnit) return;

        var _userInfo =
                ClientParams.pushSID();


        _userInfo.Add("worldbattlestoreid", worldBattleItemUnit.worldBattleStoreData.uID.ToString());

        RequestFlowManager.postRequest(
            "itempurchase_WorldBattle.php",
            PostsSetParams.pushNewTime(_userInfo),
            this.OnResponseWorldBattleItemSuccess,
            null);
    }
    #endregion

    #region RECEIVE

    private void OnResponseWorldBattleItemSuccess(BaseParams receivedParams)
    {
        SoundManage.LoadSE(
            DownLoadManage.SoundEffect.STORE,
            this.gameObject,
            null
        );

        Newtonsoft.Json.Linq.JToken _token = null;
        

        // The cached item list is replaced only when the response holds "dataitems"; otherwise it
        // stays as it was.
        if (receivedParams.tryGetValue(
                "dataitems",
                ref _token))
        {
            AllItemsParams _fountAllItemsParams =
                   GData.Instance.GetParam<AllItemsParams>();

            AllItemsParams _allItemsParams =
                        new AllItemsParams(_token);

            _fountAllItemsParams.Replace(_allItemsParams);
        }

        // The whole response JSON is parsed again, here to update the shared UserParams.
        ComplexPointResponseWithItemParams _complexPointResponseWithItemParams =
                    new ComplexPointResponseWithItemParams(receivedParams.jsonObject);

        var _fountUserParams =
            GData.Instance.GetParam<UserParams>();

        _complexPointResponseWithItemParams.updateAboutUserParams(_fountUserParams);

        PostsSetParams _receivedPostsSetParams =
            _complexPointResponseWithItemParams.receivedPosts;

        PostParams _receivedPostParams =
                    _receivedPostsSetParams.receivedPosts;

        // Counts are copied field by field and the post list is replaced, so the existing
        // PostParams object in GData stays the same instance.
        if (null != _receivedPostParams)
        {
            var _postParams =
                GData.Instance.GetParam<PostParams>();

            _postParams.uMaxNormalCount = _receivedPostParams.uMaxNormalCount;

            _postParams.uWarningNormalCount = _receivedPostParams.uWarningNormalCount;

            _postParams.uMaxSpecialCount = _receivedPostParams.uMaxSpecialCount;

            _postParams.uWarningSpecialCount = _receivedPostParams.uWarningSpecialCount;

            _postParams.uNormalCount = _receivedPostParams.uNormalCount;

            _postParams.uSpecialCount = _receivedPostParams.uSpecialCount;

            _postParams.allPosts.Replace(_receivedPostParams.allPosts);
        }

        // Closes the open confirmation, resets the store window callback, and only then shows the
        // success message.
        Message.destroyCurrent();

        StoreWND.resetCallBack();

        Message.StatusMessage(
          this,
          _STRINGDATA_.GetString(262),
          null);
    }

    #endregion
}
