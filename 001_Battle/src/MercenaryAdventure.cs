/*
 * Drives the activity panel for one selected mercenary. Assigning operateMercenary loads its
 * skills and flags a refresh. LateUpdate then rebuilds the labels, background and click handler
 * from the mercenary's activity package, its HP and the adventure counters, and Update keeps the
 * time label ticking until the package reports finished. When an adventure is allowed, a tap opens
 * a confirmation through Message.ChooseMessage; confirming posts the request, and the response
 * updates activities and game records before the panel is shown again. Rented mercenaries, and
 * mercenaries that are occupying or garrisoned, get click handlers that show a status message
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.Item;
using ObleFen.GameData;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLAdventure;
using ObleFen.GameData.SQLString;
using ObleFen.GameData.SQLStore;

[AddComponentMenu(null)]
public class MercenaryAdventure : MonoBehaviour {

	#region other variables
	public UILabel ActivityTitle;
	public UILabel ActivityTimeLabels;
	public UILabel ActivityDescriptionLabels;
	public UILabel ActivityStatusLabels;
	public UISprite ActivityDescriptionBackground;
	public UIEventListener AcitvityEventListener;
	[HideInInspector]
	private MercenaryDetails_Activits m_OperateMercenaryDetails;
	[HideInInspector]
	private MercenaryUnit m_OperateMercenary;
	[HideInInspector]
	private LinkedList<MercenarySkill> m_OperateMercenarySkills;
	/// <summary>
	/// Package found for the mercenary in LateUpdate, where null means the mercenary is idle;
	/// Update reads it every frame to format the time label.
	/// </summary>
	private ActivitiesManager.ActivitiesPackage m_OperateActivityPackage;
	/// <summary>
	/// Copied from the package's finished flag in the busy branches; once true, Update stops
	/// rewriting the time label.
	/// </summary>
	private bool m_bFinish;
	/// <summary>
	/// Captured in tapForActives so that startConnectedToServer, which the confirmation calls with
	/// no arguments, posts the same adventure the player confirmed.
	/// </summary>
	private SQLAdventure._ADVENTURECLIENTDATA_ m_CurrentAdventure;
	/// <summary>
	/// Starts true so the first LateUpdate builds the panel; the operateMercenary setter and
	/// OnEnable set it again, and LateUpdate clears it when done.
	/// </summary>
	private bool m_bNeedLateUpdate = true;
	/// <summary>
	/// Read once when the component is created and applied in Start; a null row leaves the title
	/// empty.
	/// </summary>
	private _STRINGDATA_ m_Label = _STRINGDATA_.GetData (8503);

	#endregion

	public MercenaryDetails_Activits operateMercenaryDetails {

		get { return m_OperateMercenaryDetails;}
		set { m_OperateMercenaryDetails = value;}

	}

	public MercenaryUnit operateMercenary {

		get { return m_OperateMercenary;}
		// Skills are looked up by the mercenary's uId, or cleared for null. In both cases the
		// panel is flagged so the next LateUpdate redraws it.
		set {

			m_OperateMercenary = value;
			if(m_OperateMercenary != null) {

				MercenarySkillsParams result = GData.Instance.GetParam<MercenarySkillsParams>();
				m_OperateMercenarySkills = result.getTargetMercenarySkills(m_OperateMercenary.uId);

			}
			else {
				m_OperateMercenarySkills = null;
			}
			m_bNeedLateUpdate = true;

		}

	}

	public LinkedList<MercenarySkill> operateMercenarySkills {

		get { return m_OperateMercenarySkills;}

	}

	#region Unity_Structure_Functions
	private void Start() {
		
		ActivityTitle.text = m_Label == null ? string.Empty : m_Label.pString;

	}

	private void Update() {

		if(m_bFinish || m_OperateActivityPackage == null)
			return;

		// Occupy and garrison use formatTimeContinue, adventure uses formatTimeMaxHour, and any
		// other type shows a fixed placeholder.
		if(m_OperateActivityPackage.type == MERCENARYSTATE.OCCUPY || m_OperateActivityPackage.type == MERCENARYSTATE.GARRISION) {

			ActivityTimeLabels.text = m_OperateActivityPackage.formatTimeContinue;
		}
		else if(m_OperateActivityPackage.type == MERCENARYSTATE.ADVENTURE) {

			ActivityTimeLabels.text = m_OperateActivityPackage.formatTimeMaxHour;
		}
		else {
			ActivityTimeLabels.text = "--:--:--";
		}

	}

	private void OnEnable() {

		// Becoming enabled flags a redraw, because activity state may have changed while the panel
		// was hidden and LateUpdate would otherwise skip.
		m_bNeedLateUpdate = true;
	}

	/// <summary>
	/// Rebuilds the whole panel at most once per flag, after Update has run, so all state changes
	/// in a frame are drawn together.
	/// </summary>
	private void LateUpdate() {

		if(!m_bNeedLateUpdate)
			return;

		// With no mercenary, every label, handler and the background atlas are cleared, so nothing
		// from the previous mercenary stays visible.
		if(m_OperateMercenary == null) {
			ActivityTimeLabels.text = string.Empty;
			ActivityStatusLabels.text = string.Empty;
			ActivityDescriptionLabels.text = string.Empty;
			AcitvityEventListener.onClick = null;
			ActivityDescriptionBackground.spriteName = string.Empty;
			ActivityDescriptionBackground.atlas = null;
		}
		else {
			
			ActivitiesManager.ActivitiesPackage answerPackage = ActivitiesManager.getActivityPackageWithMercenaryID(m_OperateMercenary.uId);

			if(m_OperateActivityPackage != answerPackage  || m_bNeedLateUpdate) {

				m_OperateActivityPackage = answerPackage;

				string bgName = string.Empty;

				// The idle case picks among three branches in order, and together they cover every
				// combination of count and HP. For example, with maxAdventureCount 5,
				// dailyAdventureCount 3 and HP above MINIACTIVEHP, the first branch allows a tap.
				// With daily 5 of max 5, the second branch applies whatever the HP. With count
				// left but HP at or below MINIACTIVEHP, the third applies. An exhausted count is
				// reported before low HP.
				if(m_OperateActivityPackage == null) {

					ActivityTimeLabels.text = "0:0:0";
					ActivityDescriptionLabels.text = string.Empty;

					GameRecordsParams grParams = GData.Instance.GetParam<GameRecordsParams>();
					uint targetMaxAdventure = grParams.maxAdventureCount;
					uint targetDailyAdventure = grParams.dailyAdventureCount;

					if(targetMaxAdventure > targetDailyAdventure && m_OperateMercenary.nHP > SQLMercenary._MERCENARYDATA_.MINIACTIVEHP) {

						ActivityStatusLabels.text = string.Empty;

						// Rented mercenaries get the masked background and the rent message even
						// when an adventure would otherwise be allowed.
						if(m_OperateMercenary.mercenaryData.bIsRent) {
							AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
							bgName = "ActivitiesMask";
						}
						else {
							AcitvityEventListener.onClick = tapForActives;
							bgName = "Activities";
						}
					}
					else if (targetMaxAdventure <= targetDailyAdventure){
						
						ActivityStatusLabels.text = _STRINGDATA_.GetString(4201);

						if(m_OperateMercenary.mercenaryData.bIsRent) {
							AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
						}
						else {
							AcitvityEventListener.onClick = OnAdventureCountNotEnoughFailed;
						}

						bgName = "ActivitiesMask";

					}
					else if(m_OperateMercenary.nHP <= SQLMercenary._MERCENARYDATA_.MINIACTIVEHP) {

						_STRINGDATA_ targetString = _STRINGDATA_.GetData(4202);
						ActivityStatusLabels.text = targetString.pString;

						if(m_OperateMercenary.mercenaryData.bIsRent) {
							AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
						}
						else {
							// A non-rented mercenary with low HP gets no click handler, so a tap
							// does nothing.
							AcitvityEventListener.onClick = null;
						}
						bgName = "ActivitiesMask";
					}

				}
				else if(m_OperateActivityPackage.type == MERCENARYSTATE.OCCUPY) {

					string targetString = string.Format(_STRINGDATA_.GetString(8516), m_OperateActivityPackage.activityDescription);
					ActivityDescriptionLabels.text = string.Format  ("{0}\n{1}", targetString, _STRINGDATA_.GetString(4205));
					ActivityStatusLabels.text = m_OperateActivityPackage.activityDescription;

					if(m_OperateMercenary.mercenaryData.bIsRent) {
						AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
					}
					else {
						AcitvityEventListener.onClick = UnableActionRequest;
					}

					bgName = "ActivitiesMask";
					// The finished flag is copied so that Update stops once the activity is done.
					m_bFinish = answerPackage.finished;

				}
				else if(m_OperateActivityPackage.type == MERCENARYSTATE.GARRISION) {
					ActivityDescriptionLabels.text = _STRINGDATA_.GetString(5135);
					ActivityStatusLabels.text = _STRINGDATA_.GetString(5148);

					if(m_OperateMercenary.mercenaryData.bIsRent) {
						AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
					}
					else {
						AcitvityEventListener.onClick = UnableActionRequest;
					}

					bgName = "ActivitiesMask";
					m_bFinish = answerPackage.finished;
				}
				else {
					_STRINGDATA_ StringRowOne = _STRINGDATA_.GetData(29);
					ActivityDescriptionLabels.text = StringRowOne == null ? string.Empty : StringRowOne.pString;
					ActivityStatusLabels.text = m_OperateActivityPackage == null ? string.Empty : m_OperateActivityPackage.activityDescription;

					if(m_OperateMercenary.mercenaryData.bIsRent) {
						AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
					}
					else {
						AcitvityEventListener.onClick = callForActivityPackageActivite;
					}

					bgName = "ActivitiesMask";
					m_bFinish = answerPackage.finished;
				}

				// The background is loaded from the Mercenary_Details atlas under the name chosen
				// above; each branch sets bgName before this call.
				DownLoadManage.LoadUnit(ActivityDescriptionBackground, true, DownLoadManage.ResourceType.AtlasUI, "Mercenary_Details", bgName, onAtlasLoadFinish);


			}

		}

		// Clears the flag even when no mercenary is set, so the next frame skips until something
		// flags it again.
		m_bNeedLateUpdate = false;
	}

	/// <summary>
	/// Assigns the loaded atlas with a fixed sprite name and resizes the background to the sprite's
	/// native size.
	/// </summary>
	private void onAtlasLoadFinish(GameObject receivedActive) {

		ActivityDescriptionBackground.atlas = receivedActive.GetComponent<UIAtlas>();
		ActivityDescriptionBackground.spriteName = "adventure";
		ActivityDescriptionBackground.MakePixelPerfect();

	}

	#endregion

	/// <summary>
	/// Hides the details panel, then passes MercenaryDetails.awakeSelf to the package's
	/// selfMessageActive as its callback.
	/// </summary>
	private void callForActivityPackageActivite(GameObject receivedActive) {

		if(m_OperateActivityPackage == null)
			return;

		Unity3DTools.SetGameObjectActive(MercenaryDetails.self, false);
		m_OperateActivityPackage.selfMessageActive(RequestFlowManager.currentPatchManage, MercenaryDetails.awakeSelf);
		
	}



	/// <summary>
	/// Detaches its own click handler first so that repeated taps cannot open a second
	/// confirmation; the handler is restored if the mercenary has no adventure data. It then hides
	/// this panel and the combine button's click until finishActive runs. bDestroySelf: false keeps
	/// the message open, and the success path closes it with Message.destroyCurrent.
	/// </summary>
	private void tapForActives(GameObject receivedAskActive) {

		UIEventListener.Get(receivedAskActive).onClick = null;
		m_CurrentAdventure = m_OperateMercenary.adventureClientData;
		if(m_CurrentAdventure == null) {
			UIEventListener.Get(receivedAskActive).onClick = tapForActives;
			return;
		}

		monobehaviourActive(this, false);

		if(operateMercenaryDetails != null) {
			operateMercenaryDetails.CombinBtn.onClick = null;
		}

		RequestFlowManager managner = RequestFlowManager.currentPatchManage;

		Message.ChooseMessage(managner, m_OperateMercenary.getAdventureString(m_CurrentAdventure), startConnectedToServer, finishActive, bDestroySelf: false);


	}

	/// <summary>
	/// Posts the captured adventure's parameters with the session id. On a response, it pushes the
	/// new activity package, replaces the affected game records, shows the panel again, refreshes
	/// the combine button, closes the confirmation and plays the adventure sound, in that order.
	/// </summary>
	private void startConnectedToServer() {

		SQLAdventure._ADVENTURECLIENTDATA_ targetAdventure = m_CurrentAdventure;
		Dictionary<string, string> pDic = m_OperateMercenary.getAdventureParams(targetAdventure);

		RequestFlowManager.postRequest(
			"mercadventure_.php",
			ClientParams.pushSID(pDic),
			receivedParams => {
				AdventureResponse result = new AdventureResponse(receivedParams.jsonObject);
				ActivitiesManager.pushActivityPackageWith(result.mercenaryActivityParams);

				GameRecordsParams grParams = GData.Instance.GetParam<GameRecordsParams>();
				grParams.replace(result.effectGameRecords);

				finishActive();

				if(operateMercenaryDetails != null) {

					operateMercenaryDetails.updateCombinBtn();
				}

				Message.destroyCurrent();

				SoundManage.LoadSE(DownLoadManage.SoundEffect.ADVENTURE, MercenaryDetails.self.gameObject);
			});

	}



	/// <summary>
	/// Overload with the GameObject signature used by UI callbacks; it only forwards to the
	/// parameterless version.
	/// </summary>
	private void finishActive(GameObject receivedActive) {
		finishActive();
	}

	private void finishActive() {
		monobehaviourActive(this, true);
	}

	/// <summary>
	/// Toggles the panel's object and component, the click listener's object and the details panel
	/// as one unit; a null target is ignored. tapForActives calls it with false and finishActive
	/// with true.
	/// </summary>
	private static void monobehaviourActive(MercenaryAdventure target, bool bValue) {

		if(target == null)
			return;

		Unity3DTools.SetGameObjectActive(target, bValue);
		Unity3DTools.SetMonoBehaviourActive(target, bValue);
		Unity3DTools.SetGameObjectActive(target.AcitvityEventListener, bValue);
		Unity3DTools.SetGameObjectActive(target.operateMercenaryDetails, bValue);

	}


	private void UnableActionRequest(GameObject receivedActive) {

		// Formats the status text with the mercenary's name and the status string of its current
		// package.
		string messageString = string.Format(_STRINGDATA_.GetString(4016), m_OperateMercenary.mercenaryData.pName, ActivitiesManager.GetActivityStatusStringByActivityType(m_OperateActivityPackage));

		Message.StatusMessage(this, messageString);
	}

	private void OnRentMercenaryActionFailed(GameObject receivedActive) {
		Message.StatusMessage(this, _STRINGDATA_.GetString(5189));
	}

	private void OnAdventureCountNotEnoughFailed(GameObject receivedActive) {
		GameRecordsParams grData = GData.Instance.GetParam<GameRecordsParams>();
		_STOREDATA_ nData = _STOREDATA_.GetData(2012);
		List<PurchaseableDiscount> pData = Mercenary.self.CurrentPurchaseDiscount;
		List<PurchaseableDiscount> tData = PurchaseableResponse.findTargetDiscount(pData, StoreType.GENIE, nData.uId);
		PurchaseableDiscount finalResult = null;
		DateTime nowTime = ClientParams.NOWSERVERUTCTIME;

		foreach(PurchaseableDiscount disUnit in tData) {
			if(finalResult != null)
				break;

			if(disUnit.startTime <= nowTime && disUnit.endTime >= nowTime) {
				GameRecordUnit gUnit = grData.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.FIXED_RANDOM_SUCCESSCOUNTFIVEFIFTY, disUnit.rowID);
				if(disUnit.isDaily && GameRecordUnit.isDailyUsed(nowTime, gUnit)) {
					continue;
				}
				finalResult = disUnit;
			}
		}
		
		int getPrice = finalResult != null ? PurchaseableDiscount.GetDiscountPrice(nData.nPrice, finalResult) : nData.nPrice;
		string messageString =  nData.sellInfo(getPrice);
		string noticeString = _STRINGDATA_.GetString(4201);
		messageString = string.Format("{0}\n{1}", noticeString, messageString);

		// Shows the same text used for the status label in the count-exhausted branch of
		// LateUpdate.
		Message.StatusMessage(this, _STRINGDATA_.GetString(4201));

	}



	private void onConnectedToServerFinish(BaseParams receivedParams) {

		SoundManage.LoadSE(DownLoadManage.SoundEffect.DIAMND, gameObject);

		StorePurcahseResponse result = new StorePurcahseResponse(receivedParams.jsonObject);


		GameRecordsParams gRecordParams = GData.Instance.GetParam<GameRecordsParams>();
		gRecordParams.replace(result.effectGameRecords);

		MercenariesParams mercParams = GData.Instance.GetParam<MercenariesParams>();
		mercParams.replace(result.effectMercenaries);

		UserParams uParams = GData.Instance.GetParam<UserParams>();
		result.updateAboutUserParams(uParams);

		TownParams town = GData.Instance.GetParam<TownParams>();
		result.updateAboutTownParams(town.GetDefaultTown());

		m_bNeedLateUpdate = true;
		Message.StatusMessage(this, _STRINGDATA_.GetString(262));

	}

	private void OnConnectedToServerFailed() {

		Message.destroyCurrent();
		m_bNeedLateUpdate = true;

	}


}
