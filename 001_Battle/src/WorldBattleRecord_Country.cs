/*
 * Fills one row of the per-country world battle ranking with the rank, a country icon and world
 * map battle points, refreshed whenever a non-null worldBattleUnit_Country is assigned.
 */
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Rank;
using UnityEngine;

public class WorldBattleRecord_Country : MonoBehaviour
{
    public UILabel labelsort;
    public UILabel labelWorldMapBattlePoiint;
    public UISprite m_CountryPic;

	private WorldBattleCountryUnit m_WorldBattleUnit_Country;
	UIDragPanelContents m_OpeartorDragContents;

	public WorldBattleCountryUnit worldBattleUnit_Country{
		get{ return m_WorldBattleUnit_Country; }
		set{
			m_WorldBattleUnit_Country = value;
			if(m_WorldBattleUnit_Country != null)
				SetLabel();
		}
	}
	
	/// <summary>
	/// Adds UIDragPanelContents on the first set so the row scrolls with the given panel; later
	/// sets only retarget it.
	/// </summary>
	public UIDraggablePanel opeartorDragPanel {
		get { return m_OpeartorDragContents == null ? null : m_OpeartorDragContents.draggablePanel; }
		set {
			if (m_OpeartorDragContents == null)
				m_OpeartorDragContents = gameObject.AddComponent<UIDragPanelContents>();
			m_OpeartorDragContents.draggablePanel = value;
		}
	}

	private void SetLabel()
	{
		labelsort.text = m_WorldBattleUnit_Country == null ? string.Empty : m_WorldBattleUnit_Country.uRankID.ToString();
		// The icon name comes from MercenaryUnit.GetIconCountry, keyed on uCountry cast to byte.
		m_CountryPic.spriteName =  MercenaryUnit.GetIconCountry((byte)m_WorldBattleUnit_Country.uCountry);
		labelWorldMapBattlePoiint.text = m_WorldBattleUnit_Country == null ? string.Empty : m_WorldBattleUnit_Country.worldmappoint.ToString();
	}
}
