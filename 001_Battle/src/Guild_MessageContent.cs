/*
 * Shows one guild chat message in either a self or an other layout, set up whenever
 * recordMessageUnit is assigned.
 */
using UnityEngine;

using ObleFen.Utilities.Common;
using ObleFen.GameManager.Guild;
using ObleFen.GameData;

[AddComponentMenu(null)]
public class Guild_MessageContent : MonoBehaviour {

	public Guild_MessageContentUnit m_SelfMessageUnit;
	public Guild_MessageContentUnit m_OtherMessageUnit;
	private GuildChatMessageUnit m_RecordMessageUnit;
	
	public GuildChatMessageUnit recordMessageUnit {
		get {
			return m_RecordMessageUnit;
		}
		
		set {
			m_RecordMessageUnit = value;
			
			onSetupDetails();
		}
	}
	
	private void onSetupDetails()
	{
		// A null message destroys the row instead of showing it.
		if (m_RecordMessageUnit == null) {
			
			Unity3DTools.DestroyGameObject(gameObject);
		
			return;
		}
		
		gameObject.name = m_RecordMessageUnit.messageTime.ToString("yyyy/MM/dd HH:mm:ss");
	
		var _self = ObleFen.GameManager.GData.Instance.GetParam<GuildMemberUnit>();
		
		// Exactly one layout is active: own messages use the self unit, and any message counts as
		// other when the player's member record is missing. Both units still receive the message.
		Unity3DTools.SetGameObjectActive(m_SelfMessageUnit, (_self != null && _self.userID == m_RecordMessageUnit.userID));
		Unity3DTools.SetGameObjectActive(m_OtherMessageUnit, (_self == null || _self.userID != m_RecordMessageUnit.userID));
		
		m_SelfMessageUnit.messageUnitProcess = m_RecordMessageUnit;
		m_OtherMessageUnit.messageUnitProcess = m_RecordMessageUnit;
	}
}
