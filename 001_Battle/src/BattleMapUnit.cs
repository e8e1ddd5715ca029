/*
 * Represents one cell of the battle grid. It carries the cell's map data record, an optional
 * occupying mercenary, and two NGUI sprites: a base sprite and a sub sprite layered on top of it.
 * Setting mapUnitState stops coroutines on both sprites, then either clears them or asynchronously
 * requests the shared battle atlas and assigns a sprite named after the state once the atlas
 * arrives. The sub sprite's position is stored as an offset from the base sprite's center.
 */
using UnityEngine;
using System;
using ObleFen.GameData;
using ObleFen.GameManager;

[ExecuteInEditMode]
[AddComponentMenu("ObleFen/Battle/BattleMapUnit")]
public class BattleMapUnit : MonoBehaviour
{
	#region Variable
	const string LoadAtlasFloder = "Battle_Common";
	const string LoadAtlasName = "BattleUnit";

	[HideInInspector]
	MercenaryBattleObject m_Mercenary = null;
	public MercenaryBattleObject theMercenary
	{
		get { return this.m_Mercenary; }
		set { this.m_Mercenary = value; }
	}

	[HideInInspector]
	[SerializeField]
	UIEventListener m_MapBaseUnitEvent = null;
	public UIEventListener mapBaseUnitEvent
	{
		get { return this.m_MapBaseUnitEvent; }
		set { this.m_MapBaseUnitEvent = value; }
	}

	[SerializeField]
	[HideInInspector]
	UISprite m_MapSubUnitSprite = null;
	public UISprite mapSubUnitSprite
	{
		get { return this.m_MapSubUnitSprite; }
		set { this.m_MapSubUnitSprite = value; }
	}

	[SerializeField]
	[HideInInspector]
	UISprite m_MapBaseUnitSprite = null;
	public UISprite mapBaseUnitSprite
	{
		get { return this.m_MapBaseUnitSprite; }
		set { this.m_MapBaseUnitSprite = value; }
	} 
	
	[HideInInspector][SerializeField]
	Vector3 m_MapBaseUnitCenter = Vector3.zero;
	/// <summary>
	/// Moving the base also moves the sub sprite: a base at (10,0,0) with a sub offset of (0,5,0)
	/// places the sub sprite at (10,5,0).
	/// </summary>
	public Vector3 mapBaseUnitCenter
	{
		get
		{
			if(m_MapBaseUnitSprite != null) 
				m_MapBaseUnitCenter = m_MapBaseUnitSprite.transform.localPosition;
			
			return m_MapBaseUnitCenter;
		}
		set
		{
			m_MapBaseUnitCenter = value;
			if(m_MapBaseUnitSprite != null) 
				m_MapBaseUnitSprite.transform.localPosition = m_MapBaseUnitCenter;
			if(m_MapSubUnitSprite != null) 
				m_MapSubUnitSprite.transform.localPosition
					= m_MapBaseUnitCenter + m_MapSubUnitCenter;
		}
	}
	
	[HideInInspector][SerializeField]
	Vector3 m_MapSubUnitCenter = Vector3.zero;  
	/// <summary>
	/// Offset from the base center, not an absolute position.
	/// </summary>
	public Vector3 mapSubUnitCenter
	{
		get
		{
			return m_MapSubUnitCenter;
		}
		set
		{
			m_MapSubUnitCenter = value;
			if(m_MapSubUnitSprite != null) 
				m_MapSubUnitSprite.transform.localPosition
					= m_MapBaseUnitCenter + m_MapSubUnitCenter;
		}
	}


	/// <summary>
	/// Member names double as sprite names in the atlas through Enum.GetName, so renaming a member
	/// changes which sprite is requested.
	/// </summary>
	public enum MapUnitState
	{
		None = 0,
		Empty,
		Active,
		Attackable,
		Moveable
	}

	[HideInInspector]
	MapUnitState m_MapUnitState = MapUnitState.None;
	public MapUnitState mapUnitState
	{
		get { return this.m_MapUnitState; }
		set
		{
			m_MapUnitState = value;

			// Both sprite references must be assigned before any state is set, since they are used
			// here without a null check.
			m_MapBaseUnitSprite.StopAllCoroutines();
			m_MapSubUnitSprite.StopAllCoroutines();
			// None leaves the cell blank and requests no atlas.
			if(m_MapUnitState == MapUnitState.None)
			{
				m_MapBaseUnitSprite.atlas = null;
				m_MapBaseUnitSprite.spriteName = string.Empty;
				m_MapSubUnitSprite.atlas = null;
				m_MapSubUnitSprite.spriteName = string.Empty;
			}
			else if(m_MapUnitState == MapUnitState.Empty || m_MapUnitState == MapUnitState.Active)
			{
				DownLoadManage.LoadUnit(m_MapBaseUnitSprite,
				                      DownLoadManage.ResourceType.INGAME_RESOURCE,
				                      LoadAtlasFloder,
				                      LoadAtlasName,
				                      (GameObject receivedAtlas) =>
				                      {
					UIAtlas theAtlas = receivedAtlas.GetComponent<UIAtlas>();
					m_MapBaseUnitSprite.atlas = theAtlas;
					// The name is read from the field when the load completes, so if the state
					// changed in the meantime the latest state's sprite is shown.
					m_MapBaseUnitSprite.spriteName = Enum.GetName(typeof(MapUnitState), m_MapUnitState);
					m_MapBaseUnitSprite.type = UISprite.Type.Sliced;
					m_MapBaseUnitSprite.MakePixelPerfect(); 
				});
				// Empty and Active use only the base sprite, and the sub sprite is cleared
				// immediately.
				m_MapSubUnitSprite.atlas = null;
				m_MapSubUnitSprite.spriteName = string.Empty;
			}
			else
			{
				// Attackable and Moveable show the Active frame underneath and their own frame on
				// the sub sprite, each through a separate load request.
				DownLoadManage.LoadUnit(m_MapBaseUnitSprite,
				                      DownLoadManage.ResourceType.INGAME_RESOURCE,
				                      LoadAtlasFloder,
				                      LoadAtlasName,
				                      (GameObject receivedAtlas) =>
				                      {
					UIAtlas theAtlas = receivedAtlas.GetComponent<UIAtlas>();
					m_MapBaseUnitSprite.atlas = theAtlas;
					m_MapBaseUnitSprite.spriteName = Enum.GetName(typeof(MapUnitState), MapUnitState.Active);
					m_MapBaseUnitSprite.type = UISprite.Type.Sliced;
					m_MapBaseUnitSprite.MakePixelPerfect(); 
				});
				DownLoadManage.LoadUnit(m_MapSubUnitSprite,
				                      DownLoadManage.ResourceType.INGAME_RESOURCE,
				                      LoadAtlasFloder,
				                      LoadAtlasName,
				                      (GameObject receivedAtlas) =>
				                      {
					UIAtlas theAtlas = receivedAtlas.GetComponent<UIAtlas>();
					m_MapSubUnitSprite.atlas = theAtlas;
					m_MapSubUnitSprite.spriteName = Enum.GetName(typeof(MapUnitState), m_MapUnitState);
					m_MapSubUnitSprite.type = UISprite.Type.Sliced;
					m_MapSubUnitSprite.MakePixelPerfect(); 
				});
			}
		}
	}

	[HideInInspector]
	SQLMapBattle._MAPBATTLEDATA_ m_BattleMapUnit;
	public SQLMapBattle._MAPBATTLEDATA_ battleMapUnit
	{
		get { return this.m_BattleMapUnit; }
		set { this.m_BattleMapUnit = value; } 
	}
	#endregion
}
