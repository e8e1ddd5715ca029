/*
 * Fills the world-map bar from GData params and the WorldMapManager tile dictionary. It builds
 * list rows and buff icons from templates that DownLoadManage.LoadUI hands to a callback, where
 * each template is cloned once per row. Start wires the four buttons and closes both lists, and
 * UpdateUI refreshes the labels and icons when it is called. Rows of the two lists are kept in
 * m_ListRows so CheckCloseOtherDetail can destroy them, while buff icons are found through the
 * buff grid's children. m_WaitForOpenUI records which detail is open; the list buttons set it, and
 * other windows report theirs through CheckOpenOtherDetailByState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.UserBattle;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.User
{
	/// <summary>
	/// The user-info bar of the world map (WorldMapManager.UserInfoUI): the player's name and town
	/// position, the number of held territories, the territory-battle buffs, the lists of held
	/// territories and of stigmatas, and the broadcast button. Only one detail is open at a time:
	/// opening another window's detail (WaitForOpenUI) closes the bar's own lists.
	/// </summary>
	[AddComponentMenu("ObleFen/WorldMap/UserTownPos")]
	public class UserTownPos : MonoBehaviour
	{
		/// <summary>
		/// none means no detail is open, and territorylist and stigmatalist are the bar's own
		/// lists. Any other value is another window's detail, which makes
		/// CheckOpenOtherDetailByState close those lists.
		/// </summary>
		public enum UIOpenState { none, mercactivitydetail, worldmapunitdetail, territorylist, stigmatalist }

		private const string FOLDER = "WorldMap";
		/// <summary>Seconds the broadcast button blinks after new broadcasts.</summary>
		private const float BROADCASTEFFECTTIME = 10f;

		/// <summary>Set by each world battle result: the stigmata-protected text, or empty.</summary>
		public static string m_StigmataBattleString = string.Empty;

		public UILabel m_UserName;
		public UILabel m_TownPos;
		public UILabel m_AreaCount;
		public UILabel m_BroadcastLabel;
		public UIGrid m_TerritoryBattleBuffGrid;
		public GameObject m_BtnTerritory;
		public GameObject m_BtnStigmata;
		public GameObject m_BtnBroadcast;
		public GameObject m_BroadcastMark;
		public GameObject m_BtnBackTown;
		public GameObject m_TerritoryDetail;
		public UIGrid m_TerritoryGrid;
		public GameObject m_StigmataDetail;
		public UIGrid m_StigmataGrid;

		private UIOpenState m_WaitForOpenUI = UIOpenState.none;
		/// <summary>
		/// Holds only rows made with bListRow true, from the territory and stigmata lists; buff
		/// icons stay out of it and UpdateBuffs clears them itself.
		/// </summary>
		private List<GameObject> m_ListRows = new List<GameObject>();

		/// <summary>
		/// Setting this directly records the state without closing the bar's lists, unlike
		/// CheckOpenOtherDetailByState.
		/// </summary>
		public UIOpenState WaitForOpenUI { get { return m_WaitForOpenUI; } set { m_WaitForOpenUI = value; } }

		public TownUnit currentDefaultTown
		{
			get
			{
				TownParams towns = GData.Instance.GetParam<TownParams>();
				return towns == null ? null : towns.GetDefaultTown();
			}
		}

		void Start()
		{
			if (m_BtnTerritory != null) UIEventListener.Get(m_BtnTerritory).onClick = OnTerritoryBtnClick;
			if (m_BtnStigmata != null) UIEventListener.Get(m_BtnStigmata).onClick = OnStigmataBtnClick;
			if (m_BtnBroadcast != null) UIEventListener.Get(m_BtnBroadcast).onClick = OnBroadcastBtnClick;
			if (m_BtnBackTown != null) UIEventListener.Get(m_BtnBackTown).onClick = OnBackTownBtnClick;
			// Hides both detail panels at startup, so the first click on either list button finds
			// its panel inactive and opens it.
			CheckCloseOtherDetail();
		}

		/// <summary>
		/// Name, town position, territory count and buff icons from the stored user data.
		/// </summary>
		public void UpdateUI()
		{
			UserParams user = GData.Instance.GetParam<UserParams>();
			if (m_UserName != null) m_UserName.text = user == null ? string.Empty : user.pName;
			TownUnit town = currentDefaultTown;
			WorldMapUnit townTile = null;
			// The town's wId, cast to uint, is the tile dictionary's key; a town that is not on
			// the map leaves townTile null and the position label empty.
			if (town != null && WorldMapManager.self != null)
				WorldMapManager.self.WorldMapUnitList.TryGetValue((uint)town.wId, out townTile);
			if (m_TownPos != null)
				m_TownPos.text = townTile == null ? string.Empty : string.Format("( {0}, {1} )", townTile.worldUnit.TileX, townTile.worldUnit.TileY);
			UpdateAreaCount();
			UpdateBuffs();
		}

		/// <summary>
		/// The number of non-town tiles the player holds.
		/// </summary>
		public void UpdateAreaCount()
		{
			if (m_AreaCount == null) return;
			// For example, three tiles whose uTargetID is the player's nId, one of them a town,
			// show 2.
			m_AreaCount.text = HeldTerritories().Count.ToString();
		}

		/// <summary>
		/// Blinks the broadcast button and shows the stigmata battle text for a while.
		/// </summary>
		public void StartBroadcastEffect()
		{
			// StartCoroutine fails on an inactive object, so the effect is skipped while the bar
			// is hidden.
			if (gameObject.activeInHierarchy)
				StartCoroutine(BroadcastEffect());
		}

		IEnumerator BroadcastEffect()
		{
			if (m_BroadcastLabel != null) m_BroadcastLabel.text = m_StigmataBattleString;
			// Twenty half-second steps, so the mark flips 20 times over about 10 seconds.
			for (float passed = 0f; passed < BROADCASTEFFECTTIME; passed += 0.5f)
			{
				Unity3DTools.SetGameObjectActive(m_BroadcastMark, !Unity3DTools.IsGameObjectActive(m_BroadcastMark));
				yield return new WaitForSeconds(0.5f);
			}
			// An even number of flips returns the mark to its first state, so it is forced off
			// here in case it was visible when the effect began.
			Unity3DTools.SetGameObjectActive(m_BroadcastMark, false);
			if (m_BroadcastLabel != null) m_BroadcastLabel.text = string.Empty;
		}

		/// <summary>
		/// Closes the bar's own lists.
		/// </summary>
		public void CheckCloseOtherDetail()
		{
			foreach (GameObject row in m_ListRows)
				Unity3DTools.DestroyGameObject(row);
			m_ListRows.Clear();
			Unity3DTools.SetGameObjectActive(m_TerritoryDetail, false);
			Unity3DTools.SetGameObjectActive(m_StigmataDetail, false);
			// A state naming another window's detail is kept, since only the bar's own lists were
			// closed.
			if (m_WaitForOpenUI == UIOpenState.territorylist || m_WaitForOpenUI == UIOpenState.stigmatalist)
				m_WaitForOpenUI = UIOpenState.none;
		}

		/// <summary>
		/// Records which detail window is open now (none when it closed); another window's detail
		/// closes the bar's lists.
		/// </summary>
		public void CheckOpenOtherDetailByState(UIOpenState state)
		{
			// none, territorylist and stigmatalist leave the lists as they are; any other state
			// closes them before it is recorded.
			if (state != UIOpenState.none && state != UIOpenState.territorylist && state != UIOpenState.stigmatalist)
				CheckCloseOtherDetail();
			m_WaitForOpenUI = state;
		}

		/// <summary>
		/// Collects tiles whose uTargetID equals the player's nId, leaving out towns and tiles
		/// without a worldUnit. The list is empty when the user data or the map manager is missing,
		/// so the count then reads 0.
		/// </summary>
		List<WorldMapUnit> HeldTerritories()
		{
			List<WorldMapUnit> held = new List<WorldMapUnit>();
			UserParams user = GData.Instance.GetParam<UserParams>();
			if (user == null || WorldMapManager.self == null) return held;
			foreach (WorldMapUnit tile in WorldMapManager.self.WorldMapUnitList.Values)
				if (tile.worldUnit != null && tile.worldUnit.uTargetID == (uint)user.nId && tile.worldUnit.Type != WorldUnit.MAPTYPE.Town)
					held.Add(tile);
			return held;
		}

		/// <summary>
		/// One icon per buff in force: stigmata protection, attack up, defence up.
		/// </summary>
		void UpdateBuffs()
		{
			if (m_TerritoryBattleBuffGrid == null) return;
			// Old icons are removed first so repeated UpdateUI calls don't stack them; this
			// happens even when GameRecordsParams is missing, which leaves the grid empty.
			foreach (TerritoryBattleBuffUnit old in m_TerritoryBattleBuffGrid.GetComponentsInChildren<TerritoryBattleBuffUnit>())
				Unity3DTools.DestroyGameObject(old);
			GameRecordsParams records = GData.Instance.GetParam<GameRecordsParams>();
			if (records == null) return;
			List<TerritoryBattleBuffUnit.BuffType> buffs = new List<TerritoryBattleBuffUnit.BuffType>();
			// The order of these checks is the icon order: for example, stigmataProtector 1 with
			// only the attack buff still running gives two icons, protector then attack.
			if (records.stigmataProtector > 0) buffs.Add(TerritoryBattleBuffUnit.BuffType.STIGMATAPROTECTOR);
			if (!records.territoryBattleAtkUpBuffFinished) buffs.Add(TerritoryBattleBuffUnit.BuffType.TERRITORYBATTLEATKUP);
			if (!records.territoryBattleDefUpBuffFinished) buffs.Add(TerritoryBattleBuffUnit.BuffType.TERRITORYBATTLEDEFUP);
			if (buffs.Count == 0) return;
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, FOLDER, typeof(TerritoryBattleBuffUnit).Name, delegate(GameObject template)
			{
				foreach (TerritoryBattleBuffUnit.BuffType buff in buffs)
					AddRow(template, m_TerritoryBattleBuffGrid, false).GetComponent<TerritoryBattleBuffUnit>().SetBuffInformation(buff);
				// The template is only the source for the clones and is destroyed once every row
				// exists; Reposition then lays out the grid in one pass.
				Unity3DTools.DestroyGameObject(template);
				m_TerritoryBattleBuffGrid.Reposition();
			}, null);
		}

		GameObject AddRow(GameObject template, UIGrid grid, bool bListRow)
		{
			// Each clone sits under the grid at local zero with unit scale and is switched on
			// whatever the template's state; the grid's Reposition call places it.
			GameObject row = Instantiate(template) as GameObject;
			row.transform.parent = grid.transform;
			row.transform.localPosition = Vector3.zero;
			row.transform.localScale = Vector3.one;
			Unity3DTools.SetGameObjectActive(row, true);
			if (bListRow) m_ListRows.Add(row);
			return row;
		}

		void OnTerritoryBtnClick(GameObject receivedActive)
		{
			// Read before CheckCloseOtherDetail hides the panel, so a click on an open list just
			// closes it, and a click while the other list is open switches lists.
			bool bOpen = !Unity3DTools.IsGameObjectActive(m_TerritoryDetail);
			CheckCloseOtherDetail();
			if (!bOpen) return;
			m_WaitForOpenUI = UIOpenState.territorylist;
			Unity3DTools.SetGameObjectActive(m_TerritoryDetail, true);
			// Collected at click time, so the rows show this snapshot even if tiles change before
			// the load callback runs.
			List<WorldMapUnit> held = HeldTerritories();
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, FOLDER, typeof(TerritoryListUnit).Name, delegate(GameObject template)
			{
				foreach (WorldMapUnit tile in held)
				{
					TerritoryListUnit row = AddRow(template, m_TerritoryGrid, true).GetComponent<TerritoryListUnit>();
					row.CurrentWorldMapUnit = tile;
					row.InitializeUnit();
				}
				Unity3DTools.DestroyGameObject(template);
				m_TerritoryGrid.Reposition();
			}, null);
		}

		void OnStigmataBtnClick(GameObject receivedActive)
		{
			bool bOpen = !Unity3DTools.IsGameObjectActive(m_StigmataDetail);
			CheckCloseOtherDetail();
			StigmataParams stigmatas = GData.Instance.GetParam<StigmataParams>();
			// Without StigmataParams both lists stay closed.
			if (!bOpen || stigmatas == null) return;
			m_WaitForOpenUI = UIOpenState.stigmatalist;
			Unity3DTools.SetGameObjectActive(m_StigmataDetail, true);
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, FOLDER, typeof(StigmataListUnit).Name, delegate(GameObject template)
			{
				foreach (StigmataUnit stigmata in stigmatas.GetAll())
					AddRow(template, m_StigmataGrid, true).GetComponent<StigmataListUnit>().SetStigmataInformation(stigmata);
				Unity3DTools.DestroyGameObject(template);
				m_StigmataGrid.Reposition();
			}, null);
		}

		void OnBroadcastBtnClick(GameObject receivedActive)
		{
			WorldBroadCastUI.Create(this, transform);
		}

		void OnBackTownBtnClick(GameObject receivedActive)
		{
			GLoader.startBeforeLoadLevel(LevelFlows.MainTown);
		}
	}
}
