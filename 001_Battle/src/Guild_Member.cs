/*
 * Fetches the joined members of the player's guild and shows one button per member in a draggable
 * grid. Start shows a message and passes GetGuildMembers as the follow-up. The reply stores the
 * guild and the player's own member record in GData, then a button prefab is loaded and cloned
 * once per member. Clicking another member's button hides the list and opens a MemberProfile for
 * that member.
 */
using UnityEngine;

using System.Collections.Generic;

using ObleFen.Utilities.Common;
using ObleFen.GameData;
using static ObleFen.GameManager.GLoader;

[AddComponentMenu(null)]
public class Guild_Member : MonoBehaviour {

	public UIDraggablePanel m_Darg;
	
	[HideInInspector]private MemberProfile m_MemberProfile;
	private ObleFen.GameManager.ArrayParams<ObleFen.GameManager.Guild.GuildUserMemberUnit>  m_receivedMembers;
	
	public void GetGuildMembers()
	{
		// The request carries only the session ID. The reply also fills the GData entries that
		// Guild_MemberBtn and onMemberButtonClick read to spot the player's own row.
		RequestFlowManager.postRequest("guildjoinedmembersget_.php",ObleFen.GameManager.Client.ClientParams.pushSID(),(receivedParams) => {
	
			ObleFen.GameManager.Guild.GuildUserMembersParams _guildUnit = new ObleFen.GameManager.Guild.GuildUserMembersParams(receivedParams.jsonObject);
			m_receivedMembers = _guildUnit.responseMembers;

			ObleFen.GameManager.GData.Instance.SetParam<ObleFen.GameManager.Guild.GuildUnit>(_guildUnit.guildUnit);
			ObleFen.GameManager.GData.Instance.SetParam<ObleFen.GameManager.Guild.GuildMemberUnit>(_guildUnit.selfMemberDetail);

			UpdateRank();
			
			Message.destroyCurrent();
		});
	}
	
	private void UpdateRank()
	{
		DownLoadManage.LoadUI(this, TargetLayer.UI, "Guild", typeof(Guild_MemberBtn).Name, onGuild_MemberBtnLoadFinish);
	}
	
	private void onGuild_MemberBtnLoadFinish(GameObject receivedActive)
	{
		UIGrid _grid = m_Darg.GetComponentInChildren<UIGrid>();
		
		// The loaded prefab serves only as a template: it is hidden, cloned once per member and
		// destroyed afterwards, so a reply with zero members leaves an empty grid.
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		
		if (m_receivedMembers != null && m_receivedMembers.Count > 0) {

			List<ObleFen.GameManager.Guild.GuildUserMemberUnit> _units = m_receivedMembers.GetAll();
			
			foreach (var _unit in _units) {
		
				GameObject _itemClone = Instantiate(receivedActive) as GameObject;
				
				_itemClone.transform.parent = _grid.transform;
				
				_itemClone.transform.localPosition = Vector3.zero;
		
				var _dragPanelContents = _itemClone.AddComponent<UIDragPanelContents>();
				
				_dragPanelContents.draggablePanel = m_Darg;

				var _eventListener = _itemClone.AddComponent<UIEventListener>();

				_eventListener.onClick = onMemberButtonClick;
				
				Unity3DTools.SetGameObjectActive(_itemClone, true);

				Guild_MemberBtn _memberBtn = _itemClone.GetComponent<Guild_MemberBtn>();

				// Assigning guildUser fills the button's labels; a null unit would make the button
				// destroy itself.
				_memberBtn.guildUser = _unit;
			}
		}
		
		Unity3DTools.DestroyGameObject(receivedActive);
		
		// Repositioning lays the new clones out in the grid.
		_grid.repositionNow = true;
	}
	
	public void onAnyButtonClick()
	{
		Unity3DTools.SetGameObjectActive(m_Darg, false);
	}

	public void onAnyButtonClickFinish()
	{
		Unity3DTools.SetGameObjectActive(m_Darg, true);	
	}
	
	public void repositionDragPanel()
	{
		UIGrid _grid = m_Darg.GetComponentInChildren<UIGrid>();
		
		_grid.repositionNow = true;
	}
	
	private void onMemberButtonClick(GameObject receivedActive)
	{
		Guild_MemberBtn theMemberBtn = receivedActive.GetComponent<Guild_MemberBtn>();
		
		ObleFen.GameManager.Guild.GuildMemberUnit _self = ObleFen.GameManager.GData.Instance.GetParam<ObleFen.GameManager.Guild.GuildMemberUnit>();
		// Clicks on the player's own row do nothing.
		if (theMemberBtn.guildUser.userID != _self.userID) {
			
			onAnyButtonClick();
	
			Unity3DTools.DestroyGameObject(m_MemberProfile);
	
			DownLoadManage.LoadUI(this, true, TargetLayer.UI, "Guild", typeof(MemberProfile).Name, (theMemberProfile) => {
		
				onMemberProfileLoadFinish(theMemberProfile, theMemberBtn);
			});
		}
	}
	
	private void onMemberProfileLoadFinish(GameObject receivedActive, Guild_MemberBtn memberBtn)
	{
		// Hides this list while the profile is shown; the profile receives both this component and
		// the clicked button.
		Unity3DTools.SetGameObjectActive(this, false);
		
		MemberProfile _profile = receivedActive.GetComponent<MemberProfile>();
		
		_profile.guildMemberButton = memberBtn;
		
		_profile.guildMember = this;

		_profile.setupDisplayDetail();
	}
	
	void Start () {

		// Entry 259 of the string table supplies the message text; a missing entry shows an empty
		// string.
		SQLString._STRINGDATA_ _data = SQLString._STRINGDATA_.GetData(259);
			
		Message.processMessage(this, (_data == null) ? string.Empty : _data.pString, GetGuildMembers);
	}
}
