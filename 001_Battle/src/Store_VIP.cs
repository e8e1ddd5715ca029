/*
 * Shows the VIP item tab of the store and buys one VIP package through the server. Buttons come
 * from the static VIP shop table; the purchaseable response supplies only the discounts shown on
 * them. A click first checks whether the player must visit the post screen, then checks item and
 * post capacity. It picks an active discount and asks for confirmation, with an extra warning
 * first when the item package is full. postRequest sends the purchase, and success merges items,
 * user data and post-box state into GData before showing a result message.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using System;
using System.Collections.Generic;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.GameRecord;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Item;
using ObleFen.GameData.SQLVIP;
using ObleFen.GameData.SQLItem;
using ObleFen.GameData.SQLString;

[AddComponentMenu(null)]
public class Store_VIP : StoreBase
{
	void Start()
	{
		base.Init();

		if(!CheckStoreOpen(StoreType.VIP))
			return;
		
		SetTitleLabel(_STRINGDATA_.GetString(_STRINGKEY_.COMMON_STORE_FLIP_1),
		              _STRINGDATA_.GetString(_STRINGKEY_.COMMON_STORE_FLIP_2),
		              _STRINGDATA_.GetString(_STRINGKEY_.COMMON_STORE_FLIP_4));
		OpenLoadWnd();
	}
	
	
	protected override void LoadStoreItemBtn ()
	{
		base.LoadStoreItemBtn ();
		// The prefab is loaded by the button class name, and loadBtn receives it as the template
		// for every clone.
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.STORE, "Store", typeof(VIPItemBtn).Name, loadBtn);
	}
	
	private void loadBtn(GameObject receivedObj)
	{
		// With no purchaseable response, no buttons are built and the loading window stays open.
		if(CurrentPurchaseableResponse == null)
			return;
		
		Unity3DTools.SetGameObjectActive(receivedObj, false);

		ArrayParams<PurchaseableDiscount> allPurchaseableDiscount = CurrentPurchaseableResponse.allDiscountParams;
		List<PurchaseableDiscount> allPurchaseableDiscountList = allPurchaseableDiscount == null ? new List<PurchaseableDiscount>() : allPurchaseableDiscount.GetAll();

		// Entries with a sell count of zero or less, entries not on sale, and entries without item
		// data get no button.
		foreach(_VIPSHOPDATA_ iterVIPItem in _VIPSHOPDATA_.GetSellDataList())
		{
			if(iterVIPItem.nSellCount <= 0 ||
			   !iterVIPItem.bOnSell)
				continue;
			
			if(iterVIPItem.ItemXmlData == null)
				continue;
			
			GameObject InstanceGameObj = (Instantiate(receivedObj) as GameObject);
			
			InstanceGameObj.transform.parent = m_Grid.transform;
			InstanceGameObj.transform.localPosition = Vector3.zero;
			
			UIDragPanelContents UIDrag = InstanceGameObj.AddComponent<UIDragPanelContents>();
			UIDrag.draggablePanel = m_Drag;
			
			Unity3DTools.SetGameObjectActive(InstanceGameObj,true);

			VIPItemBtn itemBtn = InstanceGameObj.GetComponent<VIPItemBtn>();
			itemBtn.purchaseableDiscount = PurchaseableResponse.findTargetDiscount(allPurchaseableDiscountList, StoreType.VIP, iterVIPItem.uID);
			itemBtn.SetUpStoreItemSpriteLatest(iterVIPItem.pProductTag, iterVIPItem.uID);
			itemBtn.SetData_VIPSHOPItem(iterVIPItem);

			// The click listener is taken from a component already on the prefab instead of being
			// added.
			InstanceGameObj.GetComponent<UIEventListener>().onClick = itemBtnClick;
		}

		CleanUpLoadWnd();
		m_Grid.Reposition();
		
		Unity3DTools.DestroyGameObject(receivedObj);
	}

	private void itemBtnClick(GameObject Open)
	{
		// When the post screen must be visited first, the message's callback marks the post menu
		// button, loads the post level and hides the frame; the purchase stops here.
		if (StoreItemBase.CheckIfNeedGoToPostForItem ()) 
		{
			Message.StatusMessage (this, string.Format(_STRINGDATA_.GetString(_STRINGKEY_.COMMON_GO_TO_POST), _STRINGDATA_.GetString(_STRINGKEY_.COMMON_POST), 0), delegate() {
				MainControll_MenuUnit.onButtonClickCheckForNew(global::ObleFen.GameManager.GameRecord.MenuButton.MainPost);
				GLoader.startBeforeLoadLevel(global::ObleFen.GameManager.GameRecord.MenuButton.MainPost.ToString(),null);
				MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
			});
			return;
		}

		VIPItemBtn btn = Open.GetComponent<VIPItemBtn>();
		_VIPSHOPDATA_ vipData = btn.VIPShopItemData;
		
		if(btn == null)
			return;
		
		if(vipData == null)
			return;

		GameRecordsParams myGameRecords = GData.Instance.GetParam<GameRecordsParams>();
		PostParams postParams = GData.Instance.GetParam<PostParams> ();
		PostArrayParams allPost = postParams.allPosts;
		List<PostUnit> normalPosts = allPost.GetPostWithPostExistType (POSTTYPE.NORMAL);

		AllItemsParams itemPackage = GData.Instance.GetParam<AllItemsParams>();

		// The purchase is refused only when both the item package and the normal post box are
		// full; if either has room, the flow goes on.
		if (itemPackage.Count >= myGameRecords.maxItemPackageSlot &&
		    normalPosts.Count >= postParams.uMaxNormalCount)
		{
			Message.StatusMessage(this, _STRINGDATA_.GetData(_STRINGKEY_.POST_SEND_FAIL_FULL_NORMAL).pString, null);
			return;
		}

		PurchaseableResponse pResponse = GData.Instance.GetParam<PurchaseableResponse> ();
		ArrayParams<PurchaseableDiscount> allPurchaseableDiscount = pResponse.allDiscountParams;
		List<PurchaseableDiscount> allPurchaseableDiscountList = allPurchaseableDiscount == null ? new List<PurchaseableDiscount>() : allPurchaseableDiscount.GetAll();
		List<PurchaseableDiscount> currentVIPShopDiscount = PurchaseableResponse.findTargetDiscount(allPurchaseableDiscountList, StoreType.VIP, vipData.uID);

		DateTime untilTime = ClientParams.NOWSERVERUTCTIME;
		PurchaseableDiscount currentDiscount = null;

		// The first discount whose window contains the server time wins, unless it is daily and
		// already used today. Example: expired A, active daily B used today, active C gives C.
		foreach(PurchaseableDiscount iterDiscount in currentVIPShopDiscount)
		{
			if (currentDiscount != null)
				break;
			
			if (iterDiscount.startTime <= untilTime && iterDiscount.endTime >= untilTime) 
			{
				GameRecordUnit currentGameRecord = myGameRecords.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.DISCOUNTRENTMERC, iterDiscount.rowID);
				if (iterDiscount.isDaily && GameRecordUnit.isDailyUsed(untilTime, currentGameRecord))
					continue;
				
				currentDiscount = iterDiscount;
			}
		}

		// The charged price is the list price, or the GetDiscountPrice result when a discount
		// applies.
		int nPrice = currentDiscount == null ? (int)(vipData.uItemPrice) : PurchaseableDiscount.GetDiscountPrice (((int)vipData.uItemPrice), currentDiscount);

		// With a free package slot, one confirmation leads to the purchase. Otherwise a space
		// warning comes first: accepting shows the same confirmation, and declining closes the
		// current message with destroyCurrent.
		if (itemPackage.Count < myGameRecords.maxItemPackageSlot) {
			Message.ChooseMessage (btn, (currentDiscount == null ? vipData.SellMessage (nPrice) : string.Format("{0}( {1} )", vipData.SellMessage (nPrice),PurchaseableDiscount.GetDiscountDescription(currentDiscount))), delegate() 
           {
				postRequest (vipData);
			});
						
		} else 
		{
			Message.ChooseMessage (btn, _STRINGDATA_.GetString(_STRINGKEY_.ITEM_ALERT_SPACE_NOT_ENOUGH), delegate {
				Message.ChooseMessage (btn, (currentDiscount == null ? vipData.SellMessage (nPrice) : string.Format("{0}( {1} )", vipData.SellMessage (nPrice),PurchaseableDiscount.GetDiscountDescription(currentDiscount))), delegate {
					postRequest (vipData);
				});
			}, delegate {
				Message.destroyCurrent ();
			});
		}
	}

	private void postRequest(_VIPSHOPDATA_ vipData)
	{
		Dictionary<string, string> pData = ClientParams.pushSID();
		
		pData.Add("vipDataIndex", vipData.uID.ToString());
		
		// The request data passes through PostsSetParams.pushNewTime before it is posted.
		RequestFlowManager.postRequest("itempurchase_VIP_.php", PostsSetParams.pushNewTime(pData), success);
	}

	private void success(BaseParams receivedParams)
	{
		SoundManage.LoadSE(DownLoadManage.SoundEffect.COMMON_BUTTON_CONFIRM, this.gameObject);
		
		JToken receivedItems = null;
		// Stored items are replaced only when the reply contains "dataitems".
		if (receivedParams.tryGetValue("dataitems", ref receivedItems)) 
		{
			AllItemsParams myStoreItems = GData.Instance.GetParam<AllItemsParams>();
			AllItemsParams itemsData = new AllItemsParams(receivedItems);
			myStoreItems.Replace(itemsData);
		}
		
		ComplexPointResponseWithItemParams purchaseResults = new ComplexPointResponseWithItemParams (receivedParams.jsonObject);
		UserParams receivedUserParams = GData.Instance.GetParam<UserParams> (); 
		purchaseResults.updateAboutUserParams (receivedUserParams);
		
		PostsSetParams receivedPostParams = purchaseResults.receivedPosts;
		PostParams receivedPosts = receivedPostParams.receivedPosts;

		// Post limits, counts and the post list are copied into the existing PostParams, so the
		// instance held in GData stays the same.
		if(receivedPosts != null)
		{
			PostParams currentPosts = GData.Instance.GetParam<PostParams>();

			currentPosts.uMaxNormalCount = receivedPosts.uMaxNormalCount;
			currentPosts.uWarningNormalCount = receivedPosts.uWarningNormalCount;

			currentPosts.uMaxSpecialCount = receivedPosts.uMaxSpecialCount;
			currentPosts.uWarningSpecialCount = receivedPosts.uWarningSpecialCount;

			currentPosts.uNormalCount = receivedPosts.uNormalCount;
			currentPosts.uSpecialCount = receivedPosts.uSpecialCount;
			currentPosts.allPosts.Replace(receivedPosts.allPosts);
		}
		
		StoreWND.resetCallBack();
		JToken vipDataJToken = null;
		// Stays true, and the generic success message is shown, unless "vipdata" resolves to both
		// a shop entry and an item entry. Example: an item with nSellCount 3 is shown with "(x3)"
		// after its name.
		bool bExistVIPData = true;

		if (receivedParams.tryGetValue ("vipdata", ref vipDataJToken)) {
			_VIPSHOPDATA_ boughtVIPData = _VIPSHOPDATA_.GetData(Convert.ToUInt32(vipDataJToken));

			if(boughtVIPData != null)
			{
				_ITEMDATA_ boughtVIPItemData = _ITEMDATA_.GetData(boughtVIPData.uItemID);

				if(boughtVIPItemData != null)
				{
					_STRINGDATA_ stringData = _STRINGDATA_.GetData(_STRINGKEY_.ITEM_GET_BUY_POINT_USE);
					string focus;
					string quantity = "(x" + boughtVIPData.nSellCount.ToString() + ")";
					focus = boughtVIPItemData.pName + quantity;
					// A fixed English text is used when the string key has no entry.
					string msg = stringData == null  ? "Get Item Succeed!!" : string.Format(stringData.pString, focus);

					Message.StatusMessage(this, msg, null);

					bExistVIPData = false;
				}
			}
		}

		if (bExistVIPData) {
			Message.StatusMessage (this, _STRINGDATA_.GetString(_STRINGKEY_.COMMON_PURCHASE_SUCCESS), null);
		}
	}
}
