/*
 * Decides which attack, defence and territory buffs to show for both sides of a battle, and fills
 * two UIGrids with BattleBuffUnit icons. Enemy buffs live in static fields set by ResetBuffUp, so
 * they are shared across instances and must be set before InitializeData. Self buffs are read from
 * GameRecordsParams each time InitializeData runs. When either flag set is non-empty, the
 * BattleBuffUnit prefab is downloaded and one clone is made per set flag. The clones are then
 * activated and initialized, and the grids are repositioned.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameManager;
using ObleFen.GameData.SQLStore;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.GameRecord;
using ObleFen.Utilities.Common;
using ObleFen.Common.BATTLE_DEFINE;

public class BattleBuffManager : MonoBehaviour 
{    
	/// <summary>
	/// Bit flags, so several buffs can be held in one byte and tested with a bitwise and.
	/// </summary>
	public enum BuffShow : byte
	{
		None        				= 0,
		// My Buff
		SelfAtkBuff 				= 1 << 0,
		SelfDefBuff    				= 1 << 1,
		SelfContinueWin				= 1 << 2,
		// Enemy Buff
		EnemyAtkBuff   				= 1 << 3,
		EnemyDefBuff  				= 1 << 4,
		EnemyTerritoryCombin 		= 1 << 5,
	}
	///////////////////////////////////////////////////////////////
	private BuffShow 				m_SelfBuff 				= BuffShow.None;
	///////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////
	public UIGrid 					m_SelfBuffGrid 			= null;
	public UIGrid 					m_EnemyBuffGrid 		= null;
	
	/// <summary>
	/// Static, so the enemy buff state set by ResetBuffUp is seen by every manager instance and by
	/// BattleBuffUnit.
	/// </summary>
	private static BuffShow			m_CurrentEnemyBuff		= BuffShow.None;
	private static uint				EnemyAtkUp				= 0;
	private static uint				EnemyDefUp				= 0;
	private static uint				TerritoryCombine		= 0;
	///////////////////////////////////////////////////////////////
	public uint						m_CurrentWorldID		= 0;
	///////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////
	private List<BattleBuffUnit> 	m_List 					= new List<BattleBuffUnit>();
	///////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////
	public static BuffShow			CurrentEnemyBuff		{ get { return m_CurrentEnemyBuff; } }
	public 		   BuffShow			SelfBuff				{ get {	return m_SelfBuff; } }
	///////////////////////////////////////////////////////////////
	public static void ResetBuffUp(uint enemyAtkUp, uint enemyDefUp, uint territoryCombine)
	{
		// Stores the raw amounts and rebuilds the flags from scratch, so a buff absent from this
		// call is cleared. For example, ResetBuffUp(5, 0, 3) gives EnemyAtkBuff plus
		// EnemyTerritoryCombin, which is 8 + 32 = 40.
		EnemyAtkUp				= enemyAtkUp;
		EnemyDefUp 				= enemyDefUp;
		TerritoryCombine		= territoryCombine;	
		
		m_CurrentEnemyBuff 		= BuffShow.None;
		
		if(EnemyAtkUp > 0)
		{
			m_CurrentEnemyBuff |= BuffShow.EnemyAtkBuff;
		}
		if(EnemyDefUp > 0)
		{
			m_CurrentEnemyBuff |= BuffShow.EnemyDefBuff;
		}
		if(TerritoryCombine > 0)
		{
			m_CurrentEnemyBuff |= BuffShow.EnemyTerritoryCombin;
		}
	}
	
	public static uint GetCurrentTerritoryCombine()
	{
		return TerritoryCombine;
	}
	
	/// <summary>
	/// Use this for initialization.
	/// </summary>
	private void Start () 
	{
	}
	///////////////////////////////////////////////////////////////
	public void CloseData()
	{
		Unity3DTools.SetGameObjectActive(m_SelfBuffGrid, false);
		Unity3DTools.SetGameObjectActive(m_EnemyBuffGrid, false);
	}
	///////////////////////////////////////////////////////////////
	public void InitializeData(uint worldID)
	{
		// worldID is unsigned, so this only rejects 0.
		if(worldID <= 0) return;								// Not valid is default
		
		m_CurrentWorldID			= worldID;
		CheckSelfBuffInformation	();
		
		// Skips the download entirely when neither side has a buff, leaving the grids empty.
		if((m_CurrentEnemyBuff	!= BuffShow.None) || 
		   (m_SelfBuff			!= BuffShow.None))
		DownLoadManage.LoadUI		(this, ObleFen.GameManager.GLoader.TargetLayer.BattleLayer, "BattleGUI", typeof(BattleBuffUnit).Name,
			                         	OnBattleBuffUnitLoadFinish, null);
	}
	///////////////////////////////////////////////////////////////
	private void CheckSelfBuffInformation()
	{
		GameRecordsParams 			param 				= GData.Instance.GetParam<GameRecordsParams>();
		
		// Reset first so that a missing record shows no self buffs. The attack and defence flags
		// are set while their record buff is not yet finished.
		m_SelfBuff										= BuffShow.None;
		
		if(param != null)
		{
			if(!param.territoryBattleAtkUpBuffFinished)
			{
				m_SelfBuff								|= BuffShow.SelfAtkBuff;
			}
			if(!param.territoryBattleDefUpBuffFinished)
			{
				m_SelfBuff								|= BuffShow.SelfDefBuff;
			}
			if(param.TerritoryContinueWinRate > 0)
			{
				m_SelfBuff								|= BuffShow.SelfContinueWin;
			}
		}
	}
	///////////////////////////////////////////////////////////////
	private void CleanUpBattlBuffUnitList()
	{
		foreach(BattleBuffUnit bBunits in m_List)
		{
			Unity3DTools.DestroyGameObject			(bBunits);
		}
		m_List.Clear								();
	}
	
	private void OnBattleBuffUnitLoadFinish(GameObject receivedActive)
	{
		// Deactivating the template makes every clone start inactive, so none is shown before
		// InitializeInformation runs.
		Unity3DTools.SetGameObjectActive			(receivedActive, false);
		// Clean	
		CleanUpBattlBuffUnitList					();
		// The order of these calls sets the order of the units in m_List and of the children added
		// to each grid.
		if((m_SelfBuff 			&	BuffShow.SelfAtkBuff) != 0)
		{
			InitiateBuff							(receivedActive, "01_AtkUp", 			m_SelfBuffGrid.transform, 	BattleBuffUnit.BuffType.SelfBuffAtkUp 					);
		}
		if((m_SelfBuff 			&	BuffShow.SelfDefBuff) != 0)
		{
			InitiateBuff							(receivedActive, "02_DefUp", 			m_SelfBuffGrid.transform, 	BattleBuffUnit.BuffType.SelfBuffDefUp					);
		}
		if((m_SelfBuff 			&	BuffShow.SelfContinueWin) != 0)
		{
			InitiateBuff 							(receivedActive, "03_ContinueWin", 		m_SelfBuffGrid.transform, 	BattleBuffUnit.BuffType.TerritoryBuffContinueWinAtkUp	);
		}
		
		if((m_CurrentEnemyBuff 	&	BuffShow.EnemyAtkBuff) != 0)
		{
			InitiateBuff							(receivedActive, "01_AtkUp", 			m_EnemyBuffGrid.transform, 	BattleBuffUnit.BuffType.EnemyBuffAtk 					);
		}
		if((m_CurrentEnemyBuff 	&	BuffShow.EnemyDefBuff) != 0)
		{
			InitiateBuff 							(receivedActive, "02_DefUp", 			m_EnemyBuffGrid.transform, 	BattleBuffUnit.BuffType.EnemyBuffDef					);
		}
		if((m_CurrentEnemyBuff 	&	BuffShow.EnemyTerritoryCombin) != 0)
		{
			InitiateBuff 							(receivedActive, "03_TerritoryCombin", 	m_EnemyBuffGrid.transform, 	BattleBuffUnit.BuffType.TerritoryBuffCombineDefUp		);
		}
		// Clean Complete
		SetBuffInformationAndRePosition				();
	}
	
	private void InitiateBuff(GameObject receivedActive, string pName, Transform trans, BattleBuffUnit.BuffType type)
	{
		GameObject										child				= Instantiate(receivedActive) as GameObject;
		BattleBuffUnit									bUnit				= child.GetComponent<BattleBuffUnit>();
		// A clone without a BattleBuffUnit is destroyed and skipped, so m_List holds only usable
		// units.
		if(bUnit == null)
		{
			Unity3DTools.DestroyGameObject				(child);
			return;
		}
		bUnit.transform.parent							= trans;
		// Position is zeroed here because the grids lay the children out in Reposition.
		bUnit.transform.localPosition					= Vector3.zero;
		bUnit.name										= pName;
		
		bUnit.CurrentBuff								= type;
		
		m_List.Add										(bUnit);
	}
	
	private void SetBuffInformationAndRePosition()
	{
		foreach(BattleBuffUnit bUnit in m_List)
		{
			// Each unit is activated before being initialized, and the grids are repositioned
			// after all units are active so the layout includes the new icons.
			Unity3DTools.SetGameObjectActive			(bUnit, true);
			bUnit.InitializeInformation					();
		}
		
		m_SelfBuffGrid.Reposition						();
		m_EnemyBuffGrid.Reposition						();
	}
}
