using UnityEngine;
using ObleFen.GameData;

/// <summary>
/// A recruited mercenary shown large: its portrait (full body where it has one) and its
/// details (RecruitDetail).
/// </summary>
[AddComponentMenu("ObleFen/Recruit/RecruitDisplay")]
public class RecruitDisplay : MonoBehaviour
{
	public UISprite m_Portrait;
	public RecruitDetail m_Detail;

	private SQLMercenary._MERCENARYDATA_ m_CurrentDisplayComplex;

	public SQLMercenary._MERCENARYDATA_ currentDisplayComplex
	{
		get { return m_CurrentDisplayComplex; }
		set
		{
			m_CurrentDisplayComplex = value;
			if (m_Detail != null) m_Detail.currentDisplay = value;
			m_Portrait.atlas = null;
			m_Portrait.spriteName = string.Empty;
			if (value == null) return;
			string pAtlas = value.bAllBodyPic ? "image_max" : "image";
			DownLoadManage.LoadUnit(m_Portrait, DownLoadManage.ResourceType.Dynamic, "Mercenaries", value.MercenariesImageFloader, pAtlas, delegate(GameObject atlas)
			{
				// A later mercenary may have replaced this one while its atlas loaded.
				if (m_CurrentDisplayComplex != value) return;
				m_Portrait.atlas = atlas.GetComponent<UIAtlas>();
				m_Portrait.spriteName = value.bAllBodyPic ? "max" : "m";
				m_Portrait.MakePixelPerfect();
			});
		}
	}
}
