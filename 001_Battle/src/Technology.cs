using System;
using UnityEngine;
using ObleFen.GameData.SQLTechnology_Merc;
using ObleFen.GameData.SQLTechnology_Occupied;
using ObleFen.GameData.SQLTechnology_Unit;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.TechnologyForBuild;

/// <summary>
/// One row of a technology list: a research (kind, type and, for unit research, the unit) with
/// its name and level. Tapping it opens TechnologyWND with this level's and the next level's
/// data; TechnologyWND posts the level-up.
/// </summary>
[AddComponentMenu("ObleFen/Build/Technology")]
public class Technology : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel lvLabel;

	private TECHNOLOGYTYPE m_TechnologyType = TECHNOLOGYTYPE.None;
	private int m_Type = 0;
	private UNITTYPE m_UnitType = UNITTYPE.None;
	private UIDraggablePanel m_Drag = null;

	/// <summary>
	/// Name, costs, time and effect of one level of a research, whichever table holds it.
	/// </summary>
	class LevelData
	{
		public string pName, needTime;
		public uint uEffect, uNeedFood, uNeedWater, uNeedWood, uNeedMaterial;
	}

	public void setup(TECHNOLOGYTYPE technologyType, int type, UNITTYPE unitType, UIDraggablePanel drag)
	{
		m_TechnologyType = technologyType;
		m_Type = type;
		m_UnitType = unitType;
		m_Drag = drag;
		if (drag != null) gameObject.AddComponent<UIDragPanelContents>().draggablePanel = drag;
		updateSelfData();
	}

	/// <summary>
	/// The player's research record of this row, null before its first level-up.
	/// </summary>
	TechnologyForBuildUnit record
	{
		get
		{
			TechnologyForBuildParams records = GData.Instance.GetParam<TechnologyForBuildParams>();
			if (records == null) return null;
			return records.GetAll().Find(each => (int)each.technologytype == (int)m_TechnologyType &&
			                                     Convert.ToInt32(each.type) == m_Type && (int)each.unitType == (int)m_UnitType);
		}
	}

	int currentLevel { get { TechnologyForBuildUnit each = record; return each == null ? 0 : (int)each.uTechnologyLV; } }

	LevelData levelData(int lv)
	{
		switch (m_TechnologyType)
		{
			case TECHNOLOGYTYPE.Merc:
				_TECHNOLOGYMERCDATA_ merc = _TECHNOLOGYMERCDATA_.GetDataForTypeAndLv((TECHNOLOGYMERCTYPE)m_Type, lv);
				return merc == null ? null : new LevelData { pName = merc.pName, needTime = merc.needTime, uEffect = merc.uEffect,
					uNeedFood = merc.uNeedFood, uNeedWater = merc.uNeedWater, uNeedWood = merc.uNeedWood, uNeedMaterial = merc.uNeedMaterial };
			case TECHNOLOGYTYPE.Occupied:
				_TECHNOLOGYOCCUPIEDDATA_ occupied = _TECHNOLOGYOCCUPIEDDATA_.GetDataForTypeAndLv((TECHNOLOGYOCCUPIEDTYPE)m_Type, lv);
				return occupied == null ? null : new LevelData { pName = occupied.pName, needTime = occupied.needTime, uEffect = occupied.uEffect,
					uNeedFood = occupied.uNeedFood, uNeedWater = occupied.uNeedWater, uNeedWood = occupied.uNeedWood, uNeedMaterial = occupied.uNeedMaterial };
			case TECHNOLOGYTYPE.Unit:
				_TECHNOLOGYUNITDATA_ unit = _TECHNOLOGYUNITDATA_.GetDataForTypeAndLvAndUnitType((TECHNOLOGYUNITTYPE)m_Type, lv, m_UnitType);
				return unit == null ? null : new LevelData { pName = unit.pName, needTime = unit.needTime, uEffect = unit.uEffect,
					uNeedFood = unit.uNeedFood, uNeedWater = unit.uNeedWater, uNeedWood = unit.uNeedWood, uNeedMaterial = unit.uNeedMaterial };
		}
		return null;
	}

	/// <summary>
	/// Name and level from the stored research record; the row takes taps again.
	/// </summary>
	public void updateSelfData()
	{
		int lv = currentLevel;
		LevelData data = levelData(lv) ?? levelData(lv + 1);
		if (nameLabel != null) nameLabel.text = data == null ? string.Empty : data.pName;
		if (lvLabel != null) lvLabel.text = "Lv" + lv;
		setListener();
	}

	public void setListener()
	{
		UIEventListener.Get(gameObject).onClick = onTechnologyClick;
	}

	/// <summary>
	/// Opens the level-up window; the row ignores taps until that window closes and sets the
	/// listener again.
	/// </summary>
	void onTechnologyClick(GameObject receivedActive)
	{
		UIEventListener.Get(gameObject).onClick = null;
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.UITop, "Build", typeof(TechnologyWND).Name, delegate(GameObject received)
		{
			int lv = currentLevel;
			LevelData now = levelData(lv);
			LevelData next = levelData(lv + 1);
			LevelData shown = next ?? now;
			TechnologyForBuildUnit each = record;
			bool bBusy = each != null && ClientParams.NOWSERVERUTCTIME < each.EndTime;
			TechnologyWND wnd = received.GetComponent<TechnologyWND>();
			wnd.techBtn = this;
			wnd.updateDragPanel = m_Drag;
			wnd.setListener();
			wnd.setLabel(shown == null ? string.Empty : shown.pName,
			             next == null ? "-" : next.uNeedFood.ToString(), next == null ? "-" : next.uNeedWater.ToString(),
			             next == null ? "-" : next.uNeedWood.ToString(), next == null ? "-" : next.uNeedMaterial.ToString(),
			             next == null ? "-" : next.needTime, "Lv" + lv, next == null ? "-" : "Lv" + (lv + 1),
			             shown == null ? string.Empty : shown.pName,
			             now == null ? "0" : now.uEffect.ToString(), next == null ? "-" : next.uEffect.ToString());
			// The last level, or a level-up still running, cannot be started again.
			wnd.LvUpBtn.onClick = next == null || bBusy ? (UIEventListener.VoidDelegate)null :
				delegate(GameObject go) { wnd.lvUp((int)m_TechnologyType, m_Type, (int)m_UnitType); };
		}, null);
	}
}
