/*
 * Shows the story text of the mercenary assigned to currentDisplay; the setter stores the data and
 * refreshes the label at once.
 */
using UnityEngine;

using ObleFen.GameData;

using static DownLoadManage;

[AddComponentMenu(null)]
public class RecruitStory : MonoBehaviour
{
	public UISprite m_BaseBackground;

	public UISprite m_StoryBackground;
	public UISprite m_StoryTitle;
	public UILabel m_StoryLabel;

	private SQLMercenary._MERCENARYDATA_ m_CurrentDisplay;

	public SQLMercenary._MERCENARYDATA_ currentDisplay
	{
		get
		{
			return m_CurrentDisplay;
		}
		set
		{
			m_CurrentDisplay = value;
			setupMercenaryStory();
		}
	}

	void setupMercenaryStory()
	{
		// Null data or an empty description clears the label rather than leaving the previous
		// text.
		m_StoryLabel.text = null == m_CurrentDisplay || string.IsNullOrEmpty(m_CurrentDisplay.pDescription) ?
			string.Empty : m_CurrentDisplay.pDescription;
	}
}
