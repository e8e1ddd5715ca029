using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameData.SQLTechnology_Merc;
using ObleFen.GameData.SQLTechnology_Occupied;
using ObleFen.GameData.SQLTechnology_Unit;
using ObleFen.GameManager.TechnologyForBuild;
using ObleFen.Utilities.Common;

/// <summary>
/// Base of the research windows: Self is the open window of type T; the loaded Technology row
/// is copied once per research the window offers, into its drag panel's grid. The forge offers
/// mercenary research, the tent territory research, the military windows unit research (attack,
/// defence, unit) for every unit kind.
/// </summary>
public class TechnologyUI<T> : MonoBehaviour where T : TechnologyUI<T>
{
	private static T g_Self = null;
	public static T Self { get { return g_Self; } }

	private List<Technology> m_TechnologyList = new List<Technology>();

	void Awake()
	{
		g_Self = this as T;
	}

	void OnDestroy()
	{
		if (g_Self == this) g_Self = null;
	}

	protected void CleanUpTechnologyList()
	{
		foreach (Technology each in m_TechnologyList)
			Unity3DTools.DestroyGameObject(each);
		m_TechnologyList.Clear();
	}

	/// <summary>
	/// (kind, type, unit) of each research this window lists.
	/// </summary>
	List<KeyValuePair<TECHNOLOGYTYPE, KeyValuePair<int, UNITTYPE>>> researches()
	{
		var list = new List<KeyValuePair<TECHNOLOGYTYPE, KeyValuePair<int, UNITTYPE>>>();
		if (typeof(T) == typeof(ForgingWND))
			foreach (TECHNOLOGYMERCTYPE type in System.Enum.GetValues(typeof(TECHNOLOGYMERCTYPE)))
				list.Add(new KeyValuePair<TECHNOLOGYTYPE, KeyValuePair<int, UNITTYPE>>(TECHNOLOGYTYPE.Merc, new KeyValuePair<int, UNITTYPE>((int)type, UNITTYPE.None)));
		else if (typeof(T) == typeof(TentWND))
			foreach (TECHNOLOGYOCCUPIEDTYPE type in System.Enum.GetValues(typeof(TECHNOLOGYOCCUPIEDTYPE)))
				list.Add(new KeyValuePair<TECHNOLOGYTYPE, KeyValuePair<int, UNITTYPE>>(TECHNOLOGYTYPE.Occupied, new KeyValuePair<int, UNITTYPE>((int)type, UNITTYPE.None)));
		else
		{
			TECHNOLOGYUNITTYPE type = typeof(T) == typeof(Military_Atk) ? TECHNOLOGYUNITTYPE.Atk :
				typeof(T) == typeof(Military_Def) ? TECHNOLOGYUNITTYPE.Def : TECHNOLOGYUNITTYPE.Unit;
			foreach (UNITTYPE unit in System.Enum.GetValues(typeof(UNITTYPE)))
				if (unit != UNITTYPE.None)
					list.Add(new KeyValuePair<TECHNOLOGYTYPE, KeyValuePair<int, UNITTYPE>>(TECHNOLOGYTYPE.Unit, new KeyValuePair<int, UNITTYPE>((int)type, unit)));
		}
		return list;
	}

	/// <summary>
	/// The loaded row is a template: it is copied per research and then destroyed.
	/// </summary>
	protected void onTechnologyLoadFinish(GameObject template)
	{
		UIDraggablePanel drag = GetComponentInChildren<UIDraggablePanel>();
		UIGrid grid = drag == null ? GetComponentInChildren<UIGrid>() : drag.GetComponentInChildren<UIGrid>();
		Transform parent = grid != null ? grid.transform : drag != null ? drag.transform : transform;
		Unity3DTools.SetGameObjectActive(template, false);
		foreach (var research in researches())
		{
			GameObject row = Instantiate(template) as GameObject;
			row.transform.parent = parent;
			row.transform.localPosition = Vector3.zero;
			row.transform.localScale = Vector3.one;
			Unity3DTools.SetGameObjectActive(row, true);
			Technology technology = row.GetComponent<Technology>();
			technology.setup(research.Key, research.Value.Key, research.Value.Value, drag);
			m_TechnologyList.Add(technology);
		}
		Unity3DTools.DestroyGameObject(template);
		if (grid != null) grid.Reposition();
	}

	/// <summary>
	/// Every row reads its research record again.
	/// </summary>
	public void UpdateAll()
	{
		foreach (Technology each in m_TechnologyList)
			if (each != null) each.updateSelfData();
	}
}
