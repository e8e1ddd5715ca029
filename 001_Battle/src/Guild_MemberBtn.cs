/*
 * Displays one guild member's rank, name, level, race icon and contribution on a list button, and
 * refreshes whenever guildUser is assigned.
 */
using UnityEngine;

using ObleFen.Utilities.Common;
using ObleFen.GameData;

[AddComponentMenu(null)]
public class Guild_MemberBtn : MonoBehaviour {

	public UILabel Rank;
	public UILabel Name;
	public UILabel Level;
	public UILabel Famus;
	public UILabel Contribute;
	
	public UISprite m_RacePic;
	
	private ObleFen.GameManager.Guild.GuildUserMemberUnit m_GuildUser;
	private bool m_bRase;
	
	public ObleFen.GameManager.Guild.GuildUserMemberUnit guildUser  {
		get {
			return m_GuildUser;
		}
		
		set {
			m_GuildUser = value;
			
			UpdateBtn();
		}
	}
	
	/// <summary>
	/// bRaise is read only inside UpdateBtn, so it must be set before guildUser to affect the
	/// Contribute column.
	/// </summary>
	public bool bRaise  {
		get {
			return m_bRase;
		}
		set {
			m_bRase = value;
		}
	}
	
	private void UpdateBtn()
	{
		Unity3DTools.SetGameObjectActive(m_RacePic, false);
		
		// A null member clears every label and destroys the button.
		if (m_GuildUser == null) {

			gameObject.name = string.Empty;
			Rank.text = string.Empty;
			Name.text = string.Empty;
			Level.text = string.Empty;
			Famus.text = string.Empty;
			Contribute.text = string.Empty;
			
			Unity3DTools.DestroyGameObject(gameObject);
							
		}else{			
			
			// The zero-padded, largest-unit-first format makes the alphabetical order of names
			// match time order.
			gameObject.name = m_GuildUser.time.ToString("yyyy/MM/dd HH:mm:ss");
			
			var _self = ObleFen.GameManager.GData.Instance.GetParam<ObleFen.GameManager.Guild.GuildMemberUnit>();
			// For the player's own row, the name comes from the string table's selfData entry
			// instead of the server name.
			var _unit = (_self != null && _self.userID == m_GuildUser.userID) ? SQLString._STRINGDATA_.selfData : null; 
			var _showName = (_unit == null) ? m_GuildUser.pUesrName : _unit.pString;
			
			Name.text = _showName;

			// Text cut off by the label gets a tooltip carrying the full value.
			if (Name.isHideLast) {
				
				var _size = CommonTooltip.GetLabelTipBoxSize(Name);
				var _pos = CommonTooltip.GetLabelTipBoxPos(Name);
	
				CommonTooltip.CreateTipWithBoxPosSize(Name.gameObject, _showName, false, _size, _pos);
			}		
			
			Rank.text = m_GuildUser.pRank;

			if (Rank.isHideLast) {
				
				var _size = CommonTooltip.GetLabelTipBoxSize(Rank);
				var _pos = CommonTooltip.GetLabelTipBoxPos(Rank);
	
				CommonTooltip.CreateTipWithBoxPosSize(Rank.gameObject, m_GuildUser.pRank, false, _size, _pos);
			}
			
			Level.text = m_GuildUser.nUserLevel.ToString();
			Unity3DTools.SetGameObjectActive(m_RacePic, true);
			m_RacePic.spriteName = ObleFen.GameManager.Mercenary.MercenaryUnit.GetIconCountry((byte)m_GuildUser.uesrRace);
			m_RacePic.MakePixelPerfect();
			// With bRaise set, the column shows the last update as a short date; otherwise it
			// shows the current contribution number.
			Contribute.text = (m_bRase) ? m_GuildUser.lastUpdateTime.ToString("d") : m_GuildUser.currentContribution.ToString();
		}
	}

}
