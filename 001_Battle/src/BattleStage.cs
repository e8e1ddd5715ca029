/*
 * Runs one exchange between an assault unit box and an enemy unit box as a battle scene of its
 * own, driven by two flag-enum state machines. prepareBattles arms the BattleStageFlows bits, and
 * Update clears them one at a time in a fixed order: it loads the mask, map, background, VS panel,
 * force and status panels, then clones five copies of each side's battle object. Each step sets
 * Loading while its asynchronous load runs, and the load callback clears Loading together with
 * that step's bit. Once every preparation bit is gone, LateUpdate walks the BattleFlows sequence:
 * optional skill banners, the attacker's approach, the strike, the damage number and health drain,
 * an optional counterattack by the defender, and END. Every combat step sets Stop, which a timed
 * Wait, a JumpPos coroutine or a load callback later clears, and the next step is queued by adding
 * its bit. END hands the outcome to BattleManager and destroys the stage.
 */
using UnityEngine;
using System.Collections;

using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using static ObleFen.GameManager.GLoader;

using ObleFen.ScriptTools.Battle;
using ObleFen.Common;

[AddComponentMenu(null)]
public class BattleStage : MonoBehaviour
{
	/// <summary>
	/// Asset names passed to DownLoadManage.LoadUI by the status-panel and VS-panel preparation
	/// steps.
	/// </summary>
	public const string ASSAULTSTATUSUI        = "AssaultStatusUI";
	public const string ENEMYSTATUSUI          = "EnemyStatusUI";
	public const string BATTLEOPERATE          = "BattleOperate";

	/// <summary>
	/// "Battle" is both the asset name inside the map bundle and the sprite name set on the map
	/// sprite.
	/// </summary>
	public const string BATTLEBATTLENAME       = "Battle";
	public const string BATTLEBACKGROUND       = "BattleBackground";

	/// <summary>
	/// Background, sprite holder and mercenary root are all children of m_BattleMapObject. Each is
	/// created only while null, so running the setup again adds no duplicates.
	/// </summary>
	GameObject                      m_BattleMapBackground;

	GameObject                      m_BattleMapSprite;

	
	/// <summary>
	/// Parent of every clone made by SetBattleObject. It is created in the Stage step, which runs
	/// before the mercenary preparation steps that need it.
	/// </summary>
	GameObject                      m_MercenaryRoot;

	[HideInInspector] GameObject    m_BattleMapObject;
	[HideInInspector] SQLMapBattle.MAPTYPE m_BattleMapType;

	[HideInInspector] MercenaryStatusUI    m_AssaultStatusUI;
	[HideInInspector] MercenaryForceDetialUI  m_AssaultForceDetialUI;
	[HideInInspector] MercenaryBattleObject   m_theAssaultMercenary;

	[HideInInspector] MercenaryStatusUI    m_EnemyStatusUI;
	[HideInInspector] MercenaryForceDetialUI  m_EnemyForceDetialUI;
	[HideInInspector] MercenaryBattleObject   m_theEnemyMercenary;
	/// <summary>
	/// Holds the most recently loaded damage label. Each load replaces it, and StatusSlider and the
	/// SQUELCH step destroy it.
	/// </summary>
	GameObject      HurtNumberOBJ = null;
	


	[HideInInspector] BattleMercenaryList  m_VS_Operate;
	
	[HideInInspector] UISprite             m_BattleMask;

	
	/// <summary>
	/// Round number stored by prepareBattles and only handed back to BattleManager.pustBattleResult
	/// at END.
	/// </summary>
	[HideInInspector] int                  m_CurrentRound;
	
	/// <summary>
	/// The two unit boxes whose leaderCount decides the ATKBACK, SQUELCH and END branches and which
	/// boxes are removed at END.
	/// </summary>
	[HideInInspector] MercenaryUnitBox     m_AssaultBox;
	[HideInInspector] MercenaryUnitBox     m_EnemyBox;

	/// <summary>
	/// Built in the Init step with the first attacker placed first. It supplies the attacker and
	/// defender, their skills, both damage values and canDefenderSquelch.
	/// </summary>
	MercenaryCombatResult                  m_TheCombatResult;

	/// <summary>
	/// Skill banner currently on screen. It is destroyed before each new banner and again in the
	/// STAY step.
	/// </summary>
	GameObject mercUseSkillUI = null;

	/// <summary>
	/// Five fixed slots per side. The assault side sits at positive x and EnemyMercPos mirrors it
	/// with negated x. The preparation loops index 0 to 4, so both arrays need at least five
	/// entries.
	/// </summary>
	public Vector3[]                        AssaultMercPos = new Vector3[5] { new Vector3( 394.0f, -54.0f, 0.0f), new Vector3(266.0f, 10.0f, 0.0f), new Vector3( 128.0f, -54.0f, 0.0f) , new Vector3( 330.0f,-150.0f, 0.0f) , new Vector3( 202.0f,-150.0f, 0.0f)};
	/// <summary>
	/// JumpPos multiplies this by 10, so each leg of a jump covers 266 units. A positive value
	/// moves clones toward negative x, the enemy side. The return legs pass the other side's value
	/// so the clones move back the same distance.
	/// </summary>
	float MoveAssaultPos = 26.6f;
	System.Collections.Generic.List<MercenaryBattleObject>  m_CloneAssaultMercList = new System.Collections.Generic.List<MercenaryBattleObject>();
	public Vector3[]                        EnemyMercPos = new Vector3[5] { new Vector3(-394.0f, -54.0f, 0.0f), new Vector3(-266.0f, 10.0f, 0.0f), new Vector3(-128.0f, -54.0f, 0.0f) , new Vector3(-330.0f,-150.0f, 0.0f) , new Vector3(-202.0f,-150.0f, 0.0f)};
	float MoveEnemyPos = -26.6f;
	System.Collections.Generic.List<MercenaryBattleObject>  m_CloneEnemykMercList  = new System.Collections.Generic.List<MercenaryBattleObject>();

	/// <summary>
	/// Serialized so a panel assigned later is placed at the position stored here. The getters
	/// refresh these values from the live panel.
	/// </summary>
	[SerializeField, HideInInspector] Vector3       m_AssaultStatusUIPosition      = Vector3.zero;
	[HideInInspector, SerializeField] Vector3       m_AssaultForceDetialUIPosition = Vector3.zero;
	

	[SerializeField, HideInInspector] Vector3       m_EnemyStatusUIPosition      = Vector3.zero;
	[HideInInspector, SerializeField] Vector3       m_EnemyForceDetialUIPosition = Vector3.zero;


	[SerializeField, HideInInspector] Vector3       m_VS_OperatePosition      = Vector3.zero;
 
	#region Flows
	/// <summary>
	/// Each combat step is one bit, and Stop is laid on top while a step is busy. SelfLateUpdate
	/// compares the whole value with ==, so once Stop is cleared exactly one step bit must remain
	/// for a branch to match.
	/// </summary>
	[System.Flags]
	public enum BattleFlows
	{
		None        = 0,
		Init        = 1 << 0,
		Stop        = 1 << 1,
		AtkSkill    = 1 << 2,
		DefSkill    = 1 << 3,
		STAY        = 1 << 4,
		JUMP        = 1 << 5,
		ATK         = 1 << 6,
		ATKCHECK    = 1 << 7,
		ATKBACK     = 1 << 8,
		SQUELCHJUMP = 1 << 9,
		SQUELCH     = 1 << 10,
		SQUELCHCHECK= 1 << 11,
		SQUELCHBACK = 1 << 12,
		END         = 1 << 13,
	}

	BattleFlows                 m_ControllBattleFlows      = BattleStage.BattleFlows.Init;

	/// <summary>
	/// True when any bit of the argument is set, so a combined mask asks whether any of its steps
	/// is active.
	/// </summary>
	public  bool BattleFlowsContain(BattleStage.BattleFlows containFlows)
	{
		return ( m_ControllBattleFlows & containFlows ) == BattleStage.BattleFlows.None ? false : true;
	}

	/// <summary>
	/// Clears bits through the property, which requests the next LateUpdate pass. It is ignored
	/// while the state is exactly Init, so the only way out of Init is to assign the property
	/// directly, as the speed-up callbacks do.
	/// </summary>
	public  void FinishBattleFlows(BattleStage.BattleFlows finishFlows)
	{
		if( m_ControllBattleFlows == BattleStage.BattleFlows.Init )
		{return;}
		
		controllBattleFlows = m_ControllBattleFlows & ( ~finishFlows );
	}
	
	/// <summary>
	/// Writes the field directly, so it adds Stop without requesting a pass. SelfLateUpdate then
	/// keeps returning until something clears Stop.
	/// </summary>
	public  void StartBattleFlows()
	{
		m_ControllBattleFlows |= BattleStage.BattleFlows.Stop;    
	}

	/// <summary>
	/// The setter is the wake-up for SelfLateUpdate. Direct |= writes on the field, as the load
	/// callbacks use to queue the next step, do not request a pass and rely on a pending request or
	/// on polling.
	/// </summary>
	public BattleFlows controllBattleFlows
	{
		get{return m_ControllBattleFlows;}
		set
		{
			m_ControllBattleFlows = value;
			m_bSetNeedLateUpdate  = true;
		}
	}

	/// <summary>
	/// Finish (zero) means preparation is done. Loading is bit 24, outside Prepare, and marks an
	/// asynchronous step in progress. Bits 0 to 9 are processed in SelfUpdate's branch order, Mask
	/// first.
	/// </summary>
	[System.Flags]
	public enum BattleStageFlows
	{
		Finish       = 0,
		Loading      = 1 << 24,
		Mask         = 1 << 0,
		Stage        = 1 << 1,
		StageSprite  = 1 << 2,
		VSUIPrepare  = 1 << 3,
		AssaultUIPrepare = 1 << 4,
		EnemyUIPrepare  = 1 << 5,
		AssaultStatusUIPrepare   = 1 << 6,
		EnemyStatusUIPrepare = 1 << 7,
		AssaultMercenaryPrepare = 1 << 8,
		EnemyMercenaryPrepare = 1 << 9,
		Prepare       = Mask | Stage | StageSprite | VSUIPrepare | AssaultUIPrepare | EnemyUIPrepare | AssaultStatusUIPrepare | EnemyStatusUIPrepare | AssaultMercenaryPrepare | EnemyMercenaryPrepare,
	}

	/// <summary>
	/// Starts at exactly Loading, which is the only value prepareBattles accepts.
	/// </summary>
	[HideInInspector] BattleStageFlows          m_ControllBattleStageFlows = BattleStageFlows.Loading;
	public   bool BattleStageFlowsContain(BattleStage.BattleStageFlows containFlows)
	{
		return ( m_ControllBattleStageFlows & containFlows ) == BattleStage.BattleStageFlows.Finish ? false : true;
	}
	
	/// <summary>
	/// Does nothing once the state is Finish, and passing Finish forces zero. Otherwise it clears
	/// Loading along with the given bits and requests an Update. Example: Prepare|Loading finishing
	/// Mask leaves Prepare without Mask, so the next SelfUpdate runs the Stage step.
	/// </summary>
	public void FinishBattleStageFlows(BattleStage.BattleStageFlows finishFlows)
	{
		if( m_ControllBattleStageFlows == BattleStage.BattleStageFlows.Finish )
		{return;}
		
		if( finishFlows == BattleStage.BattleStageFlows.Finish )
		{controllBattleStageFlows = BattleStage.BattleStageFlows.Finish;}
		else{controllBattleStageFlows = m_ControllBattleStageFlows & ( ~(BattleStage.BattleStageFlows.Loading | finishFlows) );}
	}
	
	 /// <summary>
	 /// Sets Loading directly. SelfUpdate then returns every frame until a load callback finishes
	 /// the step.
	 /// </summary>
	 public void StartBattleStageFlows()
	{
			m_ControllBattleStageFlows     |= BattleStage.BattleStageFlows.Loading;    
	}
	
	/// <summary>
	/// The setter requests an Update pass; direct writes on the field do not.
	/// </summary>
	public BattleStageFlows controllBattleStageFlows
	{
		get{return m_ControllBattleStageFlows;}
		set
		{
			m_ControllBattleStageFlows = value;
			m_bSetNeedUpdate = true;
		}
	}
	#endregion 
	
	#region BattleStageMap
	public GameObject battleMapObject
	{
		get{return m_BattleMapObject;}
	}
	
	/// <summary>
	/// Storing a map type adds the Stage bit directly on the field, so it requests no Update pass
	/// by itself.
	/// </summary>
	public SQLMapBattle.MAPTYPE battleMapType
	{
		get{return m_BattleMapType;}
		set
		{
			m_BattleMapType = value;
			m_ControllBattleStageFlows     |= BattleStage.BattleStageFlows.Stage;
		}
	}
	
	/// <summary>
	/// Returns at once without a map object. Only the branch that creates the sprite holder
	/// finishes the Stage step.
	/// </summary>
	private void battleMapObjectSetup()
	{
		if(m_BattleMapObject == null)
		{return;}
		
		// Add Background
		if(m_BattleMapBackground == null)
		{
			// The background arrives asynchronously and is parented in its callback. The Stage
			// step does not wait for it.
			DownLoadManage.LoadUI( this, 
			                      TargetLayer.BACKGROUND, 
			                      DownLoadManage.BattleMain,  
			                      BATTLEBACKGROUND,  
			                      delegate(GameObject background)
			                      {
				m_BattleMapBackground                    = background;

				m_BattleMapBackground.transform.parent   = m_BattleMapObject.transform;
			} ); 
		}
		
		// Add MercenaryRoot
		if(m_MercenaryRoot == null)
		{
			// Clones live under this root, which is on layer MAIN with its own UIPanel at z -20,
			// in front of the map sprite at z -5.
			m_MercenaryRoot                                                  = new GameObject("MercenaryRoot");
			m_MercenaryRoot.layer                                            = LayerMask.NameToLayer("MAIN");

			UIPanel thePanel         = m_MercenaryRoot.AddComponent<UIPanel>();
			thePanel.showInPanelTool = false;

			m_MercenaryRoot.transform.parent                                 = m_BattleMapObject.transform;
			m_MercenaryRoot.transform.localPosition                          = new Vector3(0.0f, 0.0f, -20.0f);
		}


		if(m_BattleMapSprite == null)
		{
			m_BattleMapSprite = new GameObject("BattleMapSprite");
			m_BattleMapSprite.layer                                      = LayerMask.NameToLayer("MAIN");
			m_BattleMapSprite.transform.parent                           = m_BattleMapObject.transform;
			m_BattleMapSprite.transform.localPosition                    = new Vector3(0.0f, 0.0f, -5.0f);
			// Finishing Stage through the property requests the next Update. StageSprite is added
			// again directly; it is already set when the flags came from Prepare.
			FinishBattleStageFlows(BattleStage.BattleStageFlows.Stage)  ;
			
			m_ControllBattleStageFlows |= BattleStage.BattleStageFlows.StageSprite;
		}
	}
	#endregion

	#region BattleStageObject
	/// <summary>
	/// Each position property pairs with a panel: the getter copies the live localPosition into the
	/// stored field, and the setter stores the value and moves the panel if it exists.
	/// </summary>
	public Vector3 assaultStatusUIPosition
	{
		get
		{
			if(m_AssaultStatusUI != null)
			{m_AssaultStatusUIPosition = m_AssaultStatusUI.transform.localPosition;}

			return m_AssaultStatusUIPosition;
		}
		set
		{
			m_AssaultStatusUIPosition = value;
			if(m_AssaultStatusUI != null)
			{
				m_AssaultStatusUI.transform.localPosition = m_AssaultStatusUIPosition;
			}
		}
	}

	public MercenaryStatusUI assaultStatusUI
	{
		get
		{
			return m_AssaultStatusUI;

		}
		set
		{
			// Assigning a panel places it at the stored position immediately.
			m_AssaultStatusUI = value;
			if(m_AssaultStatusUI != null)
			{
				m_AssaultStatusUI.transform.localPosition = m_AssaultStatusUIPosition;
			}
		}
	}

	public Vector3 assaultForceDetialUIPosition
	{
		get
		{
			if(m_AssaultForceDetialUI != null)
			{m_AssaultForceDetialUIPosition = m_AssaultForceDetialUI.transform.localPosition;}
			
			return m_AssaultForceDetialUIPosition;
		}
		set
		{
			m_AssaultForceDetialUIPosition = value;
			if(m_AssaultForceDetialUI != null)
			{
				m_AssaultForceDetialUI.transform.localPosition = m_AssaultForceDetialUIPosition;
			}
		}
	}

	public MercenaryForceDetialUI assaultForceDetialUI
	{
		get
		{
			return m_AssaultForceDetialUI;
			
		}
		set
		{
			m_AssaultForceDetialUI = value;
			if(m_AssaultForceDetialUI != null)
			{
				m_AssaultForceDetialUI.transform.localPosition = m_AssaultForceDetialUIPosition;
			}
		}
	}

	public MercenaryBattleObject theAssaultMercenary
	{
		get
		{
			return m_theAssaultMercenary;
		}
		set
		{
			m_theAssaultMercenary = value;
		}
	}
	

	public Vector3 enemyStatusUIPosition
	{
		get
		{
			if(m_EnemyStatusUI != null)
			{m_EnemyStatusUIPosition = m_EnemyStatusUI.transform.localPosition;}
			
			return m_EnemyStatusUIPosition;
		}
		set
		{
			m_EnemyStatusUIPosition = value;
			if(m_EnemyStatusUI != null)
			{
				m_EnemyStatusUI.transform.localPosition = m_EnemyStatusUIPosition;
			}
		}
	}
	
	public MercenaryStatusUI enemyStatusUI
	{
		get
		{
			return m_EnemyStatusUI;
			
		}
		set
		{
			m_EnemyStatusUI = value;
			if(m_EnemyStatusUI != null)
			{
				m_EnemyStatusUI.transform.localPosition = m_EnemyStatusUIPosition;
			}
		}
	}
	
	public Vector3 enemyForceDetialUIPosition
	{
		get
		{
			if(m_EnemyForceDetialUI != null)
			{m_EnemyForceDetialUIPosition = m_EnemyForceDetialUI.transform.localPosition;}
			
			return m_EnemyForceDetialUIPosition;
		}
		set
		{
			m_EnemyForceDetialUIPosition = value;
			if(m_EnemyForceDetialUI != null)
			{
				m_EnemyForceDetialUI.transform.localPosition = m_EnemyForceDetialUIPosition;
			}
		}
	}
	
	public MercenaryForceDetialUI enemyForceDetialUI
	{
		get
		{
			return m_EnemyForceDetialUI;
			
		}
		set
		{
			m_EnemyForceDetialUI = value;
			if(m_EnemyForceDetialUI != null)
			{
				m_EnemyForceDetialUI.transform.localPosition = m_EnemyForceDetialUIPosition;
			}
		}
	}
	
	public MercenaryBattleObject theEnemyMercenary
	{
		get
		{
			return m_theEnemyMercenary;
		}
		set
		{
			m_theEnemyMercenary = value;
		}
	}
	

	/// <summary>
	/// This getter refreshes through the property setter, which writes the same position back to
	/// the panel.
	/// </summary>
	public Vector3 VS_OperatePosition
	{
		get
		{
			if(m_VS_Operate != null)
			{VS_OperatePosition = m_VS_Operate.transform.localPosition;}
			
			return m_VS_OperatePosition;
		}
		set
		{
			m_VS_OperatePosition = value;
			if(m_VS_Operate != null)
			{
				m_VS_Operate.transform.localPosition = m_VS_OperatePosition;
			}
		}
	}
	
	public BattleMercenaryList VS_Operate
	{
		get
		{
			return m_VS_Operate;
			
		}
		set
		{
			m_VS_Operate = value;
			if(m_VS_Operate != null)
			{
				m_VS_Operate.transform.localPosition = m_VS_OperatePosition;
				
				// Assigning the panel also sets its background sprite to "VS".
				m_VS_Operate.backgroundSpriteName    = "VS";
			}
		}
	}
	#endregion BattleStageObject

	#region Stage Info
	public UISprite battleMask
	{
		get{return m_BattleMask;}
		protected set{m_BattleMask = value;}
	}

	[HideInInspector] bool                                  m_isAssaultFirstAtk                    = true;
	public int                                    currentRound
	{
		get{return m_CurrentRound;}
	}


	public bool                                 isAssaultFirstAtk
	{
		get{return m_isAssaultFirstAtk;}
	}

	public MercenaryUnitBox                     assaultBox
	{
		get{return m_AssaultBox;}
	}

	public MercenaryUnitBox                     enemyBox
	{
		get{return m_EnemyBox;}
	}

	/// <summary>
	/// Accepted only while the stage flows are exactly Loading, the initial state, so later calls
	/// are ignored. Replacing the flags with Prepare clears Loading and requests an Update.
	/// SelfUpdate still waits until Start has run.
	/// </summary>
	public void prepareBattles(int                  rounds, 
	                           bool              assaultFirstAtk,
	                           MercenaryUnitBox  assultBoxObject,
	                           MercenaryUnitBox  enemyBoxObject)
	{
		if( m_ControllBattleStageFlows != BattleStageFlows.Loading )
		{return;}

		m_CurrentRound    = rounds;

		m_isAssaultFirstAtk = assaultFirstAtk;

		m_AssaultBox      = assultBoxObject;
		m_EnemyBox        = enemyBoxObject;

		controllBattleStageFlows = BattleStageFlows.Prepare;
	}

	public MercenaryCombatResult  combatResult
	{
		get{return   m_TheCombatResult;}
		set{m_TheCombatResult = value;}
	}
	#endregion

	#region StageFlows
	
	/// <summary>
	/// Pause and resume are forwarded only when a BattleManager instance exists.
	/// </summary>
	public void stagePauseManagerFlows()
	{
		if(BattleManager.self != null )
		{BattleManager.self.pauseBattleFlows();}
	}
	
	public void stageResumeManagerFlows()
	{
		if(BattleManager.self != null )
		{BattleManager.self.resumeBattleFlows();}
	}
	#endregion


	void Start()
	{
		// Both self-update routines do nothing until this flag is set.
		m_bStarted      = true;
	}
	
	void Update()
	{
		// Update and LateUpdate run their routines only on request. The routines set the request
		// flags again when they must keep polling.
		if(m_bSetNeedUpdate == true)
		{SelfUpdate();}
	}

	void LateUpdate()
	{
		if( m_bSetNeedLateUpdate == true)
		{SelfLateUpdate();}
	}

	GameObject m_SpeedUpBtn = null;
	bool bSpeedUp = false;
	void SelfLateUpdate()
	{
		// Preparation must be Finish first. A state of None means a load callback has not yet
		// queued the next step, so this returns without clearing the request and is polled every
		// frame.
		if( controllBattleStageFlows != BattleStageFlows.Finish ||
		    m_bStarted              == false                ||
		    m_bSetNeedLateUpdate    == false                ||
		    m_ControllBattleFlows   == BattleFlows.None     )
		{return;}

		// While a step is busy the request stays set, so Stop is checked again on every
		// LateUpdate.
		if(BattleFlowsContain(BattleFlows.Stop) == true)
		{
			m_bSetNeedLateUpdate = true;
			return;
		}

		// The request is cleared before the step runs. Calls made through the property inside the
		// step, or a later Wait, request the next pass.
		m_bSetNeedLateUpdate = false;

		// The interlude loading screen from the Mask step is removed on every pass, and on the
		// first pass it is still present.
		Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
		
		float     needWait  = 0.0f;
		if(m_ControllBattleFlows == BattleFlows.Init)
		{
			// The first box and type passed are those of the side that attacks first, so
			// currentAttacker is the assault box when m_isAssaultFirstAtk is true.
			m_TheCombatResult = m_isAssaultFirstAtk ? new MercenaryCombatResult(BATTLE_DEFINE.BattleType.Assault, m_AssaultBox, BATTLE_DEFINE.BattleType.Enemy, m_EnemyBox)
													: new MercenaryCombatResult(BATTLE_DEFINE.BattleType.Enemy, m_EnemyBox, BATTLE_DEFINE.BattleType.Assault, m_AssaultBox);

			// Both callbacks choose the first real step (AtkSkill, DefSkill or STAY), then set
			// Stop and start a 0.1 second Wait.
			DownLoadManage.LoadUI( this, 
			                      TargetLayer.EMERGENCY, 
			                      DownLoadManage.BattleMain,  
			                      "BattleSpeedupBtn",
								   OnSpeedUpBtnLoadFinish,
								   OnSpeedUpBtnLoadFailed
			                      ); 
			// No timed wait runs here. The button callback moves the state on and starts the
			// wait that clears Stop.
			return;
		}
		else if(m_ControllBattleFlows == BattleFlows.AtkSkill)
		{
			StartBattleFlows();

			SoundManage.LoadSE(DownLoadManage.SoundEffect.Fire, gameObject);

			// When assault attacks first the attacker's banner is the assault one. The DefSkill
			// branch swaps the sides.
			if(bSpeedUp == false)
			{
				if(m_isAssaultFirstAtk == true)
				{
					LoadAssaultSkillUI( m_TheCombatResult.currentAttacker.activeMercenaryData, m_TheCombatResult.attackUseSkill);
				}
				else
				{
					LoadEnemySkillUI( m_TheCombatResult.currentAttacker.activeMercenaryData,  m_TheCombatResult.attackUseSkill);
				}
			}


			// Queues the defender's banner if the defender uses a skill, otherwise the STAY step.
			if( m_TheCombatResult.defenderUseSkill != null )
			{ controllBattleFlows |= BattleFlows.DefSkill;}
			else
			{controllBattleFlows |= BattleFlows.STAY;}

			FinishBattleFlows(BattleFlows.AtkSkill);

			// Two seconds leaves the banner on screen before the next step.
			needWait = 2.0f;
		}
		else if(m_ControllBattleFlows == BattleFlows.DefSkill)
		{
			StartBattleFlows();

			SoundManage.LoadSE(DownLoadManage.SoundEffect.Fire, gameObject);

			if(bSpeedUp == false)
			{
				if(m_isAssaultFirstAtk == true)
				{
					LoadEnemySkillUI( m_TheCombatResult.currentDefender.activeMercenaryData, m_TheCombatResult.defenderUseSkill);
				}
				else
				{
					LoadAssaultSkillUI( m_TheCombatResult.currentDefender.activeMercenaryData, m_TheCombatResult.defenderUseSkill);
				}
			}

			controllBattleFlows |= BattleFlows.STAY;

			FinishBattleFlows(BattleFlows.DefSkill);
			needWait = 2.0f;
		}
		else if(m_ControllBattleFlows == BattleFlows.STAY)
		{
			StartBattleFlows();



			// The banner is removed before the attacker's idle animation starts.
			Unity3DTools.DestroyGameObject(mercUseSkillUI);

			if(bSpeedUp == false)
			{
				LoadAnim( m_isAssaultFirstAtk==true?m_CloneAssaultMercList:m_CloneEnemykMercList , m_TheCombatResult.currentAttacker.battleObject.AnimFolder, SQLMercenary.AnimationType.STAY);

			}


			// Melee types (SABER, LANCER, RIDER) jump across the field before striking. Every
			// other type strikes from where it stands.
			switch((int)m_TheCombatResult.currentAttacker.activeMercenaryUnitData.UnitType)
			{
				case (int)SQLUnit.ARMYTYPE.SABER: 
				case (int)SQLUnit.ARMYTYPE.LANCER: 
				case (int)SQLUnit.ARMYTYPE.RIDER: 
					m_ControllBattleFlows  |= BattleFlows.JUMP;
					break;
				default: m_ControllBattleFlows  |= BattleFlows.ATK;break;
			}

			FinishBattleFlows(BattleFlows.STAY);
			needWait = 0.1f;
		}
		else if(m_ControllBattleFlows == BattleFlows.JUMP)
		{
			System.Collections.Generic.List<MercenaryBattleObject> theJUMPList = (m_isAssaultFirstAtk==true?m_CloneAssaultMercList:m_CloneEnemykMercList);
			float theMovePos = (m_isAssaultFirstAtk==true?MoveAssaultPos:MoveEnemyPos);
			StartBattleFlows();

			if(bSpeedUp == false)
			{
				LoadAnim(	theJUMPList, m_TheCombatResult.currentAttacker.battleObject.AnimFolder, SQLMercenary.AnimationType.JUMP);
			}

			// JumpPos clears Stop itself once all five tweens finish, so this branch returns
			// before the timed wait at the bottom.
			StartCoroutine(JumpPos(theJUMPList,theMovePos));
			m_ControllBattleFlows      |= BattleFlows.ATK;
			FinishBattleFlows(BattleFlows.JUMP);
			return;
		}
		else if(m_ControllBattleFlows == BattleFlows.ATK)
		{
			System.Collections.Generic.List<MercenaryBattleObject> theATKList    = (m_isAssaultFirstAtk==true?m_CloneAssaultMercList:m_CloneEnemykMercList);
			System.Collections.Generic.List<MercenaryBattleObject> theDefendList = (m_isAssaultFirstAtk==true?m_CloneEnemykMercList:m_CloneAssaultMercList);
			StartBattleFlows();


			if(bSpeedUp == false)
			{
				LoadAnim(   theATKList,
							m_TheCombatResult.currentAttacker.battleObject.AnimFolder,	SQLMercenary.AnimationType.ATK);

				LoadAtkAnim(  theATKList,
							   m_TheCombatResult.currentAttacker.battleObject.AnimFolder);

				SoundManage.LoadSE(DownLoadManage.SoundEffect.Elec, gameObject);

				// Hurt animation and hit effect on the defender's clones start after a short
				// delay, run by LoadHurt.
				StartCoroutine(LoadHurt(m_TheCombatResult.currentAttacker.activeMercenaryUnitData.UnitType, theDefendList, m_TheCombatResult.currentDefender.battleObject));
			}


			// The damage-label callback queues ATKBACK or ATKCHECK. Finishing ATK leaves only
			// Stop, so when the wait ends before the callback the state is None and the guard at
			// the top polls until the callback adds a bit.
			DownLoadManage.LoadUI( this, 
			                      TargetLayer.FORWARD, 
			                      DownLoadManage.BattleMain, 
			                      "HurtNumber", 
			                      this.onHurtNumberObjectLoadFinish); 
			FinishBattleFlows(BattleFlows.ATK);

			// The defender's status panel drains: the enemy panel when assault attacked first.
			MercenaryStatusUI      Update_StatusUI =  m_isAssaultFirstAtk == true ? m_EnemyStatusUI : m_AssaultStatusUI;

			StartCoroutine(StatusSlider(Update_StatusUI, m_TheCombatResult.currentDefender.activeBox, theDefendList, m_TheCombatResult.currentDefender.battleObject));
			// 1.6 seconds covers StatusSlider's two half-second delays plus part of the drain.
			needWait = 1.6f;
		}
		else if(m_ControllBattleFlows == BattleFlows.ATKBACK)
		{
			System.Collections.Generic.List<MercenaryBattleObject> theATKBackList = (m_isAssaultFirstAtk==true?m_CloneAssaultMercList:m_CloneEnemykMercList);
			// The attacker returns using the other side's move value, which reverses the approach.
			// needWait stays zero, so Stop clears at the end of this pass and ATKCHECK runs while
			// the return jump is still moving.
			float theMovePos = (m_isAssaultFirstAtk==true?MoveEnemyPos:MoveAssaultPos);
			// Reset so ATKCHECK can tell whether the return jump has ended.
			bFinishJump = false;
			StartBattleFlows();
			if(bSpeedUp == false)
			{
				LoadAnim( theATKBackList, m_TheCombatResult.currentAttacker.battleObject.AnimFolder, SQLMercenary.AnimationType.JUMP);
			}

			StartCoroutine(JumpPos(theATKBackList,theMovePos));
			m_ControllBattleFlows |= BattleFlows.ATKCHECK;
			FinishBattleFlows(BattleFlows.ATKBACK);
		}
		else if(m_ControllBattleFlows == BattleFlows.ATKCHECK)
		{
			// A melee attacker facing a surviving defender (the case in which ATKBACK ran) waits
			// here. It returns with the request cleared, and JumpPos's FinishBattleFlows(Stop)
			// requests a new pass when the jump ends.
			switch((int)m_TheCombatResult.currentAttacker.activeMercenaryUnitData.UnitType)
			{
				case (int)SQLUnit.ARMYTYPE.SABER: 
				case (int)SQLUnit.ARMYTYPE.LANCER:
				case (int)SQLUnit.ARMYTYPE.RIDER: 
					if( bFinishJump == false && m_TheCombatResult.currentDefender.activeBox.leaderCount > 0)
					{return;}
					else
					{bFinishJump = true;}
					break;
				default:break;
			}

			if(bSpeedUp == false)
			{
		    LoadAnim( m_isAssaultFirstAtk==true?m_CloneAssaultMercList:m_CloneEnemykMercList , m_TheCombatResult.currentAttacker.battleObject.AnimFolder, SQLMercenary.AnimationType.STAY);
			}

			StartBattleFlows();
			bool bIsSquelch               = m_TheCombatResult.canDefenderSquelch;
			// The exchange ends when the defender cannot counter or has no leaders left. Otherwise
			// the defender counters, jumping first if it is a melee type.
			if(  bIsSquelch == false || m_TheCombatResult.currentDefender.activeBox.leaderCount == 0)
			{
				m_ControllBattleFlows  |= BattleFlows.END;
				needWait               = 0.4f;
			}
			else if( bIsSquelch == true )
			{
				switch((int)m_TheCombatResult.currentDefender.activeMercenaryUnitData.UnitType)
				{
					case (int)SQLUnit.ARMYTYPE.SABER: 
					case (int)SQLUnit.ARMYTYPE.LANCER: 
					case (int)SQLUnit.ARMYTYPE.RIDER: 
						m_ControllBattleFlows |= BattleFlows.SQUELCHJUMP;
						break;
					default: m_ControllBattleFlows |= BattleFlows.SQUELCH;
						break;
				}
			}

			// In the counter branch needWait stays zero, so the next step runs on the following
			// pass.
			FinishBattleFlows(BattleFlows.ATKCHECK);
		}
		else if(m_ControllBattleFlows == BattleFlows.SQUELCHJUMP)
		{
			// The defender's clones charge. When assault attacked first these are the enemy
			// clones, moved with MoveEnemyPos toward positive x. SQUELCH runs on the next pass and
			// waits below until this jump ends.
			System.Collections.Generic.List<MercenaryBattleObject> theSQUELCH = (m_isAssaultFirstAtk==true?m_CloneEnemykMercList:m_CloneAssaultMercList);
			float theMovePos = (m_isAssaultFirstAtk==true?MoveEnemyPos:MoveAssaultPos);
			bFinishJump      = false;
			StartBattleFlows();

			if(bSpeedUp == false)
			{LoadAnim( theSQUELCH , m_TheCombatResult.currentDefender.battleObject.AnimFolder, SQLMercenary.AnimationType.JUMP);}

			StartCoroutine(JumpPos(theSQUELCH,theMovePos));
			m_ControllBattleFlows |= BattleFlows.SQUELCH;
			FinishBattleFlows(BattleFlows.SQUELCHJUMP);
		}
		else if(m_ControllBattleFlows == BattleFlows.SQUELCH)
		{
			switch((int)m_TheCombatResult.currentDefender.activeMercenaryUnitData.UnitType)
			{
				case (int)SQLUnit.ARMYTYPE.SABER: 
				case (int)SQLUnit.ARMYTYPE.LANCER: 
				case (int)SQLUnit.ARMYTYPE.RIDER: 
					// Waits for the SQUELCHJUMP tween when the defender is melee.
					// canDefenderSquelch is always true here, because SQUELCHJUMP is queued only
					// when it is true.
					if( bFinishJump == false && m_TheCombatResult.canDefenderSquelch == true)
					{return;}
					else
					{bFinishJump = true;}
					break;
				default:break;
			}


			// Roles are swapped from the ATK step: the defender strikes and the attacker's clones
			// are hurt.
			System.Collections.Generic.List<MercenaryBattleObject> theSQUELCHList    = (m_isAssaultFirstAtk==true?m_CloneEnemykMercList:m_CloneAssaultMercList);
			System.Collections.Generic.List<MercenaryBattleObject> theATKWithSQUELCHList = (m_isAssaultFirstAtk==true?m_CloneAssaultMercList:m_CloneEnemykMercList);
			StartBattleFlows();


			if(bSpeedUp == false)
			{
				LoadAnim(   theSQUELCHList,
						    m_TheCombatResult.currentDefender.battleObject.AnimFolder,	SQLMercenary.AnimationType.ATK);

				LoadAtkAnim( theSQUELCHList,
						   	 m_TheCombatResult.currentDefender.battleObject.AnimFolder);

				SoundManage.LoadSE(DownLoadManage.SoundEffect.Elec, gameObject);

				StartCoroutine(LoadHurt(m_TheCombatResult.currentDefender.activeMercenaryUnitData.UnitType, theATKWithSQUELCHList, m_TheCombatResult.currentAttacker.battleObject));
			}

			// The previous damage label is destroyed before the counter's label loads.
			Unity3DTools.DestroyGameObject(HurtNumberOBJ);
			DownLoadManage.LoadUI( this, 
			                      TargetLayer.FORWARD, 
			                      DownLoadManage.BattleMain, 
			                      "HurtNumber", 
			                      this.onSquelchHurtNumberObjectLoadFinish); 
			FinishBattleFlows(BattleFlows.SQUELCH);

			needWait = 1.6f;

			// The attacker's status panel drains: the assault panel when assault attacked first.
			MercenaryStatusUI      Update_StatusUI =  m_isAssaultFirstAtk == true ? m_AssaultStatusUI : m_EnemyStatusUI;

			StartCoroutine(StatusSlider(Update_StatusUI, m_TheCombatResult.currentAttacker.activeBox, theATKWithSQUELCHList, m_TheCombatResult.currentAttacker.battleObject));
		}
		else if(m_ControllBattleFlows == BattleFlows.SQUELCHBACK)
		{
			// The defender's clones jump back, reversing the SQUELCHJUMP move. needWait stays
			// zero, so SQUELCHCHECK waits on bFinishJump.
			System.Collections.Generic.List<MercenaryBattleObject> theSQUELCHBACKList = (m_isAssaultFirstAtk==true?m_CloneEnemykMercList:m_CloneAssaultMercList);
			float theMovePos = (m_isAssaultFirstAtk==true?MoveAssaultPos:MoveEnemyPos);
			bFinishJump      = false;
			StartBattleFlows();
			if(bSpeedUp == false)
			{
				LoadAnim( theSQUELCHBACKList, m_TheCombatResult.currentDefender.battleObject.AnimFolder, SQLMercenary.AnimationType.JUMP);
		}

			StartCoroutine(JumpPos(theSQUELCHBACKList,theMovePos));
			m_ControllBattleFlows |= BattleFlows.SQUELCHCHECK;
			FinishBattleFlows(BattleFlows.SQUELCHBACK);
		}
		else if(m_ControllBattleFlows == BattleFlows.SQUELCHCHECK)
		{
			switch((int)m_TheCombatResult.currentDefender.activeMercenaryUnitData.UnitType)
			{
				case (int)SQLUnit.ARMYTYPE.SABER: 
				case (int)SQLUnit.ARMYTYPE.LANCER:
				case (int)SQLUnit.ARMYTYPE.RIDER: 
					// This wait condition matches the case in which
					// onSquelchHurtNumberObjectLoadFinish queued SQUELCHBACK, so only that case
					// waits for the return jump.
					if( bFinishJump == false && m_TheCombatResult.canDefenderSquelch == true 
					   && m_TheCombatResult.currentAttacker.activeBox.leaderCount > 0)
					{return;}
					else
					{bFinishJump = true;}
					break;
				default:break;
			}

			if(bSpeedUp == false)
			{
			     LoadAnim( m_isAssaultFirstAtk==true?m_CloneEnemykMercList:m_CloneAssaultMercList , m_TheCombatResult.currentDefender.battleObject.AnimFolder, SQLMercenary.AnimationType.STAY);
			}

			StartBattleFlows();
			//Check Battle End
			m_ControllBattleFlows |= BattleFlows.END;

			FinishBattleFlows(BattleFlows.SQUELCHCHECK);
			needWait = 0.4f;
		}
		else if(m_ControllBattleFlows == BattleFlows.END)
		{
			// Reactivates the manager and its map, since the results below are pushed into it.
			BattleManager           theBManager  = BattleManager.self;
			Unity3DTools.SetGameObjectActive(theBManager, true);
			Unity3DTools.SetGameObjectActive(theBManager.battleMapObject, true);

			// A box with no leaders left is removed from its side's list and destroyed, and the
			// manager is flagged to recheck that side.
			if(m_AssaultBox.leaderCount == 0)
			{
				theBManager.assaultMercenaries.Remove(m_AssaultBox.mercenaryUnit);
				Unity3DTools.DestroyGameObject(m_AssaultBox);
				theBManager.controllManagerFlows |= BattleManager.ManagerFlows.Assults;
			}
			
			if(m_EnemyBox.leaderCount == 0)
			{
				theBManager.enemyMercenaries.Remove(m_EnemyBox.enemyMercenaryData);
				Unity3DTools.DestroyGameObject(m_EnemyBox);
				theBManager.controllManagerFlows |= BattleManager.ManagerFlows.Enemys;
			}
			

			theBManager.IsManagerUIChange = true;
			// Returns the round's mercenary controls to their idle state.
			theBManager.currentRoundsManager.mercenaryActiveFlags = RoundsManager.MercenaryActive.Stay;
			theBManager.currentRoundsManager.pushActives();
			theBManager.currentRoundsManager.pushCancel();
			theBManager.currentRoundsManager.pushUnselected();
			theBManager.currentRoundsManager.pushDisable();

			// When the enemy started the exchange, the manager's AI attack step is marked
			// finished.
			if(m_isAssaultFirstAtk == false)
			{
				theBManager.finishAIFlows( MercenariesBaseAI.AIFlows.TryToAttackTarget);
			}

			// Tells the manager which half of the round just ended and that its UI needs
			// refreshing.
			theBManager.controllBattleFlows |= (BattleManager.BattleFlows.ManagerUIChange | (m_isAssaultFirstAtk==true?BattleManager.BattleFlows.ManagerFlowsFirst:BattleManager.BattleFlows.ManagerFlowsSecond));
			
			theBManager.battleMapObject.resetMapActiveArea();
			
			theBManager.pustBattleResult(m_CurrentRound, m_isAssaultFirstAtk, m_TheCombatResult, m_TheCombatResult.canDefenderSquelch);

			// The stage removes its map and itself. Returning here skips the wait logic below.
			Unity3DTools.DestroyGameObject(this.battleMapObject);
			Unity3DTools.DestroyGameObject(this);

			return;
		}

		if(bSpeedUp == true)
		{
			// Speed-up drops every timed pause, so Stop is cleared on this same pass.
			needWait = 0;
		}

		if(needWait > 0.0f)
		{StartCoroutine(Wait(needWait));}
		else
		{FinishBattleFlows(BattleFlows.Stop);}
	}

	/// <summary>
	/// Shows the strike's damage and adds it to the defender's total. Example: uSkillDamage 120
	/// shows "120" and raises uTotalDamage by 120 before updateDamage runs.
	/// </summary>
	void onHurtNumberObjectLoadFinish(GameObject receivedActive)
	{
		uint Damage = m_TheCombatResult.uSkillDamage;
		
		// When assault attacks first the label sits at x -250, over the enemy clones on the
		// negative-x side.
		Vector3 Pos = isAssaultFirstAtk==true?new Vector3(-250,0,-30):new Vector3(250,0,-30);

		onHurtNumberLoadFinish(receivedActive, Damage.ToString(), Pos);

		m_TheCombatResult.currentDefender.uTotalDamage += Damage;
		m_TheCombatResult.currentDefender.updateDamage();

		// A melee attacker returns through ATKBACK only while the defender still has leaders.
		// Otherwise the flow goes straight to ATKCHECK.
		switch((int)m_TheCombatResult.currentAttacker.activeMercenaryUnitData.UnitType)
		{
			case (int)SQLUnit.ARMYTYPE.SABER: 
			case (int)SQLUnit.ARMYTYPE.LANCER:
			case (int)SQLUnit.ARMYTYPE.RIDER: 
				if( m_TheCombatResult.currentDefender.activeBox.leaderCount > 0)
				{m_ControllBattleFlows      |= BattleFlows.ATKBACK;}
				else{m_ControllBattleFlows  |= BattleFlows.ATKCHECK;}
				break;
			default: m_ControllBattleFlows  |= BattleFlows.ATKCHECK;break;
		}
	}

	/// <summary>
	/// Mirror of onHurtNumberObjectLoadFinish for the counter: it shows uSkillSquelchDamage over
	/// the attacker's side and adds it to the attacker's total.
	/// </summary>
	void onSquelchHurtNumberObjectLoadFinish(GameObject receivedActive)
	{
		uint Damage = m_TheCombatResult.uSkillSquelchDamage;
		
		Vector3 Pos = isAssaultFirstAtk==true?new Vector3(250,0,-30):new Vector3(-250,0,-30);
		
		onHurtNumberLoadFinish(receivedActive, Damage.ToString(), Pos);
		
		m_TheCombatResult.currentAttacker.uTotalDamage += Damage;
		m_TheCombatResult.currentAttacker.updateDamage();
		
		bool bIsSquelch               = m_TheCombatResult.canDefenderSquelch;
		if( bIsSquelch == true )
		{
			// A melee defender jumps back through SQUELCHBACK only while the attacker still has
			// leaders. Otherwise the flow goes straight to SQUELCHCHECK.
			switch((int)m_TheCombatResult.currentDefender.activeMercenaryUnitData.UnitType)
			{
				case (int)SQLUnit.ARMYTYPE.SABER: 
				case (int)SQLUnit.ARMYTYPE.LANCER: 
				case (int)SQLUnit.ARMYTYPE.RIDER: 
					if( m_TheCombatResult.currentAttacker.activeBox.leaderCount > 0 )
					{m_ControllBattleFlows |= BattleFlows.SQUELCHBACK;}
					else{m_ControllBattleFlows |= BattleFlows.SQUELCHCHECK;}
					break;
				default: m_ControllBattleFlows |= BattleFlows.SQUELCHCHECK;
					break;
			}
		}
		else
		{m_ControllBattleFlows |= BattleFlows.SQUELCHCHECK;}
	}

	/// <summary>
	/// Clearing Stop goes through the property, so it also requests the next LateUpdate pass.
	/// </summary>
	IEnumerator Wait(float fNeedWait)
	{
		yield return new WaitForSeconds(fNeedWait);
		FinishBattleFlows(BattleFlows.Stop);
	}


	/// <summary>
	/// After 0.03 seconds this plays the hurt animation on the defender list and picks a hit effect
	/// from the attacker's type. Types not listed get no effect.
	/// </summary>
	IEnumerator LoadHurt(SQLUnit.ARMYTYPE attackType, System.Collections.Generic.List<MercenaryBattleObject> defenderList, MercenaryBattleObject defender)
	{
		yield return new WaitForSeconds(0.03f);	

		LoadAnim(defenderList, defender.AnimFolder, SQLMercenary.AnimationType.HURT);

		switch(attackType)
		{
			case SQLUnit.ARMYTYPE.SABER: 
			case SQLUnit.ARMYTYPE.LANCER:
			case SQLUnit.ARMYTYPE.RIDER: 
				LoadDefAnim(                 defenderList, "HIT_SLASH"); 
				break;
			case SQLUnit.ARMYTYPE.ARCHER:   LoadDefAnim(                 defenderList, "HIT_SHOT"); break;
			case SQLUnit.ARMYTYPE.CASTER: LoadDefAnim(                 defenderList, "HIT_BURST");break;
		}

		yield break;

	}

	/// <summary>
	/// Shared between JumpPos, the tween callbacks and the check steps. A new jump resets both, so
	/// only one jump can be tracked at a time.
	/// </summary>
	bool bFinishJump = false;
	int finishCount = 0;
	/// <summary>
	/// Starts a jump on every clone and waits, one frame at a time, for five finish callbacks,
	/// matching the five clones per side. With speed-up no tween runs and Stop clears at once. In
	/// every case bFinishJump is set once Stop is cleared.
	/// </summary>
	IEnumerator JumpPos(System.Collections.Generic.List<MercenaryBattleObject> mercBattleObj,float MovePos)
	{
		finishCount = 0;

		if(bSpeedUp == false)
		{
			foreach (MercenaryBattleObject obj in mercBattleObj )
			{
				animaStart( obj , MovePos *10);
			}
			while(finishCount < 5)
			{
				// Yielding a bool only waits until the next frame, so the loop re-reads
				// finishCount each frame.
				yield return finishCount >= 5;
			}
		}
		FinishBattleFlows(BattleFlows.Stop);

		bFinishJump = true;


		yield break;
	}
	
	/// <summary>
	/// Two 0.2 second tweens: up and forward, then down to the landing point. Example: an assault
	/// clone at x 394 with MovePos 266 peaks at x 128, y + 35, and lands at x -138.
	/// </summary>
	public void animaStart(MercenaryBattleObject obj , float MovePos)
	{
		UITweener m_CurreenTweener;
		
		Vector3 Startpos     = obj.transform.localPosition;
		Vector3 JumpPos      = new Vector3( Startpos.x -MovePos , Startpos.y + 35, Startpos.z);
		Vector3 EndnPos      = new Vector3( Startpos.x -MovePos*2, Startpos.y     , Startpos.z);
		m_CurreenTweener     = TweenPosition.Begin( obj.gameObject, 0.2f, JumpPos);
		
		m_CurreenTweener.onFinished = delegate(UITweener theTWeen)
		{
			m_CurreenTweener       = TweenPosition.Begin( obj.gameObject, 0.2f, EndnPos);
			m_CurreenTweener.delay = 0;
			m_CurreenTweener.onFinished = delegate(UITweener tween)
			{
				finishCount ++;
			};
		};
		
	
	}

	/// <summary>
	/// Fades the list through alpha 0.8, 0.6, 0.4, 0.2 and 0.0, destroying each clone when it
	/// reaches zero, then clears Stop.
	/// </summary>
	IEnumerator DieAnim(System.Collections.Generic.List<MercenaryBattleObject> BattleObjectList)
	{
		int Count = 4;
		while(Count >= 0)
		{
			float value = Count / 5.0f;
			foreach (MercenaryBattleObject BattleOBJ in BattleObjectList )
			{
				UISprite Sp = BattleOBJ.animationObject.GetComponent<UISprite>();
				Sp.alpha = value;

				if(Sp.alpha == 0)
				{
					Unity3DTools.DestroyGameObject(BattleOBJ);
				}
			}
			
			yield return new WaitForSeconds(0.002f);

			Count --;
		}
		FinishBattleFlows(BattleFlows.Stop);
	}

	/// <summary>
	/// Replaces any banner with the assault-side banner, fills in the skill name and mercenary, and
	/// plays it once the face art is ready.
	/// </summary>
	public void LoadAssaultSkillUI(SQLMercenary._MERCENARYDATA_ mercData, SQLSkill._SKILLDATA_ skillData)
	{
		Unity3DTools.DestroyGameObject(mercUseSkillUI);
	
		DownLoadManage.LoadUI( this, 
		                      TargetLayer.EMERGENCY, 
		                      DownLoadManage.BattleGUI,  
		                      "AssaultMercUseSkillUI",
		                      delegate(GameObject wnd)
		                      {
									mercUseSkillUI                = wnd;
									MercUseSkillUI theSkillWnd    = wnd.GetComponent<MercUseSkillUI>();
									theSkillWnd.mercSkillName.text= skillData.pName;
									theSkillWnd.mercDate          = mercData;
									StartCoroutine(SkillUIFinish(theSkillWnd));
									});
	}

	public void LoadEnemySkillUI(SQLMercenary._MERCENARYDATA_ mercData, SQLSkill._SKILLDATA_ skillData)
	{
		Unity3DTools.DestroyGameObject(mercUseSkillUI);
		
		DownLoadManage.LoadUI( this, 
		                      TargetLayer.EMERGENCY, 
		                      DownLoadManage.BattleGUI,
		                      "EnemyMercUseSkillUI",
		                      delegate(GameObject wnd)
		                      {
									mercUseSkillUI                = wnd;
									MercUseSkillUI theSkillWnd    = wnd.GetComponent<MercUseSkillUI>();
									theSkillWnd.mercSkillName.text= skillData.pName;
									theSkillWnd.mercDate          = mercData;
									StartCoroutine(SkillUIFinish(theSkillWnd));
		});
	}

	/// <summary>
	/// Waits frame by frame for the face atlas, then starts the banner tween. Setting
	/// m_bSetNeedUpdate sends the next Update to SelfUpdate, which finds preparation at Finish and
	/// requests a LateUpdate pass.
	/// </summary>
	IEnumerator SkillUIFinish(MercUseSkillUI skillUI)
	{
		while(skillUI.mercFace.atlas == null)
		{
			yield return skillUI.mercFace.atlas;
		}
		skillUI.animaStart();
		yield return skillUI.m_bTweenerFinish = true;
		m_bSetNeedUpdate = true;

		yield break;
	}

	/// <summary>
	/// Request flags read by Update and LateUpdate, plus the gate set in Start.
	/// </summary>
	bool    m_bStarted       = false;
	bool    m_bSetNeedUpdate = false;
	bool    m_bSetNeedLateUpdate = false;
	void SelfUpdate()
	{
		// While a load is in progress the request stays set, so this runs every frame until the
		// callback clears Loading.
		if( m_bStarted == false || BattleStageFlowsContain(BattleStageFlows.Loading) == true )
		{
			m_bSetNeedUpdate = true;
			return; 
		}

		m_bSetNeedUpdate = false;
		
		// With preparation done, control passes to the combat steps in SelfLateUpdate.
		if(controllBattleStageFlows == BattleStageFlows.Finish)
		{
			m_bSetNeedLateUpdate = true;
			return;
		}
		
		if(BattleStageFlowsContain(BattleStageFlows.Mask) == true)
		{
			
			// Without a mask sprite the interlude loading screen is loaded, stored in
			// BaseFlow.interLudeObject and removed by SelfLateUpdate. When a mask already exists
			// the step finishes at once.
			StartBattleStageFlows();
			
			if(m_BattleMask == null )
			{
				DownLoadManage.LoadUI( this, 
				                      TargetLayer.INTERLUDE, 
				                      DownLoadManage.Interlude,  
				                      DownLoadManage.Loading,  
				                      delegate(GameObject received)
				                      {
					BaseFlow.interLudeObject = received;
					FinishBattleStageFlows(BattleStageFlows.Mask);
				} ); 
			}
			else 
			{ FinishBattleStageFlows(BattleStageFlows.Mask); }
		}
		else if(BattleStageFlowsContain(BattleStageFlows.Stage) == true)
		{
			StartBattleStageFlows();
			if(m_BattleMapObject == null )
			{
				// The map root is created under the main panel on layer MAIN, then filled by
				// battleMapObjectSetup.
				m_BattleMapObject 					 = new GameObject("BattleStageMap");
				m_BattleMapObject.transform.parent   = ObleFen.GameManager.GLoader.GameMAINPanel.transform;
				m_BattleMapObject.layer              = LayerMask.NameToLayer("MAIN");
				m_BattleMapObject.transform.localPosition  = Vector3.zero;
			}
			battleMapObjectSetup();
		}
		else if(BattleStageFlowsContain(BattleStageFlows.StageSprite) == true)
		{
			if(m_BattleMapObject == null )
			{
				// Without a map object the Stage step is queued again through the property, which
				// also requests the next pass.
				controllBattleStageFlows |= BattleStageFlows.Stage;
				return;
			}
			UISprite theReloadTarget = m_BattleMapSprite.AddComponent<UISprite>();
			StartBattleStageFlows();
			SQLMap.AreaType theBattleMapAreType = BattleManager.self.battleMapAreaType;
			if( theReloadTarget.atlas == null )
			{
				// Area type NONE means no map art, and the step finishes at once. Otherwise the
				// atlas name is "map" plus the area value padded to six digits, so 12 gives
				// "map000012".
				if (theBattleMapAreType == SQLMap.AreaType.NONE) {
					theReloadTarget.atlas = null;
					theReloadTarget.spriteName = string.Empty;
					FinishBattleStageFlows (BattleStage.BattleStageFlows.StageSprite)  ;
				} else {
					DownLoadManage.LoadUnit (theReloadTarget,
											DownLoadManage.ResourceType.UI,
											DownLoadManage.BattleMaps,
											string.Format ("map{0:D6}", (int)theBattleMapAreType),
											BATTLEBATTLENAME,
										   delegate (GameObject receivedAtlas) {
										   UIAtlas theReceivedAtlas = receivedAtlas.GetComponent<UIAtlas> ();
										   theReloadTarget.atlas = theReceivedAtlas;
										   theReloadTarget.spriteName = BATTLEBATTLENAME;
										   // Sizes the sprite to its atlas frame before the step
										   // is finished.
										   theReloadTarget.MakePixelPerfect ();
										   FinishBattleStageFlows (BattleStage.BattleStageFlows.StageSprite);}
						);
				}
			}
			else 
			{FinishBattleStageFlows(BattleStage.BattleStageFlows.StageSprite);}
		}
		else if(BattleStageFlowsContain(BattleStageFlows.VSUIPrepare) == true)
		{
			StartBattleStageFlows();
			if(m_VS_Operate == null)
			{
				DownLoadManage.LoadUI( this, 
				                      TargetLayer.FORWARD, 
				                      DownLoadManage.BattleGUI,  
				                      BattleStage.BATTLEOPERATE, 
				                      delegate(GameObject UI)
				                      {
					// The VS_Operate setter places the panel at the stored position and sets its
					// "VS" background.
					VS_Operate = UI.GetComponent<BattleMercenaryList>();
					VS_Operate.transform.parent = this.transform;
					FinishBattleStageFlows(BattleStageFlows.VSUIPrepare);
				   }); 
			}
			else {FinishBattleStageFlows(BattleStageFlows.VSUIPrepare);}
		}
		else if(BattleStageFlowsContain(BattleStageFlows.AssaultUIPrepare) == true)
		{
			StartBattleStageFlows();
			if(m_AssaultForceDetialUI == null)
			{
				DownLoadManage.LoadUI( this, 
				                      TargetLayer.FORWARD, 
				                      DownLoadManage.BattleGUI,  
				                      "AssaultForceUI", 
				                      delegate(GameObject UI)
				                      {
					assaultForceDetialUI           = UI.GetComponent<MercenaryForceDetialUI>();
					assaultForceDetialUI.transform.parent    = this.transform;
					// Each force panel is told its side and bound to that side's unit box.
					assaultForceDetialUI.battleType = BATTLE_DEFINE.BattleType.Assault;
					assaultForceDetialUI.targetUnitBox = m_AssaultBox;
					FinishBattleStageFlows(BattleStageFlows.AssaultUIPrepare);
				}); 
			}
			else {FinishBattleStageFlows(BattleStageFlows.AssaultUIPrepare);}
		}
		else if(BattleStageFlowsContain(BattleStageFlows.EnemyUIPrepare) == true)
		{
			StartBattleStageFlows();
			if(m_EnemyForceDetialUI == null)
			{
				DownLoadManage.LoadUI( this, 
				                      TargetLayer.FORWARD, 
				                      DownLoadManage.BattleGUI,  
				                      "EnemyForceUI", 
				                      delegate(GameObject UI)
				                      {
					enemyForceDetialUI           = UI.GetComponent<MercenaryForceDetialUI>();
					enemyForceDetialUI.transform.parent    = this.transform;
					enemyForceDetialUI.battleType = BATTLE_DEFINE.BattleType.Enemy;
					enemyForceDetialUI.targetUnitBox = m_EnemyBox;
				FinishBattleStageFlows(BattleStageFlows.EnemyUIPrepare);}
				); 
			}
			else {FinishBattleStageFlows(BattleStageFlows.EnemyUIPrepare);}
		}
		else if(BattleStageFlowsContain(BattleStageFlows.AssaultStatusUIPrepare) == true)
		{
			StartBattleStageFlows();
			if(m_AssaultStatusUI == null)
			{
				DownLoadManage.LoadUI( this, 
				                      TargetLayer.FORWARD, 
				                      DownLoadManage.BattleGUI,  
				                      ASSAULTSTATUSUI, 
				                      delegate(GameObject UI)
				                      {
					assaultStatusUI = UI.GetComponent<MercenaryStatusUI>();
					assaultStatusUI.transform.parent    = this.transform;
					// The status panel starts at the box's current leader count.
					UpdateStatus(assaultStatusUI,m_AssaultBox);
					FinishBattleStageFlows(BattleStageFlows.AssaultStatusUIPrepare);
				   }); 
			}
			else {FinishBattleStageFlows(BattleStageFlows.AssaultStatusUIPrepare);}
		}
		else if(BattleStageFlowsContain(BattleStageFlows.EnemyStatusUIPrepare) == true)
		{
			StartBattleStageFlows();
			if(m_EnemyStatusUI == null)
			{
				DownLoadManage.LoadUI( this, 
				                      TargetLayer.FORWARD, 
				                      DownLoadManage.BattleGUI,  
				                      ENEMYSTATUSUI, 
				                      delegate(GameObject UI)
				                      {
					enemyStatusUI = UI.GetComponent<MercenaryStatusUI>();
					enemyStatusUI.transform.parent    = this.transform;
					UpdateStatus(enemyStatusUI,m_EnemyBox);
					FinishBattleStageFlows(BattleStageFlows.EnemyStatusUIPrepare);
				   }); 
			}
			else {FinishBattleStageFlows(BattleStageFlows.EnemyStatusUIPrepare);}
		}
		else if(BattleStageFlowsContain(BattleStageFlows.AssaultMercenaryPrepare) == true)
		{
			StartBattleStageFlows();
			// Runs when the list holds fewer than five clones. The animation child's x scale is
			// made positive, and the root scale then sets the facing: 1 for assault and -1 for
			// enemy, which mirrors the enemy clones.
			if (m_CloneAssaultMercList.Count < 5)
			{
				for (int n=0;n<5;n++)
				{
					MercenaryBattleObject BattleObj =  SetBattleObject(m_AssaultBox.mercenaryBattleObject);
					BattleObj.transform.localPosition  = AssaultMercPos[n];
					Vector3 OldScale = BattleObj.animationObject.transform.localScale;
					if(OldScale.x < 0)
					{
						BattleObj.animationObject.transform.localScale = new Vector3(-OldScale.x, OldScale.y, OldScale.z);
					}
					BattleObj.transform.localScale = new Vector3(1, 1, 1);
					
					m_CloneAssaultMercList.Add(BattleObj);
				}
			}
			FinishBattleStageFlows(BattleStageFlows.AssaultMercenaryPrepare);
		}
		else if(BattleStageFlowsContain(BattleStageFlows.EnemyMercenaryPrepare) == true)
		{
			StartBattleStageFlows();
			if (m_CloneEnemykMercList.Count < 5)
			{
				for (int n=0;n<5;n++)
				{
					MercenaryBattleObject BattleObj =  SetBattleObject(m_EnemyBox.mercenaryBattleObject);
					BattleObj.transform.localPosition  = EnemyMercPos[n];
					Vector3 OldScale = BattleObj.animationObject.transform.localScale;
					if(OldScale.x < 0)
					{
						BattleObj.animationObject.transform.localScale = new Vector3(-OldScale.x, OldScale.y, OldScale.z);
					}
					BattleObj.transform.localScale = new Vector3(-1, 1, 1);
					m_CloneEnemykMercList.Add(BattleObj);
				}
			}
			FinishBattleStageFlows(BattleStageFlows.EnemyMercenaryPrepare);
		}
	}

	/// <summary>
	/// Parents the damage label to the stage at the given position and writes the number into its
	/// first child label.
	/// </summary>
	void onHurtNumberLoadFinish(GameObject receivedActive, string pTheNumber, Vector3 pos)
	{
		HurtNumberOBJ = receivedActive;
		HurtNumberOBJ.transform.parent     = gameObject.transform;
		
		HurtNumberOBJ.transform.localPosition   =  pos;

		UILabel theNumLabel = HurtNumberOBJ.GetComponentInChildren<UILabel>();
		theNumLabel.text    = pTheNumber; 
	}

	/// <summary>
	/// Copies the box's battle object under MercenaryRoot, with light and freezing both turned off.
	/// </summary>
	public MercenaryBattleObject SetBattleObject(MercenaryBattleObject BattleObject)
	{
		MercenaryBattleObject theReceived = (MercenaryBattleObject)MercenaryBattleObject.Instantiate(BattleObject);
		
		theReceived.transform.parent   = m_MercenaryRoot.transform;

		theReceived.setLight(false);
		theReceived.setfreezing(false);
		
		return theReceived;
	}

	public void UpdateStatus(MercenaryStatusUI StatusUI , MercenaryUnitBox UnitBox)
	{
		// A non-positive maximum gives an empty bar. Example: 30 of 120 leaders gives 0.25 and the
		// label "30".
		StatusUI.mercenaryHPSlider.sliderValue 	=	UnitBox.leaderMaxCount <= 0? 0.0f:(float)UnitBox.leaderCount / ((float)UnitBox.leaderMaxCount * 1.0f);
		StatusUI.mercenaryHPLabel.text 			= 	UnitBox.leaderCount.ToString();
		StatusUI.mercenaryForceSprite.spriteName = 	UnitBox.mercenaryForce.UnitType.ToString();
	}

	/// <summary>
	/// Waits half a second, removes the damage label, waits again, then drains the bar in 0.05
	/// steps from its current value toward the box's new ratio.
	/// </summary>
	IEnumerator StatusSlider(MercenaryStatusUI StatusUI,MercenaryUnitBox Box, System.Collections.Generic.List<MercenaryBattleObject> BattleObjectList, MercenaryBattleObject mainObject)
	{
		yield return new WaitForSeconds(0.5f);
		
		Unity3DTools.DestroyGameObject(HurtNumberOBJ);
		
		yield return new WaitForSeconds(0.5f);	

		float bValue = StatusUI.mercenaryHPSlider.sliderValue;
		float aValue = (float)Box.leaderCount / (float)Box.leaderMaxCount;

		
		if (bValue > aValue)
		{
			// Example: from 1.0 to 0.62 gives (int)7.6 = 7 steps, ending at 0.65, and with 100
			// leaders the label shows 65. Any drop yields at least one step.
			int isDie    = (int)(bValue*20 - aValue *20);
			if (isDie < 1)
			{isDie = 1;}

			
			for (int i=0; i<isDie; i++)
			{
				if (bValue>0.05f)
				{bValue -= 0.05f;}
				else {bValue = 0.0f;}
				
				yield return new WaitForSeconds(0.001f);
				
				StatusUI.mercenaryHPSlider.sliderValue = bValue;
				StatusUI.mercenaryHPLabel.text = ((int)((float)Box.leaderMaxCount * bValue)).ToString();
			}
		}
		// A box with no leaders fades out. Otherwise the clones return to idle and the label is
		// set to the exact leader count.
		if(Box.leaderCount <= 0)
		{StartCoroutine(DieAnim(BattleObjectList));}
		else
		{
			LoadAnim( BattleObjectList, mainObject.AnimFolder, SQLMercenary.AnimationType.STAY);
			StatusUI.mercenaryForceSprite.spriteName = Box.mercenaryForce.UnitType.ToString();
			StatusUI.mercenaryHPLabel.text = Box.leaderCount.ToString();
		}
	}

		/// <summary>
		/// Loads the atlas named after the animation type from the unit's folder and applies it to
		/// every clone in the list.
		/// </summary>
		public void LoadAnim(System.Collections.Generic.List<MercenaryBattleObject> MercList, string Path , SQLMercenary.AnimationType type)
	{
		DownLoadManage.LoadUnit( this, 
		                      DownLoadManage.ResourceType.UI, 
		                      DownLoadManage.BattleAnimas, 
		                      Path, 
		                      System.Enum.GetName(typeof(SQLMercenary.AnimationType), type), 
		         delegate(GameObject receivedAtlasObject)
			{
			UIAtlas theReceivedAtlas  = receivedAtlasObject.GetComponent<UIAtlas>();
			foreach (MercenaryBattleObject BattleOBJ in MercList )
			{
				UISprite Sp = BattleOBJ.animationObject.GetComponent<UISprite>();
				
				// The old sprite and atlas are cleared before the new atlas is set.
				Sp.spriteName = string.Empty;
				Sp.atlas = null;
				
				BattleOBJ.setSpriteAtlas(theReceivedAtlas);
				
				BattleOBJ.currentMercenaryActive = type;
				
				// ATK plays once at 7 frames per second, JUMP plays once at the current speed, and
				// STAY loops back and forth at 5. Other types, such as HURT, keep the previous
				// mode.
				if(type == SQLMercenary.AnimationType.ATK)
				{
					BattleOBJ.animationType = UIControllSpriteAnimation.AnimationType.Once;
					BattleOBJ.animationFramesPerSecond = 7;
				}
				else if(type == SQLMercenary.AnimationType.JUMP)
				{
					BattleOBJ.animationType = UIControllSpriteAnimation.AnimationType.Once;
				}
				else if(type == SQLMercenary.AnimationType.STAY)
				{
					BattleOBJ.animationType = UIControllSpriteAnimation.AnimationType.Pinpon;
					BattleOBJ.animationFramesPerSecond = 5;
				}
			}
		} ); 
	}
	
	/// <summary>
	/// Puts the unit's ATK_EFFECT atlas on each clone's effect sprite.
	/// </summary>
	public void LoadAtkAnim(System.Collections.Generic.List<MercenaryBattleObject> MercList, string Path)
	{
		DownLoadManage.LoadUnit( this, 
		                      DownLoadManage.ResourceType.UI, 
		                      DownLoadManage.BattleAnimas, 
		                      Path, 
		                      "ATK_EFFECT", 
		                      delegate(GameObject receivedAtlasObject)
		                      {
			UIAtlas theReceivedAtlas  = receivedAtlasObject.GetComponent<UIAtlas>();
			foreach (MercenaryBattleObject BattleOBJ in MercList )
			{
				UISprite Sp = BattleOBJ.atkAnimationObject.GetComponent<UISprite>();
				
				Sp.spriteName = string.Empty;
				Sp.atlas = null;

				BattleOBJ.setAtkSpriteAtlas(theReceivedAtlas);
			}
		} ); 
	}

	/// <summary>
	/// Loads the hit effect whose folder is named by Path and uses the same effect sprite as
	/// LoadAtkAnim, replacing whatever effect was shown there.
	/// </summary>
	public void LoadDefAnim(System.Collections.Generic.List<MercenaryBattleObject> MercList, string Path)
	{
		DownLoadManage.LoadUnit( this, 
		                      DownLoadManage.ResourceType.UI, 
		                      DownLoadManage.BattleEffects, 
		                      Path, 
		                      "MAIN", 
		                      delegate(GameObject receivedAtlasObject)
		{
			UIAtlas theReceivedAtlas  = receivedAtlasObject.GetComponent<UIAtlas>();
			foreach (MercenaryBattleObject BattleOBJ in MercList )
			{
				UISprite Sp = BattleOBJ.atkAnimationObject.GetComponent<UISprite>();
				
				Sp.spriteName = string.Empty;
				Sp.atlas = null;

				BattleOBJ.setAtkSpriteAtlas(theReceivedAtlas);
			}
		} ); 
	}

	/// <summary>
	/// The status panels and the speed-up button are destroyed along with the stage.
	/// </summary>
	void OnDestroy()
	{
		Unity3DTools.DestroyGameObject(m_AssaultStatusUI);
		Unity3DTools.DestroyGameObject(m_EnemyStatusUI);
		Unity3DTools.DestroyGameObject(m_SpeedUpBtn);
	}

	void OnSpeedUpBtnLoadFinish(GameObject receivedActive)
	{
		// The first step is assigned through the property, replacing Init, so the
		// FinishBattleFlows(Init) call below is not blocked by its Init guard. Stop then holds for
		// 0.1 seconds.
		if(m_TheCombatResult.attackUseSkill != null )
		{controllBattleFlows = BattleFlows.AtkSkill;}
		else if(m_TheCombatResult.defenderUseSkill != null )
		{controllBattleFlows = BattleFlows.DefSkill;}
		else
		{controllBattleFlows = BattleFlows.STAY;}

		UIEventListener.Get(receivedActive).onClick = OnSpeedUpBtnClick;

		m_SpeedUpBtn = receivedActive;
		StartBattleFlows();
		FinishBattleFlows(BattleFlows.Init);
		StartCoroutine(Wait(0.1f));
	}

	/// <summary>
	/// When the button fails to load, the same first-step choice is made without a button, so
	/// speed-up stays off.
	/// </summary>
	void OnSpeedUpBtnLoadFailed()
	{
		if(m_TheCombatResult.attackUseSkill != null )
		{controllBattleFlows = BattleFlows.AtkSkill;}
		else if(m_TheCombatResult.defenderUseSkill != null )
		{controllBattleFlows = BattleFlows.DefSkill;}
		else
		{controllBattleFlows = BattleFlows.STAY;}
		
		StartBattleFlows();
		FinishBattleFlows(BattleFlows.Init);
		StartCoroutine(Wait(0.1f));
	}

	void OnSpeedUpBtnClick(GameObject receivedActive)
	{
		// The only place that turns speed-up on. From here on banners, animations and timed pauses
		// are skipped, and the button is hidden.
		bSpeedUp = true;

		Unity3DTools.SetGameObjectActive(receivedActive, false);
	}
}
