/*
 * Holds the battle grid: a unit root whose child BattleMapUnit cells are looked up by their
 * subIndexKey, plus a background object and a mercenary root whose transforms are mirrored in
 * serialized fields. Each unit query scans the unit root's children again on every access, so the
 * result follows the current hierarchy but costs a full walk. Every query returns an empty
 * collection when the unit root is missing or the map type is NONE. Position and rotation
 * properties read back from the live transform when one is attached and push the stored value onto
 * it when set, so serialized values persist while the object is absent.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using ObleFen.GameData;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;

[AddComponentMenu("ObleFen/Battle/BattleMapObject")]
public class BattleMapObject : MonoBehaviour
{
	#region Static
	/// <summary>
	/// Grid cells, as sub-index keys, used for fixed assault placement; the list order is the
	/// priority that mapFixedAssaultPosition sorts by, so (3,5) comes first and (3,8) last.
	/// </summary>
	static List<string> g_theFixedAssaultPositions = new List<string> 
	{
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(3, 5)),
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(1, 6)),
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(1, 4)),
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(3, 2)),
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(3, 8))
	};

	/// <summary>
	/// Counterpart set for enemy placement, ordered by the same index-in-list rule in
	/// mapFixedEnemyPosition.
	/// </summary>
	static List<string> g_theFixedEnemyPositions = new List<string>
	{
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(7, 5)),
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(9, 4)),
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(9, 6)),
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(7, 2)),
		SQLMapBattle._MAPBATTLEDATA_.getSubIndexKey(new Vector2(7, 8))
	};
	#endregion

	#region Variable
	/// <summary>
	/// フィールドオブジェクト
	/// </summary>
	[HideInInspector]
	GameObject m_MapBackgroundObject = null;
	public GameObject mapBackgroundObject
	{
		get { return this.m_MapBackgroundObject; }
		// Assigning a new background pushes the stored center and rotation onto it. The fields are
		// passed rather than the getters, because the getters would first overwrite the fields
		// with the new object's own transform.
		set
		{ 
			m_MapBackgroundObject = value;
			backgroundObjectCenter = m_BackgroundObjectCenter;
			backgroundObjectRotate = m_BackgroundObjectRotate;
		}
	}

	[HideInInspector][SerializeField]
	Vector3 m_BackgroundObjectCenter = Vector3.zero; 
	/// <summary>
	/// Gives the cell's position in the unit root's parent space by adding the root's local offset.
	/// Only translation is added, so rotation or scale on the root is not applied. Returns zero for
	/// null or for a unit not under this map. Example: a cell at (20,10,0) under a root at
	/// (-100,50,0) gives (-80,60,0).
	/// </summary>
	public Vector3 transformLocalPosition(BattleMapUnit theUnit)
	{
		List<BattleMapUnit> units = new List<BattleMapUnit>(this.mapAllUnits.Values);
		if (theUnit == null || !units.Contains(theUnit))
			return Vector3.zero;

		return theUnit.transform.localPosition + this.mapUnitRootPoint;
	}
	/// <summary>
	/// フィールドオブジェクトの移動
	/// </summary>
	public Vector3 backgroundObjectCenter
	{
		// Refreshes the field from the live transform, so the serialized value follows edits made
		// directly on the object.
		get
		{
			if(m_MapBackgroundObject != null)
				m_BackgroundObjectCenter = m_MapBackgroundObject.transform.localPosition;
			
			return m_BackgroundObjectCenter;
		}
		set
		{
			m_BackgroundObjectCenter = value;
			if(m_MapBackgroundObject != null)
				m_MapBackgroundObject.transform.localPosition = m_BackgroundObjectCenter;
		}
	}

	[HideInInspector][SerializeField]
	Vector3 m_BackgroundObjectRotate = Vector3.zero;
	public Vector3 backgroundObjectRotate
	{
		get
		{
			if(m_MapBackgroundObject != null)
				m_BackgroundObjectRotate = m_MapBackgroundObject.transform.localEulerAngles;
			
			return m_BackgroundObjectRotate;
		}
		set
		{
			m_BackgroundObjectRotate = value;
			if(m_MapBackgroundObject != null) 
			{
				// Rotation is reset before Rotate so the stored Euler angles are applied
				// absolutely instead of being added to the current rotation.
				m_MapBackgroundObject.transform.localRotation = Quaternion.identity;
				m_MapBackgroundObject.transform.Rotate( m_BackgroundObjectRotate );
			}
		}
	}

	[SerializeField][HideInInspector]
	SQLMap.AreaType m_BattleMapAreaType = SQLMap.AreaType.NONE;
	public SQLMap.AreaType battleMapAreaType
	{
		get { return m_BattleMapAreaType; }
		set { m_BattleMapAreaType = value; }
	}

	[HideInInspector][SerializeField]
	Vector3 m_MapUnitRootPoint = Vector3.zero;
	public Vector3 mapUnitRootPoint
	{
		get
		{
			// Same read-through pattern as the background center, applied to the unit root.
			if(m_MapUnitRoot != null)
				m_MapUnitRootPoint = m_MapUnitRoot.transform.localPosition;
			
			return m_MapUnitRootPoint;
		}
		set
		{
			m_MapUnitRootPoint = value;
			if(m_MapUnitRoot != null) m_MapUnitRoot.transform.localPosition = m_MapUnitRootPoint;
		}
	}

	[HideInInspector][SerializeField]
	Vector3 m_MapMercenaryRootPoint = Vector3.zero;
	public Vector3 mapMercenaryRootPoint
	{
		get
		{
			if(m_MercenaryRoot != null)
				m_MapMercenaryRootPoint = m_MercenaryRoot.transform.localPosition;
			
			return m_MapMercenaryRootPoint;
		}
		set
		{
			m_MapMercenaryRootPoint = value;
			if(m_MercenaryRoot != null) 
				m_MercenaryRoot.transform.localPosition = m_MapMercenaryRootPoint;
		}
	}

	/// <summary>
	/// A plain stored value; unlike the other vectors here it is not applied to any transform.
	/// </summary>
	[HideInInspector][SerializeField]
	Vector3 m_MapUnitOffset = Vector3.zero;

	public Vector3 mapUnitOffset
	{
		get { return m_MapUnitOffset; }
		set { m_MapUnitOffset = value; }
	}

	public	GameObject map
	{
		get { return m_Map; }
		set { m_Map = value; }
	}
	[HideInInspector][SerializeField]
	private	GameObject m_Map = null;
	
	public	GameObject mapUnitRoot
	{
		get { return m_MapUnitRoot; }
		set { m_MapUnitRoot = value; }
	}
	[HideInInspector][SerializeField]
	private	GameObject m_MapUnitRoot = null;

	public	GameObject mercenaryRoot
	{
		get { return m_MercenaryRoot; }
		set { m_MercenaryRoot = value; }
	}
	[HideInInspector][SerializeField]
	private	GameObject m_MercenaryRoot = null;

	public SortedDictionary<string, BattleMapUnit> mapAllUnits
	{
		get
		{
			// Rebuilt on each access and keyed by subIndexKey, so two cells sharing a key make Add
			// throw. GetComponentsInChildren without arguments skips inactive children.
			if(m_MapUnitRoot == null || m_BattleMapType == SQLMapBattle.MAPTYPE.NONE) return new SortedDictionary<string, BattleMapUnit>();
			
			SortedDictionary<string,BattleMapUnit> theMapUnits = new SortedDictionary<string, BattleMapUnit>();
			foreach( BattleMapUnit theMapUnit in m_MapUnitRoot.GetComponentsInChildren<BattleMapUnit>() )
			{
				theMapUnits.Add(theMapUnit.battleMapUnit.subIndexKey, theMapUnit);
			}
			return theMapUnits;
		}
	}
	
	public Dictionary<string, BattleMapUnit> mapFixedAssaultPosition
	{
		get
		{
			if(m_MapUnitRoot == null || m_BattleMapType == SQLMapBattle.MAPTYPE.NONE) return new Dictionary<string, BattleMapUnit>();
			
			List<BattleMapUnit> allUnits = new List<BattleMapUnit>();
			foreach( BattleMapUnit theMapUnit in m_MapUnitRoot.GetComponentsInChildren<BattleMapUnit>() )
			{
				// Only cells without a mercenary that sit on one of the fixed keys qualify;
				// occupied cells are left out.
				if(theMapUnit.theMercenary == null && g_theFixedAssaultPositions.Contains(theMapUnit.battleMapUnit.subIndexKey))
					allUnits.Add(theMapUnit);
			}
			// Orders by position in the static list: cells at (1,4) and (3,5) get indices 2 and 0,
			// so (3,5) is placed first.
			allUnits.Sort(delegate(BattleMapUnit a, BattleMapUnit b) { 
				int nIndexA = g_theFixedAssaultPositions.IndexOf(a.battleMapUnit.subIndexKey);
				int nIndexB = g_theFixedAssaultPositions.IndexOf(b.battleMapUnit.subIndexKey);
				return nIndexA.CompareTo(nIndexB);
			});
			
			// Entries are added in that sorted order.
			Dictionary<string,BattleMapUnit> theMapUnits = new Dictionary<string, BattleMapUnit>();
			foreach(BattleMapUnit u in allUnits)
			{ theMapUnits.Add(u.battleMapUnit.subIndexKey, u); }
			return theMapUnits;
		}
	}
	
	public Dictionary<string, BattleMapUnit> mapFixedEnemyPosition
	{
		get
		{
			if(m_MapUnitRoot == null || m_BattleMapType == SQLMapBattle.MAPTYPE.NONE) return new Dictionary<string, BattleMapUnit>();
			
			List<BattleMapUnit> allUnits = new List<BattleMapUnit>();
			foreach( BattleMapUnit theMapUnit in m_MapUnitRoot.GetComponentsInChildren<BattleMapUnit>() )
			{
				// Same filter and ordering as the assault query, using the enemy key list.
				if(theMapUnit.theMercenary == null && g_theFixedEnemyPositions.Contains(theMapUnit.battleMapUnit.subIndexKey))
					allUnits.Add(theMapUnit);
			}
			allUnits.Sort(delegate(BattleMapUnit a, BattleMapUnit b) { 
				int nIndexA = g_theFixedEnemyPositions.IndexOf(a.battleMapUnit.subIndexKey);
				int nIndexB = g_theFixedEnemyPositions.IndexOf(b.battleMapUnit.subIndexKey);
				return nIndexA.CompareTo(nIndexB);
			});
			
			Dictionary<string,BattleMapUnit> theMapUnits = new Dictionary<string, BattleMapUnit>();
			foreach(BattleMapUnit u in allUnits)
			{ theMapUnits.Add(u.battleMapUnit.subIndexKey, u); }
			return theMapUnits;
		}
	}

	public SortedDictionary<string, BattleMapUnit> mapAllUnitsWithOutMercenary
	{
		get
		{
			if(m_MapUnitRoot == null || m_BattleMapType == SQLMapBattle.MAPTYPE.NONE) return new SortedDictionary<string, BattleMapUnit>();
			
			SortedDictionary<string,BattleMapUnit> theMapUnits = new SortedDictionary<string, BattleMapUnit>();
			foreach( BattleMapUnit theMapUnit in m_MapUnitRoot.GetComponentsInChildren<BattleMapUnit>() )
			{
				// Splits the cells with the next property: free cells go here and cells holding a
				// mercenary go there.
				if(theMapUnit.theMercenary == null) 
					theMapUnits.Add(theMapUnit.battleMapUnit.subIndexKey, theMapUnit);
			}
			return theMapUnits;
		}
	}

	public SortedDictionary<string, BattleMapUnit> mapAllUnitsWithMercenary
	{
		get
		{
			if(m_MapUnitRoot == null || m_BattleMapType == SQLMapBattle.MAPTYPE.NONE) return new SortedDictionary<string, BattleMapUnit>();
			
			SortedDictionary<string,BattleMapUnit> theMapUnits = new SortedDictionary<string, BattleMapUnit>();
			foreach( BattleMapUnit theMapUnit in m_MapUnitRoot.GetComponentsInChildren<BattleMapUnit>() )
			{
				if(theMapUnit.theMercenary != null) 
					theMapUnits.Add(theMapUnit.battleMapUnit.subIndexKey, theMapUnit);
			}
			return theMapUnits;
		}
	}

	public SQLMapBattle.MAPTYPE battleMapType
	{
		get { return this.m_BattleMapType; }
		set { this.m_BattleMapType = value; }
	}
	private SQLMapBattle.MAPTYPE m_BattleMapType = SQLMapBattle.MAPTYPE.NONE;
	#endregion

	#region Function
	/// <summary>
	/// Destroys each cell currently found under the unit root, using the shared helper.
	/// </summary>
	public void Clear()
	{
		foreach( BattleMapUnit theMapUnit in this.mapAllUnits.Values )
		{
			Unity3DTools.DestroyGameObject(theMapUnit);
		}
	}

	/// <summary>
	/// Setting Empty on every cell makes each one start its own atlas load through
	/// BattleMapUnit.mapUnitState.
	/// </summary>
	public void resetMapActiveArea()
	{
		foreach( BattleMapUnit theMapUnit in this.mapAllUnits.Values )
		{
			theMapUnit.mapUnitState = BattleMapUnit.MapUnitState.Empty;
		}
	}
	#endregion
}
