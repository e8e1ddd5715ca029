using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;
using AnimationType = ObleFen.GameData.SQLMercenary.AnimationType;

/// <summary>
/// One side's turns on the battle map: the round count, the mercenary being operated and what
/// it did this turn (mercenaryActiveFlags), the move and attack areas on the map, the move
/// itself and the clash (BattleStage) of an attack. A mercenary's flags are its own
/// (currentMercenaryActiveFlows) once pushed; until then Cancel (revertAllActive) takes a move
/// back.
/// </summary>
[AddComponentMenu("ObleFen/Battle/RoundsManager")]
public class RoundsManager : MonoBehaviour
{
	[Flags]
	public enum MercenaryActive
	{
		None = 0,
		/// <summary>Move chosen (the move may still be pending).</summary>
		Move = 1 << 0,
		/// <summary>Attack chosen.</summary>
		Attack = 1 << 1,
		/// <summary>The attack was made.</summary>
		Attacked = 1 << 2,
		/// <summary>Done for this turn.</summary>
		Stay = 1 << 3,
		/// <summary>Busy (moving or fighting): no input.</summary>
		InActive = 1 << 4
	}

	/// <summary>Seconds a mercenary takes to walk one tile.</summary>
	public float moveTimePerTile = 0.2f;
	/// <summary>Where the command buttons sit relative to the operated mercenary.</summary>
	public Vector3 battleUIOffset = new Vector3(0f, 80f, 0f);

	[HideInInspector] public BattleMapObject battleMap;
	/// <summary>Called once a move has ended.</summary>
	[HideInInspector] public GLoader.voidListener finishCall;
	[HideInInspector] public BattleMapUnit attackTarget;
	[HideInInspector] public int currentRounds = 0;

	private MercenaryActive m_Flags = MercenaryActive.None;
	private MercenaryUnitBox m_Current = null;
	private BattleMapUnit m_MoveFrom = null;
	private bool m_bMoved = false;
	private MercenaryBattleUI m_MercenaryBattleUI = null;

	public MercenaryActive mercenaryActiveFlags { get { return m_Flags; } set { m_Flags = value; } }

	public bool MercenaryActiveContain(MercenaryActive flags) { return (m_Flags & flags) != 0; }

	public MercenaryBattleUI mercenaryBattleUI
	{
		get { return m_MercenaryBattleUI; }
		set { m_MercenaryBattleUI = value; if (value != null) value.theRoundsManager = this; }
	}

	/// <summary>
	/// The mercenary being operated; choosing one takes its flags and shows its command buttons.
	/// </summary>
	public MercenaryUnitBox currentOperateMercenaryUnit
	{
		get { return m_Current; }
		set
		{
			if (value != m_Current)
			{
				m_Current = value;
				MercenaryBattleObject mercenary = value == null ? null : value.mercenaryBattleObject;
				m_Flags = mercenary == null ? MercenaryActive.None : mercenary.currentMercenaryActiveFlows;
				m_MoveFrom = mercenary == null ? null : mercenary.currentMapUnit;
				m_bMoved = false;
			}
			if (m_MercenaryBattleUI == null) return;
			if (m_Current == null || m_Current.mercenaryBattleObject == null) { m_MercenaryBattleUI.disableAll(); return; }
			m_MercenaryBattleUI.transform.position = m_Current.mercenaryBattleObject.transform.position;
			m_MercenaryBattleUI.transform.localPosition += battleUIOffset;
			m_Current.mercenaryBattleObject.mercenaryBattleUI = m_MercenaryBattleUI;
			m_MercenaryBattleUI.enableAll();
		}
	}

	/// <summary>
	/// A new battle: round 0, nothing operated.
	/// </summary>
	public void roundsReset()
	{
		StopAllCoroutines();
		currentRounds = 0;
		m_Current = null;
		m_Flags = MercenaryActive.None;
		m_bMoved = false;
	}

	#region Areas
	Dictionary<long, BattleMapUnit> tiles()
	{
		Dictionary<long, BattleMapUnit> all = new Dictionary<long, BattleMapUnit>();
		if (battleMap != null)
			foreach (BattleMapUnit tile in battleMap.mapAllUnits.Values)
				all[key(tile.battleMapUnit.tileX, tile.battleMapUnit.tileY)] = tile;
		return all;
	}

	static long key(int x, int y) { return ((long)x << 32) ^ (uint)y; }

	/// <summary>
	/// The empty tiles the mercenary can walk to, each step to a side neighbour, up to its move
	/// distance.
	/// </summary>
	public List<BattleMapUnit> getAllMercenaryMovableArea(MercenaryUnitBox mercenary)
	{
		List<BattleMapUnit> area = new List<BattleMapUnit>();
		if (mercenary == null || mercenary.mercenaryBattleObject == null || mercenary.mercenaryForce == null) return area;
		BattleMapUnit start = mercenary.mercenaryBattleObject.currentMapUnit;
		if (start == null) return area;
		Dictionary<long, BattleMapUnit> all = tiles();
		Dictionary<BattleMapUnit, int> steps = new Dictionary<BattleMapUnit, int>();
		Queue<BattleMapUnit> open = new Queue<BattleMapUnit>();
		steps[start] = 0;
		open.Enqueue(start);
		int[] dx = { 1, -1, 0, 0 }, dy = { 0, 0, 1, -1 };
		while (open.Count > 0)
		{
			BattleMapUnit tile = open.Dequeue();
			if (steps[tile] >= mercenary.mercenaryForce.abilityPackage.moveDistance) continue;
			for (int i = 0; i < 4; i++)
			{
				BattleMapUnit next;
				if (!all.TryGetValue(key(tile.battleMapUnit.tileX + dx[i], tile.battleMapUnit.tileY + dy[i]), out next)) continue;
				if (steps.ContainsKey(next) || next.theMercenary != null) continue;
				steps[next] = steps[tile] + 1;
				area.Add(next);
				open.Enqueue(next);
			}
		}
		return area;
	}

	bool isEnemyOf(BattleMapUnit tile, MercenaryUnitBox mercenary)
	{
		return tile.theMercenary != null && mercenary != null && mercenary.mercenaryBattleObject != null &&
		       tile.theMercenary.mercenaryBattleType != mercenary.mercenaryBattleObject.mercenaryBattleType;
	}

	bool inAttackArea(BattleMapUnit tile, MercenaryUnitBox mercenary, bool bAfterMove)
	{
		if (mercenary == null || mercenary.mercenaryForce == null || mercenary.mercenaryBattleObject == null ||
		    mercenary.mercenaryBattleObject.currentMapUnit == null) return false;
		SQLUnit.AbilityPackage ability = mercenary.mercenaryForce.abilityPackage;
		return bAfterMove ? ability.isInAttackableArea(tile.battleMapUnit, mercenary.mercenaryBattleObject.currentMapUnit.battleMapUnit)
		                  : ability.isInAttackArea(tile.battleMapUnit, mercenary.mercenaryBattleObject.currentMapUnit.battleMapUnit);
	}

	public void showMercenaryMoveArea()
	{
		if (battleMap == null || m_Current == null) return;
		battleMap.resetMapActiveArea();
		foreach (BattleMapUnit tile in getAllMercenaryMovableArea(m_Current))
			tile.mapUnitState = BattleMapUnit.MapUnitState.Moveable;
		markCurrent();
	}

	public void showMercenaryAttackArea()
	{
		if (battleMap == null || m_Current == null) return;
		battleMap.resetMapActiveArea();
		foreach (BattleMapUnit tile in battleMap.mapAllUnits.Values)
			if (inAttackArea(tile, m_Current, false))
				tile.mapUnitState = BattleMapUnit.MapUnitState.Attackable;
		markCurrent();
	}

	/// <summary>
	/// Where the mercenary can walk, and the enemies it can reach with a move and an attack.
	/// </summary>
	public void showMercenaryAllActivableArea(MercenaryUnitBox mercenary)
	{
		if (battleMap == null || mercenary == null) return;
		battleMap.resetMapActiveArea();
		foreach (BattleMapUnit tile in getAllMercenaryMovableArea(mercenary))
			tile.mapUnitState = BattleMapUnit.MapUnitState.Moveable;
		foreach (BattleMapUnit tile in battleMap.mapAllUnits.Values)
			if (isEnemyOf(tile, mercenary) && inAttackArea(tile, mercenary, true))
				tile.mapUnitState = BattleMapUnit.MapUnitState.Attackable;
		if (mercenary.mercenaryBattleObject != null && mercenary.mercenaryBattleObject.currentMapUnit != null)
			mercenary.mercenaryBattleObject.currentMapUnit.mapUnitState = BattleMapUnit.MapUnitState.Active;
	}

	void markCurrent()
	{
		if (m_Current.mercenaryBattleObject != null && m_Current.mercenaryBattleObject.currentMapUnit != null)
			m_Current.mercenaryBattleObject.currentMapUnit.mapUnitState = BattleMapUnit.MapUnitState.Active;
	}

	public bool canOperateMoveTo(BattleMapUnit tile)
	{
		return tile != null && m_Current != null && MercenaryActiveContain(MercenaryActive.Move) && !m_bMoved &&
		       !MercenaryActiveContain(MercenaryActive.Stay | MercenaryActive.InActive) && getAllMercenaryMovableArea(m_Current).Contains(tile);
	}

	public bool canOperateAttackTo(BattleMapUnit tile)
	{
		return tile != null && m_Current != null && MercenaryActiveContain(MercenaryActive.Attack) &&
		       !MercenaryActiveContain(MercenaryActive.Attacked | MercenaryActive.Stay | MercenaryActive.InActive) &&
		       isEnemyOf(tile, m_Current) && inAttackArea(tile, m_Current, false);
	}
	#endregion

	#region Move and attack
	/// <summary>
	/// Walks the operated mercenary to the tile; finishCall runs when it has arrived.
	/// </summary>
	public BattleMapUnit moveTarget
	{
		get { return m_Current == null || m_Current.mercenaryBattleObject == null ? null : m_Current.mercenaryBattleObject.currentMapUnit; }
		set
		{
			if (value == null || m_Current == null || m_Current.mercenaryBattleObject == null) return;
			m_bMoved = true;
			StartCoroutine(walk(m_Current.mercenaryBattleObject, value));
		}
	}

	IEnumerator walk(MercenaryBattleObject mercenary, BattleMapUnit target)
	{
		m_Flags |= MercenaryActive.InActive;
		if (battleMap != null) battleMap.resetMapActiveArea();
		mercenary.SetDirection(target);
		mercenary.swapMercenaryActive(AnimationType.WALK, null);
		BattleMapUnit from = mercenary.currentMapUnit;
		int distance = from == null ? 1 : Math.Max(1, Math.Abs(target.battleMapUnit.tileX - from.battleMapUnit.tileX) + Math.Abs(target.battleMapUnit.tileY - from.battleMapUnit.tileY));
		Vector3 start = mercenary.transform.localPosition, end = target.transform.localPosition;
		float duration = moveTimePerTile * distance;
		for (float passed = 0f; passed < duration; passed += Time.deltaTime)
		{
			mercenary.transform.localPosition = Vector3.Lerp(start, end, passed / duration);
			yield return null;
		}
		mercenary.transform.localPosition = end;
		mercenary.currentMapUnit = target;
		m_Flags &= ~MercenaryActive.InActive;
		GLoader.voidListener call = finishCall;
		finishCall = null;
		if (call != null) call();
	}

	/// <summary>
	/// The clash of an attack, fought on the battle stage while the map is hidden; the stage
	/// reports the result and shows the map again.
	/// </summary>
	public void LoadBattleAnim(MercenaryUnitBox assaultBox, MercenaryUnitBox enemyBox, bool bAssaultFirstAtk)
	{
		if (assaultBox == null || enemyBox == null) return;
		m_Flags |= MercenaryActive.Attacked | MercenaryActive.InActive;
		MercenaryUnitBox attacker = bAssaultFirstAtk ? assaultBox : enemyBox, defender = bAssaultFirstAtk ? enemyBox : assaultBox;
		if (attacker.mercenaryBattleObject != null && defender.mercenaryBattleObject != null)
			attacker.mercenaryBattleObject.SetDirection(defender.mercenaryBattleObject.currentMapUnit);
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.Scence, BattleManager.BATTLEMAINFLOADERNAME, typeof(BattleStage).Name, delegate(GameObject received)
		{
			m_Flags &= ~MercenaryActive.InActive;
			BattleStage stage = received.GetComponent<BattleStage>();
			BattleManager manager = BattleManager.self;
			if (manager != null)
			{
				manager.battleStage = stage;
				Unity3DTools.SetGameObjectActive(manager.battleMapObject, false);
				Unity3DTools.SetGameObjectActive(manager, false);
			}
			stage.prepareBattles(currentRounds, bAssaultFirstAtk, assaultBox, enemyBox);
		}, null);
	}
	#endregion

	#region Commit and cancel
	/// <summary>
	/// What the operated mercenary did becomes its own (Stay greys it out).
	/// </summary>
	public void pushActive()
	{
		if (m_Current != null && m_Current.mercenaryBattleObject != null)
			m_Current.mercenaryBattleObject.currentMercenaryActiveFlows = m_Flags & ~MercenaryActive.InActive;
	}

	/// <summary>
	/// As pushActive, and every mercenary of the side shows its own flags again.
	/// </summary>
	public void pushActives()
	{
		pushActive();
		MercenariesManagerUI side = BattleManager.self == null ? null : BattleManager.self.currentMercenariesManager;
		if (side == null) return;
		foreach (MercenaryUnitBox box in side.allMercenaryUnitBox)
			if (box.mercenaryBattleObject != null)
				box.mercenaryBattleObject.currentMercenaryActiveFlows = box.mercenaryBattleObject.currentMercenaryActiveFlows;
	}

	/// <summary>
	/// The move and attack areas go away.
	/// </summary>
	public void pushCancel()
	{
		if (battleMap != null) battleMap.resetMapActiveArea();
	}

	/// <summary>
	/// No mercenary is operated any more.
	/// </summary>
	public void pushUnselected()
	{
		MercenaryUnitBox was = m_Current;
		currentOperateMercenaryUnit = null;
		if (was != null && was.mercenaryUnitCheckbox != null && was.mercenaryUnitCheckbox.isChecked)
			was.mercenaryUnitCheckbox.isChecked = false;
	}

	/// <summary>
	/// The command buttons are hidden.
	/// </summary>
	public void pushDisable()
	{
		if (m_MercenaryBattleUI != null) m_MercenaryBattleUI.disableAll();
	}

	/// <summary>
	/// Cancel: the operated mercenary goes back to what it had pushed, and back to its tile when
	/// it moved without ending its turn.
	/// </summary>
	public void revertAllActive()
	{
		if (battleMap != null) battleMap.resetMapActiveArea();
		if (m_Current == null || m_Current.mercenaryBattleObject == null) return;
		MercenaryBattleObject mercenary = m_Current.mercenaryBattleObject;
		m_Flags = mercenary.currentMercenaryActiveFlows;
		if ((m_Flags & MercenaryActive.Stay) == 0 && m_MoveFrom != null && mercenary.currentMapUnit != m_MoveFrom && m_MoveFrom.theMercenary == null)
		{
			mercenary.currentMapUnit = m_MoveFrom;
			mercenary.transform.localPosition = m_MoveFrom.transform.localPosition;
		}
		m_bMoved = false;
	}

	/// <summary>
	/// The operated mercenary's turn ends where it stands.
	/// </summary>
	public void FinishMercenaryActive()
	{
		StopAllCoroutines();
		m_Flags = (m_Flags & ~MercenaryActive.InActive) | MercenaryActive.Stay;
		finishCall = null;
		pushActive();
	}
	#endregion
}
