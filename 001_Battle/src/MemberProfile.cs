/*
 * Shows one guild member's detail panel and lets a leader or sub leader kick, promote or demote
 * that member. setupDisplayDetail is the entry point, called after guildMemberButton and
 * guildMember are set. It requests the member's detail from the server. On success it stores the
 * member's stats and towns, builds one TownDetails row per town, and calls SetupListener to fill
 * the labels and wire the buttons. Every action first clears all button handlers. SetupListener
 * restores them when a dialog is cancelled, a request fails or a rank change succeeds, while a
 * kick or exit closes the panel. OnEnable and OnDisable bind and unbind the child ParamsCallBack
 * labels to the received member stats.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.InterfaceManager;
using ObleFen.GameData;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Guild;

[AddComponentMenu("")]
public class MemberProfile : MonoBehaviour
{
	/// <summary>
	/// Scroll panel whose UIGrid child receives the cloned TownDetails rows built in
	/// onTownDetailsLoadFinish.
	/// </summary>
	public UIDraggablePanel	m_TownDragPanel = null;
	
	public GameObject	m_MainRoots = null;
	
	public GameObject	m_Group = null;
	
	/// <summary>
	/// Shows the sum of uAllPeople over all of the viewed member's towns; it reads 0 when the
	/// member has none.
	/// </summary>
	public UILabel		m_LabelAllPeople = null;
	
	public UILabel		m_LabelGuildName = null;
	public UILabel		m_LabelGuildLV = null;
	public UILabel		m_LabelGuildRank = null;
	public UILabel		m_LabelGuildTitle = null;
	public UILabel		m_LabelGuildPeople = null;
	
	public UILabel		m_LabelSelfName = null;
	public UILabel		m_LabelRace = null;
	public UILabel		m_LabelExp = null;
	public UILabel		m_LabelPrestige = null;
	public UILabel		m_LabelSelfComment = null;
	
	public UIEventListener	m_BackBtn = null;
	public UIEventListener	m_OutBtn = null;
	public UIEventListener	m_RankDownRank = null;
	public UIEventListener	m_RankUpRank = null;
	
	/// <summary>
	/// The list entry of the member being viewed; its guildUser supplies the name, rank and user id
	/// that every request and label here uses, and a rank change replaces that guildUser.
	/// </summary>
	[HideInInspector]
	private Guild_MemberBtn	m_GuildMemberButton = null;
	
	/// <summary>
	/// The member list panel that owns this detail view; it is reactivated and told to finish
	/// whenever this panel closes or a kick succeeds.
	/// </summary>
	[HideInInspector]
	private Guild_Member	m_GuildMember = null;
	
	/// <summary>
	/// Filled only by onConnectServerFinish; setLabel reads it, so SetupListener must not run
	/// before a detail response has arrived.
	/// </summary>
	private UserParams		m_receivedUserParams = null;
	private TownParams		m_receivedUserTowns = null;
	
	public Guild_MemberBtn guildMemberButton
	{
		get { return m_GuildMemberButton; }
		// Stores the entry without refreshing anything; setupDisplayDetail has to be called
		// afterwards.
		set
		{
			m_GuildMemberButton = value;
		}
	}
	
	public Guild_Member guildMember
	{
		get { return m_GuildMember; }
		set
		{
			m_GuildMember = value;
		}
	}
	
	/// <summary>
	/// Serves both as the first wiring after the detail response and as the restore path after a
	/// cancelled dialog, a failed request or a finished rank change; it closes the current message,
	/// refreshes labels and reassigns all four handlers.
	/// </summary>
	private void SetupListener()
	{
		Message.destroyCurrent();
		
		Unity3DTools.SetGameObjectActive(m_MainRoots, true);
		setLabel();
		
		m_BackBtn.onClick = onExitButtonClick;
		
		GuildMemberUnit guild_member_self = GData.Instance.GetParam<GuildMemberUnit>();
		// Kick, promote and demote are only possible when the viewer's own rank, read from GData,
		// is leader or sub leader; the kick button is gated by this alone, whatever the target's
		// rank.
		bool bOut = (guild_member_self.currentRanK == GuildMemberRank.LeaderRank || guild_member_self.currentRanK == GuildMemberRank.SubLeaderRank);
		Unity3DTools.SetGameObjectActive(m_OutBtn, bOut);
		
		// Promote needs a target below sub leader and demote a target that is neither leader nor
		// normal. A sub leader target therefore shows demote only, a normal target shows promote
		// only, and a leader target shows neither.
		bool bUpRank = (bOut && m_GuildMemberButton.guildUser.currentRanK != GuildMemberRank.LeaderRank && m_GuildMemberButton.guildUser.currentRanK != GuildMemberRank.SubLeaderRank);
		Unity3DTools.SetGameObjectActive(m_RankUpRank, bUpRank);
		
		bool bDownRank = (bOut && m_GuildMemberButton.guildUser.currentRanK != GuildMemberRank.LeaderRank && m_GuildMemberButton.guildUser.currentRanK != GuildMemberRank.NormalRank);
		Unity3DTools.SetGameObjectActive(m_RankDownRank, bDownRank);
		
		// Handlers are assigned even to hidden buttons, which cannot be clicked while inactive.
		m_OutBtn.onClick = onOutButtonClick;
		m_RankUpRank.onClick = onRankUpButtonClick;
		m_RankDownRank.onClick = onRankDownButtonClick;
	}
	
	private void setLabel()
	{
		SQLString._STRINGDATA_ pString = SQLString._STRINGDATA_.GetData(12012);
		m_LabelGuildTitle.text = (pString == null) ? string.Empty : pString.pString;
		
		// The guild summary group is hidden when GData holds no GuildUnit.
		GuildUnit theGuildData = GData.Instance.GetParam<GuildUnit>();
		Unity3DTools.SetGameObjectActive(m_Group, theGuildData != null);
		if(theGuildData != null)
		{
			m_LabelGuildName.text = theGuildData.pName;
			m_LabelGuildLV.text = theGuildData.nLevel.ToString();
			m_LabelGuildPeople.text = theGuildData.nMembercount.ToString();
		}
		
		
		GuildUserMemberUnit displayGuildUnit = m_GuildMemberButton == null ? null : m_GuildMemberButton.guildUser;
		m_LabelGuildRank.text = (displayGuildUnit != null) ? displayGuildUnit.pRank : string.Empty;
		
		m_LabelSelfName.text = displayGuildUnit.pUesrName;
		m_LabelRace.text = displayGuildUnit.uesrRace.ToString();
		
		m_LabelExp.text = m_receivedUserParams.nExp.ToString();
		m_LabelPrestige.text = m_receivedUserParams.nPrestige.ToString();
		
		m_LabelSelfComment.text = m_receivedUserParams.pIntroduction;
	}
	
	/// <summary>
	/// Clearing every handler at the start of an action stops a second tap from opening another
	/// dialog or sending a duplicate request while one is pending.
	/// </summary>
	private void onButtonClick()
	{
		m_BackBtn.onClick = null;
		
		m_OutBtn.onClick = null;
		m_RankUpRank.onClick = null;
		m_RankDownRank.onClick = null;
	}
	
	private void onExitButtonClick(GameObject recievedActive)
	{
		onFinishAll();
	}
	
	/// <summary>
	/// Common close path: it clears handlers, shows the member list again, notifies it and starts
	/// the close coroutine for this panel's object.
	/// </summary>
	private void onFinishAll()
	{
		onButtonClick();
		
		Unity3DTools.SetGameObjectActive(m_GuildMember, true);
		m_GuildMember.onAnyButtonClickFinish();
		
		StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, null));
	}
	
	private void onOutButtonClick(GameObject recievedActive)
	{
		onButtonClick();
		
		SQLString._STRINGDATA_ pString = SQLString._STRINGDATA_.GetData(11006);
		
		GuildUserMemberUnit displayGuildUnit = m_GuildMemberButton.guildUser;
		
		// The target's name fills placeholder {0} of the looked-up text. Confirm leads to the kick
		// request, and cancel runs SetupListener to bring the handlers back.
		Message.ChooseMessage(this, pString == null ? string.Empty : string.Format(pString.pString, displayGuildUnit.pUesrName), onConfirmOutClick, SetupListener, false);
	}
	
	private void onRankUpButtonClick(GameObject recievedActive)
	{
		onButtonClick();
		
		SQLString._STRINGDATA_ pString = SQLString._STRINGDATA_.GetData(11040);
		
		GuildUserMemberUnit displayGuildUnit = m_GuildMemberButton.guildUser;
		
		// The closure keeps the unit read at click time, so the request names the same member the
		// dialog showed; true means promote.
		Message.ChooseMessage(this, pString == null ? string.Empty : string.Format(pString.pString, displayGuildUnit.pUesrName), delegate() { onConfirmRankOperate(displayGuildUnit.pUesrName, true); }, SetupListener, false);
	}
	
	private void onRankDownButtonClick(GameObject recievedActive)
	{
		onButtonClick();
		
		SQLString._STRINGDATA_ pString = SQLString._STRINGDATA_.GetData(11041);
		
		GuildUserMemberUnit displayGuildUnit = m_GuildMemberButton.guildUser;
		
		// Same flow as promotion but passes false, which onConfirmRankOperate sends as rankoperate
		// "0".
		Message.ChooseMessage(this, pString == null ? string.Empty : string.Format(pString.pString, displayGuildUnit.pUesrName), delegate() { onConfirmRankOperate(displayGuildUnit.pUesrName, false); }, SetupListener, false);
	}
	
	private void onConfirmOutClick()
	{
		GuildUserMemberUnit displayGuildUnit = m_GuildMemberButton.guildUser;
		
		Dictionary<string, string> Params = ClientParams.pushSID();
		Params.Add("kickuserid", displayGuildUnit.userID.ToString());
		
		// On failure SetupListener restores the buttons; on success the panel tears itself down in
		// onOutServiceFinish.
		RequestFlowManager.postRequest("guildkick_.php", Params, onOutServiceFinish, SetupListener);
	}
	
	private void onOutServiceFinish(BaseParams receivedParams)
	{
		Unity3DTools.SetGameObjectActive(m_GuildMember, true);
		m_GuildMember.onAnyButtonClickFinish();
		
		// The entry's link to the scroll panel is cleared before the entry is destroyed, then the
		// list is repositioned.
		UIDragPanelContents dragComponent = m_GuildMemberButton.GetComponent<UIDragPanelContents>();
		dragComponent.draggablePanel = null;
		
		Unity3DTools.DestroyGameObject(m_GuildMemberButton);
		m_GuildMember.repositionDragPanel();
		
		Message.destroyCurrent();
		Unity3DTools.DestroyGameObject(gameObject);
	}
	
	private void onConfirmRankOperate(string pTargetName, bool bRankState)
	{
		Dictionary<string, string> Params = ClientParams.pushSID();
		Params.Add("membername", pTargetName.ToString());
		// rankoperate is "1" for promotion and "0" for demotion.
		Params.Add("rankoperate", bRankState ? "1" : "0");
		
		RequestFlowManager.postRequest("guildrankoperate_.php", Params, onRankServiceFinish, SetupListener);
	}
	
	private void onRankServiceFinish(BaseParams receivedParams)
	{
		// The response carries the updated member and guild data. Storing both before
		// SetupListener makes button visibility follow the new rank; for example, a member now at
		// SubLeaderRank shows demote but no promote.
		GuildMemberRankOperateResponse getReceivedData = new GuildMemberRankOperateResponse(receivedParams.jsonObject);
		m_GuildMemberButton.guildUser = getReceivedData.memberNeedUpdate;
		GData.Instance.SetParam<GuildUnit>(getReceivedData.newGuildData);
		
		SetupListener();
		Message.destroyCurrent();
	}
	
	/// <summary>
	/// With no member entry there is nothing to show, so the panel closes at once.
	/// </summary>
	public void setupDisplayDetail()
	{
		if(m_GuildMemberButton == null)
			onFinishAll();
		else
		{
			SQLString._STRINGDATA_ pString = SQLString._STRINGDATA_.GetData(259);
			
			Message.processMessage(this, pString == null ? string.Empty : pString.pString, this.startConnectServerForMemberDetail);
		}
	}
	
	private void startConnectServerForMemberDetail()
	{
		GuildUserMemberUnit guild_member_self = m_GuildMemberButton.guildUser;
		
		Dictionary<string, string> Params = ClientParams.pushSID();
		Params.Add("membername", guild_member_self.pUesrName);
		
		// The member is looked up by name; a failed request closes the whole panel through
		// onFinishAll.
		RequestFlowManager.postRequest("guildcombinememberdetial_.php", Params, onConnectServerFinish, onFinishAll);
	}
	
	private void onConnectServerFinish(BaseParams receivedParams)
	{
		GuildUserMemberDetailUnit getResponseData = new GuildUserMemberDetailUnit(receivedParams.jsonObject);
		
		// Must be set before SetupListener below, because setLabel reads these stats.
		m_receivedUserParams = getResponseData.responseMemberDetail;
		
		m_receivedUserTowns = getResponseData.responseMemberTownsDetail;
		
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.DEFAULT_UI, "Profile", typeof(TownDetails).Name, this.onTownDetailsLoadFinish);
		
		SetupListener();
	}
	
	/// <summary>
	/// The loaded row is only a template: it is hidden and cloned once per town, and each clone is
	/// named TownDetails_00, TownDetails_01 and so on by the D2 format. For example, towns of 120
	/// and 80 people give a total label of 200. The template is destroyed at the end.
	/// </summary>
	private void onTownDetailsLoadFinish(GameObject receivedActive)
	{
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		
		UIGrid dragPanelContent = m_TownDragPanel.GetComponentInChildren<UIGrid>();
		
		string strGameObjectName = typeof(TownDetails).Name;
		int instantiateCount = 0;
		uint uAllPeople = 0;
		
		if(m_receivedUserTowns != null && m_receivedUserTowns.Count > 0)
		{
			foreach(TownUnit allUserTownUnit in m_receivedUserTowns.GetAll())
			{
				GameObject instantiateObj = Instantiate(receivedActive) as GameObject;	//加入建立資料的按鈕GameObject
				instantiateObj.name = strGameObjectName + string.Format("_{0:D2}", instantiateCount);
				
				instantiateObj.transform.parent = dragPanelContent.transform;
				instantiateObj.transform.localPosition = Vector3.zero;
				
				// Each clone gets a drag component tied to m_TownDragPanel so the rows scroll with
				// it.
				UIDragPanelContents uidrapcontent = instantiateObj.AddComponent<UIDragPanelContents>();
				
				uidrapcontent.draggablePanel = m_TownDragPanel;
				
				Unity3DTools.SetGameObjectActive(instantiateObj, true);
				
				TownDetails statueDetailDisplayScript = instantiateObj.GetComponent<TownDetails>();
				
				statueDetailDisplayScript.displayTownUnit = allUserTownUnit;
				
				uAllPeople += allUserTownUnit.uAllPeople;
				
				instantiateCount++;
			}
		}
		
		m_LabelAllPeople.text = uAllPeople.ToString();
		
		dragPanelContent.repositionNow = true;	// 重新排版
		
		Unity3DTools.DestroyGameObject(receivedActive);
	}
	
	/// <summary>
	/// Rebinds every child binder, inactive ones included, to the received stats. Removing the old
	/// delegate first keeps repeated enables from registering twice, and the local copy gives each
	/// closure its own binder and label.
	/// </summary>
	private void OnEnable()
	{
		if(m_receivedUserParams != null)
		{
			ParamsCallBackInterface paramScript = m_receivedUserParams;
			
			ParamsCallBack[] paramScriptBinderArray = GetComponentsInChildren<ParamsCallBack>(true);
			foreach(ParamsCallBack binder in paramScriptBinderArray)
			{
				ParamsCallBack recordParamsCallBack = binder;
				
				recordParamsCallBack.callRemoveDelegate();
				
				recordParamsCallBack.callerInterface = paramScript;
				recordParamsCallBack.callBack = delegate(string pStrValue) {
					UILabel comopentString = recordParamsCallBack.GetComponent<UILabel>();
					comopentString.text = pStrValue;
				};
				
				recordParamsCallBack.callPushDelegate();
			}
		}
	}
	
	/// <summary>
	/// Unbinds all child binders, inactive ones included, so none keep writing to labels while the
	/// panel is disabled.
	/// </summary>
	private void OnDisable()
	{
		ParamsCallBack[] allChildParamsCallBacks = GetComponentsInChildren<ParamsCallBack>(true);
		foreach(ParamsCallBack recordParamsCallBack in allChildParamsCallBacks)
		{
			recordParamsCallBack.callRemoveDelegate();
		}
	}
}
