/*
 * Controls a popup that dismisses either one hired mercenary or one post. Assigning
 * recruitMercenary or recruitPost records which server call to make and feeds displayMercenary.
 * That setter rewires the buttons, loads or updates a separate RecruitDisplay, and destroys the
 * popup when given null. The fire button asks for confirmation and then posts a dismiss or delete
 * request. The response updates the shared GData params, notifies the caller through the
 * delegates, and ends in clearSelf. The return button runs m_ReturnActive and also clears.
 */
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Mercenary;
using GDS = ObleFen.GameManager.GData;
using SQL_MERC = ObleFen.GameData.SQLMercenary;
using SQL_STRING = ObleFen.GameData.SQLString;

[AddComponentMenu(null)]
public class RecruitedMercenary : MonoBehaviour {
	public GameObject m_ProcessSimpleCard;
	public RecruitedBox.onFireActivePost m_FirePost;
	public RecruitedBox.onFireActiveMercenary m_FireMercenary;
	public GLoader.voidListener m_ReturnActive;
	private SERVERTYPE m_ServerType = SERVERTYPE.None;
	private RecruitDisplay m_RecruitDisplay;

	[SerializeField]
	private Vector3 m_DisplayPosition = Vector3.zero;
	[SerializeField]
	private GameObject m_RecruitButtonRoot;
	[SerializeField]
	private UIEventListener m_RecruitFire;
	[SerializeField]
	private UIEventListener m_RecruitReturn;

	[HideInInspector]
	private MercenaryUnit m_CurrentRecruitMercenary = null;
	[HideInInspector]
	private PostUnit m_CurrentRecruitPost = null;

	public UISprite m_DisplayDeletePic;

	//變數
	private SQL_MERC._MERCENARYDATA_ m_DisplayMercenary;

	#region _PUBLIC_PROPERTY_

	/// <summary>
	/// Before the display has loaded, the stored value is read and written. After that, the live
	/// transform is used, and the stored value is applied again on every data change.
	/// </summary>
	public Vector3 displayPosition {
		get {
			return m_RecruitDisplay == null ? m_DisplayPosition : m_RecruitDisplay.transform.localPosition;
		}
		set {
			m_DisplayPosition = value;
			if(m_RecruitDisplay != null)
				m_RecruitDisplay.transform.localPosition = m_DisplayPosition;
		}
	}
	public GameObject recruitButtonRoot {
		get {
			return m_RecruitButtonRoot;
		}
		set {
			m_RecruitButtonRoot = value;
		}
	}
	public UIEventListener recruitFire {
		get {
			return m_RecruitFire;
		}
		set {
			m_RecruitFire = value;
		}
	}	
	public UIEventListener recruitReturn {
		get {
			return m_RecruitReturn;
		}
		set {
			m_RecruitReturn = value;
		}
	}	

	public MercenaryUnit recruitMercenary {
		get {
			return m_CurrentRecruitMercenary;
		}
		set {
			//設置唯一性
			m_CurrentRecruitMercenary = value;
			// Clearing the unit resets the server type, and the null displayMercenary that follows
			// destroys this object.
			if(m_CurrentRecruitMercenary == null) {
				displayMercenary = null;
				m_ServerType = SERVERTYPE.None;
			}else {
				m_ServerType = SERVERTYPE.Mercenary;
				displayMercenary = m_CurrentRecruitMercenary.mercenaryData;
			}
		}
	}
	public PostUnit recruitPost {
		get {
			return m_CurrentRecruitPost;
		}
		set {
			//設置唯一性
			m_CurrentRecruitPost = value;
			// Clearing the post resets the server type, and the null displayMercenary that follows
			// destroys this object.
			if (m_CurrentRecruitPost == null) {
				displayMercenary = null;
				m_ServerType = SERVERTYPE.None;
			} else {
				m_ServerType = SERVERTYPE.Post;
				// A post's display data is looked up in the mercenary table by its uPostNumber.
				displayMercenary = SQL_MERC._MERCENARYDATA_.GetData(m_CurrentRecruitPost.uPostNumber);
			}
		}
	}
	//傭兵數據
	public SQL_MERC._MERCENARYDATA_ displayMercenary {
		get {
			return m_DisplayMercenary;
		}
		set {
			m_DisplayMercenary = value;

			// Coroutines and both click handlers are cleared first, so nothing from a previous
			// target survives; the handlers are attached again only when there is data.
			StopAllCoroutines();
			//設置Return的佈署
			if (m_RecruitReturn != null) {
				m_RecruitReturn.onClick = null;
			}
			//設置FireButton的佈署
			if (m_RecruitFire != null) {
				m_RecruitFire.onClick = null;
			}

			//根據提供值佈署
			if (m_DisplayMercenary != null) {
				//讀取Display
				if(m_RecruitDisplay == null)
					DownLoadManage.LoadUI(
						this, GLoader.TargetLayer.SECOND,
						"Recruit", typeof(RecruitDisplay).Name,
						onRecruitDisplayLoadFinish);
				else {
					m_RecruitDisplay.transform.localPosition = m_DisplayPosition;
					m_RecruitDisplay.currentDisplayComplex = m_DisplayMercenary;
				}
				//設置Return
				if(m_RecruitReturn != null)
					m_RecruitReturn.onClick = onReturnButtonClick;
				//設置FireButton
				if(m_RecruitFire != null)
					m_RecruitFire.onClick = onFireButtonClick;
			}else
				Unity3DTools.DestroyGameObject(gameObject);
		}
	}
	#endregion

	//按下解雇鈕
	private void onFireButtonClick(GameObject receivedActive) {
		//沒資料就不應該可以在按下去的
		if (m_ServerType == SERVERTYPE.None)
			return;

		string showText = SQL_STRING._STRINGDATA_.GetString(9069);

		// The delete-picture variant uses template 6004 filled with the mercenary name plus "x1";
		// any other sprite keeps text 9069.
		if (m_DisplayDeletePic.spriteName.Equals("font_rc_delete")) {
			showText = string.Format(SQL_STRING._STRINGDATA_.GetString(6004), displayMercenary.pName + "x1");
		} else {
			showText = SQL_STRING._STRINGDATA_.GetString(9069);
		}

		// Nothing is sent until the user confirms, through onFireMessageConfirm.
		Message.ChooseMessage(this, showText, onFireMessageConfirm, false);
	}

	private void onFireMessageConfirm() {
		//重置雇傭
		if (m_ServerType == SERVERTYPE.None) {
			// With no target, confirmation only closes the popup.
			clearSelf();
			return;
		}

		//發送解雇要求給Server
		if (m_ServerType == SERVERTYPE.Mercenary) {
			// The unit's own dismiss parameters go through ClientParams.pushSID before posting.
			var dismissParams = m_CurrentRecruitMercenary.getDismissParams();
			RequestFlowManager.postRequest(
				"mercdismiss_.php",
				ClientParams.pushSID(dismissParams),
				onDismissMercenaryResponse);
		}else if (m_ServerType == SERVERTYPE.Post) {
			// Deleting a post sends only its id under the key "postid".
			var postKeyValuePair = new System.Collections.Generic.Dictionary<string, string>();
			postKeyValuePair.Add("postid", m_CurrentRecruitPost.uPostId.ToString());

			RequestFlowManager.postRequest(
				"postdatadel_.php",
				ClientParams.pushSID(postKeyValuePair),
				onReceivedServerResponsePost);
		}
	}

	private void onReturnButtonClick(GameObject receivedActive) {
		//委派事件
		if (m_ReturnActive != null)
			m_ReturnActive();
		//重置雇傭
		clearSelf();
	}

	//重置雇傭
	private void clearSelf() {
		Unity3DTools.DestroyGameObject(gameObject);
		Message.destroyCurrent();
	}

	#region _SERVER_RESPONSE_
	private void onDismissMercenaryResponse (BaseParams receivedParams) {
		// The whole reply JSON feeds several param parsers in turn: rent data, user data, and the
		// dismiss result that names the removed mercenary.
		var response = new MercenaryDismissResponse(receivedParams.jsonObject);
		
		//更新亂鬥相關
		var rentParams = new ObleFen.GameManager.RentMercenaries.RentMercenariesParams(receivedParams.jsonObject);
		GDS.Instance.SetParam(rentParams);
		
		//更新使用者相關
		var complexUserParams = new ObleFen.GameManager.User.ComplexUserResponseParams(receivedParams.jsonObject);
		var userParams = GDS.Instance.GetParam<ObleFen.GameManager.User.UserParams>();
		complexUserParams.updateAboutUserParams(userParams);
		
		//本地端端移除傭兵
		var mercenaryUnit = response.deleteMercenary;
		
		var mercParams = GDS.Instance.GetParam<MercenariesParams>();
		// The local copy is removed by the uId from the server reply, and then the skills tied to
		// that id are removed.
		mercParams.Remove(mercenaryUnit.uId);

		//移除技能
		var mercSkillsParams = GDS.Instance.GetParam<ObleFen.GameManager.MercenarySkills.MercenarySkillsParams>();
		mercSkillsParams.removeWithMercenaryID(mercenaryUnit.uId);
		
		//結算
		var gRecordParams = GDS.Instance.GetParam<ObleFen.GameManager.GameRecord.GameRecordsParams>();
		// Game records are replaced with those the dismissal affected; only after that is the
		// caller notified and the popup destroyed.
		gRecordParams.replace(response.effectGameRecords);

		//送信給Caller處理
		if (m_FireMercenary != null)
			m_FireMercenary(m_ProcessSimpleCard, m_CurrentRecruitMercenary);
		//重置雇傭
		clearSelf();
	}
	//從server(DB)得到自己的回應
	private void onReceivedServerResponseMercenary(BaseParams receivedParams) {
		//取得傭兵資料
		MercenariesParams cMercp = GDS.Instance.GetParam<MercenariesParams>();
		ObleFen.GameManager.MercenarySkills.MercenarySkillsParams cMSp = GDS.Instance.GetParam<ObleFen.GameManager.MercenarySkills.MercenarySkillsParams>();
		cMercp.Remove(m_CurrentRecruitMercenary);
		//移除技能
		cMSp.removeWithMercenaryID(m_CurrentRecruitMercenary.uId);
		
		//送信給Caller處理
		if (m_FireMercenary != null)
			m_FireMercenary(m_ProcessSimpleCard, m_CurrentRecruitMercenary);

		//重置雇傭
		clearSelf();
	}

	//從server(DB)得到自己的回應
	private void onReceivedServerResponsePost(BaseParams receivedParams) {
		//取得部署資料
		PostParams postParams = GDS.Instance.GetParam<PostParams>();
		
		//部署陣列
		PostArrayParams postArrayParams = postParams.allPosts;
		postArrayParams.Remove(m_CurrentRecruitPost);

		Unity3DTools.DestroyGameObject(m_ProcessSimpleCard);

		//送信給Caller處理
		if (m_FirePost != null)
			m_FirePost(m_ProcessSimpleCard, m_CurrentRecruitPost);

		//重置雇傭
		clearSelf();
	}
	#endregion

	#region _HIRE_DISPLAY_
	private void onRecruitDisplayLoadFinish(GameObject receivedActive) {
		// Any earlier display is destroyed before the new one is adopted, and then the stored
		// position and current data are applied.
		Unity3DTools.DestroyGameObject(m_RecruitDisplay);
		
		m_RecruitDisplay = receivedActive.GetComponent<RecruitDisplay>();
		m_RecruitDisplay.transform.localPosition = m_DisplayPosition;
		m_RecruitDisplay.currentDisplayComplex = m_DisplayMercenary;
	}
	#endregion

	#region _OTHER 
	/// <summary>
	/// Hides the main command bar while the popup is open.
	/// </summary>
	private void Start() {
		//	隱藏主控制列
		MainControll_Frame.setControllStatus(
			MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.DISAPPEAR);
	}

	//刪除自己
	private void OnDestroy() {
		// The display is loaded through DownLoadManage rather than as part of this object, so it
		// is destroyed explicitly alongside it.
		Unity3DTools.DestroyGameObject(m_RecruitDisplay);
	}
	#endregion

	public enum SERVERTYPE {
		None,
		Mercenary,
		Post
	}
}
