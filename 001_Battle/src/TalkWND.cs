using UnityEngine;
using ObleFen.GameData.SQLNiceTalk;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;

/// <summary>
/// A mercenary says a line that fits how fond of the player it is (its nice value); a tap
/// closes the window.
/// </summary>
[AddComponentMenu("ObleFen/Mercenary/TalkWND")]
public class TalkWND : MonoBehaviour
{
	public UILabel TalkerName;
	public UILabel TalkLabel;
	public UIEventListener EscBtn;

	private MercenaryUnit m_TalkMercenaryUnit;

	public MercenaryUnit talkMercenaryUnit
	{
		get { return m_TalkMercenaryUnit; }
		set
		{
			m_TalkMercenaryUnit = value;
			if (value == null) { Unity3DTools.DestroyGameObject(gameObject); return; }
			_NICETALKDATA_ talk = _NICETALKDATA_.GetData(value.mercenaryData.uId);
			TalkerName.text = value.mercenaryData.pName;
			TalkLabel.text = talk == null ? string.Empty : talk.friendlyTalk(value.uNiceValue);
			EscBtn.onClick = delegate(GameObject go) { Unity3DTools.DestroyGameObject(gameObject); };
		}
	}
}
