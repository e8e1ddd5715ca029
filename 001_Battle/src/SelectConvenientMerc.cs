/*
 * Lets the player pick a mercenary to receive a store item, then buys that item for the chosen
 * mercenary. Assigning storeSelect starts loading a draggable card panel. When the panel arrives,
 * a card template is loaded into its grid and cloned once for each eligible mercenary, and the
 * template is then destroyed. Clicking a card hides the UI and shows a confirmation dialog that
 * includes any active discount. Confirming posts the purchase request, while cancelling shows the
 * UI again. On success the shared game data is replaced, and onFinish destroys this window and
 * sends targetMethod to targetObject, just as the exit button does.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Town;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameData.SQLStore;
using ObleFen.GameData.SQLString;
using ObleFen.Utilities.Common;
using ObleFen.GameData.SQLMercenary;

[AddComponentMenu(null)]
public class SelectConvenientMerc : MonoBehaviour
{
	private UIDraggablePanel m_DragPlan;

	public GameObject m_GameObjectRoot;

	public UIEventListener ExitBtn;

	[HideInInspector]
	private MercenaryUnit m_OperateMercenary;

	[HideInInspector]
	private _STOREDATA_ m_StoreSelect;

	[HideInInspector]
	private GameObject m_TargetObject;

	/// <summary>
	/// Name of the method sent through SendMessage to m_TargetObject when this window closes; with
	/// RequireReceiver, Unity logs an error if no component on the target has that method.
	/// </summary>
	private string m_TargetMethod;

	public MercenaryUnit operateMercenary
	{
		get
		{
			return m_OperateMercenary;
		}
		set
		{
			m_OperateMercenary = value;
		}
	}

	/// <summary>
	/// The setter does more than store the value: every assignment requests another panel load, so
	/// set targetObject, targetMethod and operateMercenary alongside it.
	/// </summary>
	public _STOREDATA_ storeSelect
	{
		get
		{
			return m_StoreSelect;
		}
		set
		{
			m_StoreSelect = value;

			setDarg();
		}
	}

	public GameObject targetObject
	{
		get
		{
			return m_TargetObject;
		}
		set
		{
			m_TargetObject = value;
		}
	}

	public string targetMethod
	{
		get
		{
			return m_TargetMethod;
		}
		set
		{
			m_TargetMethod = value;
		}
	}

	/// <summary>
	/// Called only at the end of InstantiateCard, so the exit handler is attached only after the
	/// card list has been built.
	/// </summary>
	private void SetListener()
	{
        ExitBtn.onClick = (Esc) =>
		{
			Unity3DTools.DestroyGameObject(gameObject);

			if(m_TargetObject != null && !string.IsNullOrEmpty(m_TargetMethod))
			{
				m_TargetObject.SendMessage(m_TargetMethod, SendMessageOptions.RequireReceiver);
			}
		};
	}
	
	/// <summary>
	/// Loads the MercenaryCardDrag prefab onto the battle UI layer, and LoadCard receives the
	/// instance.
	/// </summary>
	private void setDarg()
	{
		DownLoadManage.LoadUI(this, TargetLayer.TargetLayer_BattleUI, "MercenaryPrefab", "MercenaryCardDrag", LoadCard, null);
	}

	private void LoadCard(GameObject receivedDarg)
	{
		m_DragPlan = receivedDarg.GetComponent<UIDraggablePanel>();

		receivedDarg.name = "MercenaryCardDrag_SelectCompoundMerc";
		// Places the panel 10 units along negative z from this window's local position.
		receivedDarg.transform.localPosition = transform.localPosition + new Vector3(0, 0, -10);
		
		UIGrid grid = m_DragPlan.GetComponentInChildren<UIGrid>();
		
		// The MercenaryCard prefab is loaded as a child of the panel's grid and serves as the
		// template for InstantiateCard.
		DownLoadManage.LoadUI(m_DragPlan, TargetLayer.TargetLayer_BattleUI, "MercenaryPrefab", typeof(MercenaryCard).Name, grid.gameObject, InstantiateCard, null);
	}

	/// <summary>
	/// Builds one card for each candidate mercenary, wires its drag and click handlers, lays out
	/// the grid, and only then installs the exit listener.
	/// </summary>
	private void InstantiateCard(GameObject receivedCardObject)
	{
		UIGrid grid = m_DragPlan.GetComponentInChildren<UIGrid>();
		
		// The template stays inactive so it never shows itself, and each clone is activated
		// separately after its components are added.
		Unity3DTools.SetGameObjectActive(receivedCardObject, false);
		
		MercenariesParams mercenariesParams = GData.Instance.GetParam<MercenariesParams>();

		List<MercenaryUnit> listMercenaryUnits = new List<MercenaryUnit>();
		
		// Only the heal and expand-point effect codes produce candidates; any other code leaves
		// the list empty, so no cards are created.
		switch(m_StoreSelect.EffectCode)
		{
		case EFFECTCODE.EFFECTCODE_MERCENARY_HEAL: listMercenaryUnits = mercenariesParams.getMercenariesHPNotMax(); break;
		case EFFECTCODE.EFFECTCODE_MERCENARYEXPANDPOINT: listMercenaryUnits = mercenariesParams.getMercenariesPointsUsed(); break;
		}
		
		// Counts only the cards actually created, which keeps the names consecutive; for example,
		// with three mercenaries where the second is in an activity, the cards are named for
		// indices 0 and 1.
		int i = 0;
		
		foreach(MercenaryUnit mercenaryUnit in listMercenaryUnits)
		{
			ActivitiesManager.ActivitiesPackage targetPackage = ActivitiesManager.getActivityPackageWithMercenaryID(mercenaryUnit.uId);
			
			// Mercenaries tied to an activity package are skipped, and so is the mercenary in
			// operateMercenary when one is set.
			if(null == targetPackage)
			{
				if(null == m_OperateMercenary || mercenaryUnit.uId != m_OperateMercenary.uId)
				{
					GameObject cardObject = Instantiate(receivedCardObject) as GameObject;
					
					cardObject.name = _MERCENARYDATA_.getCardFormatName(i);
					cardObject.transform.parent = grid.transform;
					cardObject.transform.localPosition = Vector3.zero;
					
					UIDragPanelContents dragContent = cardObject.AddComponent<UIDragPanelContents>();
					
					dragContent.draggablePanel = m_DragPlan;
					
					UIEventListener listener = cardObject.AddComponent<UIEventListener>();
					
                    // cardObject is declared inside the loop body, so each lambda captures its own
                    // card.
                    listener.onClick = (Esc) =>
					{
						onCardClick(cardObject);
					};
					
					Unity3DTools.SetGameObjectActive(cardObject, true);
					
					MercenaryCard mercenaryCard = cardObject.GetComponent<MercenaryCard>();
					
					mercenaryCard.currentMercUnit = mercenaryUnit;
					
					++i;
				}
			}
		}
		
		grid.repositionNow = true;
		
		// The template is needed only as a cloning source, so it is removed once every card
		// exists.
		Unity3DTools.DestroyGameObject(receivedCardObject);
		
		SetListener();
	}
	
	/// <summary>
	/// Hides the panel and root, picks the first usable discount for this store item, and asks for
	/// confirmation with the price text.
	/// </summary>
	private void onCardClick(GameObject receivedActive)
	{
		StopAllCoroutines();
		
		Unity3DTools.SetGameObjectActive(m_DragPlan, false);
		Unity3DTools.SetGameObjectActive(m_GameObjectRoot, false);
		
		SoundManage.LoadSE(DownLoadManage.SoundEffect.SE_UICLICK, gameObject);
		
		MercenaryCard theMercCard = receivedActive.GetComponent<MercenaryCard>();
		
		_MERCENARYDATA_ mercenaryData = theMercCard.currentMercUnit.mercenaryData;
		
		PurchaseableResponse purchaseableResponse = GData.Instance.GetParam<PurchaseableResponse>();

		ArrayParams<PurchaseableDiscount> allDiscountArray = purchaseableResponse.allDiscountParams;
		// A missing discount array is treated as an empty list, so the loop below simply finds
		// nothing.
		List<PurchaseableDiscount> allDiscountList = allDiscountArray == null ? new List<PurchaseableDiscount>() : allDiscountArray.GetAll();

		List<PurchaseableDiscount> targetDiscountList = PurchaseableResponse.findTargetDiscount(allDiscountList, StoreType.TYPE_STORE, m_StoreSelect.uId);

		GameRecordsParams gameRecordsParam = GData.Instance.GetParam<GameRecordsParams>();

		DateTime nowServerUTCTime = ClientParams.NOWSERVERUTCTIME;

		PurchaseableDiscount targetDiscount = null;

		// Takes the first discount whose window includes now at both ends; a daily discount
		// already used today is skipped in favour of later entries.
		foreach(PurchaseableDiscount purchaseableDiscount in targetDiscountList)
		{
			if(null != targetDiscount)
			{
				break;
			}

			if(purchaseableDiscount.startTime <= nowServerUTCTime && purchaseableDiscount.endTime >= nowServerUTCTime)
			{
				GameRecordUnit gameRecordsUnit = gameRecordsParam.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.GAMERECORDTYPEPARAMS_STOREDISCOUNTUSE, purchaseableDiscount.rowID);

				if(purchaseableDiscount.isDaily && GameRecordUnit.isDailyUsed(nowServerUTCTime, gameRecordsUnit))
				{
					continue;
				}

				targetDiscount = purchaseableDiscount;
			}
		}

		// With a discount, its description is appended in parentheses after the normal price text.
		Message.ChooseMessage
		(
			this, 
			null == targetDiscount ? m_StoreSelect.SellInfoToName(mercenaryData.pName, m_StoreSelect.nPrice) : string.Format("{0}( {1} )", m_StoreSelect.SellInfoToName(mercenaryData.pName, m_StoreSelect.nPrice), PurchaseableDiscount.GetDiscountDescription(targetDiscount)), 
            () =>
			{
				// The store item's uId and the chosen mercenary's uId become the request's
				// itemstoreid and exparam.
				onConfirmToBuy(m_StoreSelect.uId, theMercCard.currentMercUnit.uId);
			},
			OnCancel
		);
	}
	
	/// <summary>
	/// Adds the item id and extra parameter to the session fields and posts them to the purchase
	/// endpoint, with onFinish passed as the second callback.
	/// </summary>
	private void onConfirmToBuy(uint uItemId, uint uExParam)
	{
		Dictionary<string, string> dataPublic = ClientParams.pushSID();
		
		dataPublic.Add("itemstoreid", uItemId.ToString());
		dataPublic.Add("exparam", uExParam.ToString());
		
		RequestFlowManager.postRequest("itemstorebuy_.php", dataPublic, onConnectedToServerFinish, onFinish);
		
		m_StoreSelect = null;
	}
	
	/// <summary>
	/// Applies the purchase result to the records, mercenaries, user and default town data, then
	/// shows a success message that closes the window through onFinish.
	/// </summary>
	private void onConnectedToServerFinish(BaseParams receivedParams)
	{
		SoundManage.LoadSE(DownLoadManage.SoundEffect.SE_10_BUY, m_TargetObject);
		StorePurcahseResponse actionResponse = new StorePurcahseResponse(receivedParams.jsonObject);
		
		GameRecordsParams recordsParams = GData.Instance.GetParam<GameRecordsParams>();
		recordsParams.replace(actionResponse.effectGameRecords);
		
		MercenariesParams mercenariesParams = GData.Instance.GetParam<MercenariesParams>();
		mercenariesParams.replace(actionResponse.effectMercenaries);
		
		UserParams userParams = GData.Instance.GetParam<UserParams>();
		(actionResponse as ComplexUserResponseParams).updateAboutUserParams(userParams);
		
		TownParams townsParams = GData.Instance.GetParam<TownParams>();
		(actionResponse as ComplexTownResponseParams).updateAboutTownParams(townsParams.GetDefaultTown());
		
		Message.StatusMessage(this, _STRINGDATA_.GetString( STRING_COMMON.STRINGCOMMON_SUCCEEDINTO ), onFinish);
	}
	
	/// <summary>
	/// Closes the open message, destroys this window (OnDestroy also removes the card panel) and
	/// notifies the target.
	/// </summary>
	private void onFinish()
	{
		Message.destroyCurrent();
		
		Unity3DTools.DestroyGameObject(gameObject);
		
		if(m_TargetObject != null && !string.IsNullOrEmpty(m_TargetMethod))
		{
			m_TargetObject.SendMessage(m_TargetMethod, SendMessageOptions.RequireReceiver);
		}
	}
	
	/// <summary>
	/// Reverses the hiding done in onCardClick so the player can choose again.
	/// </summary>
	private void OnCancel()
	{
		Unity3DTools.SetGameObjectActive(m_GameObjectRoot, true);
		Unity3DTools.SetGameObjectActive(m_DragPlan, true);
	}

	/// <summary>
	/// The card panel comes from a separate load, so it is destroyed here together with this
	/// window.
	/// </summary>
	private void OnDestroy()
	{
		Unity3DTools.DestroyGameObject(m_DragPlan);
	}
}
