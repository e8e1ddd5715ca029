using UnityEngine;
using System.Collections.Generic;
using ObleFen.Common.WORLDMAP_DEFINE;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.RefreshWorld;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;
using ObleFen.GameManager.UserBattle;
using ObleFen.Utilities.Common;

/// <summary>
/// The world map scene: one WorldMapUnit tile per WorldUnit of WorldParams, laid out as an
/// isometric grid inside the drag panel, the user-info bar (UserInfoUI) and the panel of the
/// selected tile (WorldMapUnitUI). Self is the open map, null outside it.
/// </summary>
[AddComponentMenu("ObleFen/WorldMap/WorldMapManager")]
public class WorldMapManager : MonoBehaviour
{
	private const string FOLDER = "WorldMap";
	private const string ATLASFOLDER = "World_Common";
	private const string ATLASNAME = "WorldMap";
	/// <summary>Tile rows and columns run 0..18 around the map centre TileX + TileY = 18.</summary>
	private const int MAPCENTRE = 18;

	private static WorldMapManager g_Self = null;
	public static WorldMapManager self { get { return g_Self; } }
	/// <summary>True when the map was opened from the menu button.</summary>
	public static bool bFromMenuUnit = false;

	public UIDraggablePanel m_Drag = null;
	/// <summary>Parent and radio-button root of the tiles.</summary>
	public UIGrid m_Grid = null;
	/// <summary>Half a tile: one TileX step moves (+x, +y), one TileY step (-x, +y).</summary>
	public Vector2 m_WorldUnitOffset = new Vector2(64f, 32f);

	private UserTownPos m_UserInfoUI = null;
	private UIAtlas m_WorldAtlas = null;
	private GameObject m_UnitTemplate = null;
	private Dictionary<uint, WorldMapUnit> m_WorldMapUnitList = new Dictionary<uint, WorldMapUnit>();
	private WorldMapUnit m_CurrentMapUnit = null;

	public UIDraggablePanel Drag { get { return m_Drag; } }
	public Vector2 WorldUnitOffset { get { return m_WorldUnitOffset; } }
	public UserTownPos UserInfoUI { get { return m_UserInfoUI; } }
	public Dictionary<uint, WorldMapUnit> WorldMapUnitList { get { return m_WorldMapUnitList; } }
	/// <summary>One-shot requests from the territory list, read and cleared by WorldMapUnitUI.</summary>
	public bool OpenTerritoryDetail { get; set; }
	public bool CallTerritoryBack { get; set; }

	/// <summary>The country the player chose.</summary>
	public uint CurrentCountry
	{
		get
		{
			GameRecordsParams records = GData.Instance.GetParam<GameRecordsParams>();
			return records == null ? 0 : records.countrySelect;
		}
	}

	/// <summary>
	/// The selected tile; selecting one opens its panel.
	/// </summary>
	public WorldMapUnit currentMapUnit
	{
		get { return m_CurrentMapUnit; }
		set
		{
			bool bChanged = m_CurrentMapUnit != value;
			m_CurrentMapUnit = value;
			if (bChanged && value != null)
				OpenWorldMapUnitUI();
		}
	}

	void Awake()
	{
		g_Self = this;
	}

	void OnDestroy()
	{
		if (g_Self == this)
			g_Self = null;
	}

	/// <summary>
	/// Loads the tile atlas, the tile prefab and the user-info bar, then the world's tiles
	/// (worldmapdataget_) and builds them.
	/// </summary>
	public void InitializeData()
	{
		DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.Local, ATLASFOLDER, ATLASNAME, delegate(GameObject atlas)
		{
			m_WorldAtlas = atlas == null ? null : atlas.GetComponent<UIAtlas>();
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.Base, FOLDER, typeof(WorldMapUnit).Name, delegate(GameObject template)
			{
				m_UnitTemplate = template;
				Unity3DTools.SetGameObjectActive(m_UnitTemplate, false);
				// The world's tiles come from the server (a new account's login carries none).
				Dictionary<string, string> fields = ClientParams.pushSID();
				fields.Add(WorldMapPostKey.UPDATETIME, "0");
				RequestFlowManager.postRequest(WorldMapPostDomain.WORLDMAPDATAGETSERVICE, fields, delegate(BaseParams reply)
				{
					new RefreshWorldParams(reply.jsonObject).UpdateAllWorldMapInformation();
					GData.Instance.SetParam<StigmataParams>(new WorldParamsData(reply.jsonObject).DATASTIGMATA);
					getWorldMap();
				});
			}, null);
		});
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, FOLDER, typeof(UserTownPos).Name, delegate(GameObject received)
		{
			m_UserInfoUI = received.GetComponent<UserTownPos>();
			m_UserInfoUI.UpdateUI();
		}, null);
	}

	/// <summary>
	/// Brings the map up to WorldParams: a tile for every world unit (new ones are made from the
	/// prefab), the user-info bar shown and updated.
	/// </summary>
	public void getWorldMap()
	{
		WorldParams worldParams = GData.Instance.GetParam<WorldParams>();
		if (worldParams != null && m_UnitTemplate != null)
		{
			foreach (WorldUnit each in worldParams.GetAll())
			{
				WorldMapUnit tile;
				if (m_WorldMapUnitList.TryGetValue(each.ID, out tile))
				{
					tile.worldUnit = each;
					continue;
				}
				GameObject tileObject = Instantiate(m_UnitTemplate) as GameObject;
				tileObject.name = typeof(WorldMapUnit).Name + "_" + each.ID;
				tileObject.transform.parent = m_Grid == null ? transform : m_Grid.transform;
				tileObject.transform.localPosition = new Vector3(m_WorldUnitOffset.x * (each.TileX - each.TileY),
				                                                 m_WorldUnitOffset.y * (each.TileX + each.TileY - MAPCENTRE), 0f);
				tileObject.transform.localScale = Vector3.one;
				Unity3DTools.SetGameObjectActive(tileObject, true);
				tile = tileObject.GetComponent<WorldMapUnit>();
				// Selecting a tile is its checkbox, one tile checked at a time.
				if (tileObject.GetComponent<UICheckbox>() == null) tileObject.AddComponent<UICheckbox>();
				tile.grid = m_Grid;
				tile.dragPanelContents = m_Drag;
				tile.setupWorldData(each, each.WildMapUnitData, m_WorldAtlas);
				m_WorldMapUnitList.Add(each.ID, tile);
			}
		}
		if (m_UserInfoUI != null)
		{
			Unity3DTools.SetGameObjectActive(m_UserInfoUI, true);
			m_UserInfoUI.UpdateUI();
		}
		// The map is up: the loading screen goes (MainControll_AssaultForce calls this to enter the map).
		if (m_UnitTemplate != null)
			Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
	}

	/// <summary>
	/// Every tile checks its activity package and animation again on its next LateUpdate.
	/// </summary>
	public void setNeedLadeUpdate()
	{
		foreach (WorldMapUnit tile in m_WorldMapUnitList.Values)
			tile.setNeedToLateUpdate();
		if (m_UserInfoUI != null)
			m_UserInfoUI.UpdateAreaCount();
	}

	/// <summary>
	/// Opens, or refreshes, the panel of the selected tile.
	/// </summary>
	public void OpenWorldMapUnitUI()
	{
		if (m_CurrentMapUnit == null) return;
		if (WorldMapUnitUI.Self != null)
		{
			Unity3DTools.SetGameObjectActive(WorldMapUnitUI.Self, true);
			WorldMapUnitUI.Self.SetUpState();
			return;
		}
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, FOLDER, typeof(WorldMapUnitUI).Name, delegate(GameObject received)
		{
			WorldMapUnitUI panel = received.GetComponent<WorldMapUnitUI>();
			if (m_CurrentMapUnit == null)
				Unity3DTools.DestroyGameObject(received);
			else
				panel.SetUpState();
		}, null);
	}

	/// <summary>
	/// Button handler: the garrison of the player's own town.
	/// </summary>
	public void OpenGarrison(GameObject receivedActive)
	{
		if (m_UserInfoUI == null || m_UserInfoUI.currentDefaultTown == null) return;
		WorldMapUnit town;
		if (m_WorldMapUnitList.TryGetValue((uint)m_UserInfoUI.currentDefaultTown.wId, out town))
			town.GetSelfGarrison(receivedActive);
	}

	/// <summary>
	/// Shows the broadcasts again in the user-info bar.
	/// </summary>
	public void ResetBroadcastList()
	{
		if (m_UserInfoUI == null) return;
		m_UserInfoUI.StopAllCoroutines();
		m_UserInfoUI.StartBroadcastEffect();
	}
}
