/*
 * Runs a scripted battle presentation in two staged phases, each driven by a flag enum that works
 * as a queue of steps. In the preparation phase, Update calls selfUpdate, which handles the lowest
 * pending BattleAutoShowFlows step on each pass and loads UI prefabs asynchronously. The Loading
 * bit blocks further passes until a load callback calls FinishBattleAutoShowFlows, whose property
 * setter schedules the next pass. Once the mask reaches Finish, LateUpdate hands over to
 * SelfLateUpdate, which steps through AutoShowFlows: an opening animation, the assault and enemy
 * unit displays, an optional one-attack-per-side exchange, and an end animation that calls
 * finishCallBack and destroys the objects. The Stop bit, the Wait coroutine and the
 * m_bSetNeedLateUpdate flag, which callbacks and coroutines raise, set the pace between show
 * steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;
using ObleFen.Common.BATTLE_DEFINE;
using System;

/// <summary>
/// The preparation steps read battleManager, both unit lists and the status counts without null
/// checks, so these must be assigned before a nonzero BattleAutoShowFlows mask is written through
/// controllBattleAutoShowFlows.
/// </summary>
public class BattleAutoShow : MonoBehaviour
{
    /// <summary>
    /// Show-phase state. It starts at Init (0), which SelfLateUpdate treats as the signal to begin
    /// by setting Start. Most branches compare it with ==, so a step bit only runs once Stop has
    /// been cleared from beside it.
    /// </summary>
    private AutoShowFlows m_ControllAutoShowFlows = new AutoShowFlows();
    /// <summary>
    /// Preparation state. It starts at Finish (0), so selfUpdate does nothing until a mask is
    /// assigned through the controllBattleAutoShowFlows property, which also raises
    /// m_bSetNeedUpdate.
    /// </summary>
    private BattleAutoShowFlows m_ControllBattleAutoShowFlows = new BattleAutoShowFlows();
    public enum Assailant
    {
        None,
        Assault,
        Enemy,
    }
    /// <summary>
    /// Side whose turn it is in the STAY, JUMP, ATK and CHANGE steps; CHANGE swaps Assault and
    /// Enemy once. If the value is None, STAY queues neither JUMP nor ATK, so the state drops to
    /// Stop and then to 0, and the next pass restarts from the Init branch.
    /// </summary>
    public Assailant assailant = new Assailant();
    /// <summary>
    /// Picks the end sound and animation names: Assault gives the win sound effect, and every other
    /// value, None included, gives the lose one. The enum name becomes the prefix, for example
    /// "Enemy_Win" and "Enemy_Background".
    /// </summary>
    public Assailant theWiner = new Assailant();
    /// <summary>
    /// Show steps for SelfLateUpdate. Stop marks a delay: when it is set next to a step bit, the
    /// next pass only clears it and starts Wait. The pass after that sees the step bit on its own,
    /// which the exact == comparisons need.
    /// </summary>
    [FlagsAttribute]
    public enum AutoShowFlows
    {
        Init = 0,
        Start = 1 << 0,
        Stop = 1 << 1,

        Assault = 1 << 2,
        Enemy = 1 << 3,

        STAY = 1 << 4,
        JUMP = 1 << 5,
        ATK = 1 << 6,
        CHANGE = 1 << 7,
        END = 1 << 8,
    }

    /// <summary>
    /// Preparation steps. selfUpdate checks them in declared bit order, Mask first and
    /// EnemyMercObject last, and handles only the first one that is set on each pass. Loading (bit
    /// 24) is not a step; it marks that an asynchronous step is in progress.
    /// </summary>
    [FlagsAttribute]
    public enum BattleAutoShowFlows
    {
        Finish = 0,
        Mask = 1 << 0,
        Stage = 1 << 1,
        StageSprite = 1 << 2,
        VSUIPrepare = 1 << 3,
        ManagerUI = 1 << 4,
        AssaultManagerUI = 1 << 5,
        EnemyManagerUI = 1 << 6,
        AssaultStatusUI = 1 << 7,
        EnemyStatusUI = 1 << 8,
        AssaultMercObject = 1 << 9,
        EnemyMercObject = 1 << 10,
        Loading = 1 << 24,
        /// <summary>
        /// All eleven step bits. Assigning Prepare through the property queues the whole sequence:
        /// eleven step passes, then one more pass that sees Finish and starts the show phase.
        /// </summary>
        Prepare = Mask | Stage | StageSprite | VSUIPrepare | ManagerUI |
                  AssaultManagerUI | EnemyManagerUI | AssaultStatusUI | EnemyStatusUI |
                  AssaultMercObject | EnemyMercObject,
    }
    // 判定是否具有特定的Task標記
    public bool AutoShowFlowsContain(AutoShowFlows containFlows)
    {
        // True if any of the passed bits is set. Passing Init (0) always gives false.
        return ((m_ControllAutoShowFlows & containFlows) != 0);
    }
    // 標記結束Task
    public void FinishAutoShowFlows(AutoShowFlows finishFlows)
    {
        // Clearing bits is skipped when the state is already empty. Otherwise the bits are removed
        // through the property.
        if (m_ControllAutoShowFlows == AutoShowFlows.Init)
        {
            return;
        }
        controllAutoShowFlows &= ~finishFlows;
    }
    // 標記開始特定Task & 自動取消Task的Init標記
    public void StartAutoShowFlows()
    {
        // Because the equality branches run only after Stop is gone, setting Stop before queuing
        // the next step puts a Wait delay of WaitTime between two show steps.
        m_ControllAutoShowFlows |= AutoShowFlows.Stop;
    }
    public AutoShowFlows controllAutoShowFlows
    {
        get { return m_ControllAutoShowFlows; }
        set { m_ControllAutoShowFlows = value; }
    }

    // 判定是否具有特定的UITask標記
    public bool BattleAutoShowFlowsContain(BattleAutoShowFlows containFlows)
    {
        // Several flags may be passed at once; the result is true if any of them is still pending.
        return ((m_ControllBattleAutoShowFlows & containFlows) != 0);
    }
    // 標記結束UITask
    public void FinishBattleAutoShowFlows(BattleAutoShowFlows finishFlows)
    {
        // A preparation that has already finished is left alone, so late callbacks do not reopen
        // it.
        if (m_ControllBattleAutoShowFlows == BattleAutoShowFlows.Finish)
        {
            return;
        }
        // Passing Finish cancels every pending step at once.
        if (finishFlows == BattleAutoShowFlows.Finish)
        {
            controllBattleAutoShowFlows = BattleAutoShowFlows.Finish;
        }
        else
        {
            // Clearing Loading together with the step bit ends the step. Because this goes through
            // the property setter, it also schedules the next selfUpdate pass. Example:
            // Loading|Mask|Stage becomes Stage.
            controllBattleAutoShowFlows &= ~(BattleAutoShowFlows.Loading | finishFlows);
        }
    }
    // 標記開始特定UITask & 自動取消UITask的Finish標記
    public void StartBattleAutoShowFlows()
    {
        // While Loading is set, selfUpdate and SelfLateUpdate return early and retry, selfUpdate
        // on every frame; only FinishBattleAutoShowFlows clears the bit.
        m_ControllBattleAutoShowFlows |= BattleAutoShowFlows.Loading;
    }
    public BattleAutoShowFlows controllBattleAutoShowFlows
    {
        get { return m_ControllBattleAutoShowFlows; }
        set
        {
            m_ControllBattleAutoShowFlows = value;
            // Raising the flag makes Update run selfUpdate on the next frame. Writes straight to
            // m_ControllBattleAutoShowFlows skip this.
            m_bSetNeedUpdate = true;
        }
    }

    [HideInInspector]
    public GLoader.voidListener finishCallBack = null;
    /// <summary>
    /// Its battleMapObject is activated in the Mask step, and the manager itself is activated again
    /// when the show ends.
    /// </summary>
    public BattleManager battleManager = null;
    /// <summary>
    /// Set in Start. Both update paths wait for it, so flags assigned before Start are deferred
    /// rather than lost.
    /// </summary>
    private bool m_bStarted = false;
    /// <summary>
    /// One-shot trigger for selfUpdate. It is cleared at the start of each real pass and set again
    /// by the property setter or by a retry.
    /// </summary>
    private bool m_bSetNeedUpdate = false;
    /// <summary>
    /// One-shot trigger for SelfLateUpdate, set by load callbacks, coroutines and the unit display
    /// form's finishCall. Each pass clears it first, so a step that does not set it waits for some
    /// callback to do so.
    /// </summary>
    private bool m_bSetNeedLateUpdate = false;
    /// <summary>
    /// Stays false until the first CHANGE pass swaps the attacker. The second CHANGE pass sees true
    /// and queues END, so each side attacks once.
    /// </summary>
    private bool m_isChange = false;
    /// <summary>
    /// Count and MaxCount set the starting fill of a status bar through UpdateStatus; DeCount is
    /// the value a side drops to after being hit. Example: 90 of 120 fills the bar to 0.75.
    /// </summary>
    public int assaultCount = 0;
    public int enemyCount = 0;
    public int assaultMaxCount = 0;
    public int enemyMaxCount = 0;
    public int assaultDeCount = 0;
    public int enemyDeCount = 0;
    public SQLMap.AreaType battleMapAreaType = new SQLMap.AreaType();
    /// <summary>
    /// Set by the assaultMercUnitList setter to element 0. Its ForceData decides between JUMP and
    /// ATK and gives the animation folder used for the assault side.
    /// </summary>
    public MercenaryUnit firstMercUnit = null;
    public EnemyMercenaryUnit firstEnemyMercUnit = null;
    private List<MercenaryUnit> m_AssaultMercUnitList = null;       //進攻方士兵LIST
    private List<EnemyMercenaryUnit> m_EnemyMercUnitList = null;    //防守方士兵LIST

    private GameObject m_BattleMapBackground = null;    //戰鬥地圖背景
    private GameObject m_BattleMapSprite = null;        //戰鬥地圖圖片專用Object
    private GameObject m_MercenaryRoot = null;          //傭兵父層Object
    private GameObject m_BattleMapObject = null;        //戰鬥地圖Object

    [HideInInspector]
    private BattleMercenaryList m_VSObject = null;              //VS顯示專用Object
    private MercenaryStatusUI m_AssaultMercStatus = null;       //VS顯示專用Object的攻方士兵狀態
    private MercenaryStatusUI m_EnemyMercStatus = null;         //VS顯示專用Object的守方士兵狀態
    private MercenariesManagerUI m_AssaultMercManagerUI = null; //VS顯示專用Object的攻方士兵LIST
    private MercenariesManagerUI m_EnemyMercManagerUI = null;   //VS顯示專用Object的守方士兵LIST
    #region 傭兵戰鬥Object修改變數
    /// <summary>
    /// One slot per assault clone in loadAssaultMercBattleObject, indexed 0 to 4. That loop always
    /// builds five clones, so this array needs at least five entries. The enemy array mirrors it on
    /// the x axis.
    /// </summary>
    public Vector3[] assaultMercPos = new Vector3[] {
        new Vector3(394, -56, 0),
        new Vector3(266, 10, 0),
        new Vector3(138, -54, 0),
        new Vector3(330, -150, 0),
        new Vector3(202, -150, 0)   };

    /// <summary>
    /// x offset applied on each JumpPos step. Over 18 steps this moves the assault clones 478.8
    /// units toward negative x; for example, slot 0 goes from x 394 to x -84.8.
    /// </summary>
    private float moveAssaultPos = 26.6f;

    public Vector3[] enemyMercPos = new Vector3[]{
        new Vector3(-394, -54, 0),
        new Vector3(-266, 10, 0),
        new Vector3(-138, -54, 0),
        new Vector3(-330, -150, 0),
        new Vector3(-202, -150, 0)   };

    /// <summary>
    /// Negative, so subtracting it in JumpPos moves the enemy clones 478.8 units toward positive x.
    /// </summary>
    private float moveEnemyPos = -26.6f;

    private List<MercenaryBattleObject> m_AssaultMercBattleObjectList = null;   //戰鬥Object的攻方MercenaryBattleObject LIST
    private List<MercenaryBattleObject> m_EnemyMercBattleObjectList = null;    //戰鬥Object的守方MercenaryBattleObject LIST
    #endregion



    #region variable:Assault Status Position
    /// <summary>
    /// Serialized start positions for the VS object, managers and status bars. The properties below
    /// apply them to newly assigned UI and read them back from the live transforms.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private Vector3 m_VSObjectPosition = Vector3.zero;

    [SerializeField]
    [HideInInspector]
    private Vector3 m_AssaultManagerStartPosition = Vector3.zero;

    [SerializeField]
    [HideInInspector]
    private Vector3 m_EnemyManagerStartPosition = Vector3.zero;

    [SerializeField]
    [HideInInspector]
    private Vector3 m_AssaultStatusUIStartPosition = Vector3.zero;

    [SerializeField]
    [HideInInspector]
    private Vector3 m_EnemyStatusUIStartPosition = Vector3.zero;
    #endregion

    /// <summary>
    /// Delay used by the Wait coroutine after a Stop pass: 0.1 for most steps, 0.01 after JUMP, and
    /// 1 before END.
    /// </summary>
    private float WaitTime = 0;

    /// <summary>
    /// The setter moves a newly assigned object to m_VSObjectPosition and sets its background
    /// sprite name to "VS"; a null value is only stored.
    /// </summary>
    public BattleMercenaryList vsObject
    {
        set
        {
            m_VSObject = value;
            if (null != m_VSObject)
            {
                m_VSObject.transform.localPosition = m_VSObjectPosition;
                m_VSObject.backgroundSpriteName = "VS";
            }
        }
        get
        {
            return m_VSObject;
        }
    }

    /// <summary>
    /// Assigning a status UI moves it to the stored start position, overriding wherever the prefab
    /// placed it.
    /// </summary>
    public MercenaryStatusUI assaultMercStatus
    {
        set
        {
            m_AssaultMercStatus = value;
            if (null != m_AssaultMercStatus)
            {
                m_AssaultMercStatus.transform.localPosition = m_AssaultStatusUIStartPosition;
            }
        }
        get
        {
            return m_AssaultMercStatus;
        }
    }

    public MercenaryStatusUI enemyMercStatus
    {
        set
        {
            m_EnemyMercStatus = value;
            if (null != m_EnemyMercStatus)
            {
                m_EnemyMercStatus.transform.localPosition = m_EnemyStatusUIStartPosition;
            }
        }
        get
        {
            return m_EnemyMercStatus;
        }
    }

    public MercenariesManagerUI assaultMercManagerUI
    {
        set
        {
            m_AssaultMercManagerUI = value;
            if (null != m_AssaultMercManagerUI)
            {
                m_AssaultMercManagerUI.transform.localPosition = m_AssaultManagerStartPosition;
            }
        }
        get
        {
            return m_AssaultMercManagerUI;
        }
    }

    public MercenariesManagerUI enemyMercManagerUI
    {
        set
        {
            m_EnemyMercManagerUI = value;
            if (null != m_EnemyMercManagerUI)
            {
                m_EnemyMercManagerUI.transform.localPosition = m_EnemyManagerStartPosition;
            }
        }
        get
        {
            return m_EnemyMercManagerUI;
        }
    }

    public List<MercenaryBattleObject> assaultMercBattleObjectList
    {
        set { m_AssaultMercBattleObjectList = value; }
        get { return m_AssaultMercBattleObjectList; }
    }
    public List<MercenaryBattleObject> enemyMercBattleObjectList
    {
        set { m_EnemyMercBattleObjectList = value; }
        get { return m_EnemyMercBattleObjectList; }
    }

    /// <summary>
    /// The list is read without a null check, so assigning null throws. An empty list keeps the
    /// previous firstMercUnit.
    /// </summary>
    public List<MercenaryUnit> assaultMercUnitList
    {
        set
        {
            m_AssaultMercUnitList = value;
            if (m_AssaultMercUnitList.Count > 0)
            {
                firstMercUnit = m_AssaultMercUnitList[0];
            }
        }
        get
        {
            return m_AssaultMercUnitList;
        }
    }

    /// <summary>
    /// Same rule for the enemy side: element 0 becomes firstEnemyMercUnit, null throws, and an
    /// empty list keeps the old value.
    /// </summary>
    public List<EnemyMercenaryUnit> enemyMercUnitList
    {
        set
        {
            m_EnemyMercUnitList = value;
            if (m_EnemyMercUnitList.Count > 0)
            {
                firstEnemyMercUnit = m_EnemyMercUnitList[0];
            }
        }
        get
        {
            return m_EnemyMercUnitList;
        }
    }

    /// <summary>
    /// The object destroyed, together with this component, when the end animation finishes.
    /// </summary>
    public GameObject battleMapObject { get { return m_BattleMapObject; } }

    /// <summary>
    /// The setter moves a live VS object at once; otherwise the value is applied when vsObject is
    /// next assigned.
    /// </summary>
    public Vector3 vsObjectPosition
    {
        get { return m_VSObjectPosition; }
        set
        {
            m_VSObjectPosition = value;
            if (null != m_VSObject)
            {
                m_VSObject.transform.localPosition = m_VSObjectPosition;
            }
        }
    }

    /// <summary>
    /// The getter first copies the live manager's position back into the stored field, so reading
    /// it captures any move made in the scene. The setter pushes the value back onto the manager.
    /// </summary>
    public Vector3 assaultManagerStartPosition
    {
        get
        {
            if (null != m_AssaultMercManagerUI)
            {
                m_AssaultManagerStartPosition = m_AssaultMercManagerUI.transform.localPosition;
            }
            return m_AssaultManagerStartPosition;
        }
        set
        {
            m_AssaultManagerStartPosition = value;
            if (null != m_AssaultMercManagerUI)
            {
                m_AssaultMercManagerUI.transform.localPosition = m_AssaultManagerStartPosition;
            }
        }
    }

    public Vector3 enemyManagerStartPosition
    {
        get
        {
            if (null != m_EnemyMercManagerUI)
            {
                m_EnemyManagerStartPosition = m_EnemyMercManagerUI.transform.localPosition;
            }
            return m_EnemyManagerStartPosition;
        }
        set
        {
            m_EnemyManagerStartPosition = value;
            if (null != m_EnemyMercManagerUI)
            {
                m_EnemyMercManagerUI.transform.localPosition = m_EnemyManagerStartPosition;
            }
        }
    }

    public Vector3 assaultStatusUIStartPosition
    {
        get
        {
            if (null != m_AssaultMercStatus)
            {
                m_AssaultStatusUIStartPosition = m_AssaultMercStatus.transform.localPosition;
            }
            return m_AssaultStatusUIStartPosition;
        }
        set
        {
            m_AssaultStatusUIStartPosition = value;
            if (null != m_AssaultMercStatus)
            {
                m_AssaultMercStatus.transform.localPosition = m_AssaultStatusUIStartPosition;
            }
        }
    }

    public Vector3 enemyStatusUIStartPosition
    {
        get
        {
            if (null != m_EnemyMercStatus)
            {
                m_EnemyStatusUIStartPosition = m_EnemyMercStatus.transform.localPosition;
            }
            return m_EnemyStatusUIStartPosition;
        }
        set
        {
            m_EnemyStatusUIStartPosition = value;
            if (null != m_EnemyMercStatus)
            {
                m_EnemyMercStatus.transform.localPosition = m_EnemyStatusUIStartPosition;
            }
        }
    }


    /// <summary>
    /// Unity calls Start before the first Update. Both update paths stay idle until this flag is
    /// set.
    /// </summary>
    void Start()
    {

        m_bStarted = true;
    }

    /// <summary>
    /// Runs a preparation pass only when one has been requested.
    /// </summary>
    void Update()
    {
        if (m_bSetNeedUpdate)
        {
            selfUpdate();
        }
    }

    public void selfUpdate()
    {
        // Retries next frame while not started or while an asynchronous step is still loading.
        if (!m_bStarted ||
            BattleAutoShowFlowsContain(BattleAutoShowFlows.Loading))
        {
            m_bSetNeedUpdate = true;
            return;
        }

        m_bSetNeedUpdate = false;

        // Preparation complete: the loading interlude is removed, and LateUpdate is allowed to
        // begin the show phase.
        if (controllBattleAutoShowFlows == BattleAutoShowFlows.Finish)
        {
            Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
            m_bSetNeedLateUpdate = true;

            return;
        }

        // Mask step: reuses an existing interlude object, or loads the "Interlude"/"Loading"
        // prefab onto the top layer, then shows battleManager's map object.
        if (BattleAutoShowFlowsContain(BattleAutoShowFlows.Mask))
        {
            StartBattleAutoShowFlows();

            if (null == BaseFlow.interLudeObject)
            {
                DownLoadManage.LoadUI(
                    this,
                    GLoader.TargetLayer.TopLAYER,
                    "Interlude",
                    "Loading",
                    delegate(GameObject received)
                    {

                        BaseFlow.interLudeObject = received;

                        Unity3DTools.SetGameObjectActive(battleManager.battleMapObject, true);

                        FinishBattleAutoShowFlows(BattleAutoShowFlows.Mask);
                    },
                    null
                    );
            }
            else
            {
                Unity3DTools.SetGameObjectActive(battleManager.battleMapObject, true);
                FinishBattleAutoShowFlows(BattleAutoShowFlows.Mask);
            }

        }
        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.Stage))
        {
            // Stage step, completed synchronously. It writes StageSprite back straight to the
            // field; the Finish call before it has already raised the update flag.
            StartBattleAutoShowFlows();

            FinishBattleAutoShowFlows(BattleAutoShowFlows.Stage);

            m_ControllBattleAutoShowFlows |= BattleAutoShowFlows.StageSprite;

        }
        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.StageSprite))
        {
            // Has no asynchronous work, so it only moves the queue on.
            StartBattleAutoShowFlows();

            FinishBattleAutoShowFlows(BattleAutoShowFlows.StageSprite);
        }
        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.VSUIPrepare))
        {
            // The loaded object is parented under this object. The return only ends the pass,
            // because no branch follows it.
            StartBattleAutoShowFlows();

            if (m_VSObject == null)
            {
                DownLoadManage.LoadUI(
                    this,
                    GLoader.TargetLayer.BaseFlowLAYER,
                    "BattleGUI",
                    "BattleOperate",
                    delegate(GameObject UI)
                       {
                           vsObject = UI.GetComponent<BattleMercenaryList>();
                           vsObject.transform.parent = transform;

                           FinishBattleAutoShowFlows(BattleAutoShowFlows.VSUIPrepare);
                       },
                   null
                   );
            }
            else
            {
                FinishBattleAutoShowFlows(BattleAutoShowFlows.VSUIPrepare);
            }
            return;
        }

        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.ManagerUI))
        {
            // A single load gives both managers: the received object becomes the assault manager
            // and a clone becomes the enemy manager. Any managers that already exist are destroyed
            // first, so running this step again replaces them.
            StartBattleAutoShowFlows();

            DownLoadManage.LoadUI(
                this,
                GLoader.TargetLayer.BaseFlowLAYER,
                "BattleGUI",
                typeof(MercenariesManagerUI).Name,
                delegate(GameObject receivedObject)
                {
                    Unity3DTools.DestroyGameObject(m_AssaultMercManagerUI);

                    m_AssaultMercManagerUI = receivedObject.GetComponent<MercenariesManagerUI>();
                    m_AssaultMercManagerUI.Invert = true;
                    m_AssaultMercManagerUI.transform.parent = transform;
                    m_AssaultMercManagerUI.arrangement = UIGrid.Arrangement.Horizontal;
                    m_AssaultMercManagerUI.mercenariesType = BattleType.Assault;
                    m_AssaultMercManagerUI.name = System.Enum.GetName(typeof(BattleType), m_AssaultMercManagerUI.mercenariesType) + typeof(MercenariesManagerUI).Name;

                    // Assigning through the property applies the saved start position to the new
                    // manager.
                    assaultManagerStartPosition = m_AssaultManagerStartPosition;

                    foreach (BattleMercenaryList tempBattleMercList in m_AssaultMercManagerUI.battleMercenaryList)
                    {
                        tempBattleMercList.backgroundReset(true);
                    }

                    Unity3DTools.DestroyGameObject(m_EnemyMercManagerUI);

                    // The clone is taken from the already configured assault manager, so it copies
                    // those settings; the lines below override the ones that differ.
                    GameObject tempEnemyMercManager = Instantiate(receivedObject) as GameObject;
                    m_EnemyMercManagerUI = tempEnemyMercManager.GetComponent<MercenariesManagerUI>();
                    m_EnemyMercManagerUI.Invert = false;
                    m_EnemyMercManagerUI.transform.parent = transform;
                    m_EnemyMercManagerUI.arrangement = UIGrid.Arrangement.Horizontal;
                    m_EnemyMercManagerUI.mercenariesType = BattleType.Enemy;
                    m_EnemyMercManagerUI.name = System.Enum.GetName(typeof(BattleType), m_EnemyMercManagerUI.mercenariesType) + typeof(MercenariesManagerUI).Name;

                    enemyManagerStartPosition = m_EnemyManagerStartPosition;

                    foreach (BattleMercenaryList tempBattleMercList in m_EnemyMercManagerUI.battleMercenaryList)
                    {
                        tempBattleMercList.backgroundReset(true);
                    }

                    FinishBattleAutoShowFlows(BattleAutoShowFlows.ManagerUI);
                },
               null
               );
        }
        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.AssaultManagerUI))
        {
            // With no manager yet, ManagerUI is queued again through the setter. It is a lower
            // bit, so it runs on the next pass, and this step repeats afterwards. Loading is not
            // set before returning.
            if (m_AssaultMercManagerUI == null)
            {
                controllBattleAutoShowFlows |= BattleAutoShowFlows.ManagerUI;
                return;
            }
            UIGrid theGrid = m_AssaultMercManagerUI.dragPanelGrid;
            UIDraggablePanel thePanel = m_AssaultMercManagerUI.dragPanel;

            StartBattleAutoShowFlows();

            // With units to show, the box prefab is loaded once and cloned per unit; an empty list
            // finishes the step at once.
            if (0 < m_AssaultMercUnitList.Count)
            {
                string targetName = typeof(MercenaryUnitBox).Name;
                DownLoadManage.LoadUI(
                       this,
                       GLoader.TargetLayer.BaseFlowLAYER,
                       "BattleGUI",
                       targetName,
                       delegate(GameObject receivedUnitBox)
                       {
                           MercenaryUnitBox tempUnitBox = receivedUnitBox.GetComponent<MercenaryUnitBox>();
                           // The loaded box is kept inactive as a template and destroyed after
                           // cloning, so only the clones appear. Its unit size is copied onto the
                           // manager for the grid layout.
                           Unity3DTools.SetGameObjectActive(receivedUnitBox, false);

                           string tempProgress = System.Enum.GetName(typeof(BattleAutoShowFlows), BattleAutoShowFlows.AssaultManagerUI);

                           m_AssaultMercManagerUI.unitHeight = tempUnitBox.unitHeight;
                           m_AssaultMercManagerUI.unitWidth = tempUnitBox.unitWidth;

                           foreach (MercenaryUnit mercUnit in m_AssaultMercUnitList)
                           {
                               GameObject tempObjInstance = Instantiate(receivedUnitBox) as GameObject;
                               Unity3DTools.SetGameObjectActive(tempObjInstance, true);

                               MercenaryUnitBox tempMercUnitBox = tempObjInstance.GetComponent<MercenaryUnitBox>();

                               UIDragPanelContents tempDragPanelContents = tempMercUnitBox.gameObject.GetComponent<UIDragPanelContents>();
                               if (tempDragPanelContents == null)
                               {
                                   tempDragPanelContents = tempMercUnitBox.gameObject.AddComponent<UIDragPanelContents>();
                               }

                               // Example: the unit at index 3 gets the name
                               // "MercenaryUnitBoxAssaultManagerUI_03". IndexOf returns the first
                               // match, so duplicate entries share an index.
                               tempMercUnitBox.name = string.Format(targetName + "{0}_{1:D2}", tempProgress, m_AssaultMercUnitList.IndexOf(mercUnit));
                               tempMercUnitBox.transform.parent = theGrid.transform;
                               tempMercUnitBox.transform.localPosition = Vector3.zero;
                               tempMercUnitBox.mercenaryUnit = mercUnit;
                               tempDragPanelContents.draggablePanel = thePanel;

                               //Loop爲了背景初始化
                               foreach (BattleMercenaryList tempBattleMercList in tempObjInstance.GetComponentsInChildren<BattleMercenaryList>())
                               {
                                   tempBattleMercList.backgroundReset(true);
                               }

                               UICheckbox tempCheckbox = tempMercUnitBox.mercenaryUnitCheckbox;
                               // Giving every box the same radioButtonRoot makes the NGUI
                               // checkboxes within this manager act as one radio group.
                               tempCheckbox.radioButtonRoot = m_AssaultMercManagerUI.transform;
                           }

                           Unity3DTools.DestroyGameObject(receivedUnitBox);

                           // After every box is parented, clipping and grid repositioning are
                           // requested once, then the step finishes.
                           thePanel.repositionClipping = true;

                           m_AssaultMercManagerUI.invertReactive();
                           theGrid.repositionNow = true;

                           FinishBattleAutoShowFlows(BattleAutoShowFlows.AssaultManagerUI);
                       },
                       null
                       );
            }
            else
            {
                FinishBattleAutoShowFlows(BattleAutoShowFlows.AssaultManagerUI);
            }
        }
        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.EnemyManagerUI))
        {
            // Mirrors the assault step for the enemy manager and enemy unit list.
            if (m_EnemyMercManagerUI == null)
            {
                controllBattleAutoShowFlows |= BattleAutoShowFlows.ManagerUI;
                return;
            }
            UIGrid theGrid = m_EnemyMercManagerUI.dragPanelGrid;
            UIDraggablePanel thePanel = m_EnemyMercManagerUI.dragPanel;

            StartBattleAutoShowFlows();

            if (0 < m_EnemyMercUnitList.Count)
            {
                string targetName = typeof(MercenaryUnitBox).Name;
                DownLoadManage.LoadUI(
                       this,
                       GLoader.TargetLayer.BaseFlowLAYER,
                       "BattleGUI",
                       targetName,
                       delegate(GameObject receivedUnitBox)
                       {
                           MercenaryUnitBox tempUnitBox = receivedUnitBox.GetComponent<MercenaryUnitBox>();
                           Unity3DTools.SetGameObjectActive(receivedUnitBox, false);

                           string tempProgress = System.Enum.GetName(typeof(BattleAutoShowFlows), BattleAutoShowFlows.EnemyManagerUI);

                           m_EnemyMercManagerUI.unitHeight = tempUnitBox.unitHeight;
                           m_EnemyMercManagerUI.unitWidth = tempUnitBox.unitWidth;

                           foreach (EnemyMercenaryUnit mercUnit in m_EnemyMercUnitList)
                           {
                               GameObject tempObjInstance = Instantiate(receivedUnitBox) as GameObject;
                               Unity3DTools.SetGameObjectActive(tempObjInstance, true);

                               MercenaryUnitBox tempMercUnitBox = tempObjInstance.GetComponent<MercenaryUnitBox>();

                               UIDragPanelContents tempDragPanelContents = tempMercUnitBox.gameObject.GetComponent<UIDragPanelContents>();
                               if (tempDragPanelContents == null)
                               {
                                   tempDragPanelContents = tempMercUnitBox.gameObject.AddComponent<UIDragPanelContents>();
                               }

                               tempMercUnitBox.name = string.Format(targetName + "{0}_{1:D2}", tempProgress, m_EnemyMercUnitList.IndexOf(mercUnit));
                               tempMercUnitBox.transform.parent = theGrid.transform;
                               tempMercUnitBox.transform.localPosition = Vector3.zero;
                               tempDragPanelContents.draggablePanel = thePanel;

                               //Loop爲了背景初始化
                               foreach (BattleMercenaryList tempBattleMercList in tempObjInstance.GetComponentsInChildren<BattleMercenaryList>())
                               {
                                   tempBattleMercList.backgroundReset(true);
                               }

                               UICheckbox tempCheckbox = tempMercUnitBox.mercenaryUnitCheckbox;
                               tempCheckbox.radioButtonRoot = m_EnemyMercManagerUI.transform;

                               // Enemy boxes receive their data through enemyMercenaryData instead
                               // of mercenaryUnit.
                               tempMercUnitBox.enemyMercenaryData = mercUnit;
                           }

                           Unity3DTools.DestroyGameObject(receivedUnitBox);

                           thePanel.repositionClipping = true;

                           m_EnemyMercManagerUI.invertReactive();
                           theGrid.repositionNow = true;

                           FinishBattleAutoShowFlows(BattleAutoShowFlows.EnemyManagerUI);
                       },
                       null
                       );
            }
            else
            {
                FinishBattleAutoShowFlows(BattleAutoShowFlows.EnemyManagerUI);
            }
        }
        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.AssaultStatusUI))
        {
            // An existing status UI is kept. A newly loaded one is positioned through the
            // property, then filled from assaultCount and assaultMaxCount.
            StartBattleAutoShowFlows();

            if (null == m_AssaultMercStatus)
            {
                DownLoadManage.LoadUI(
                    this,
                    GLoader.TargetLayer.BaseFlowLAYER,
                    "BattleGUI",
                    "AssaultStatusUI",
                    delegate(GameObject UI)
                      {
                          assaultMercStatus = UI.GetComponent<MercenaryStatusUI>();
                          assaultMercStatus.transform.parent = transform;

                          UpdateStatus(assaultMercStatus, assaultCount, assaultMaxCount);

                          FinishBattleAutoShowFlows(BattleAutoShowFlows.AssaultStatusUI);
                      },
                      null
                  );
            }
            else
            {
                FinishBattleAutoShowFlows(BattleAutoShowFlows.AssaultStatusUI);
            }
        }
        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.EnemyStatusUI))
        {
            // Same as the assault status step, using enemyCount and enemyMaxCount.
            StartBattleAutoShowFlows();

            if (null == m_EnemyMercStatus)
            {
                DownLoadManage.LoadUI(
                    this,
                    GLoader.TargetLayer.BaseFlowLAYER,
                    "BattleGUI",
                    "EnemyStatusUI",
                    delegate(GameObject UI)
                      {
                          enemyMercStatus = UI.GetComponent<MercenaryStatusUI>();
                          enemyMercStatus.transform.parent = transform;

                          UpdateStatus(enemyMercStatus, enemyCount, enemyMaxCount);

                          FinishBattleAutoShowFlows(BattleAutoShowFlows.EnemyStatusUI);
                      },
                      null
                  );
            }
            else
            {
                FinishBattleAutoShowFlows(BattleAutoShowFlows.EnemyStatusUI);
            }
        }
        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.AssaultMercObject))
        {
            // These steps finish at once here; loadAssaultMercBattleObject and
            // loadEnemyMercBattleObject clear the same bits when their clones are built.
            StartBattleAutoShowFlows();

            FinishBattleAutoShowFlows(BattleAutoShowFlows.AssaultMercObject);
        }
        else if (BattleAutoShowFlowsContain(BattleAutoShowFlows.EnemyMercObject))
        {
            StartBattleAutoShowFlows();

            FinishBattleAutoShowFlows(BattleAutoShowFlows.EnemyMercObject);
        }
    }

    void LateUpdate()
    {
        // The show phase cannot start until preparation has reached Finish.
        if (m_ControllBattleAutoShowFlows != BattleAutoShowFlows.Finish)
        {
            return;
        }
        if (m_bSetNeedLateUpdate)
        {
            SelfLateUpdate();
        }
    }

    private void onStartBattleLoadFinish(GameObject receivedActive)
    {
        // Replaces the loading interlude with the opening animation object and registers
        // onStartBattleAnimaFinish to run when all of its tweens end.
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
        BaseFlow.interLudeObject = receivedActive;
        receivedActive.transform.localPosition = Vector3.zero;
        BattleFlowsAnima tempFlowsAnima = receivedActive.GetComponent<BattleFlowsAnima>();
        tempFlowsAnima.allTweenfinishCall = new GLoader.voidListenerByGameObject(onStartBattleAnimaFinish);

        // The font animation is named after BattleManager.BattleFlows.Awake.
        tempFlowsAnima.animaStart("FlowsFonts", System.Enum.GetName(typeof(BattleManager.BattleFlows), BattleManager.BattleFlows.Awake), "FlowsBackground", "Background");
    }

    private void onStartBattleAnimaFinish(GameObject receivedActive)
    {
        // The assignment on the next line replaces the whole value, so the Stop bit just set is
        // dropped and the state becomes exactly Assault.
        StartAutoShowFlows();
        controllAutoShowFlows = AutoShowFlows.Assault;
        Unity3DTools.DestroyGameObject(receivedActive);

        // With no Stop set, the very next SelfLateUpdate pass runs the Assault branch.
        WaitTime = 0.1f;
        m_bSetNeedLateUpdate = true;
    }

    public void SelfLateUpdate()
    {
        // Waits until started and not loading, keeping the request alive.
        if (!m_bStarted ||
            BattleAutoShowFlowsContain(BattleAutoShowFlows.Loading))
        {
            m_bSetNeedLateUpdate = true;
            return;
        }

        m_bSetNeedLateUpdate = false;
        // Every pass removes the current interlude object, if there is one.
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);

        // From Init the state becomes Start|Stop. The next pass clears Stop and waits 0.1 s, and
        // the pass after that loads the opening animation.
        if (m_ControllAutoShowFlows == 0)
        {
            controllAutoShowFlows = AutoShowFlows.Start;
            StartAutoShowFlows();
            WaitTime = 0.1f;
            m_bSetNeedLateUpdate = true;
            return;
        }

        // A delay pass: Stop is cleared, and Wait raises the flag again after WaitTime.
        if (AutoShowFlowsContain(AutoShowFlows.Stop))
        {
            FinishAutoShowFlows(AutoShowFlows.Stop);

            StartCoroutine(Wait());
            return;
        }
        // No flag is set here; the show resumes through onStartBattleLoadFinish and
        // onStartBattleAnimaFinish.
        if (AutoShowFlowsContain(AutoShowFlows.Start))
        {

            DownLoadManage.LoadUI(
                this,
                GLoader.TargetLayer.GUILAYER,
                "Interlude",
                typeof(BattleFlowsAnima).Name,
                onStartBattleLoadFinish,
                null);
        }
        else if (m_ControllAutoShowFlows == AutoShowFlows.Assault)
        {
            // Assault branch: the state goes to Stop|Enemy. It resumes only when the unit display
            // form calls its finishCall, then a Stop pass waits before the Enemy branch.
            StartAutoShowFlows();

            loadBattleAutoShowMerc(BattleType.Assault);

            m_ControllAutoShowFlows |= AutoShowFlows.Enemy;

            FinishAutoShowFlows(AutoShowFlows.Assault);
        }
        else if (m_ControllAutoShowFlows == AutoShowFlows.Enemy)
        {
            // Enemy branch: after the enemy unit display, the state goes to Stop|END, so this
            // sequence never reaches STAY and only another caller setting STAY starts the
            // exchange.
            StartAutoShowFlows();

            loadBattleAutoShowMerc(BattleType.Enemy);

            m_ControllAutoShowFlows |= AutoShowFlows.END;

            FinishAutoShowFlows(AutoShowFlows.Enemy);
        }
        else if (m_ControllAutoShowFlows == AutoShowFlows.STAY)
        {

            // STAY branch: clears its own bit, leaving Stop, then queues JUMP or ATK from the unit
            // types.
            StartAutoShowFlows();

            FinishAutoShowFlows(AutoShowFlows.STAY);

            // An attacking assault side jumps first when its lead unit is SABER, LANCER or RIDER;
            // every other type attacks in place.
            if (assailant == Assailant.Assault)
            {
                if (firstMercUnit.ForceData.containType == SQLUnit.ARMYTYPE.SABER
                || firstMercUnit.ForceData.containType == SQLUnit.ARMYTYPE.LANCER
                || firstMercUnit.ForceData.containType == SQLUnit.ARMYTYPE.RIDER)
                {

                    m_ControllAutoShowFlows |= AutoShowFlows.JUMP;
                    WaitTime = 0.1f;

                }
                else
                {
                    m_ControllAutoShowFlows |= AutoShowFlows.ATK;

                    WaitTime = 0.1f;
                }

            }
            else if (assailant == Assailant.Enemy)
            {
                // An attacking enemy side jumps only when its lead unit is CASTER or ARCHER and
                // the assault lead is neither ARCHER nor CASTER; all other pairs attack in place.
                if (firstEnemyMercUnit.EnemyUnit.containType == SQLUnit.ARMYTYPE.CASTER
                || firstEnemyMercUnit.EnemyUnit.containType == SQLUnit.ARMYTYPE.ARCHER)
                {
                    if (firstMercUnit.ForceData.containType != SQLUnit.ARMYTYPE.ARCHER
                    && firstMercUnit.ForceData.containType != SQLUnit.ARMYTYPE.CASTER)
                    {
                        m_ControllAutoShowFlows |= AutoShowFlows.JUMP;
                        WaitTime = 0.1f;
                    }
                    else
                    {
                        m_ControllAutoShowFlows |= AutoShowFlows.ATK;
                        WaitTime = 0.1f;
                    }
                }
                else
                {
                    m_ControllAutoShowFlows |= AutoShowFlows.ATK;
                    WaitTime = 0.1f;
                }

            }



            // Requests the Stop pass that waits before JUMP or ATK.
            m_bSetNeedLateUpdate = true;

        }
        else if (m_ControllAutoShowFlows == AutoShowFlows.JUMP)
        {
            // JUMP branch: plays the attacker's ATK frames while JumpPos moves the clones. JumpPos
            // raises the flag when it ends, and then a 0.01 s Stop pass leads to ATK.
            StartAutoShowFlows();

            if (assailant == Assailant.Assault)
            {
                LoadAnim(m_AssaultMercBattleObjectList, firstMercUnit.ForceData.pPicPath, SQLMercenary.AnimationType.ATK);
                StartCoroutine(JumpPos(m_AssaultMercBattleObjectList, moveAssaultPos));

            }
            else if (assailant == Assailant.Enemy)
            {
                LoadAnim(m_EnemyMercBattleObjectList, firstEnemyMercUnit.EnemyUnit.pPicPath, SQLMercenary.AnimationType.ATK);
                StartCoroutine(JumpPos(m_EnemyMercBattleObjectList, moveEnemyPos));

            }

            FinishAutoShowFlows(AutoShowFlows.JUMP);

            m_ControllAutoShowFlows |= AutoShowFlows.ATK;

            WaitTime = 0.01f;


        }
        else if (m_ControllAutoShowFlows == AutoShowFlows.ATK)
        {
            // ATK branch: the attacker list gets the HURT atlas now and the ATK_EFFECT overlay
            // 0.001 s later, while the defenders get HURT plus a hit effect 0.03 s later.
            StartAutoShowFlows();
            if (assailant == Assailant.Assault)
            {
                LoadAnim(m_AssaultMercBattleObjectList, firstMercUnit.ForceData.pPicPath, SQLMercenary.AnimationType.HURT);

                StartCoroutine(LoadHurt(m_EnemyMercBattleObjectList, firstEnemyMercUnit.EnemyUnit.pPicPath, firstMercUnit.ForceData.containType));
                StartCoroutine(LoadAtk(m_AssaultMercBattleObjectList, firstMercUnit.ForceData.pPicPath));
                // Sets the defender's bar straight to enemyDeCount out of enemyMaxCount.
                UpdateStatus(m_EnemyMercStatus, enemyDeCount, enemyMaxCount);

            }
            else if (assailant == Assailant.Enemy)
            {
                LoadAnim(m_EnemyMercBattleObjectList, firstEnemyMercUnit.EnemyUnit.pPicPath, SQLMercenary.AnimationType.HURT);
                StartCoroutine(LoadHurt(m_AssaultMercBattleObjectList, firstMercUnit.ForceData.pPicPath, firstEnemyMercUnit.EnemyUnit.containType));
                StartCoroutine(LoadAtk(m_EnemyMercBattleObjectList, firstEnemyMercUnit.EnemyUnit.pPicPath));

                UpdateStatus(m_AssaultMercStatus, assaultDeCount, assaultMaxCount);

            }

            FinishAutoShowFlows(AutoShowFlows.ATK);
            m_ControllAutoShowFlows |= AutoShowFlows.CHANGE;

            WaitTime = 0.1f;
            m_bSetNeedLateUpdate = true;

        }
        else if (m_ControllAutoShowFlows == AutoShowFlows.CHANGE)
        {
            // CHANGE branch: starts the defender's bar drain and returns the attacker to STAY
            // frames.
            if (assailant == Assailant.Assault)
            {
                StartCoroutine(StatusSlider(m_EnemyMercStatus, enemyDeCount, enemyMaxCount));
                LoadAnim(m_AssaultMercBattleObjectList, firstMercUnit.ForceData.pPicPath, SQLMercenary.AnimationType.STAY);
            }
            else if (assailant == Assailant.Enemy)
            {
                StartCoroutine(StatusSlider(m_AssaultMercStatus, assaultDeCount, assaultMaxCount));
                LoadAnim(m_EnemyMercBattleObjectList, firstEnemyMercUnit.EnemyUnit.pPicPath, SQLMercenary.AnimationType.STAY);
            }
            StartAutoShowFlows();
            FinishAutoShowFlows(AutoShowFlows.CHANGE);

            // The second CHANGE pass ends the exchange: END is queued after a 1 s Stop wait.
            if (m_isChange == true)
            {

                m_bSetNeedLateUpdate = true;
                m_ControllAutoShowFlows |= AutoShowFlows.END;

                WaitTime = 1;

            }
            else
            {

                // The first CHANGE pass hands the turn to the other side and queues STAY. WaitTime
                // is still 0.1 from ATK.
                if (assailant == Assailant.Assault)
                {
                    assailant = Assailant.Enemy;

                }
                else if (assailant == Assailant.Enemy)
                {
                    assailant = Assailant.Assault;

                }

                m_isChange = true;
                m_ControllAutoShowFlows |= AutoShowFlows.STAY;


                m_bSetNeedLateUpdate = true;

            }

        }
        else if (m_ControllAutoShowFlows == AutoShowFlows.END)
        {

            // Loads the end animation. The flag is not set here, so this is the last
            // SelfLateUpdate step; the end callbacks finish the show.
            DownLoadManage.LoadUI(
                this,
                GLoader.TargetLayer.GUILAYER,
                "Interlude",
                typeof(BattleFlowsAnima).Name,
                onEndBattleLoadFinish,
                null);

        }
    }

    /// <summary>
    /// Plays the win or lose sound on the end animation object and starts its tweens, named after
    /// theWiner.
    /// </summary>
    private void onEndBattleLoadFinish(GameObject receivedActive)
    {
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
        DownLoadManage.SoundEffect tempSoundEfect = theWiner == Assailant.Assault ? DownLoadManage.SoundEffect.WinSE : DownLoadManage.SoundEffect.LoseSE;
        SoundManage.LoadSE(tempSoundEfect, receivedActive, null);

        BaseFlow.interLudeObject = receivedActive;
        receivedActive.transform.localPosition = Vector3.zero;
        BattleFlowsAnima tempFlowsAnima = receivedActive.GetComponent<BattleFlowsAnima>();
        tempFlowsAnima.allTweenfinishCall = new GLoader.voidListenerByGameObject(onEndBattleAnimaFinish);
        string tempWiner = System.Enum.GetName(typeof(Assailant), theWiner);
        // Example: with theWiner set to Assault, this plays "Assault_Win" over
        // "Assault_Background".
        tempFlowsAnima.animaStart("FlowsFonts", tempWiner + "_Win", "FlowsBackground", tempWiner + "_Background");
    }

    private void onEndBattleAnimaFinish(GameObject receivedActive)
    {
        // Reactivates the battle manager and notifies the caller before the animation, the map and
        // this component are passed for destruction.
        Unity3DTools.SetGameObjectActive(battleManager, true);
        if (null != finishCallBack)
        {
            finishCallBack();
        }

        Unity3DTools.DestroyGameObject(receivedActive);
        Unity3DTools.DestroyGameObject(battleMapObject);
        Unity3DTools.DestroyGameObject(this);
    }


    /// <summary>
    /// 戰鬥地圖Object的初始化
    /// </summary>
    private void battleMapObjectSetup()
    {
        // Builds the battle map children only when a map object exists.
        if (null == m_BattleMapObject)
        {
            return;
        }

        if (null == m_BattleMapBackground)
        {
            // The background loads asynchronously and may be parented after the steps below have
            // run.
            DownLoadManage.LoadUI(
                this,
                GLoader.TargetLayer.MainLAYER,
                "BattleMain",
                "BattleBackground",
                delegate(GameObject background)
                {
                    m_BattleMapBackground = background;
                    m_BattleMapBackground.transform.parent = m_BattleMapObject.transform;
                    return;

                },
                null
                );
        }

        if (null == m_MercenaryRoot)
        {

            // The mercenary root carries a UIPanel and sits 20 units toward the camera in z; the
            // clones built in loadAssaultMercBattleObject and loadEnemyMercBattleObject are
            // parented to it.
            m_MercenaryRoot = new GameObject("MercenaryRoot");
            m_MercenaryRoot.layer = LayerMask.NameToLayer("MAIN");

            UIPanel tempPanel = m_MercenaryRoot.AddComponent<UIPanel>();
            tempPanel.showInPanelTool = false;

            m_MercenaryRoot.transform.parent = m_BattleMapObject.transform;
            m_MercenaryRoot.transform.localPosition = new Vector3(0f, 0f, -20f);
        }

        if (null == m_BattleMapSprite)
        {

            // The sprite holder sits at z -5, between the background and the mercenary root.
            m_BattleMapSprite = new GameObject("BattleMapSprite");
            m_BattleMapSprite.layer = LayerMask.NameToLayer("MAIN");

            m_BattleMapSprite.transform.parent = m_BattleMapObject.transform;
            m_BattleMapSprite.transform.localPosition = new Vector3(0f, 0f, -5f);

            // The Stage step is marked done only when the sprite holder is first created, and
            // StageSprite is queued again directly on the field.
            FinishBattleAutoShowFlows(BattleAutoShowFlows.Stage);
            m_ControllBattleAutoShowFlows |= BattleAutoShowFlows.StageSprite;
        }
    }

    /// <summary>
    /// 戰鬥中 前後會出現五個士兵 此爲進攻方出現的士兵Object創建
    /// </summary>
    private void loadAssaultMercBattleObject()
    {
        // Loads the battle object prefab, then the STAY atlas for the lead assault unit, and
        // builds five clones from them. It needs firstMercUnit and m_MercenaryRoot to be set.
        List<MercenaryBattleObject> tempMercBattleObjectList = new List<MercenaryBattleObject>();

        DownLoadManage.LoadUI(
            this,
            GLoader.TargetLayer.MainLAYER,
            "BattleMain",
            typeof(MercenaryBattleObject).Name,
            delegate(GameObject battleObj)
            {
                string tempAnimationType = System.Enum.GetName(typeof(SQLMercenary.AnimationType), SQLMercenary.AnimationType.STAY);

                DownLoadManage.LoadUnit(
                    this,
                    DownLoadManage.ResourceType.BattleAnimas,
                    "BattleAnimas",
                    firstMercUnit.ForceData.pPicPath,
                    tempAnimationType,
                    delegate(GameObject receivedAtlasObject)
                        {
                            UIAtlas tempAtlas = receivedAtlasObject.GetComponent<UIAtlas>();

                            int firstM = 0;

                            // Always builds exactly five clones, placing clone n at
                            // assaultMercPos[n].
                            while (tempMercBattleObjectList.Count < 5)
                            {
                                GameObject tempObjInstance = Instantiate(battleObj) as GameObject;
                                MercenaryBattleObject tempBattleObject = tempObjInstance.GetComponent<MercenaryBattleObject>();

                                tempBattleObject.transform.parent = m_MercenaryRoot.transform;
                                tempBattleObject.transform.localPosition = assaultMercPos[firstM];

                                tempBattleObject.setLight(false);
                                tempBattleObject.setfreezing(false);
                                tempBattleObject.setSpriteAtlas(tempAtlas);
                                tempBattleObject.currentMercenaryActive = SQLMercenary.AnimationType.STAY;
                                tempBattleObject.mercenaryBattleType = BattleType.Enemy;
                                tempBattleObject.shadowType = MercenaryBattleObject.ShadowType.Normal;
                                tempBattleObject.animationFramesPerSecond = 4;
                                tempBattleObject.animationType = UIControllSpriteAnimation.AnimationType.Pinpon;

                                // A negative x scale on the animation child is made positive so
                                // the sprite faces the default way; the root scale below then sets
                                // the side's facing.
                                Vector3 oldScale = tempBattleObject.animationObject.transform.localScale;

                                if (oldScale.x < 0)
                                {
                                    tempBattleObject.animationObject.transform.localScale = new Vector3(-oldScale.x, oldScale.y, oldScale.z);
                                }

                                // A root scale of (1, 1, 1) keeps the assault side unmirrored.
                                tempBattleObject.transform.localScale = new Vector3(1f, 1f, 1f);

                                tempMercBattleObjectList.Add(tempBattleObject);

                                firstM++;
                            }

                            Unity3DTools.DestroyGameObject(battleObj);

                            // The template is destroyed, and the list is published before the step
                            // is marked finished.
                            assaultMercBattleObjectList = tempMercBattleObjectList;

                            FinishBattleAutoShowFlows(BattleAutoShowFlows.AssaultMercObject);
                        }
                    )
                    ;
            },
            null
            );
    }

    /// <summary>
    /// 戰鬥中 前後會出現五個士兵 此爲守方出現的士兵Object創建
    /// </summary>
    private void loadEnemyMercBattleObject()
    {
        // Same as the assault builder, using the lead enemy unit, enemyMercPos and a mirrored
        // root.
        List<MercenaryBattleObject> tempMercBattleObjectList = new List<MercenaryBattleObject>();

        DownLoadManage.LoadUI(
            this,
            GLoader.TargetLayer.MainLAYER,
            "BattleMain",
            typeof(MercenaryBattleObject).Name,
            delegate(GameObject battleObj)
            {
                string tempAnimationType = System.Enum.GetName(typeof(SQLMercenary.AnimationType), SQLMercenary.AnimationType.STAY);

                DownLoadManage.LoadUnit(
                    this,
                    DownLoadManage.ResourceType.BattleAnimas,
                    "BattleAnimas",
                    firstEnemyMercUnit.EnemyUnit.pPicPath,
                    tempAnimationType,
                    delegate(GameObject receivedAtlasObject)
                    {
                        UIAtlas tempAtlas = receivedAtlasObject.GetComponent<UIAtlas>();

                        int firstM = 0;

                        while (tempMercBattleObjectList.Count < 5)
                        {
                            GameObject tempObjInstance = Instantiate(battleObj) as GameObject;

                            MercenaryBattleObject tempBattleObject = tempObjInstance.GetComponent<MercenaryBattleObject>();

                            tempBattleObject.transform.parent = m_MercenaryRoot.transform;
                            tempBattleObject.transform.localPosition = enemyMercPos[firstM];

                            tempBattleObject.setLight(false);
                            tempBattleObject.setfreezing(false);
                            tempBattleObject.setSpriteAtlas(tempAtlas);
                            tempBattleObject.currentMercenaryActive = SQLMercenary.AnimationType.STAY;
                            tempBattleObject.mercenaryBattleType = BattleType.Enemy;
                            tempBattleObject.shadowType = MercenaryBattleObject.ShadowType.Normal;
                            tempBattleObject.animationFramesPerSecond = 4;
                            tempBattleObject.animationType = UIControllSpriteAnimation.AnimationType.Pinpon;

                            Vector3 oldScale = tempBattleObject.animationObject.transform.localScale;

                            if (oldScale.x < 0)
                            {
                                tempBattleObject.animationObject.transform.localScale = new Vector3(-oldScale.x, oldScale.y, oldScale.z);
                            }

                            // A root scale of (-1, 1, 1) mirrors every enemy clone horizontally so
                            // it faces the assault side.
                            tempBattleObject.transform.localScale = new Vector3(-1f, 1f, 1f);

                            tempMercBattleObjectList.Add(tempBattleObject);
                            firstM++;
                        }

                        Unity3DTools.DestroyGameObject(battleObj);
                        enemyMercBattleObjectList = tempMercBattleObjectList;

                        FinishBattleAutoShowFlows(BattleAutoShowFlows.EnemyMercObject);
                    }
                    )
                    ;
            },
            null
            );
    }

    /// <summary>
    /// 戰鬥中 前後會出現5個士兵 達成此動作的UI創建
    /// </summary>
    public void loadBattleAutoShowMerc(BattleType battleType)
    {
        // Opens the unit display form for one side. Its finishCall raises m_bSetNeedLateUpdate,
        // which is how the Assault and Enemy show steps resume.
        DownLoadManage.LoadUI(
            this,
            GLoader.TargetLayer.GUILAYER,
            "BattleMain",
            "BattleAutoShowMercs",
            delegate(GameObject wnd)
            {
                BattleAutoShowMercs form = wnd.GetComponent<BattleAutoShowMercs>();

                // For any BattleType other than Assault or Enemy, the form gets no finishCall, so
                // nothing here resumes the show.
                if (battleType == BattleType.Assault)
                {
                    form.assaultMercUnit = assaultMercUnitList;
                    form.battleType = battleType;
                    form.finishCall = delegate()
                    {
                        m_bSetNeedLateUpdate = true;
                    };
                }
                else if (battleType == BattleType.Enemy)
                {
                    form.enemyMercUnit = enemyMercUnitList;
                    form.battleType = battleType;
                    form.finishCall = delegate()
                    {
                        m_bSetNeedLateUpdate = true;
                    };
                }
            },
            null
        );
    }

    IEnumerator Wait()
    {
        // Resumes SelfLateUpdate after the WaitTime current when the coroutine starts.
        yield return new WaitForSeconds(WaitTime);
        m_bSetNeedLateUpdate = true;
    }

    IEnumerator LoadHurt(List<MercenaryBattleObject> DefList, string animFolder, SQLUnit.ARMYTYPE atkArmyType)
    {

        // The 0.03 s delay lets the hit reaction begin slightly after the attacker's frames.
        yield return new WaitForSeconds(0.03f);
        LoadAnim(DefList, animFolder, SQLMercenary.AnimationType.HURT);

        // Chooses the hit effect from the attacker's type; types not listed here get no effect.
        if (atkArmyType == SQLUnit.ARMYTYPE.SABER || atkArmyType == SQLUnit.ARMYTYPE.LANCER || atkArmyType == SQLUnit.ARMYTYPE.RIDER)
        {
            //刀砍
            LoadDefAnim(DefList, "HIT_SLASH");
        }
        else if (atkArmyType == SQLUnit.ARMYTYPE.ARCHER)
        {
            //槍
            LoadDefAnim(DefList, "HIT_SHOT");

        }
        else if (atkArmyType == SQLUnit.ARMYTYPE.CASTER)
        {
            //爆炸
            LoadDefAnim(DefList, "HIT_BURST");
        }




    }
    IEnumerator LoadAtk(List<MercenaryBattleObject> AtkList, string animFolder)
    {
        // Applies the attacker's ATK_EFFECT overlay one short wait later.
        yield return new WaitForSeconds(0.001f);
        LoadAtkAnim(AtkList, animFolder);
    }
    //進場Coroutine
    IEnumerator JumpPos(List<MercenaryBattleObject> mercBattleObj, float MovePos)
    {
        // Two loops of nine steps each. Every step moves the clones by MovePos; the first loop
        // raises the animation centre 7 units per step and the second lowers it, so the centre
        // ends where it started (+63, then -63).
        for (int i = 1; i < 10; i++)
        {

            foreach (MercenaryBattleObject obj in mercBattleObj)
            {
                obj.transform.localPosition = new Vector3(obj.transform.localPosition.x - MovePos, obj.transform.localPosition.y, obj.transform.localPosition.z);
                obj.animationObjectCenter = obj.animationObjectCenter + new Vector3(0, 7, 0);
            }

            yield return new WaitForSeconds(0.002f);
        }

        for (int i = 1; i < 10; i++)
        {

            foreach (MercenaryBattleObject obj in mercBattleObj)
            {
                obj.transform.localPosition = new Vector3(obj.transform.localPosition.x - MovePos, obj.transform.localPosition.y, obj.transform.localPosition.z);
                obj.animationObjectCenter = obj.animationObjectCenter - new Vector3(0, 7, 0);
            }

            yield return new WaitForSeconds(0.002f);
        }

        // Lets SelfLateUpdate continue once the movement is done.
        m_bSetNeedLateUpdate = true;

    }

    //死亡動作Coroutine
    IEnumerator DieAnim(List<MercenaryBattleObject> BattleObjectList)
    {
        // Five fade steps with alpha 0.8, 0.6, 0.4, 0.2 and 0; each object is passed for
        // destruction at alpha 0.
        for (int i = 4; i >= 0; i--)
        {
            float AlphaValue;
            AlphaValue = (float)i / 5;

            foreach (MercenaryBattleObject BattleOBJ in BattleObjectList)
            {
                UISprite Sp = BattleOBJ.animationObject.GetComponent<UISprite>();
                Sp.alpha = AlphaValue;

                if (Sp.alpha == 0)
                {
                    Unity3DTools.DestroyGameObject(BattleOBJ);
                }
            }
            yield return new WaitForSeconds(0.002f);
        }
        m_bSetNeedLateUpdate = true;
    }

    /// <summary>
    /// 進行一次狀態的初始值 or 最終值
    /// </summary>
    public void UpdateStatus(MercenaryStatusUI StatusUI, int nowCount, int maxCount)
    {
        // Example: 30 of 120 gives a fill of 0.25. A max of zero or less gives 0 instead of
        // dividing by zero.
        StatusUI.mercenaryHPSlider.sliderValue = maxCount <= 0 ? 0 : (nowCount) / (maxCount * 1f);
        StatusUI.mercenaryHPLabel.text = (nowCount).ToString();

        // The force sprite is hidden every time the bar is set.
        StatusUI.mercenaryForceSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// 進行一次狀態的減少動作
    /// </summary>
    IEnumerator StatusSlider(MercenaryStatusUI StatusUI, int leaderCount, int leaderMaxCount)
    {
        // After 0.5 s, drains the bar from its current fill toward leaderCount / leaderMaxCount in
        // steps of 0.05, that is 20 steps from full to empty.
        yield return new WaitForSeconds(0.5f);
        float bValue = StatusUI.mercenaryHPSlider.sliderValue;
        float aValue = (float)leaderCount / (float)leaderMaxCount;

        if (bValue > aValue)
        {
            // Example: from 1.0 to 0.5 gives 20 - 10 = 10 steps. The count is truncated, so any
            // drop under one step still gets one step. If the target is at or above the current
            // fill, or a zero max makes it infinite or NaN, nothing happens.
            int m_isDie = (int)(((bValue * 20) - (aValue * 20)));

            if (m_isDie < 1)
            {
                m_isDie = 1;
            }

            // Each step stops at 0 rather than going negative.
            for (int i = 0; i < m_isDie; i++)
            {
                if (bValue > 0.05f)
                {
                    bValue = bValue - 0.05f;
                }
                else
                {
                    bValue = 0;
                }
                yield return new WaitForSeconds(0.001f);
                StatusUI.mercenaryHPSlider.sliderValue = bValue;
                // The label shows leaderMaxCount * fill, truncated; for example, 120 at a fill of
                // 0.95 shows 114.
                StatusUI.mercenaryHPLabel.text = ((int)(leaderMaxCount * bValue)).ToString();
            }
        }
    }

    public void LoadAnim(List<MercenaryBattleObject> MercList, string Path, SQLMercenary.AnimationType type)
    {
        // Loads the atlas named after the animation type, for example "HURT", from the unit's
        // folder and applies it to every object in the list.
        string tempAnimationType = System.Enum.GetName(typeof(SQLMercenary.AnimationType), type);
        DownLoadManage.LoadUnit(
            this,
            DownLoadManage.ResourceType.BattleAnimas,
            "BattleAnimas",
            Path,
            tempAnimationType,
            delegate(GameObject receivedAtlasObject)
            {
                UIAtlas tempAtlas = receivedAtlasObject.GetComponent<UIAtlas>();

                foreach (MercenaryBattleObject tempBattleObject in MercList)
                {
                    UISprite tempBattleObjSprite = tempBattleObject.animationObject.GetComponent<UISprite>();
                    // Clearing the sprite name and the atlas first means no frame name from the
                    // previous atlas is carried onto the new one.
                    tempBattleObjSprite.spriteName = String.Empty;
                    tempBattleObjSprite.atlas = null;

                    tempBattleObject.setSpriteAtlas(tempAtlas);
                    tempBattleObject.currentMercenaryActive = type;
                    // HURT plays once at 7 fps, ATK plays once at its current rate, and STAY
                    // ping-pongs at 5 fps; other types only change the atlas and the active state.
                    if (type == SQLMercenary.AnimationType.HURT)
                    {
                        tempBattleObject.animationType = UIControllSpriteAnimation.AnimationType.Once;
                        tempBattleObject.animationFramesPerSecond = 7;
                    }
                    else if (type == SQLMercenary.AnimationType.ATK)
                    {
                        tempBattleObject.animationType = UIControllSpriteAnimation.AnimationType.Once;
                    }
                    else if (type == SQLMercenary.AnimationType.STAY)
                    {
                        tempBattleObject.animationType = UIControllSpriteAnimation.AnimationType.Pinpon;
                        tempBattleObject.animationFramesPerSecond = 5;
                    }
                }
            });
    }


    public void LoadAtkAnim(List<MercenaryBattleObject> MercList, string Path)
    {
        // Loads the attacker's "ATK_EFFECT" atlas onto each object's overlay sprite instead of its
        // main sprite.
        string tempAnimationType = "ATK_EFFECT";
        DownLoadManage.LoadUnit(
            this,
            DownLoadManage.ResourceType.BattleAnimas,
            "BattleAnimas",
            Path,
            tempAnimationType,
            delegate(GameObject receivedAtlasObject)
            {
                // A null atlas object leaves the overlays unchanged.
                if (receivedAtlasObject != null)
                {
                    UIAtlas tempAtlas = receivedAtlasObject.GetComponent<UIAtlas>();



                    foreach (MercenaryBattleObject tempBattleObject in MercList)
                    {
                        UISprite tempBattleObjSprite = tempBattleObject.atkAnimationObject.GetComponent<UISprite>();
                        tempBattleObjSprite.spriteName = String.Empty;
                        tempBattleObjSprite.atlas = null;

                        tempBattleObject.setAtkSpriteAtlas(tempAtlas);
                    }
                }
            }

            );
    }
    public void LoadDefAnim(List<MercenaryBattleObject> MercList, string Path)
    {
        //特效共用資料夾
        string tempAnimationType = "MAIN";
        // Loads the hit effect named by Path from the shared "BattleEffects" folder onto the
        // defenders' overlay sprites; a null result changes nothing.
        DownLoadManage.LoadUnit(
            this,
            DownLoadManage.ResourceType.BattleAnimas,
            "BattleEffects",
            Path,
            tempAnimationType,
            delegate(GameObject receivedAtlasObject)
            {
                if (receivedAtlasObject != null)
                {
                    UIAtlas tempAtlas = receivedAtlasObject.GetComponent<UIAtlas>();



                    foreach (MercenaryBattleObject tempBattleObject in MercList)
                    {
                        UISprite tempBattleObjSprite = tempBattleObject.atkAnimationObject.GetComponent<UISprite>();
                        tempBattleObjSprite.spriteName = String.Empty;
                        tempBattleObjSprite.atlas = null;

                        tempBattleObject.setAtkSpriteAtlas(tempAtlas);

                    }
                }
            }

            );
    }
}
