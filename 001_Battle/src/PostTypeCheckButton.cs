/*
 * Labels a post-kind toggle: assigning currentSetupType stores the kind and at once sets
 * m_TypeDescription to the normal or special post text from the string table, or to empty for any
 * other kind.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.Post;

[AddComponentMenu(null)]
public class PostTypeCheckButton : MonoBehaviour
{
	public UILabel m_TypeDescription;
	[HideInInspector]
	private POSTTYPE m_CurrentSetupType;

	public POSTTYPE currentSetupType
	{
		get { return m_CurrentSetupType; }
		set
		{
			m_CurrentSetupType = value;
			setPostTypeCheckButtonLabel(this);
		}
	}

	private static void setPostTypeCheckButtonLabel(PostTypeCheckButton theButton)
	{
		if(theButton == null)
		{
			return;
		}

		// A missing string entry also leaves the label empty; the property setter is the only path
		// that refreshes it.
		switch(theButton.currentSetupType)
		{
		case POSTTYPE.POST_NORMAL:
			var _normalData = _STRINGDATA_.GetData(17009u);
			theButton.m_TypeDescription.text = _normalData == null ? string.Empty : _normalData.pString;
			break;

		case POSTTYPE.POST_SPECIAL:
			var _specialData = _STRINGDATA_.GetData(17010u);
			theButton.m_TypeDescription.text = _specialData == null ? string.Empty : _specialData.pString;
			break;

		default:
			theButton.m_TypeDescription.text = string.Empty;
			break;
		}
	}
}
