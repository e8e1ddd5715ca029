/*
 * Shows the mercenary-rental tab of the store and runs one rental from click to server reply.
 * Start sets up the shared store base and stops there if the rental store is closed; otherwise it
 * sets the tab titles and opens the loading window. Once the button prefab arrives, loadBtn clones
 * it for each rentable entry in the current purchaseable response. A click picks the active
 * discount, checks points and asks for confirmation; OnRentMerc then posts the rental, and
 * OnRentMercSuccess merges the reply into the shared GData params. m_CurrentRentMercItem carries
 * the chosen button from the click to both callbacks.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.GameRecord;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.RentMercenaries;
using ObleFen.GameManager.User;
using ObleFen.GameData.SQLString;

public class Store_RentMerc : StoreBase
{
	void Start()
	{
		base.Init();

		// When the rental store is closed, the titles and loading window are never set up.
		if(!CheckStoreOpen(StoreType.RENTMERC))
			return;

		SetTitleLabel(_STRINGDATA_.GetString(_STRINGKEY_.COMMON_STORE_FLIP_1),
		              _STRINGDATA_.GetString(_STRINGKEY_.COMMON_STORE_FLIP_2),
		              _STRINGDATA_.GetString(_STRINGKEY_.COMMON_STORE_FLIP_4));

		OpenLoadWnd();
	}

	protected override void LoadStoreItemBtn ()
	{
		base.LoadStoreItemBtn ();
		// The prefab is looked up by the button class name, and loadBtn receives the loaded object
		// to use as a template.
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.STORE, "Store", typeof(RentMercItemBtn).Name, loadBtn);
	}
	
	private void loadBtn(GameObject receivedActive)
	{
		// With no purchaseable response, nothing is built, and the loading window and template are
		// left untouched.
		if(CurrentPurchaseableResponse == null)
			return;
		
		// The template is hidden so only the clones made below appear; each clone is activated on
		// its own.
		Unity3DTools.SetGameObjectActive(receivedActive, false);

		ArrayParams<RentMercDataUnit> rentMercArray = CurrentPurchaseableResponse.rentMercItemList;
		ArrayParams<PurchaseableDiscount> allPurchaseableDiscount = CurrentPurchaseableResponse.allDiscountParams;

		// Null arrays become empty lists, so the loop runs zero times instead of failing.
		List<PurchaseableDiscount> allPurchaseableDiscountList = allPurchaseableDiscount == null ? new List<PurchaseableDiscount>() : allPurchaseableDiscount.GetAll();
		List<RentMercDataUnit> rentMercList = rentMercArray == null ? new List<RentMercDataUnit>() : rentMercArray.GetAll();

		foreach(RentMercDataUnit iterData in rentMercList)
		{
			if(false == iterData.bOnSale ||
				iterData.RentMercXmlData == null)
				continue;

			// Entries without mercenary data are skipped, because the success message later reads
			// the mercenary name from it.
			if(iterData.RentMercXmlData.mercXmlData == null)
			{
				continue;
			}

			GameObject InstanceGameObj = Instantiate(receivedActive) as GameObject;
			InstanceGameObj.transform.parent = m_Grid.transform;
			InstanceGameObj.transform.localPosition = Vector3.zero;
			// The drag component links the clone to m_Drag, so dragging on a button scrolls the
			// grid.
			UIDragPanelContents UIDrag = InstanceGameObj.AddComponent<UIDragPanelContents>();
			UIDrag.draggablePanel = m_Drag;
			
			Unity3DTools.SetGameObjectActive(InstanceGameObj, true);
			
			RentMercItemBtn itemBtn = InstanceGameObj.GetComponent<RentMercItemBtn>();
			itemBtn.RentMercUnit = iterData;
			itemBtn.purchaseableDiscount = PurchaseableResponse.findTargetDiscount(allPurchaseableDiscountList, StoreType.RENTMERC, iterData.RentMercXmlData.uID);
			itemBtn.SetUpStoreItemSpriteLatest(iterData.RentMercXmlData.pProductTag, iterData.uSort);
			itemBtn.NeedSelfLateUpdate = true;
			
			UIEventListener.Get(InstanceGameObj).onClick = OnMercRentBtnClick;
		}

		CleanUpLoadWnd();
		m_Grid.Reposition();

		// The template is destroyed only after every clone has been made from it.
		Unity3DTools.DestroyGameObject(receivedActive);
	}

	/// <summary>
	/// Set on every click, even before the null check below, and read by both OnRentMerc and
	/// OnRentMercSuccess, so a later click replaces the rental target.
	/// </summary>
	private RentMercItemBtn m_CurrentRentMercItem;
	private void OnMercRentBtnClick(GameObject receivedActive)
	{
		RentMercItemBtn mercItem = receivedActive.GetComponent<RentMercItemBtn>();
		m_CurrentRentMercItem = mercItem;

		if(mercItem == null ||
			mercItem.RentMercUnit == null)
			return;

		PurchaseableResponse pResponse = GData.Instance.GetParam<PurchaseableResponse> ();
		ArrayParams<PurchaseableDiscount> allPurchaseableDiscount = pResponse.allDiscountParams;
		List<PurchaseableDiscount> allPurchaseableDiscountList = allPurchaseableDiscount == null ? new List<PurchaseableDiscount>() : allPurchaseableDiscount.GetAll();
		List<PurchaseableDiscount> currentRentMercDiscount = PurchaseableResponse.findTargetDiscount(allPurchaseableDiscountList, StoreType.RENTMERC, m_CurrentRentMercItem.RentMercUnit.RentMercXmlData.uID);

		DateTime untilTime = ClientParams.NOWSERVERUTCTIME;
		PurchaseableDiscount currentDiscount = null;
		GameRecordsParams gameRecords = GData.Instance.GetParam<GameRecordsParams> ();
		
		// The first discount whose time window contains the server time wins, unless it is daily
		// and already used today. Example: expired A, active daily B used today, active C gives C.
		foreach(PurchaseableDiscount iterDiscount in currentRentMercDiscount)
		{
			if (currentDiscount != null)
				break;

			if (iterDiscount.startTime <= untilTime && iterDiscount.endTime >= untilTime) 
			{
				GameRecordUnit currentGameRecord = gameRecords.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.DISCOUNTRENTMERC, iterDiscount.rowID);
				if (iterDiscount.isDaily && GameRecordUnit.isDailyUsed(untilTime, currentGameRecord))
					continue;

				currentDiscount = iterDiscount;
			}
		}

		// With no discount the list price is used; otherwise GetDiscountPrice derives the price
		// from the list price and the discount.
		int nPrice = currentDiscount == null?(int)mercItem.RentMercUnit.uPrice:PurchaseableDiscount.GetDiscountPrice ((int)(mercItem.RentMercUnit.uPrice), currentDiscount);

		AccountParams account = GData.Instance.GetParam<AccountParams> ();
		// Both branches compare points with the price actually charged: the discounted nPrice or
		// the list price.
		if(currentDiscount != null)
		{
			if (account.POINTS < nPrice)
			{
				Message.StatusMessage(this, _STRINGDATA_.GetString(_STRINGKEY_.COMMON_PURCHASE_FAIL_NO_MONEY), null);
				return;
			}
		}
		else
		{
			if (account.POINTS < mercItem.RentMercUnit.uPrice)
			{
				Message.StatusMessage(this, _STRINGDATA_.GetString(_STRINGKEY_.COMMON_PURCHASE_FAIL_NO_MONEY), null);
				return;
			}
		}

		string WillBuyMercMsg = string.Format (_STRINGDATA_.GetString(_STRINGKEY_.STORE_COMFIRM_MSG_RENTMERC), 
		                                      mercItem.RentMercUnit.RentMercXmlData.pRentMercName,
		                                      nPrice);
		// The discount description is added in parentheses when one applies; OnRentMerc runs only
		// if the player confirms.
		Message.ChooseMessage(this, (currentDiscount == null ? WillBuyMercMsg : string.Format("{0}( {1} )", WillBuyMercMsg , PurchaseableDiscount.GetDiscountDescription(currentDiscount))), OnRentMerc);
	}

	private void OnRentMerc ()
	{
		// The session fields from pushSID go with the store entry id and the store type sent as a
		// number.
		Dictionary<string, string> pData = ClientParams.pushSID();
		
		pData.Add("rentmercstoreid", m_CurrentRentMercItem.RentMercUnit.RentMercXmlData.uID.ToString());
		pData.Add("currencytype", ((uint)StoreType.RENTMERC).ToString());
		
		RequestFlowManager.postRequest("mercenaryrentstore_.php", pData, OnRentMercSuccess);
	}

	private void OnRentMercSuccess (BaseParams receivedParams)
	{
		SoundManage.LoadSE(DownLoadManage.SoundEffect.COMMON_BUTTON_CONFIRM, this.gameObject);

		RecruitComplexMercenary complexMercParams = new RecruitComplexMercenary (receivedParams.jsonObject);

		AllNewRequestParams requests = GData.Instance.GetParam<AllNewRequestParams> ();
		AllNewRequestParams requestsResult = complexMercParams.newRequest.dataAllNewRequest;

		// Each new-request entry from the reply replaces the matching one in the shared list.
		foreach (NewRequestUnit iterNewRequest in requestsResult.GetAll())
		{
			requests.replace(iterNewRequest);
		}

		MercenariesParams myMercs = GData.Instance.GetParam<MercenariesParams>();
		MercenarySkillsParams myMercsSkills = GData.Instance.GetParam<MercenarySkillsParams> ();

		List<MercenaryUnit> mercenarysInsResult = new List<MercenaryUnit>();

		// Each recruited mercenary is added with its skills, and the added units are collected in
		// mercenarysInsResult.
		foreach(RecruitUnit iterRecruitI in complexMercParams.allMerc.GetAll())
		{
			mercenarysInsResult.Add(myMercs.Add(iterRecruitI.recruitMercenary));
			myMercsSkills.addArray(iterRecruitI.recruitMercenarySkills.GetLinkedListAll());
		}

		UserParams receivedUserParams = GData.Instance.GetParam<UserParams> ();
		complexMercParams.updateAboutUserParams (receivedUserParams);

		// The rented-mercenary params are rebuilt from the reply and replace the stored instance
		// wholesale.
		RentMercenariesParams currentRentMercenaries = new RentMercenariesParams(receivedParams.jsonObject);
		GData.Instance.SetParam<RentMercenariesParams>(currentRentMercenaries);

		Message.StatusMessage(this, string.Format(_STRINGDATA_.GetString(_STRINGKEY_.RENTMERCENARY_CONTRACT_SIGNED), m_CurrentRentMercItem.RentMercUnit.RentMercXmlData.mercXmlData.pName),null);
	}
}
