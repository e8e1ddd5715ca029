using UnityEngine;
using ObleFen.GameData.SQLMercenary;

namespace ObleFen.GameManager.Mercenary
{
	/// <summary>
	/// The part of the recruitable-mercenaries window that shows the mercenary picked in its list.
	/// </summary>
	[AddComponentMenu("ObleFen/Recruit/RecruitMercenaryShow")]
	public class RecruitMercenaryShow : MonoBehaviour
	{
		public RecruitDisplay m_Display;

		public void SetCurrentMercenary(_MERCENARYDATA_ mercenary)
		{
			if (m_Display != null) m_Display.currentDisplayComplex = mercenary;
		}
	}
}
