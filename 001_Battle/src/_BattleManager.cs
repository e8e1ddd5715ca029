/*
 * Drives one turn-based mercenary battle as a singleton component, from asynchronous loading of
 * the map, side lists and unit sprites, through alternating turns, to the result. ManagerFlows
 * bits hold pending setup steps, and SelfUpdate runs one of them per call from Update. BattleFlows
 * bits hold turn stages, and SelfLateUpdate runs them from LateUpdate once every ManagerFlows bit
 * is clear. A step sets a busy bit (Loading or Stop) before a load; the callback clears it with
 * the step's bit through a setter that re-arms the next update. Turns rotate through a linked list
 * of the two side managers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.Common.BATTLE_DEFINE;
using ObleFen.ScriptTools.Battle;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLUnit;
using ObleFen.GameData.SQLMapBattle;
using ObleFen.GameData.SQLMap;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;

/// <summary>
/// ExecuteInEditMode makes Awake, Start and the update methods run in the editor as well, so the
/// position getters below also read back and store live layout there.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu( null )]
public class BattleManager : MonoBehaviour
{	
	/// <summary>
	/// Used both as the sprite name set on the map background and as a name argument of the
	/// area-atlas load in the MapSprites step.
	/// </summary>
	public const string BATTLEMAPNAME = "Map";
	/// <summary>
	/// Resource group from which the manager itself, the side lists, unit boxes, rounds managers,
	/// detail panels, command menu and round buttons are loaded.
	/// </summary>
	public const string BATTLEGUIFLOADERNAME = "BattleGUI";
	/// <summary>
	/// Resource group for map-layer prefabs: the map root, its tiles, the unit sprite prefabs and
	/// the auto-battle show.
	/// </summary>
	public const string BATTLEMAINFLOADERNAME = "BattleMain";
	/// <summary>
	/// Resource folder passed to the atlas load for area backgrounds.
	/// </summary>
	public const string BATTLEMAPESOURCE = "BattleMaps";

	/// <summary>
	/// Prefab names of the per-side detail panels loaded by the PushAssaultForceDetails and
	/// PushEnemyForceDetails steps.
	/// </summary>
	public const string BATTLEASSAULTFORCEUI = "AssaultForceUI";
	public const string BATTLEENEMYFORCEUI = "EnemyForceUI";

	BattleBuffManager m_CurrentBuffManager;

	/// <summary>
	/// Fetched from the same GameObject on first use and cached; battleManagerPrepare configures it
	/// right after the manager loads.
	/// </summary>
	public BattleBuffManager CurrentBuffManager
	{
		get
		{
			if ( m_CurrentBuffManager == null )
			{
				m_CurrentBuffManager = GetComponent<BattleBuffManager>();
			}
			return m_CurrentBuffManager;
		}
	}
	/// <summary>
	/// Node whose Value is the side taking the current turn. The Start stage takes it from the head
	/// of m_RoundsLinkedList, and End appends the Value back and sets this to null. Null means no
	/// side holds the turn, which the getters and isCurrentActiveType treat as no active side.
	/// </summary>
	LinkedListNode<MercenariesManagerUI> m_CurrentActiveMercenaries;

	/// <summary>
	/// AI component added for a non-assault side's turn in onSperateMaskLoadFinish, then finished
	/// and destroyed by the End and Finish stages.
	/// </summary>
	[HideInInspector]
	MercenariesBaseAI m_ControllAI;
	/// <summary>
	/// Package for this battle, set once by setupBattleUnits. It later supplies the map area, the
	/// finish and auto-finish handlers and the scene to return to.
	/// </summary>
	[HideInInspector]
	ActivitiesManager.ActivitiesPackage m_CurrentActivitiesPackage;

	/// <summary>
	/// Appends one round's outcome to m_BattleResult, the report handed to selfBattleFinish in the
	/// Finish stage.
	/// </summary>
	public void pustBattleResult( int nRounds , bool bIsAssaltAttack , MercenaryCombatResult combatResult , bool bSquelchAble )
	{
		m_BattleResult.pushOneRound( nRounds , bIsAssaltAttack , combatResult , bSquelchAble );
	}

	/// <summary>
	/// Created with the manager, so rounds can be pushed before any setup step has run.
	/// </summary>
	BattleReportDetails m_BattleResult = new BattleReportDetails();
	/// <summary>
	/// 建立战斗管理者
	/// </summary>
	/// <param name="caller">调用者</param>
	/// <param name="receivedEnemies">敌对佣兵队伍</param>
	/// <param name="receivedMercenaries">我方佣兵队伍</param>
	/// <param name="theActivitiesPackage">战斗任务数据包</param>
	public static void battleManagerPrepare( MonoBehaviour caller , List<EnemyMercenaryUnit> receivedEnemies , List<MercenaryUnit> receivedMercenaries , ActivitiesManager.ActivitiesPackage theActivitiesPackage )
	{
		// Without a package, or without a caller to host the load, nothing happens, not even the
		// music change.
		if ( theActivitiesPackage == null || caller == null )
		{
			return;
		}
		// Battle music is requested for every package that passes the check, including types the
		// switch below ignores.
		SoundManage.LoadBGM( DownLoadManage.SoundPath.battle , null );
		// Only these four activity types load a manager. Any other type returns after the music
		// request, with no battle built.
		switch ( theActivitiesPackage.type )
		{
		case MERCENARYSTATE.INVADEENEMYCAMP:
		case MERCENARYSTATE.ADVANCEBATTLE:
		case MERCENARYSTATE.AUTOBATTLEPVE:
		case MERCENARYSTATE.FINALBATTLE:
			// Loads the BattleManager prefab from the BattleGUI group. Its Awake replaces any
			// earlier instance and its Start begins the ManagerFlows chain, while this callback
			// hands over both unit lists and the package.
			DownLoadManage.LoadUI( caller , TargetLayer.Scence , BATTLEGUIFLOADERNAME , typeof( BattleManager ).Name , ( GameObject receivedManager ) => {
				BattleManager theManager = receivedManager.GetComponent<BattleManager>();
				theManager.setupBattleUnits( receivedEnemies , receivedMercenaries , theActivitiesPackage );
				// Only ADVANCEBATTLE battles get buff data, keyed by the package's target id;
				// every other type calls CloseData instead.
				if ( theActivitiesPackage.type == MERCENARYSTATE.ADVANCEBATTLE )
				{
					theManager.CurrentBuffManager.InitializeData( theActivitiesPackage.uTargetID );
				}
				else
				{
					theManager.CurrentBuffManager.CloseData();
				}
			} );
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Latest instance. Awake hands the previous one to DestroyGameObject before taking its place,
	/// so a newly loaded manager replaces the one before it.
	/// </summary>
	[HideInInspector]
	static BattleManager g_Self = null;

	public static BattleManager self
	{
		get
		{
			return g_Self;
		}
	}

	void Awake()
	{
		Unity3DTools.DestroyGameObject( g_Self ); 
		g_Self = this;
	}
	
	/// <summary>
	/// Forwards a finished AI step to the AI of a non-assault turn. When no AI component exists,
	/// m_ControllAI is null and the call is dropped.
	/// </summary>
	public void finishAIFlows( MercenariesBaseAI.AIFlows tryFinish )
	{
		if ( m_ControllAI != null )
		{
			m_ControllAI.FinishAIFlows( tryFinish );
		}
	}
	
	/// <summary>
	/// Turn stages as bits. Init (0) means not started and keeps LateUpdate idle. Stop is the busy
	/// bit while a stage waits on a load or an animation. FinishBattleFlows never clears Pause, so
	/// only resumeBattleFlows lifts it. SelfLateUpdate handles set stages in its own branch order,
	/// not in bit order.
	/// </summary>
	[System.Flags]
	public enum BattleFlows
	{
		Init = 0,
		Stop = 1 << 0,
		Awake = 1 << 1,
		End = 1 << 2,
		Start = 1 << 3,
		Enable = 1 << 4,
		Check = 1 << 5,
		Ready = 1 << 6,
		BattleUI = 1 << 7,
		Finish = 1 << 8,
		Pause = 1 << 24,
		/// <summary>
		/// Opening sequence: the intro animation, then End, which runs with no active side yet and
		/// so only freezes units and clears leftover objects, then the first side's Start and
		/// Enable.
		/// </summary>
		Prepare = Awake | End | Start | Enable ,
		/// <summary>
		/// Next turn: End returns the active side to the back of the queue, Start takes the next
		/// side from the front, and Enable opens its units. With [Assault, Enemy] queued at first,
		/// Assault plays, then Enemy, then Assault again.
		/// </summary>
		Restart = End | Start | Enable ,
		// Names the stage uses after a clash: refresh the battle UI, then end the attack turn
		// (whichever side struck first).
		ManagerUIChange = BattleUI, ManagerFlowsFirst = End, ManagerFlowsSecond = End,
	}
	/// <summary>
	/// Pending setup steps as bits; Finish (0) means none remain. Loading is the busy bit and
	/// InterLude is the loading screen. SelfUpdate takes steps in its own branch order, so a later
	/// step can raise an earlier one again when its prerequisite is missing.
	/// </summary>
	[System.Flags]
	public enum ManagerFlows
	{
		Finish = 0,
		Loading = 1 << 24,
		InterLude = 1 << 25,
		ControllListUI = 1 << 0,
		MapObjects = 1 << 1,
		MapSprites = 1 << 2,
		MapUnitObjects = 1 << 3,
		Assults = 1 << 4,
		Enemys = 1 << 5,
		PushAssaultsObj = 1 << 6,
		PushEnemysObj = 1 << 7,
		PushAssaultsRoundsManager = 1 << 8,
		PushEnemysRoundsManager = 1 << 9,
		PushAssaultForceDetails = 1 << 10,
		PushEnemyForceDetails = 1 << 11,
		/// <summary>
		/// Initial set of steps, from the loading screen up to both rounds managers. The two
		/// force-detail steps are left out, so they run only when raised later.
		/// </summary>
		Prepare = InterLude | MapObjects | MapSprites | MapUnitObjects | Assults | Enemys | ControllListUI | PushAssaultsObj | PushEnemysObj | PushAssaultsRoundsManager | PushEnemysRoundsManager ,
	}
	
	/// <summary>
	/// Stores the package and both sides. The call changes nothing if a package is already set or
	/// if either list is null. The list setters append rather than replace, so the lists gain the
	/// received units in addition to anything they already held.
	/// </summary>
	public void setupBattleUnits( List<EnemyMercenaryUnit> theEnemies , List<MercenaryUnit> theMercenaries , ActivitiesManager.ActivitiesPackage theActivitiesPackage )
	{
		if ( theEnemies == null || theMercenaries == null || m_CurrentActivitiesPackage != null )
		{
			return;
		}
		m_CurrentActivitiesPackage = theActivitiesPackage;
		assaultMercenaries = theMercenaries;
		enemyMercenaries = theEnemies;
	}
	
	/// <summary>
	/// True when any bit of the argument is set, so a composite such as Prepare matches if any one
	/// of its stages is pending.
	/// </summary>
	public bool BattleFlowsContain( BattleFlows containFlows )
	{
		return ( m_ControllBattleFlows & containFlows ) != 0;
	}
	
	/// <summary>
	/// Clears Stop together with the finished stage bits through the setter, which arms the next
	/// SelfLateUpdate; Pause stays set. Example: with Start|Enable|Stop pending, finishing Start
	/// leaves Enable, which the next LateUpdate handles. While the flows are still Init, the call
	/// does nothing.
	/// </summary>
	public void FinishBattleFlows( BattleFlows finishFlows )
	{
		if( m_ControllBattleFlows == BattleFlows.Init )
		{
			return;
		}
		controllBattleFlows &= ~( BattleFlows.Stop | finishFlows );
	}
	
	/// <summary>
	/// Marks a stage as busy by writing the field directly, so no update is armed. SelfLateUpdate
	/// keeps returning until FinishBattleFlows clears Stop.
	/// </summary>
	public void StartBattleFlows()
	{
		m_ControllBattleFlows |= BattleFlows.Stop;
	}
	
	/// <summary>
	/// Ready is set when a side's controls are in place and cleared when Check ends the turn or the
	/// battle; no branch in this class reads it.
	/// </summary>
	public void SetBattleFlowsReady( bool bReady )
	{
		if( bReady )
		{
			m_ControllBattleFlows |= BattleFlows.Ready;
		}
		else
		{
			m_ControllBattleFlows &= ~ BattleFlows.Ready;
		}
	}
	
	BattleFlows m_ControllBattleFlows;
	
	/// <summary>
	/// Writes through this setter arm m_bSetNeedLateUpdate. StartBattleFlows, SetBattleFlowsReady
	/// and pauseBattleFlows write the field directly and leave it unarmed.
	/// </summary>
	public BattleFlows controllBattleFlows
	{
		get
		{
			return m_ControllBattleFlows;
		}
		set
		{
			m_ControllBattleFlows = value;
			m_bSetNeedLateUpdate = true;
		}
	}
	
	public bool ManagerFlowsContain( ManagerFlows containFlows )
	{
		return ( m_ControllManagerFlows & containFlows ) != 0;
	}
	
	/// <summary>
	/// Starts as Prepare, so the first SelfUpdate after Start begins the whole loading chain.
	/// </summary>
	[HideInInspector]
	ManagerFlows m_ControllManagerFlows = ManagerFlows.Prepare;
	
	/// <summary>
	/// Clears Loading with the given step bits through the setter, arming the next SelfUpdate.
	/// Passing Finish clears every bit instead: Finish is 0, so the mask path would clear only
	/// Loading. Once no bits remain, the call returns without arming anything.
	/// </summary>
	public void FinishManagerFlows( ManagerFlows finishFlows )
	{
		if( m_ControllManagerFlows == ManagerFlows.Finish )
		{
			return;
		}
		
		if( finishFlows == ManagerFlows.Finish )
		{
			controllManagerFlows = ManagerFlows.Finish;
		}
		else
		{
			controllManagerFlows &= ~( ManagerFlows.Loading | finishFlows );
		}
	}
	
	/// <summary>
	/// Sets Loading by writing the field directly, so SelfUpdate keeps returning early until the
	/// matching FinishManagerFlows runs.
	/// </summary>
	public void StartManagerFlows()
	{
		m_ControllManagerFlows |= ManagerFlows.Loading;
	}
	
	/// <summary>
	/// Writes arm m_bSetNeedUpdate, so Update calls SelfUpdate on the next frame.
	/// </summary>
	public ManagerFlows controllManagerFlows
	{
		get
		{
			return m_ControllManagerFlows;
		}
		set
		{
			m_ControllManagerFlows = value;
			m_bSetNeedUpdate = true;
		}
	}
	
	/// <summary>
	/// Enemy units for this battle. The list object lives as long as the manager and is only
	/// appended to or cleared.
	/// </summary>
	List<EnemyMercenaryUnit> m_EnemyMercenaries = new List<EnemyMercenaryUnit>();
	/// <summary>
	/// Serialized layout positions. Each getter copies the live local position of its loaded object
	/// back here, and each setter pushes the stored value onto that object.
	/// </summary>
	[HideInInspector][SerializeField] Vector3 m_EnemyMercenariesListPosition = Vector3.zero;
	[HideInInspector][SerializeField] Vector3 m_EnemyMercenaryForceUIPosition = Vector3.zero;
	
	public List<EnemyMercenaryUnit> enemyMercenaries
	{
		get
		{
			return m_EnemyMercenaries;
		}
		protected set
		{
			// Null clears the list. Otherwise the units are appended, and battleResult receives
			// the passed list itself, but only if Start has already found the result component.
			if ( value == null )
			{
				m_EnemyMercenaries.Clear();
				return;
			}
			m_EnemyMercenaries.AddRange( value );
			if ( battleResult != null )
			{
				battleResult.enemyMercenaries = value;
			}
		}
	}
	
	MercenariesManagerUI m_EnemyMercenariesManager;
	
	public MercenariesManagerUI enemyMercenariesManager
	{
		get
		{
			return m_EnemyMercenariesManager;
		}
	}
	
	/// <summary>
	/// Reading refreshes the stored copy from the loaded list. Writing moves the list at once, and
	/// onMercenariesManagerUILoadFinish reapplies the stored value to a newly loaded list.
	/// </summary>
	public Vector3 enemyMercenariesListPosition
	{
		get
		{
			if ( m_EnemyMercenariesManager != null )
			{
				m_EnemyMercenariesListPosition = m_EnemyMercenariesManager.transform.localPosition;
			}
			return m_EnemyMercenariesListPosition;
		}
		set
		{
			m_EnemyMercenariesListPosition = value;
			if ( m_EnemyMercenariesManager != null )
			{
				m_EnemyMercenariesManager.transform.localPosition = m_EnemyMercenariesListPosition;
			}
		}
	}
	
	/// <summary>
	/// Same read-back pattern for the enemy detail panel.
	/// </summary>
	public Vector3 enemyMercenaryForceUIPosition
	{
		get
		{
			if ( m_EnemyMercenaryForceUI != null )
			{
				m_EnemyMercenaryForceUIPosition = m_EnemyMercenaryForceUI.transform.localPosition;
			}
			return m_EnemyMercenaryForceUIPosition;
		}
		set
		{
			m_EnemyMercenaryForceUIPosition = value;
			if ( m_EnemyMercenaryForceUI != null )
			{
				m_EnemyMercenaryForceUI.transform.localPosition = m_EnemyMercenaryForceUIPosition;
			}
		}
	}
	
	[HideInInspector]
	MercenaryForceDetialUI m_EnemyMercenaryForceUI;
	
	public MercenaryForceDetialUI enemyMercenaryForceUI
	{
		get
		{
			return m_EnemyMercenaryForceUI;
		}
		set
		{
			// A newly assigned panel is placed at the stored position.
			m_EnemyMercenaryForceUI = value;
			if ( m_EnemyMercenaryForceUI != null )
			{
				m_EnemyMercenaryForceUI.transform.localPosition = m_EnemyMercenaryForceUIPosition;
			}
		}
	}
	
	/// <summary>
	/// Assault-side units, kept and appended to in the same way as the enemy list.
	/// </summary>
	List<MercenaryUnit> m_AssaultMercenaries = new List<MercenaryUnit>();
	[HideInInspector][SerializeField] Vector3 m_AssaultMercenariesListPosition = Vector3.zero;
	[HideInInspector][SerializeField] Vector3 m_AssaultMercenaryForceUIPosition = Vector3.zero;
	
	public List<MercenaryUnit> assaultMercenaries
	{
		get
		{
			return m_AssaultMercenaries;
		}
		protected set
		{
			if ( value == null )
			{
				m_AssaultMercenaries.Clear();
				return;
			}
			m_AssaultMercenaries.AddRange( value );
			if ( battleResult != null )
			{
				battleResult.assaultMercenaries = value;
			}
		}
	}
	
	MercenariesManagerUI m_AssaultMercenariesManager;
	
	public MercenariesManagerUI assaultMercenariesManager
	{
		get
		{
			return m_AssaultMercenariesManager;
		}
	}
	
	/// <summary>
	/// Mirrors enemyMercenariesListPosition for the assault list.
	/// </summary>
	public Vector3 assaultMercenariesListPosition
	{
		get
		{
			if ( m_AssaultMercenariesManager != null )
			{
				m_AssaultMercenariesListPosition = m_AssaultMercenariesManager.transform.localPosition;
			}
			return m_AssaultMercenariesListPosition;
		}
		set
		{
			m_AssaultMercenariesListPosition = value;
			if ( m_AssaultMercenariesManager != null )
			{
				m_AssaultMercenariesManager.transform.localPosition = m_AssaultMercenariesListPosition;
			}
		}
	}
	
	public Vector3 assaultMercenaryForceUIPosition
	{
		get
		{
			if ( m_AssaultMercenaryForceUI != null )
			{
				m_AssaultMercenaryForceUIPosition = m_AssaultMercenaryForceUI.transform.localPosition;
			}
			return m_AssaultMercenaryForceUIPosition;
		}
		set
		{
			m_AssaultMercenaryForceUIPosition = value;
			if ( m_AssaultMercenaryForceUI != null )
			{
				m_AssaultMercenaryForceUI.transform.localPosition = m_AssaultMercenaryForceUIPosition;
			}
		}
	}
	
	[HideInInspector]
	MercenaryForceDetialUI m_AssaultMercenaryForceUI;
	
	public MercenaryForceDetialUI assaultMercenaryForceUI
	{
		get
		{
			return m_AssaultMercenaryForceUI;
		}
		set
		{
			m_AssaultMercenaryForceUI = value;
			if ( m_AssaultMercenaryForceUI != null )
			{
				m_AssaultMercenaryForceUI.transform.localPosition = m_AssaultMercenaryForceUIPosition;
			}
		}
	}
	
	/// <summary>
	/// Map root set by the MapObjects step. Its background, tiles, fixed start positions and
	/// mercenary root are all reached through it.
	/// </summary>
	BattleMapObject m_BattleMapObject;
	
	public BattleMapObject battleMapObject
	{
		get
		{
			return m_BattleMapObject;
		}
	}
	
	/// <summary>
	/// Falls back to beginner while no package is set. The MapSprites step treats beginner as
	/// having no background atlas.
	/// </summary>
	public AreaType battleMapAreaType
	{
		get
		{
			if ( m_CurrentActivitiesPackage == null )
			{
				return AreaType.beginner;
			}
			return m_CurrentActivitiesPackage.mapAreaType;
		}
	}
	
	/// <summary>
	/// Makes sure the map has its background, loading it under the map when it is absent. In both
	/// cases it then clears MapObjects and raises MapSprites, so the sprite step follows even if
	/// that bit was cleared before.
	/// </summary>
	void battleMapObjectSetup()
	{
		if ( m_BattleMapObject == null )
		{
			return;
		}
		if ( m_BattleMapObject.mapBackgroundObject == null )
		{
			DownLoadManage.LoadUI( m_BattleMapObject , TargetLayer.scence_background , "BackGround" , m_BattleMapObject.map.gameObject , ( GameObject receivedObject ) => {
				m_BattleMapObject.mapBackgroundObject = receivedObject;
				FinishManagerFlows( ManagerFlows.MapObjects );
				controllManagerFlows |= ManagerFlows.MapSprites;
			} , null );
		}
		else
		{
			FinishManagerFlows( ManagerFlows.MapObjects );
			controllManagerFlows |= ManagerFlows.MapSprites;
		}
	}
	
	/// <summary>
	/// Stored stage position, kept in step with the live stage by the same read-back pattern.
	/// </summary>
	[SerializeField][HideInInspector] Vector3 m_BattleStagePosition = Vector3.zero;

	[HideInInspector]
	BattleStage m_BattleStage;

	public Vector3 battleStagePosition
	{
		get
		{
			if ( m_BattleStage != null )
			{
				m_BattleStagePosition = m_BattleStage.transform.localPosition;
			}
			return m_BattleStagePosition;
		}
		set
		{
			m_BattleStagePosition = value;
			if ( m_BattleStage != null )
			{
				m_BattleStage.transform.localPosition = m_BattleStagePosition;
			}
		}
	}

	public BattleStage battleStage
	{
		get
		{
			return m_BattleStage;
		}
		set
		{
			m_BattleStage = value;
			if ( m_BattleStage != null )
			{
				m_BattleStage.transform.localPosition = m_BattleStagePosition;
			}
		}
	}
	
	[HideInInspector]
	UIEventListener m_EndBattleOperate;
	[SerializeField][HideInInspector] Vector3 m_EndBattleButtonPosition = Vector3.zero;
	
	/// <summary>
	/// Position of the EndBattle button, read back from the live button when one exists.
	/// </summary>
	public Vector3 endBattleButtonPosition
	{
		get
		{
			if ( m_EndBattleOperate != null )
			{
				m_EndBattleButtonPosition = m_EndBattleOperate.transform.localPosition;
			}
			return m_EndBattleButtonPosition;
		}
		set
		{
			m_EndBattleButtonPosition = value;
			if ( m_EndBattleOperate != null )
			{
				m_EndBattleOperate.transform.localPosition = m_EndBattleButtonPosition;
			}
		}
	}
	
	public UIEventListener endBattleOperate
	{
		get
		{
			return m_EndBattleOperate;
		}
		protected set
		{
			// Hands the previous listener to DestroyGameObject before storing the new one, then
			// places the new button at the stored position.
			if ( m_EndBattleOperate != null )
			{
				Unity3DTools.DestroyGameObject( m_EndBattleOperate );
			}
			m_EndBattleOperate = value;
			if ( m_EndBattleOperate != null )
			{
				m_EndBattleOperate.transform.localPosition = m_EndBattleButtonPosition;
			}
		}
	}
	
	[HideInInspector]
	UIEventListener m_EndRoundOperate;
	[SerializeField][HideInInspector] Vector3 m_EndRoundsButtonPosition = Vector3.zero;
	
	public Vector3 endRoundsButtonPosition
	{
		get
		{
			if ( m_EndRoundOperate != null )
			{
				m_EndRoundsButtonPosition = m_EndRoundOperate.transform.localPosition;
			}
			return m_EndRoundsButtonPosition;
		}
		set
		{
			m_EndRoundsButtonPosition = value;
			if ( m_EndRoundOperate != null )
			{
				m_EndRoundOperate.transform.localPosition = m_EndRoundsButtonPosition;
			}
		}
	}
	
	public UIEventListener endRoundOperate
	{
		get
		{
			return m_EndRoundOperate;
		}
		// Same replace-and-place rule for the EndRound button.
		protected set
		{
			if ( m_EndRoundOperate != null )
			{
				Unity3DTools.DestroyGameObject( m_EndRoundOperate );
			}
			m_EndRoundOperate = value;
			if ( m_EndRoundOperate != null )
			{
				m_EndRoundOperate.transform.localPosition = m_EndRoundsButtonPosition;
			}
		}
	}
	
	/// <summary>
	/// False while no side holds the turn; otherwise compares the active side's type.
	/// </summary>
	public bool isCurrentActiveType( BattleType checkActiveType )
	{
		if ( m_CurrentActiveMercenaries == null )
		{
			return false;
		}
		MercenariesManagerUI activeMercenaries = m_CurrentActiveMercenaries.Value;
		return activeMercenaries != null && activeMercenaries.mercenariesType == checkActiveType;
	}
	
	/// <summary>
	/// Set in Start. Until then, SelfUpdate only defers itself.
	/// </summary>
	bool m_bStarted;
	/// <summary>
	/// Asks Update to run SelfUpdate. The ManagerFlows setter sets it, and it stays set while a
	/// step is loading.
	/// </summary>
	bool m_bSetNeedUpdate;
	/// <summary>
	/// Asks LateUpdate to run SelfLateUpdate. The BattleFlows setter sets it, and it stays set
	/// while Stop or Pause is set.
	/// </summary>
	bool m_bSetNeedLateUpdate;
	/// <summary>
	/// When set, the next Assults or Enemys step lays out the existing boxes again instead of
	/// loading new ones, and then clears the flag.
	/// </summary>
	bool m_isManagerUIChange = false;//当军团界面需要更新时

	public bool IsManagerUIChange
	{
		get{ return m_isManagerUIChange;}
		set{ m_isManagerUIChange = value;}
	}

	/// <summary>
	/// Sides waiting for their turn, in order. The side lists are appended Assault first, so
	/// Assault takes the first turn.
	/// </summary>
	LinkedList<MercenariesManagerUI> m_RoundsLinkedList = new LinkedList<MercenariesManagerUI>();
	
	/// <summary>
	/// Picks up the BattleResult on this object, then runs the first SelfUpdate, which starts the
	/// Prepare chain.
	/// </summary>
	void Start()
	{
		battleResult = gameObject.GetComponent<BattleResult>();
		
		m_bStarted = true;
		SelfUpdate();
	}
	
	/// <summary>
	/// SelfUpdate runs only when armed, so most frames just check the flag.
	/// </summary>
	void Update()
	{
		if( m_bSetNeedUpdate )
		{
			SelfUpdate();
		}
	}
	
	/// <summary>
	/// Builds both sides from one loaded list prefab. Any earlier lists are destroyed first, the
	/// loaded object becomes the assault list and a clone becomes the enemy list. Both are parented
	/// to this manager, arranged horizontally, and given opposite Invert values.
	/// </summary>
	void onMercenariesManagerUILoadFinish( GameObject receivedActive )
	{
		//刷新攻方队伍
		Unity3DTools.DestroyGameObject( m_AssaultMercenariesManager );
		m_AssaultMercenariesManager = receivedActive.GetComponent<MercenariesManagerUI>();
		m_AssaultMercenariesManager.Invert = true;
		m_AssaultMercenariesManager.transform.parent = transform;
		m_AssaultMercenariesManager.arrangement = UIGrid.Arrangement.Horizontal;
		m_AssaultMercenariesManager.mercenariesType = BattleType.Assault;
		// The name is the side name plus the component type, for example
		// AssaultMercenariesManagerUI.
		m_AssaultMercenariesManager.name = Enum.GetName( typeof( BattleType ) , m_AssaultMercenariesManager.mercenariesType ) + typeof( MercenariesManagerUI ).Name;
		// Assigning through the property reapplies the stored serialized position to the new list.
		assaultMercenariesListPosition = m_AssaultMercenariesListPosition;
		foreach( BattleMercenaryList theBlock in m_AssaultMercenariesManager.battleMercenaryList )
		{
			theBlock.backgroundReset( true );
		}
		// Assault is queued first, so it opens the first turn.
		m_RoundsLinkedList.AddLast( m_AssaultMercenariesManager );
		
		//刷新守方队伍
		Unity3DTools.DestroyGameObject( m_EnemyMercenariesManager );
		// The clone is made after the assault setup, so it copies those settings; the values that
		// differ, and the parent, are set again below.
		GameObject enemyManager = Instantiate( receivedActive ) as GameObject;
		m_EnemyMercenariesManager = enemyManager.GetComponent<MercenariesManagerUI>();
		m_EnemyMercenariesManager.Invert = false;
		m_EnemyMercenariesManager.transform.parent = transform;
		m_EnemyMercenariesManager.arrangement = UIGrid.Arrangement.Horizontal;
		m_EnemyMercenariesManager.mercenariesType = BattleType.Enemy;
		m_EnemyMercenariesManager.name = Enum.GetName( typeof( BattleType ) , m_EnemyMercenariesManager.mercenariesType ) + typeof( MercenariesManagerUI ).Name;
		enemyMercenariesListPosition = m_EnemyMercenariesListPosition;
		foreach( BattleMercenaryList theBlock in m_EnemyMercenariesManager.battleMercenaryList )
		{
			theBlock.backgroundReset( true );
		}
		m_RoundsLinkedList.AddLast( m_EnemyMercenariesManager );
		
		// Clears ControllListUI. Loading was set in SelfUpdate before the load started.
		FinishManagerFlows( ManagerFlows.ControllListUI );
	}
	/// <summary>
	/// Lays out the map tiles. The loaded tile prefab is a hidden template, cloned once for each
	/// enabled tile record of the map's battle type and then destroyed.
	/// </summary>
	void onBattleMapUnitLoadFinish( GameObject receivedActive )
	{
		Unity3DTools.SetGameObjectActive( receivedActive , false );
		string gameObjectName = typeof( BattleMapUnit ).Name;
		Vector3 mapUnitElementWH = m_BattleMapObject.mapUnitOffset;
		foreach( _MAPBATTLEDATA_ theData in _MAPBATTLEDATA_.GetDataWithType( m_BattleMapObject.battleMapType ) )
		{
			if ( theData.activeType.Equals( ACTIVETYPE.Disable ) )
			{
				continue;
			}
			GameObject theUnit = Instantiate( receivedActive ) as GameObject;
			theUnit.name = gameObjectName + "_" + theData.sortKey;
			theUnit.transform.parent = m_BattleMapObject.mapUnitRoot.transform;
			// Isometric placement from the tile coordinates and the map's per-tile offset (w,h,d):
			// x = w*(Y-X), y = h*(Y+X-2), z = d*(Y+X-1)/2. Tile X=1,Y=1 lands at (0,0,d/2); tile
			// X=2,Y=1 lands at (-w,h,d).
			theUnit.transform.localPosition = new Vector3( mapUnitElementWH.x * ( theData.tileY - theData.tileX ) , mapUnitElementWH.y * ( theData.tileY + theData.tileX - 2 ) , mapUnitElementWH.z * ( theData.tileY + theData.tileX - 1 ) / 2 );
			Unity3DTools.SetGameObjectActive( theUnit , true );
			BattleMapUnit theUnitComponent = theUnit.GetComponent<BattleMapUnit>();
			theUnitComponent.battleMapUnit = theData;
			// Every tile starts Empty; recursionCalculate later puts mercenaries on them.
			theUnitComponent.mapUnitState = BattleMapUnit.MapUnitState.Empty;
			UIEventListener theEventListener = theUnitComponent.mapBaseUnitEvent;
			if ( theEventListener != null )
			{
				// Clicks on the tile's base listener go to onBattleMapUnitClick.
				theEventListener.onClick = onBattleMapUnitClick;
			}
		}
		Unity3DTools.DestroyGameObject( receivedActive );
		FinishManagerFlows( ManagerFlows.MapUnitObjects );
	}
	/// <summary>
	/// Handles a click on a map tile for the side holding the turn. The listener sits on a child,
	/// so the tile component is read from its parent. Clicks are ignored when there is no active
	/// side or no rounds manager, or while that manager's flags contain InActive.
	/// </summary>
	void onBattleMapUnitClick( GameObject receivedActive )
	{
		BattleMapUnit activeMapUnit = receivedActive.transform.parent.GetComponent<BattleMapUnit>();
		if ( activeMapUnit == null || m_CurrentActiveMercenaries == null )
		{
			return;
		}
		RoundsManager theRoundManager = m_CurrentActiveMercenaries.Value.roundsManager;
		if ( theRoundManager == null || theRoundManager.MercenaryActiveContain( RoundsManager.MercenaryActive.InActive ) )
		{
			//若RoundsManager有顯示角色無法操作的表示, 則單位無法點選
			return;
		}
		MercenaryUnitBox mercenaryUnitInBattle = theRoundManager.currentOperateMercenaryUnit;
		MercenaryBattleObject clickMapUnitMercenary = activeMapUnit.theMercenary;
		bool canMove = theRoundManager.canOperateMoveTo( activeMapUnit );
		bool canAttack = theRoundManager.canOperateAttackTo( activeMapUnit );
		//无移动或攻击操作时
		if( clickMapUnitMercenary == null )
		{
			// Empty tile with no command chosen (flags None, or containing Stay): unticks the
			// acting unit's checkbox.
			if ( ( theRoundManager.mercenaryActiveFlags == RoundsManager.MercenaryActive.None || 
			    theRoundManager.MercenaryActiveContain( RoundsManager.MercenaryActive.Stay ) ) &&
			    mercenaryUnitInBattle != null && mercenaryUnitInBattle.mercenaryUnitCheckbox != null )
			{
				mercenaryUnitInBattle.mercenaryUnitCheckbox.isChecked = false;
			}
			//可以移动时
			else if( canMove )
			{
				// Empty tile in move range: stores the destination and registers onMoveFinishCall
				// to run after the move.
				theRoundManager.moveTarget = activeMapUnit;
				theRoundManager.finishCall = onMoveFinishCall;
			}
			//没有移动,可以攻击时
			else if( theRoundManager.MercenaryActiveContain( RoundsManager.MercenaryActive.Attack ) && 
			        ! theRoundManager.MercenaryActiveContain( RoundsManager.MercenaryActive.Attacked ) )
			{
				// Attack mode with no attack made yet, on a tile that cannot be attacked: drops
				// the Attack flag and raises BattleUI, so the command UI stage runs again.
				theRoundManager.mercenaryActiveFlags &= ~ RoundsManager.MercenaryActive.Attack;
				controllBattleFlows |= BattleFlows.BattleUI;
			}
		}
		else if( theRoundManager.mercenaryActiveFlags == RoundsManager.MercenaryActive.None || 
		        theRoundManager.MercenaryActiveContain( RoundsManager.MercenaryActive.Stay ) )
		{
			// Occupied tile with no command chosen: toggles that unit's checkbox in its list, so
			// clicking a unit on the map selects or deselects its box.
			MercenaryUnitBox activeUnitBox = clickMapUnitMercenary.currentUnitBox;
			activeUnitBox.mercenaryUnitCheckbox.isChecked = !activeUnitBox.mercenaryUnitCheckbox.isChecked;
		}
		else if( canAttack )
		{
			// Attackable occupied tile: stores the target and starts the attack animation between
			// the acting unit's box and the target's box.
			theRoundManager.attackTarget = activeMapUnit;
			theRoundManager.LoadBattleAnim( mercenaryUnitInBattle , activeMapUnit.theMercenary.currentUnitBox , true );
		}
		else if( theRoundManager.MercenaryActiveContain( RoundsManager.MercenaryActive.Attack ) && 
		        ! theRoundManager.MercenaryActiveContain( RoundsManager.MercenaryActive.Attacked ) )
		{
			// Same Attack-mode cancel as for an empty tile.
			theRoundManager.mercenaryActiveFlags &= ~ RoundsManager.MercenaryActive.Attack;
			controllBattleFlows |= BattleFlows.BattleUI;
		}
	}
	/// <summary>
	/// Runs after a move. It shows the attack range from the new tile, switches the moved unit to
	/// its STAY animation, and raises BattleUI once that switch reports back.
	/// </summary>
	void onMoveFinishCall()
	{
		RoundsManager theRoundManager = m_CurrentActiveMercenaries.Value.roundsManager;
		if ( theRoundManager == null )
		{
			return;
		}
		
		theRoundManager.showMercenaryAttackArea();
		MercenaryBattleObject theMercenary = theRoundManager.currentOperateMercenaryUnit.mercenaryBattleObject;
		if ( theMercenary != null )
		{
			theMercenary.swapMercenaryActive( AnimationType.STAY , () => {
				controllBattleFlows |= BattleFlows.BattleUI;
			} );
		}
	}
	/// <summary>
	/// Fills the assault list from the loaded unit-box prefab. The template's unit size is copied
	/// to the list; then the template is hidden, cloned once per assault unit and destroyed.
	/// </summary>
	void onAssultMercenaryUnitBoxLoadFinish( GameObject receivedActive )
	{
		UIGrid theBattlePanelGrid = m_AssaultMercenariesManager.dragPanelGrid;
		UIDraggablePanel theBattlePanel = m_AssaultMercenariesManager.dragPanel;
		MercenaryUnitBox theFirstBox = receivedActive.GetComponent<MercenaryUnitBox>();
		m_AssaultMercenariesManager.unitHeight = theFirstBox.unitHeight;
		m_AssaultMercenariesManager.unitWidth = theFirstBox.unitWidth;
		Unity3DTools.SetGameObjectActive( receivedActive , false );
		string gameObjectName = typeof( MercenaryUnitBox ).Name;
		string finishFlowName = System.Enum.GetName( typeof(ManagerFlows) , ManagerFlows.Assults );
		// Loops over a copy of the list. Each name uses the unit's first index in the list, so the
		// fourth unit becomes MercenaryUnitBoxAssults_03.
		foreach( MercenaryUnit theMercenaryData in m_AssaultMercenaries.ToArray() )
		{
			GameObject theNewBox = Instantiate( receivedActive ) as GameObject;
			theNewBox.name = string.Format( gameObjectName + "{0}_{1:D2}" , finishFlowName , m_AssaultMercenaries.IndexOf( theMercenaryData ) );
			theNewBox.transform.parent = theBattlePanelGrid.transform;
			theNewBox.transform.localPosition = Vector3.zero;
			// Drag contents make each box scroll the list's draggable panel.
			UIDragPanelContents theDragPanelContents = theNewBox.AddComponent<UIDragPanelContents>();
			theDragPanelContents.draggablePanel = theBattlePanel;
			Unity3DTools.SetGameObjectActive( theNewBox , true );
			MercenaryUnitBox theBox = theNewBox.GetComponent<MercenaryUnitBox>();
			theBox.mercenaryUnit = theMercenaryData;
			UICheckbox uIHighlight = theBox.mercenaryUnitCheckbox;
			// All boxes of one side share the list as their radio root, so ticking one box unticks
			// the others of that side.
			uIHighlight.radioButtonRoot = m_AssaultMercenariesManager.transform;
			foreach( BattleMercenaryList block in theNewBox.GetComponentsInChildren<BattleMercenaryList>() )
			{
				block.backgroundReset( true );
			}
		}
		Unity3DTools.DestroyGameObject( receivedActive );
		// Once every box exists, the panel clipping and the grid are repositioned, and then
		// Assults is cleared.
		theBattlePanel.repositionClipping = true;
		m_AssaultMercenariesManager.invertReactive();
		theBattlePanelGrid.repositionNow = true;
		FinishManagerFlows( ManagerFlows.Assults );
	}
	/// <summary>
	/// Same as the assault version, for the enemy list and with enemy data on each box.
	/// </summary>
	void onEnemyMercenaryUnitBoxLoadFinish( GameObject receivedActive )
	{
		UIGrid theBattlePanelGrid = m_EnemyMercenariesManager.dragPanelGrid;
		UIDraggablePanel theBattlePanel = m_EnemyMercenariesManager.dragPanel;
		MercenaryUnitBox theFirstBox = receivedActive.GetComponent<MercenaryUnitBox>();
		m_EnemyMercenariesManager.unitHeight = theFirstBox.unitHeight;
		m_EnemyMercenariesManager.unitWidth = theFirstBox.unitWidth;
		Unity3DTools.SetGameObjectActive( receivedActive , false );
		string gameObjectName = typeof( MercenaryUnitBox ).Name;
		string finishFlowName = System.Enum.GetName( typeof(ManagerFlows) , ManagerFlows.Enemys );
		foreach( EnemyMercenaryUnit theMercenaryData in m_EnemyMercenaries.ToArray() )
		{
			GameObject theNewBox = Instantiate( receivedActive ) as GameObject;
			theNewBox.name = string.Format( gameObjectName + "{0}_{1:D2}" , finishFlowName , m_EnemyMercenaries.IndexOf( theMercenaryData ) );
			theNewBox.transform.parent = theBattlePanelGrid.transform;
			theNewBox.transform.localPosition = Vector3.zero;
			UIDragPanelContents theDragPanelContents = theNewBox.AddComponent<UIDragPanelContents>();
			theDragPanelContents.draggablePanel = theBattlePanel;
			Unity3DTools.SetGameObjectActive( theNewBox , true );
			MercenaryUnitBox theBox = theNewBox.GetComponent<MercenaryUnitBox>();
			theBox.enemyMercenaryData = theMercenaryData;
			UICheckbox uIHighlight = theBox.mercenaryUnitCheckbox;
			uIHighlight.radioButtonRoot = m_EnemyMercenariesManager.transform;
			foreach( BattleMercenaryList block in theNewBox.GetComponentsInChildren<BattleMercenaryList>() )
			{
				block.backgroundReset( true );
			}
		}
		Unity3DTools.DestroyGameObject( receivedActive );
		theBattlePanel.repositionClipping = true;
		m_EnemyMercenariesManager.invertReactive();
		theBattlePanelGrid.repositionNow = true;
		FinishManagerFlows( ManagerFlows.Enemys );
	}
	
	/// <summary>
	/// Runs one pending setup step per call, chosen by the first branch that matches. It defers
	/// itself, keeping the update armed, until Start has run and while a load is in progress.
	/// Otherwise it disarms, and the step's completion arms it again through the setter.
	/// </summary>
	void SelfUpdate()
	{
		if( ! m_bStarted || ManagerFlowsContain( BattleManager.ManagerFlows.Loading ) )
		{
			m_bSetNeedUpdate = true;
			return;
		}

		m_bSetNeedUpdate = false;
		// Setup is done and the battle has not begun, so the turn stages start with Prepare and
		// the loading screen is removed. This happens once, because later manager steps find
		// BattleFlows no longer at Init.
		if( m_ControllManagerFlows == BattleManager.ManagerFlows.Finish && m_ControllBattleFlows == BattleManager.BattleFlows.Init )
		{
			controllBattleFlows = BattleFlows.Prepare;
			Unity3DTools.DestroyGameObject( BaseFlow.interLudeObject );
		}
		else if( ManagerFlowsContain( BattleManager.ManagerFlows.InterLude ) )
		{
			// Shows the shared Interlude loading screen, reusing one already kept in BaseFlow.
			StartManagerFlows();
			if ( BaseFlow.interLudeObject == null )
			{
				DownLoadManage.LoadUI( this , TargetLayer.mask , "Interlude" , "Loading" , ( GameObject received ) => {
					BaseFlow.interLudeObject = received;
					FinishManagerFlows( ManagerFlows.InterLude );
				} );
			}
			else
			{
				FinishManagerFlows( ManagerFlows.InterLude );
			}
		}
		else if ( ManagerFlowsContain( ManagerFlows.ControllListUI ) )
		{
			// The turn queue is emptied before the lists are rebuilt, because the load callback
			// appends both sides again.
			m_RoundsLinkedList.Clear();
			StartManagerFlows();
			DownLoadManage.LoadUI( this , TargetLayer.Scence , BATTLEGUIFLOADERNAME , typeof( MercenariesManagerUI ).Name , onMercenariesManagerUILoadFinish );
		}
		else if ( ManagerFlowsContain( ManagerFlows.MapObjects ) )
		{
			StartManagerFlows();
			// The map root is loaded once; later runs only check its background again.
			if ( m_BattleMapObject == null )
			{
				DownLoadManage.LoadUI( this , TargetLayer.scence_background , BATTLEMAINFLOADERNAME , typeof( BattleMapObject ).Name , ( GameObject recievedBackground ) => {
					m_BattleMapObject = recievedBackground.GetComponent<BattleMapObject>();
					m_BattleMapObject.name = typeof( BattleMapObject ).Name;
					recievedBackground.transform.localPosition = Vector3.zero;
					battleMapObjectSetup();
				} );
			}
			else
			{
				battleMapObjectSetup();
			}
		}
		else if ( ManagerFlowsContain( ManagerFlows.MapSprites ) )
		{
			// Without a map or a background, the earlier MapObjects step is raised again and this
			// step waits.
			if ( m_BattleMapObject == null || m_BattleMapObject.mapBackgroundObject == null )
			{
				controllManagerFlows |= ManagerFlows.MapObjects;
				return;
			}
			UISprite theReloadTarget = m_BattleMapObject.mapBackgroundObject.GetComponent<UISprite>();
			StartManagerFlows();
			AreaType currentMapAreaType = m_CurrentActivitiesPackage.mapAreaType;
			// The atlas is reloaded only when none is set or when the area differs from the one
			// drawn.
			if ( theReloadTarget.atlas == null || 
			    m_BattleMapObject.battleMapAreaType != currentMapAreaType )
			{
				m_BattleMapObject.battleMapAreaType = currentMapAreaType;
				// The beginner area uses no background atlas, so the sprite is blanked.
				if ( m_BattleMapObject.battleMapAreaType == AreaType.beginner )
				{
					theReloadTarget.atlas = null;
					theReloadTarget.spriteName = string.Empty;
					FinishManagerFlows( ManagerFlows.MapSprites );
				}
				else
				{
					// The atlas name is 'map' followed by the area's number in six digits, so area
					// value 12 gives map000012. MakePixelPerfect then sizes the sprite to match.
					DownLoadManage.LoadUnit( theReloadTarget , DownLoadManage.ResourceType.atlas , BATTLEMAPESOURCE , string.Format( "map{0:D6}" , (int)battleMapAreaType ) , BATTLEMAPNAME , ( GameObject receivedAtlas ) => {
						UIAtlas theAtlas = receivedAtlas.GetComponent<UIAtlas>();
						theReloadTarget.atlas = theAtlas;
						theReloadTarget.spriteName = BATTLEMAPNAME;
						theReloadTarget.MakePixelPerfect();
						FinishManagerFlows( ManagerFlows.MapSprites );
					} );
				}
			}
			else
			{
				m_BattleMapObject.battleMapAreaType = currentMapAreaType;
				FinishManagerFlows( ManagerFlows.MapSprites );
			}
		}
		else if ( ManagerFlowsContain( ManagerFlows.MapUnitObjects ) )
		{
			// Tiles need the background first. Otherwise MapSprites is raised, and that step may
			// in turn raise MapObjects.
			if ( m_BattleMapObject == null || m_BattleMapObject.mapBackgroundObject == null )
			{
				controllManagerFlows |= ManagerFlows.MapSprites;
				return;
			}
			StartManagerFlows();
			// The map is set to the battle map type and cleared before the tiles for that type are
			// loaded.
			m_BattleMapObject.battleMapType = MAPTYPE.Battle;
			m_BattleMapObject.Clear();
			DownLoadManage.LoadUI( m_BattleMapObject , TargetLayer.scence_background , BATTLEMAINFLOADERNAME , typeof( BattleMapUnit ).Name , onBattleMapUnitLoadFinish );
		}
		else if ( ManagerFlowsContain( ManagerFlows.Assults ) )
		{
			// A missing side list raises ControllListUI again and returns without setting Loading.
			// That step comes earlier in the chain and rebuilds both lists.
			if ( m_AssaultMercenariesManager == null )
			{
				controllManagerFlows |= ManagerFlows.ControllListUI;
				return;
			}
			UIGrid theBattlePanelGrid = m_AssaultMercenariesManager.dragPanelGrid;
			UIDraggablePanel theBattlePanel = m_AssaultMercenariesManager.dragPanel;
			StartManagerFlows();
			// Boxes are built only when the side has units and no UI change is pending; otherwise
			// the existing boxes are laid out again. The flag is cleared in that branch, so if
			// both Assults and Enemys are pending, only Assults sees it.
			if ( m_AssaultMercenaries.Count > 0 && !m_isManagerUIChange ) 
			{
				DownLoadManage.LoadUI( this , TargetLayer.Scence , BATTLEGUIFLOADERNAME , typeof( MercenaryUnitBox ).Name , onAssultMercenaryUnitBoxLoadFinish );
			}
			else
			{
				theBattlePanel.repositionClipping = true;
				m_AssaultMercenariesManager.invertReactive();
				theBattlePanelGrid.repositionNow = true;
				FinishManagerFlows( ManagerFlows.Assults );
				m_isManagerUIChange = false;
			}
		}
		else if ( ManagerFlowsContain( ManagerFlows.Enemys ) )
		{
			if ( m_EnemyMercenariesManager == null )
			{
				controllManagerFlows |= ManagerFlows.ControllListUI;
				return;
			}
			UIGrid theBattlePanelGrid = m_EnemyMercenariesManager.dragPanelGrid;
			UIDraggablePanel theBattlePanel = m_EnemyMercenariesManager.dragPanel;
			StartManagerFlows();
			// Mirror of the assault step; see there for how m_isManagerUIChange is handled.
			if ( m_EnemyMercenaries.Count > 0 && !m_isManagerUIChange )
			{
				DownLoadManage.LoadUI( this , TargetLayer.Scence , BATTLEGUIFLOADERNAME , typeof( MercenaryUnitBox ).Name , onEnemyMercenaryUnitBoxLoadFinish );
			}
			else
			{
				theBattlePanel.repositionClipping = true;
				m_EnemyMercenariesManager.invertReactive();
				theBattlePanelGrid.repositionNow = true;
				FinishManagerFlows( ManagerFlows.Enemys );
				m_isManagerUIChange = false;
			}
		}
		else if ( ManagerFlowsContain( ManagerFlows.PushAssaultsObj ) )
		{
			if ( m_AssaultMercenariesManager == null )
			{
				controllManagerFlows |= ManagerFlows.ControllListUI;
				return;
			}
			StartManagerFlows();
			// Places the assault units on the map's fixed assault positions. The step holds
			// Loading until recursionCalculate has handled every group.
			recursionCalculate( m_AssaultMercenariesManager , 
			                   m_AssaultMercenariesManager.mercenaryUnitReadSets , 
			                   m_BattleMapObject.mapFixedAssaultPosition , () => {
				FinishManagerFlows( ManagerFlows.PushAssaultsObj );
			} );
		}
		else if ( ManagerFlowsContain( ManagerFlows.PushEnemysObj ) )
		{
			if ( m_EnemyMercenariesManager == null )
			{
				controllManagerFlows |= ManagerFlows.ControllListUI;
				return;
			}
			StartManagerFlows();
			// Same placement for the enemy side, on the enemy positions.
			recursionCalculate( m_EnemyMercenariesManager , 
			                   m_EnemyMercenariesManager.mercenaryUnitReadSets , 
			                   m_BattleMapObject.mapFixedEnemyPosition , () => {
				FinishManagerFlows( ManagerFlows.PushEnemysObj );
			} );
		}
		else if ( ManagerFlowsContain( ManagerFlows.PushAssaultsRoundsManager ) )
		{
			if ( m_AssaultMercenariesManager == null )
			{
				controllManagerFlows |= ManagerFlows.ControllListUI;
				return;
			}
			StartManagerFlows();
			//RoundsManager
			if ( m_AssaultMercenariesManager.roundsManager == null )
			{
				// The first time, a rounds manager is loaded for the side. It is named with the
				// side suffix, parented to this manager and given the map before roundsReset.
				string pTargetName = typeof( RoundsManager ).Name;
				DownLoadManage.LoadUI( m_AssaultMercenariesManager , TargetLayer.Scence , BATTLEGUIFLOADERNAME , pTargetName , 
				                      ( GameObject receivedRoundsManager ) => {
					RoundsManager theRoundsManager = receivedRoundsManager.GetComponent<RoundsManager>();
					theRoundsManager.name = pTargetName + "_Assault";
					theRoundsManager.transform.parent = transform;
					foreach( BattleMercenaryList nBlocks in receivedRoundsManager.GetComponentsInChildren<BattleMercenaryList>() )
					{
						nBlocks.backgroundReset( true );
					}
					m_AssaultMercenariesManager.roundsManager = theRoundsManager;
					m_AssaultMercenariesManager.roundsManager.battleMap = m_BattleMapObject;
					m_AssaultMercenariesManager.roundsManager.roundsReset();
					FinishManagerFlows( ManagerFlows.PushAssaultsRoundsManager );
				} );
			}
			else
			{
				// An existing rounds manager is kept; it only gets the current map and a reset.
				m_AssaultMercenariesManager.roundsManager.battleMap = m_BattleMapObject;
				m_AssaultMercenariesManager.roundsManager.roundsReset();
				FinishManagerFlows( ManagerFlows.PushAssaultsRoundsManager );
			}
		}
		else if ( ManagerFlowsContain( ManagerFlows.PushEnemysRoundsManager ) )
		{
			if ( m_EnemyMercenariesManager == null )
			{
				controllManagerFlows |= ManagerFlows.ControllListUI;
				return;
			}
			StartManagerFlows();
			//RoundsManager
			if ( m_EnemyMercenariesManager.roundsManager == null )
			{
				string pTargetName = typeof( RoundsManager ).Name;
				DownLoadManage.LoadUI( m_EnemyMercenariesManager , TargetLayer.Scence , BATTLEGUIFLOADERNAME , pTargetName , 
				                      ( GameObject receivedRoundsManager ) => {
					RoundsManager theRoundsManager = receivedRoundsManager.GetComponent<RoundsManager>();
					theRoundsManager.name = pTargetName + "_Enemy";
					theRoundsManager.transform.parent = transform;
					foreach( BattleMercenaryList nBlocks in receivedRoundsManager.GetComponentsInChildren<BattleMercenaryList>() )
					{
						nBlocks.backgroundReset( true );
					}
					m_EnemyMercenariesManager.roundsManager = theRoundsManager;
					m_EnemyMercenariesManager.roundsManager.battleMap = m_BattleMapObject;
					m_EnemyMercenariesManager.roundsManager.roundsReset();
					FinishManagerFlows( ManagerFlows.PushEnemysRoundsManager );
				} );
			}
			else
			{
				m_EnemyMercenariesManager.roundsManager.battleMap = m_BattleMapObject;
				m_EnemyMercenariesManager.roundsManager.roundsReset();
				FinishManagerFlows( ManagerFlows.PushEnemysRoundsManager );
			}
		}
		else if( ManagerFlowsContain( ManagerFlows.PushAssaultForceDetails ) )
		{
			// The detail panel follows the unit being operated on in the active side. If that unit
			// is not an assault unit, the assault panel is removed and the step ends without a
			// load.
			MercenaryUnitBox currentOperateUnitBox = currentRoundsManager.currentOperateMercenaryUnit;
			if ( currentOperateUnitBox != null && currentOperateUnitBox.mercenaryBattleObject.mercenaryBattleType != BattleType.Assault )
			{
				if( m_AssaultMercenaryForceUI != null )
				{
					Unity3DTools.DestroyGameObject( m_AssaultMercenaryForceUI );
				}
				FinishManagerFlows( ManagerFlows.PushAssaultForceDetails );
				return;
			}
			StartManagerFlows();
			// With no unit operated on, the panel is still loaded, and roundsActivePush then
			// destroys it because the target is null.
			if ( m_AssaultMercenaryForceUI == null )
			{
				DownLoadManage.LoadUI( this , TargetLayer.Scence , BATTLEGUIFLOADERNAME , BATTLEASSAULTFORCEUI , ( GameObject receivedForceUI ) => {
					assaultMercenaryForceUI = receivedForceUI.GetComponent<MercenaryForceDetialUI>();
					assaultMercenaryForceUI.battleType = BattleType.Assault;
					roundsActivePush( m_AssaultMercenaryForceUI , currentOperateUnitBox , m_AssaultMercenariesManager , ManagerFlows.PushAssaultForceDetails );
				} );
			}
			else
			{
				roundsActivePush( m_AssaultMercenaryForceUI , currentOperateUnitBox , m_AssaultMercenariesManager , ManagerFlows.PushAssaultForceDetails );
			}
		}
		else if( ManagerFlowsContain( ManagerFlows.PushEnemyForceDetails ) )
		{
			MercenaryUnitBox currentOperateUnitBox = currentRoundsManager.currentOperateMercenaryUnit;
			// Mirror: an assault unit being operated on removes the enemy panel.
			if ( currentOperateUnitBox != null && currentOperateUnitBox.mercenaryBattleObject.mercenaryBattleType == BattleType.Assault )
			{
				Unity3DTools.DestroyGameObject( m_EnemyMercenaryForceUI );
				FinishManagerFlows( ManagerFlows.PushEnemyForceDetails );
				return;
			}
			StartManagerFlows();
			if ( m_EnemyMercenaryForceUI == null )
			{
				DownLoadManage.LoadUI( this , TargetLayer.Scence , BATTLEGUIFLOADERNAME , BATTLEENEMYFORCEUI , ( GameObject receivedForceUI ) => {
					enemyMercenaryForceUI = receivedForceUI.GetComponent<MercenaryForceDetialUI>();
					enemyMercenaryForceUI.battleType = BattleType.Enemy;
					roundsActivePush( m_EnemyMercenaryForceUI , currentOperateUnitBox , m_EnemyMercenariesManager , ManagerFlows.PushEnemyForceDetails );
				} );
			}
			else
			{
				roundsActivePush( m_EnemyMercenaryForceUI , currentOperateUnitBox , m_EnemyMercenariesManager , ManagerFlows.PushEnemyForceDetails );
			}
		}
	}
	
	/// <summary>
	/// Turn stages wait until every setup step is done and Prepare has been set.
	/// </summary>
	void LateUpdate()
	{
		if( m_ControllManagerFlows != BattleManager.ManagerFlows.Finish || m_ControllBattleFlows == BattleManager.BattleFlows.Init )
		{
			return;
		}
		if( m_bSetNeedLateUpdate )
		{
			SelfLateUpdate();
		}
	}
	
	/// <summary>
	/// Replaces the loading screen with the opening animation, plays the round sound, and lets
	/// onAllTweenAwakeCall finish Awake when every tween has ended.
	/// </summary>
	private void onBattleFlowsAnimaAwakeLoadFinish( GameObject receivedActive )
	{
		Unity3DTools.DestroyGameObject( BaseFlow.interLudeObject );
		SoundManage.LoadSE( DownLoadManage.SoundEffect.BattleRound , gameObject , null );
		BaseFlow.interLudeObject = receivedActive;
		receivedActive.transform.localPosition = Vector3.zero;
		BattleFlowsAnima theBFA = receivedActive.GetComponent<BattleFlowsAnima>();
		theBFA.allTweenfinishCall = onAllTweenAwakeCall;
		// Animation keys: 'Awake' for the text and 'Background' for the backdrop.
		theBFA.animaStart( "FlowsFonts" , Enum.GetName( typeof(BattleFlows) , BattleFlows.Awake ) ,
		                  "FlowsBackground" , "Background" );
	}
	/// <summary>
	/// Clears Awake and Stop so that the next stage can run, then removes the animation object.
	/// </summary>
	void onAllTweenAwakeCall( GameObject receivedActive )
	{
		FinishBattleFlows( BattleFlows.Awake );
		Unity3DTools.DestroyGameObject( receivedActive );
	}
	/// <summary>
	/// Hooks up the command menu loaded by the BattleUI stage. If a non-assault side holds the turn
	/// when the menu arrives, the method returns and BattleUI stays set.
	/// </summary>
	void onMercenaryBattleUILoadFinish( GameObject receivedActive )
	{
		MercenariesManagerUI theActive = m_CurrentActiveMercenaries.Value;
		if ( theActive.mercenariesType != BattleType.Assault )
		{
			return;
		}
		SoundManage.LoadSE( DownLoadManage.SoundEffect.BattleMenu , gameObject , null );
		RoundsManager roundManager = theActive.roundsManager;
		roundManager.mercenaryBattleUI = receivedActive.GetComponent<MercenaryBattleUI>();
		// currentRoundsManager reads this same rounds manager, so the unit written back is the one
		// it already holds.
		MercenaryUnitBox currentOperateMercenary = currentRoundsManager.currentOperateMercenaryUnit;
		roundManager.currentOperateMercenaryUnit = currentOperateMercenary;
		// Each menu button goes to one of the four command handlers below.
		roundManager.mercenaryBattleUI.theStayListener.onClick = onStayCommandClick;
		roundManager.mercenaryBattleUI.theCancelListener.onClick = onCancelCommandClick;
		roundManager.mercenaryBattleUI.theMoveListener.onClick = onMoveCommandClick;
		roundManager.mercenaryBattleUI.theAttackListener.onClick = onAttackCommandClick;
		FinishBattleFlows( BattleFlows.BattleUI );
	}
	/// <summary>
	/// Stay: the button sound plays before the side check. The acting unit is then marked as
	/// staying, and the menu is cancelled, unselected and disabled.
	/// </summary>
	void onStayCommandClick( GameObject receivedActive )
	{
		SoundManage.LoadSE( DownLoadManage.SoundEffect.BattleButton , gameObject , null );
		MercenariesManagerUI theActive = m_CurrentActiveMercenaries.Value;
		if ( theActive.mercenariesType != BattleType.Assault )
		{
			return;
		}
		RoundsManager roundManager = theActive.roundsManager;
		// Stay is added and pushed only once; later clicks go straight to the closing calls.
		if ( ! roundManager.MercenaryActiveContain( RoundsManager.MercenaryActive.Stay ) )
		{
			roundManager.mercenaryActiveFlags |= RoundsManager.MercenaryActive.Stay;
			roundManager.pushActive();
		}
		roundManager.pushCancel();
		roundManager.pushUnselected();
		roundManager.pushDisable();
	}
	/// <summary>
	/// Cancel: reverts the unit's pending actions, unselects, disables the menu and clears
	/// highlighted map areas. The end-battle and end-round buttons also call it before they prompt.
	/// </summary>
	void onCancelCommandClick( GameObject receivedActive )
	{
		SoundManage.LoadSE( DownLoadManage.SoundEffect.BattleButton , gameObject , null );
		MercenariesManagerUI theActive = m_CurrentActiveMercenaries.Value;
		if ( theActive.mercenariesType != BattleType.Assault )
		{
			return;
		}
		RoundsManager roundManager = theActive.roundsManager;
		roundManager.revertAllActive();
		roundManager.pushUnselected();
		roundManager.pushDisable();
		m_BattleMapObject.resetMapActiveArea();
	}
	/// <summary>
	/// Attack: enters attack mode and shows the range. The next tile click then attacks, or leaves
	/// the mode.
	/// </summary>
	void onAttackCommandClick( GameObject receivedActive )
	{
		SoundManage.LoadSE( DownLoadManage.SoundEffect.BattleButton , gameObject , null );
		MercenariesManagerUI theActive = m_CurrentActiveMercenaries.Value;
		if ( theActive.mercenariesType != BattleType.Assault )
		{
			return;
		}
		RoundsManager roundManager = theActive.roundsManager;
		roundManager.mercenaryActiveFlags |= RoundsManager.MercenaryActive.Attack;
		roundManager.showMercenaryAttackArea();
		roundManager.pushDisable();
	}
	/// <summary>
	/// Move: enters move mode and shows the reachable tiles. A click on one of them starts the
	/// move.
	/// </summary>
	void onMoveCommandClick( GameObject receivedActive )
	{
		SoundManage.LoadSE( DownLoadManage.SoundEffect.BattleButton , gameObject , null );
		MercenariesManagerUI theActive = m_CurrentActiveMercenaries.Value;
		if ( theActive.mercenariesType != BattleType.Assault )
		{
			return;
		}
		RoundsManager roundManager = theActive.roundsManager;
		roundManager.mercenaryActiveFlags |= RoundsManager.MercenaryActive.Move;
		roundManager.showMercenaryMoveArea();
		roundManager.pushDisable();
	}
	
	/// <summary>
	/// The start animation shows the side now playing, for example 'Assault' with
	/// 'Assault_Background'.
	/// </summary>
	private void onBattleFlowsAnimaStartLoadFinish( GameObject receivedActive )
	{
		Unity3DTools.DestroyGameObject( BaseFlow.interLudeObject );
		BaseFlow.interLudeObject = receivedActive;
		receivedActive.transform.localPosition = Vector3.zero;
		BattleFlowsAnima theBFA = receivedActive.GetComponent<BattleFlowsAnima>();
		theBFA.allTweenfinishCall = onAllTweenStartCall;
		string actionName = Enum.GetName( typeof(BattleType) , m_CurrentActiveMercenaries.Value.mercenariesType );
		theBFA.animaStart( "FlowsFonts" , actionName , "FlowsBackground" , actionName + "_Background" );
	}
	/// <summary>
	/// Clearing Start lets Enable run for the new side.
	/// </summary>
	void onAllTweenStartCall( GameObject receivedActive )
	{
		FinishBattleFlows( BattleFlows.Start );
		Unity3DTools.DestroyGameObject( receivedActive );
	}
	
	/// <summary>
	/// Runs one turn stage per call, in the order Awake, BattleUI, End, Check, Start, Enable,
	/// Finish. It waits while Stop or Pause is set. Each stage sets Stop, and its completion clears
	/// Stop with the stage bit, which arms this method again.
	/// </summary>
	void SelfLateUpdate()
	{
		if( BattleFlowsContain( BattleFlows.Stop ) || BattleFlowsContain( BattleFlows.Pause ) )
		{
			m_bSetNeedLateUpdate = true;
			return;
		}
		m_bSetNeedLateUpdate = false;
		if( BattleFlowsContain( BattleFlows.Awake ) )
		{
			StartBattleFlows();
			DownLoadManage.LoadUI( this , TargetLayer.Scence , "Interlude" , typeof( BattleFlowsAnima ).Name , onBattleFlowsAnimaAwakeLoadFinish );
		}
		else if ( BattleFlowsContain( BattleFlows.BattleUI ) )
		{
			// Command menu refresh on an assault turn. With no selected unit, an existing menu is
			// unselected and disabled. A selected unit with a menu is written back. A selected
			// unit without a menu loads one and leaves BattleUI set until it arrives. Other turns
			// finish the stage at once.
			StartBattleFlows();
			MercenariesManagerUI theActive = m_CurrentActiveMercenaries.Value;
			if ( theActive.mercenariesType == BattleType.Assault )
			{
				RoundsManager roundManager = theActive.roundsManager;
				MercenaryUnitBox currentOperateMercenary = currentRoundsManager.currentOperateMercenaryUnit;
				if( currentOperateMercenary == null && roundManager.mercenaryBattleUI != null )
				{
					roundManager.pushUnselected();
					roundManager.pushDisable();
				}
				else if( currentOperateMercenary != null && roundManager.mercenaryBattleUI != null )
				{
					roundManager.currentOperateMercenaryUnit = currentOperateMercenary;
				}
				else if( currentOperateMercenary != null && roundManager.mercenaryBattleUI == null )
				{
					DownLoadManage.LoadUI( this , TargetLayer.Scence , BATTLEGUIFLOADERNAME , typeof( MercenaryBattleUI ).Name , onMercenaryBattleUILoadFinish );
					return;
				}
			}
			FinishBattleFlows( BattleFlows.BattleUI );
		}
		else if( BattleFlowsContain( BattleFlows.End ) )
		{
			// Ends the current turn. The AI is finished and removed, and the active side goes to
			// the back of the queue. Every unit of every side is frozen in Stay with its checkbox
			// disabled, and the round buttons and interlude objects are removed.
			if( m_ControllAI != null )
			{
				m_ControllAI.FinishAIFlows();
			}
			Unity3DTools.DestroyMonoBehaviour( m_ControllAI );
			StartBattleFlows();
			if( m_CurrentActiveMercenaries != null )
			{
				// With [Enemy] queued and Assault active, the queue becomes [Enemy, Assault], so
				// Start picks Enemy next.
				m_RoundsLinkedList.AddLast( m_CurrentActiveMercenaries.Value );
				m_CurrentActiveMercenaries = null;
			}
			foreach( MercenariesManagerUI iManager in m_RoundsLinkedList )
			{
				foreach( MercenaryUnitBox iBox in iManager.allMercenaryUnitBox )
				{
					Unity3DTools.SetMonoBehaviourActive( iBox.mercenaryUnitCheckbox, false );
					MercenaryBattleObject theMercenary = iBox.mercenaryBattleObject;
					theMercenary.currentMercenaryActiveFlows = RoundsManager.MercenaryActive.Stay;
					theMercenary.setfreezing( true );
				}
			}
			Unity3DTools.DestroyGameObject( m_EndBattleOperate );
			Unity3DTools.DestroyGameObject( m_EndRoundOperate );
			Unity3DTools.DestroyGameObject( BaseFlow.interLudeObject );
			Unity3DTools.DestroyGameObject( BaseFlow.interSperateObject );
			FinishBattleFlows( BattleFlows.End );
		}
		else if( BattleFlowsContain( BattleFlows.Check ) )
		{
			// Decides what follows an action. The live count is the active side's boxes plus those
			// of any queued side of the same type. The enemy count is the boxes of queued sides of
			// the other type. The active side is no longer in the queue, so its boxes are counted
			// once.
			StartBattleFlows();
			MercenariesManagerUI theActive = m_CurrentActiveMercenaries.Value;
			List<MercenaryUnitBox> theMercenaries = theActive.allMercenaryUnitBox;
			List<MercenaryUnitBox> theActivableMercenaries = theActive.allActivableMercenaryUnit;
			int theLiveMercenariesCount = theMercenaries.Count;
			int theActivableMercenariesCount = theActivableMercenaries.Count;
			int theEnemyMercenariesCount = 0;
			foreach( MercenariesManagerUI iMercenariesManager in m_RoundsLinkedList )
			{
				int iCount = iMercenariesManager.allMercenaryUnitBox.Count;
				if ( iMercenariesManager.mercenariesType == theActive.mercenariesType )
				{
					theLiveMercenariesCount += iCount;
				}
				else
				{
					theEnemyMercenariesCount += iCount;
				}
			}
			RoundsManager theRound = theActive.roundsManager;
			// The battle ends when the active side has no units or the other side has none; Ready
			// is cleared before Finish is raised.
			if( theLiveMercenariesCount == 0 )
			{
				SetBattleFlowsReady( false );
				controllBattleFlows |= BattleFlows.Finish;
			}
			else if( theEnemyMercenariesCount == 0 )
			{
				SetBattleFlowsReady( false );
				controllBattleFlows |= BattleFlows.Finish;
			}
			else if( theRound.currentRounds > 10 )
			{
				SetBattleFlowsReady( false );
				controllBattleFlows |= BattleFlows.Finish;
			}
			else if( theActivableMercenariesCount == 0 )
			{
				// When no unit of the active side can act any more, Restart passes the turn.
				SetBattleFlowsReady( false );
				controllBattleFlows |= BattleFlows.Restart;
			}
			else if( theActivableMercenariesCount >= 0 && m_ControllAI != null )
			{
				m_ControllAI.RestartAIFlows();
			}
			FinishBattleFlows( BattleFlows.Check );
		}
		else if( BattleFlowsContain( BattleFlows.Start ) )
		{
			StartBattleFlows();
			// Takes the next side from the head of the queue. The node is removed below but keeps
			// its Value, which m_CurrentActiveMercenaries goes on using.
			m_CurrentActiveMercenaries = m_RoundsLinkedList.First;
			MercenariesManagerUI theActive = m_CurrentActiveMercenaries.Value;
			if( theActive.mercenariesType == BattleType.Assault )
			{
				SoundManage.LoadSE( DownLoadManage.SoundEffect.BattleMove , gameObject , null );
			}
			else if ( theActive.mercenariesType == BattleType.Enemy )
			{
				SoundManage.LoadSE( DownLoadManage.SoundEffect.BattleAttack , gameObject , null );
			}
			foreach( MercenariesManagerUI iManager in m_RoundsLinkedList )
			{
				foreach( MercenaryUnitBox iBox in iManager.allMercenaryUnitBox )
				{
					// Checkboxes are enabled only on an assault turn, and every unit is unfrozen.
					// The active side is still in the queue here, since it is removed only after
					// this loop.
					Unity3DTools.SetMonoBehaviourActive( iBox.mercenaryUnitCheckbox, theActive.mercenariesType == BattleType.Assault );
					MercenaryBattleObject theMercenary = iBox.mercenaryBattleObject;
					theMercenary.setfreezing( false );
				}
			}
			m_RoundsLinkedList.RemoveFirst();
			Unity3DTools.DestroyGameObject( BaseFlow.interLudeObject );
			DownLoadManage.LoadUI( this , TargetLayer.Scence , "Interlude" , typeof( BattleFlowsAnima ).Name , onBattleFlowsAnimaStartLoadFinish );
		}
		else if( BattleFlowsContain( BattleFlows.Enable ) )
		{
			// Opens the active side's turn. Every unit is reset to no action, the side's round
			// count goes up by one, and endRoundButtonCreate finishes Enable once the side's
			// controls are in place.
			StartBattleFlows();
			MercenariesManagerUI theActive = m_CurrentActiveMercenaries.Value;
			List<MercenaryUnitBox> theMercenaries = theActive.allMercenaryUnitBox;
			RoundsManager theRound = theActive.roundsManager;
			//设置所有佣兵->可操作
			foreach( MercenaryUnitBox iMercenary in theMercenaries )
			{
				iMercenary.mercenaryBattleObject.currentMercenaryActiveFlows = RoundsManager.MercenaryActive.None;
			}
			//设置攻守双方佣兵->Round
			theRound.currentRounds++;
			endRoundButtonCreate( theRound , theActive , BattleFlows.Enable );
		}
		else if( BattleFlowsContain( BattleFlows.Finish ) )
		{
			// Ends the battle: the AI is removed, and the package receives both side lists and the
			// round report. Stop stays set here; onAllTweenFinishCall clears Finish after the
			// tweens of finishAnimation end.
			if( m_ControllAI != null )
			{
				m_ControllAI.FinishAIFlows();
			}
			Unity3DTools.DestroyMonoBehaviour( m_ControllAI );
			StartBattleFlows();
			m_CurrentActivitiesPackage.selfBattleFinish( this , m_AssaultMercenariesManager , m_EnemyMercenariesManager , m_BattleResult );
		}
	}
	
	/// <summary>
	/// Pause is written to the field directly, so no update is armed; SelfLateUpdate keeps
	/// returning while Pause is set.
	/// </summary>
	public void pauseBattleFlows()
	{
		m_ControllBattleFlows |= BattleFlows.Pause;
	}
	/// <summary>
	/// Clearing through the setter arms SelfLateUpdate again, so the pending stage resumes.
	/// </summary>
	public void resumeBattleFlows()
	{
		controllBattleFlows &= ~BattleFlows.Pause;
	}
	
	/// <summary>
	/// Null between turns; the force-detail steps and the BattleUI stage read through it.
	/// </summary>
	public RoundsManager currentRoundsManager
	{
		get
		{
			if ( m_CurrentActiveMercenaries != null )
			{
				return m_CurrentActiveMercenaries.Value.roundsManager;
			}
			return null;
		}
	}
	
	public MercenariesManagerUI currentMercenariesManager
	{
		get
		{
			if ( m_CurrentActiveMercenaries != null )
			{
				return m_CurrentActiveMercenaries.Value;
			}
			return null;
		}
	}
	
	/// <summary>
	/// Copy of the waiting queue. Between Start and End it holds only the sides other than the
	/// active one.
	/// </summary>
	public List<MercenariesManagerUI> otherMercenariesManagers
	{
		get
		{
			List<MercenariesManagerUI> createList = new List<MercenariesManagerUI>();
			if ( m_RoundsLinkedList != null )
			{
				createList.Capacity = m_RoundsLinkedList.Count;
				foreach( MercenariesManagerUI iManager in m_RoundsLinkedList )
				{
					createList.Add( iManager );
				}
			}
			return createList;
		}
	}
	
	/// <summary>
	/// Controls for a non-assault side: the separator mask is kept in BaseFlow, an AI component is
	/// added and started, the turn is marked ready and the given stage is cleared.
	/// </summary>
	void onSperateMaskLoadFinish( GameObject receivedActive , BattleFlows finishRemoveFlags )
	{
		BaseFlow.interSperateObject = receivedActive;
		m_ControllAI = gameObject.AddComponent<MercenariesBaseAI>();
		m_ControllAI.StartAIFlows();
		SetBattleFlowsReady( true );
		FinishBattleFlows( finishRemoveFlags );
	}
	
	/// <summary>
	/// Cancels any pending command, then asks for confirmation with message text entry 8006.
	/// Confirming runs onAutoBattleConfirm.
	/// </summary>
	void onEndBattleOperateClick( GameObject receivedActive )
	{
		onCancelCommandClick( null );
		_STRINGDATA_ theMessageData = _STRINGDATA_.GetData( 8006 );
		Message.ChooseMessage( m_EndBattleOperate , 
		                      theMessageData == null ? string.Empty : theMessageData.pString , 
		                      onAutoBattleConfirm );
	}
	
	void onAutoBattleConfirm()
	{
		// Shows a progress message, and its callback hands both unit lists to the package's
		// auto-finish.
		Message.processMessage( this , _STRINGDATA_.GetString( 259 ) , () => {
			m_CurrentActivitiesPackage.selfBattleAutoFinish( this , m_AssaultMercenaries , m_EnemyMercenaries );
		} );
	}
	
	/// <summary>
	/// Same prompt for ending the round, using entry 8005 and onEndRoundConfirm.
	/// </summary>
	void onEndRoundOperateClick( GameObject receivedActive )
	{
		onCancelCommandClick( null );
		_STRINGDATA_ theMessageData = _STRINGDATA_.GetData( 8005 );
		Message.ChooseMessage( m_EndRoundOperate , 
		                      theMessageData == null ? string.Empty : theMessageData.pString , 
		                      onEndRoundConfirm );
	}
	
	/// <summary>
	/// Ends the assault side's turn by force. The acting unit returns to STAY, its actions are
	/// reverted and deselected, and the map highlights are cleared. Every unit that could still act
	/// is set to Stay before pushActive, and the round button and message are removed.
	/// </summary>
	void onEndRoundConfirm()
	{
		MercenariesManagerUI theManager = m_CurrentActiveMercenaries.Value;
		RoundsManager theRoundManager = theManager.roundsManager;
		if ( theRoundManager != null )
		{
			theRoundManager.FinishMercenaryActive();
			if ( theRoundManager.currentOperateMercenaryUnit != null )
			{
				MercenaryBattleObject currentMercenary = theRoundManager.currentOperateMercenaryUnit.mercenaryBattleObject;
				if ( currentMercenary != null )
				{
					currentMercenary.swapMercenaryActive( AnimationType.STAY , null );
				}
				
				theRoundManager.revertAllActive();
				theRoundManager.pushUnselected();
				theRoundManager.pushDisable();
			}
		}
		m_BattleMapObject.resetMapActiveArea();
		List<MercenaryUnitBox> theMercenaries = theManager.allActivableMercenaryUnit;
		foreach( MercenaryUnitBox aMercenary in theMercenaries )
		{
			MercenaryBattleObject theMercenary = aMercenary.mercenaryBattleObject;
			theMercenary.currentMercenaryActiveFlows = RoundsManager.MercenaryActive.Stay;
		}
		
		theManager.roundsManager.pushActive();
		Message.destroyCurrent();
		Unity3DTools.DestroyGameObject( m_EndRoundOperate );
	}
	
	/// <summary>
	/// Sets up the active side's controls, then finishes the given stage. The rounds manager's
	/// coroutines are stopped first. A non-assault side gets the separator mask and the AI. The
	/// assault side gets EndBattle, then EndRound, one load per pass.
	/// </summary>
	void endRoundButtonCreate( RoundsManager theRoundManager , MercenariesManagerUI callerMercenariesManager , BattleFlows finishRemoveFlags )
	{
		//如果当前无操作者时
		if ( theRoundManager == null || callerMercenariesManager == null )
		{
			return;
		}
		// Coroutines are stopped before either branch, so the non-assault path also stops them.
		theRoundManager.StopAllCoroutines();
		//如果是非我方操作则弹出提示并返回
		if( callerMercenariesManager.mercenariesType != BattleType.Assault )
		{
			Unity3DTools.DestroyGameObject( BaseFlow.interLudeObject );
			DownLoadManage.LoadUI( theRoundManager , TargetLayer.Scence , "Interlude" , "SperateMask" , ( GameObject gameObject ) => {
				onSperateMaskLoadFinish( gameObject , finishRemoveFlags );
			} );
			return;
		}
		//如果结束回合按钮一个都没有时
		if( m_EndBattleOperate == null )
		{
			// When the EndBattle button arrives, the method calls itself, and the EndRound branch
			// runs next.
			DownLoadManage.LoadUI( theRoundManager , TargetLayer.Scence , BATTLEGUIFLOADERNAME , "BattleOperate" , ( GameObject receivedObject ) => {
				UIEventListener eventReceiver = receivedObject.GetComponent<UIEventListener>();
				BattleMercenaryList background = receivedObject.GetComponent<BattleMercenaryList>();
				background.backgroundSpriteName = "EndBattle";
				receivedObject.name = "EndBattle";
				receivedObject.transform.parent = transform;
				endBattleOperate = eventReceiver;
				m_EndBattleOperate.onClick = onEndBattleOperateClick;
				endRoundButtonCreate( theRoundManager , callerMercenariesManager , finishRemoveFlags );
			} );
		}
		else if( m_EndRoundOperate == null )
		{
			DownLoadManage.LoadUI( theRoundManager , TargetLayer.Scence , BATTLEGUIFLOADERNAME , "BattleOperate" , ( GameObject receivedObject ) => {
				UIEventListener eventReceiver = receivedObject.GetComponent<UIEventListener>();
				BattleMercenaryList background = receivedObject.GetComponent<BattleMercenaryList>();
				background.backgroundSpriteName = "EndRound";
				receivedObject.name = "EndRound";
				receivedObject.transform.parent = transform;
				endRoundOperate = eventReceiver;
				endRoundOperate.onClick = onEndRoundOperateClick;
				// The turn is marked ready and the stage cleared only once both buttons exist.
				SetBattleFlowsReady( true );
				FinishBattleFlows( finishRemoveFlags );
			} );
		}
		else
		{
			SetBattleFlowsReady( true );
			FinishBattleFlows( finishRemoveFlags );
		}
		
	}
	
	/// <summary>
	/// Loads the closing animation for the given outcome; onAllTweenFinishCall runs when its tweens
	/// end.
	/// </summary>
	public void finishAnimation( bool bResult )
	{
		DownLoadManage.LoadUI( this , TargetLayer.Scence , "Interlude" , typeof( BattleFlowsAnima ).Name , ( GameObject receivedActive ) => {
			onBattleFlowsAnimaEndLoadFinish( receivedActive , bResult );
		} );
	}
	
	private void onBattleFlowsAnimaEndLoadFinish( GameObject receivedActive , bool bResult )
	{
		Message.destroyCurrent();
		Unity3DTools.DestroyGameObject( BaseFlow.interLudeObject );

		// True plays Win and shows 'Assault_Win'; false plays Faild and shows 'Enemy_Win'.
		DownLoadManage.SoundEffect gameOverBG = ( bResult ) ? DownLoadManage.SoundEffect.Win : DownLoadManage.SoundEffect.Faild ;
		SoundManage.LoadSE( gameOverBG , receivedActive , null );

		BaseFlow.interLudeObject = receivedActive;
		receivedActive.transform.localPosition = Vector3.zero;
		BattleFlowsAnima theBFA = receivedActive.GetComponent<BattleFlowsAnima>();
		theBFA.allTweenfinishCall = onAllTweenFinishCall;
		string actionName = ( bResult ) ? Enum.GetName( typeof(BattleType) , BattleType.Assault ) : Enum.GetName( typeof(BattleType) , BattleType.Enemy ) ;
		theBFA.animaStart( "FlowsFonts" , actionName + "_Win" , "FlowsBackground" , actionName + "_Background" );
	}
	
	/// <summary>
	/// Clears the Finish stage and destroys the manager, which lets OnDestroy remove the map and
	/// side objects. It then opens the battle report, returning to the package's scene.
	/// </summary>
	void onAllTweenFinishCall( GameObject receivedActive )
	{
		FinishBattleFlows( BattleFlows.Finish );
		Unity3DTools.DestroyGameObject( this );
		Unity3DTools.DestroyGameObject( receivedActive );
		
		ReportBattle.OpenReportBattleWnd( RequestFlowManager.staticInstance , m_CurrentActivitiesPackage.returnScenes );
	}
	
	/// <summary>
	/// Result component found on this object in Start. It receives the unit lists from the list
	/// setters and supplies the counts shown by the auto-battle show.
	/// </summary>
	public BattleResult battleResult;
	
	/// <summary>
	/// Shows the detail panel for a target unit and then clears the step. On an assault turn, the
	/// rounds manager also shows every area the target can reach. A null target removes the panel.
	/// </summary>
	void roundsActivePush( MercenaryForceDetialUI theActive , MercenaryUnitBox targetUnitBox , MercenariesManagerUI theMercenariesManager , ManagerFlows removeFlowsType )
	{
		RoundsManager theRoundsManager = m_CurrentActiveMercenaries.Value.roundsManager;
		if ( m_CurrentActiveMercenaries.Value.mercenariesType == BattleType.Assault )
		{
			theRoundsManager.showMercenaryAllActivableArea( targetUnitBox );
		}
		if ( theActive != null && targetUnitBox != null )
		{
			foreach( BattleMercenaryList block in theActive.gameObject.GetComponentsInChildren<BattleMercenaryList>() )
			{
				block.backgroundReset( true );
			}
			theActive.targetUnitBox = targetUnitBox;
		}
		else if ( targetUnitBox == null )
		{
			Unity3DTools.DestroyGameObject( theActive );
		}
		FinishManagerFlows( removeFlowsType );
	}
	
	/// <summary>
	/// Places one group of unit boxes per call: it takes the first sorted key and removes it, so
	/// processTarget and fixedPosition are used up as units are placed. A group whose key cannot be
	/// analysed, or that finds no positions, has its boxes destroyed. A group with a prefab name is
	/// loaded and placed, and the next call starts from the inner callback. endCall runs once,
	/// after the last group.
	/// </summary>
	void recursionCalculate( MercenariesManagerUI controllUI , 
	                        SortedDictionary<string,LinkedList<MercenaryUnitBox>> processTarget , 
	                        Dictionary<string,BattleMapUnit> fixedPosition , 
	                        voidListener endCall )
	{
		if ( processTarget.Count > 0 && m_BattleMapObject != null && controllUI != null )
		{
			LinkedList<string> wishedProcessList = new LinkedList<string>( processTarget.Keys );
			LinkedListNode<string> firstWishedMainCodeNode = wishedProcessList.First;
			LinkedList<MercenaryUnitBox> theProcessLinkedList = null;
			
			if ( firstWishedMainCodeNode != null && ! string.IsNullOrEmpty( firstWishedMainCodeNode.Value ) && 
			    processTarget.TryGetValue( firstWishedMainCodeNode.Value , out theProcessLinkedList ) )
			{
				processTarget.Remove( firstWishedMainCodeNode.Value );
				bool bRecursionException = false;
				_UNITDATA_.AnalysisPackage theProcessPackage = new _UNITDATA_.AnalysisPackage( firstWishedMainCodeNode.Value );
				if ( fixedPosition == null || fixedPosition.Count <= 0 || ! theProcessPackage.IsSuccess )
				{
					bRecursionException = true;
				}
				//recursionCalculate()强制中断
				if ( bRecursionException )
				{
					//将需要设置的unitBox删除
					LinkedListNode<MercenaryUnitBox> theNowProcessNode = null;
					while ( ( theNowProcessNode = theProcessLinkedList.First ) != null )
					{
						if ( theNowProcessNode.Value != null )
						{
							Unity3DTools.DestroyGameObject( theNowProcessNode.Value );
						}
						theProcessLinkedList.RemoveFirst();
					}
					//调整拖动面板
					controllUI.invertReactive();
				}
				//recursionCalculate()正常执行
				else if ( ! string.IsNullOrEmpty( theProcessPackage.LoadGameObjectName ) )
				{
					DownLoadManage.LoadUI( this , TargetLayer.scence_background , BATTLEMAINFLOADERNAME , theProcessPackage.LoadGameObjectName , m_BattleMapObject.mercenaryRoot , 
					                      ( GameObject receivedGameObject ) => {
						Unity3DTools.SetGameObjectActive( receivedGameObject , false );
						string gameObjectName = System.Enum.GetName( typeof(AnimationType) , AnimationType.STAY );
						DownLoadManage.LoadUnit( m_BattleMapObject , DownLoadManage.ResourceType.atlas , "BattleAnimas" , theProcessPackage.LoadPicName , gameObjectName , ( GameObject receivedAtlasObject ) => {
							UIAtlas iAtlas = receivedAtlasObject.GetComponent<UIAtlas>();
							// Positions are taken in the dictionary's key order and removed as
							// they are used. For example, group A with two boxes and positions p1,
							// p2, p3 takes p1 and p2; group B with one box then finds only p3.
							Queue<string> wishedProcess = new Queue<string>( fixedPosition.Keys );
							foreach( MercenaryUnitBox iMercenary in theProcessLinkedList )
							{
								GameObject iObject = Instantiate( receivedGameObject ) as GameObject;
								iObject.transform.parent = m_BattleMapObject.mercenaryRoot.transform;
								string positions = wishedProcess.Dequeue();
								Unity3DTools.SetGameObjectActive( iObject , true );
								MercenaryBattleObject theMercenary = iObject.GetComponent<MercenaryBattleObject>();
								iObject.name = iMercenary.mercenaryData.pName;
								BattleMapUnit thePositon = fixedPosition[positions];
								fixedPosition.Remove( positions );
								theMercenary.currentMapUnit = thePositon;
								theMercenary.transform.localPosition = thePositon.transform.localPosition;
								theMercenary.currentUnitBox = iMercenary;
								UICheckbox uIHighlight = iMercenary.mercenaryUnitCheckbox;
								uIHighlight.eventReceiver = theMercenary.gameObject;
								// Ticking the unit's list box sends scriptMercenaryBattleEcho to
								// its map sprite.
								uIHighlight.functionName = "scriptMercenaryBattleEcho";
								theMercenary.setSpriteAtlas( iAtlas );
								theMercenary.currentMercenaryActive = AnimationType.STAY;
								theMercenary.mercenaryBattleType = controllUI.mercenariesType;
								// Placed units start frozen and lit, in the STAY pose, with a
								// ping-pong animation at 4 frames per second.
								theMercenary.setfreezing( true );
								theMercenary.setLight( true );
								theMercenary.shadowType = MercenaryBattleObject.ShadowType.Normal;
								theMercenary.animationFramesPerSecond = 4;
								theMercenary.animationType = UIControllSpriteAnimation.AnimationType.Pinpon;
							}
							Unity3DTools.DestroyGameObject( receivedGameObject );
							// The next group starts only after this one is on the map, so sprite
							// loads for different groups never overlap.
							if ( processTarget.Count > 0 )
							{
								recursionCalculate( controllUI , processTarget , fixedPosition , endCall );
							}
							else if ( endCall != null )
							{
								endCall();
							}
						} );
					} , endCall );
				}
				// When a load has started, endCall is reached through the load chain, so the branch
				// returns here to avoid calling it twice.
				if ( ! bRecursionException && ! string.IsNullOrEmpty( theProcessPackage.LoadGameObjectName ) )
				{
					return;
				}
				// Otherwise the remaining groups are processed, and endCall runs once none remain.
				recursionCalculate( controllUI , processTarget , fixedPosition , endCall );
				return;
			}
		}
		if ( endCall != null )
		{
			endCall();
		}
	}

	void onCustomTargetLoadFinish( GameObject receivedActive )
	{

	}

	/// <summary>
	/// Hides the battle view: removes both detail panels and deactivates the map and this object,
	/// which also stops Update and LateUpdate here.
	/// </summary>
	public void CloseUI()
	{
		Unity3DTools.DestroyGameObject( m_EnemyMercenaryForceUI );
		Unity3DTools.DestroyGameObject( m_AssaultMercenaryForceUI );
		Unity3DTools.SetGameObjectActive( m_BattleMapObject , false );
		Unity3DTools.SetGameObjectActive( gameObject , false );
	}

	/// <summary>
	/// Replaces the manual battle with the auto-battle show. The show gets both unit lists, the
	/// counts from battleResult, the map area, the assailant and the winner, and the battle view is
	/// hidden once the show is set up.
	/// </summary>
	public void LoadAutoBattleAnim( List<MercenaryUnit> theAssaultMercList , List<EnemyMercenaryUnit> theEnemyMercList , BattleAutoShow.Assailant assailant , BattleAutoShow.Assailant theWiner )
	{
		Message.destroyCurrent();
		DownLoadManage.LoadUI( this , TargetLayer.BigAlert , BATTLEMAINFLOADERNAME , typeof(BattleAutoShow).Name , ( GameObject autoShow ) => {
			BattleAutoShow theShow = autoShow.GetComponent<BattleAutoShow>();
			theShow.battleManager = this;
			theShow.assaultMercUnitList = theAssaultMercList;
			theShow.enemyMercUnitList = theEnemyMercList;
			theShow.assaultCount = battleResult.assaultCount;
			theShow.enemyCount = battleResult.enemyCount;
			theShow.assaultMaxCount = battleResult.assaultMaxCount;
			theShow.enemyMaxCount = battleResult.enemyMaxCount;
			theShow.assaultDeCount = battleResult.assaultDeCount;
			theShow.enemyDeCount = battleResult.enemyDeCount;
			theShow.battleMapAreaType = m_CurrentActivitiesPackage.mapAreaType;
			theShow.assailant = assailant;
			theShow.theWiner = theWiner;
			theShow.controllBattleAutoShowFlows = BattleAutoShow.BattleAutoShowFlows.Prepare;
			theShow.finishCallBack = onAutoShowFinish;
			CloseUI();
		} );
	}

	/// <summary>
	/// Closes the battle after the show: destroys the manager, clears any message and opens the
	/// report for the package's return scene.
	/// </summary>
	private void onAutoShowFinish()
	{
		Unity3DTools.DestroyGameObject( this );
		Message.destroyCurrent();
		ReportBattle.OpenReportBattleWnd( RequestFlowManager.staticInstance , m_CurrentActivitiesPackage.returnScenes );
	}
	/// <summary>
	/// Destroys the map, both side lists, both detail panels, both round buttons and the separator
	/// mask kept in BaseFlow; the interlude object is left alone.
	/// </summary>
	void OnDestroy()
	{
		Unity3DTools.DestroyGameObject( m_BattleMapObject );
		Unity3DTools.DestroyGameObject( m_AssaultMercenariesManager );
		Unity3DTools.DestroyGameObject( m_AssaultMercenaryForceUI );
		Unity3DTools.DestroyGameObject( m_EnemyMercenariesManager );
		Unity3DTools.DestroyGameObject( m_EnemyMercenaryForceUI );
		Unity3DTools.DestroyGameObject( m_EndBattleOperate );
		Unity3DTools.DestroyGameObject( m_EndRoundOperate );
		Unity3DTools.DestroyGameObject( BaseFlow.interSperateObject );
	}
}
