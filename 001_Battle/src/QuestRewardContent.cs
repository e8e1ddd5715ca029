/*
 * Holds one reward line's label and sets its text.
 */
using UnityEngine;

public class QuestRewardContent : MonoBehaviour
{

	public UILabel m_RewardContext;
	public QuestRewardContent ()
	{
	}

	public void SetContext(string pReward)
	{
		m_RewardContext.text = pReward;
	}
}
