/*
 * Hosts one swappable control panel at a time and is reached through the static self, which points
 * at the most recently awakened instance. Setting currentSelect raises a reload flag. Update,
 * paused while m_bLoading is set, then runs SelfUpdate: it sends any current panel to DISAPPEAR,
 * waits for it to report that status, destroys it and loads the prefab named after the type.
 * setFrame configures the loaded MainControll_Base, fires one-shot callbacks and installs a
 * per-type SelfOnFinish handler. Status and positions are kept in serialized fields and forwarded
 * to the live panel, so values set before or during a load carry over to it.
 */
#region

using System;
using System.Collections;
using ObleFen.GameData.SQLEvent;
using static ObleFen.GameManager.GLoader;
using ObleFen.Utilities.Common;
using UnityEngine;

#endregion

[AddComponentMenu(null)]
public class MainControll_Frame : MonoBehaviour
{
    #region C#
    /// <summary>
    /// Joined with the MAINTYPE name to form the prefab name; for example, MAINTYPE.Command loads
    /// "MainControll_Command" from the MainControll folder.
    /// </summary>
    public const string MAINCONTROLLTITLE = "MainControll_";
    public const string MAINCONTROLLFLODER = "MainControll";

    /// <summary>
    /// One-shot hook that setFrame calls with the loaded panel's GameObject and then clears. The
    /// currentSelect setter also clears it, so it must be assigned after the type is selected.
    /// </summary>
    public voidListenerByGameObject finishCallBack = null;
    #endregion

    #region C#
    [HideInInspector]
    private MainControll_Base m_MainControll = null;

    [HideInInspector]
    [SerializeField]
    private MAINTYPE m_CurrentSelect = MAINTYPE.None;

    /// <summary>
    /// m_bStart holds loads back until Start, and m_bSetNeedUpdate queues a reload. m_bLoading is
    /// true from SelfUpdate until the load completes; it pauses Update and keeps the mainStatus
    /// setter from touching the panel.
    /// </summary>
    private bool m_bStart = false;
    private bool m_bSetNeedUpdate = false;
    public bool m_bLoading = false;
    /////////////////////////////////////////
    //移动时使用的控件参数 Unity的序列化依赖
    [HideInInspector]
    [SerializeField]
    private STATUS m_MainStatus = STATUS.WAIT;

    /// <summary>
    /// Fallbacks used while no panel is loaded, copied onto each new panel in setFrame: start to
    /// startPosition, end to hidePosition, hide to disappearPosition.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private Vector3 m_MainControllStartPosion = Vector3.zero;
    [SerializeField]
    [HideInInspector]
    private Vector3 m_MainControllEndPosion = Vector3.zero;
    [SerializeField]
    [HideInInspector]
    private Vector3 m_MainControllHidePosion = Vector3.zero;

    #endregion

    #region Unity3D
    //是否使用这个解决问题
    public GameObject target;
    /// <summary>
    /// Paired with target to form a one-shot message that setFrame sends after a load.
    /// </summary>
    public string functionName = string.Empty;
    #endregion

    #region Static Method
    [HideInInspector]
    private static MainControll_Frame g_Self = null;

    public static MainControll_Frame self
    {
        get
        {
            return g_Self;
        }
    }

    /// <summary>
    /// Ignored when no frame exists or either value is not a defined member. The type is set before
    /// the status, so a type change queues a reload and the status is stored for the new panel;
    /// when no load is running, the status also goes to the panel still shown.
    /// </summary>
    public static void setControllStatus(MAINTYPE theMainType, STATUS theShowType)
    {
        if (g_Self == null)
            return;

        if (!Enum.IsDefined(typeof(MAINTYPE), theMainType))
            return;

        if (!Enum.IsDefined(typeof(STATUS), theShowType))
            return;

        g_Self.currentSelect = theMainType;
        g_Self.mainStatus = theShowType;
    }

    public static void setStatus(STATUS theShowType)
    {
        if (g_Self == null)
            return;

        if (!Enum.IsDefined(typeof(STATUS), theShowType))
            return;

        g_Self.mainStatus = theShowType;
    }

    /// <summary>
    /// Reports DISAPPEAR when no frame exists, so a missing frame reads like a discarded panel.
    /// </summary>
    public static STATUS currentStatus
    {
        get
        {
            if (g_Self == null)
                return STATUS.DISAPPEAR;

            return g_Self.mainStatus;
        }
    }

    #endregion

    #region Properties
    public STATUS mainStatus
    {
        get
        {
            // Reads the live panel's status when one is loaded and the stored value otherwise.
            if (m_MainControll == null)
            {
                return m_MainStatus;
            }
            else
            {
                return m_MainControll.currentStatus;
            }
        }
        set
        {
            m_MainStatus = value;

            // During a load the value is only stored; setFrame applies m_MainStatus to the new
            // panel for every type except None.
            if (m_bLoading)
                return;

            if (m_MainControll != null)
            {
                m_MainControll.currentStatus = m_MainStatus;
            }
        }
    }

    public MainControll_Base mainControll
    {
        get
        {
            return m_MainControll;
        }
    }
    public Vector3 startPosion
    {
        get
        {
            if (m_MainControll == null)
            {
                return m_MainControllStartPosion;
            }
            else
            {
                return m_MainControll.startPosition;
            }
        }
        set
        {
            m_MainControllStartPosion = value;

            if (m_MainControll != null)
            {
                m_MainControll.startPosition = value;
            }
        }
    }
    /// <summary>
    /// endPosion is backed by the panel's hidePosition, and hidePosion by its disappearPosition.
    /// </summary>
    public Vector3 endPosion
    {
        get
        {
            if (m_MainControll == null)
            {
                return m_MainControllEndPosion;
            }
            else
            {
                return m_MainControll.hidePosition;
            }
        }
        set
        {
            m_MainControllEndPosion = value;

            if (m_MainControll != null)
            {
                m_MainControll.hidePosition = value;
            }
        }
    }

    public Vector3 hidePosion
    {
        get
        {
            if (m_MainControll == null)
            {
                return m_MainControllHidePosion;
            }
            else
            {
                return m_MainControll.disappearPosition;
            }
        }
        set
        {
            m_MainControllHidePosion = value;

            if (m_MainControll != null)
            {
                m_MainControll.disappearPosition = value;
            }
        }
    }

    public MAINTYPE currentSelect
    {
        get
        {
            return m_CurrentSelect;
        }
        set
        {
            // Cleared on every assignment, even when the type is unchanged and nothing reloads.
            finishCallBack = null;
            // Selecting the type already chosen raises no reload.
            if (!m_CurrentSelect.Equals(value))
            {
                m_CurrentSelect = value;

                m_bSetNeedUpdate = true;
            }
        }
    }
    #endregion

    public void onShowActive()
    {
        // Goes through the static setStatus, so it acts on the current self, which need not be
        // this instance.
        setStatus(STATUS.SHOW);
    }

    // Use this for initialization  
    void Awake()
    {
        // Hands the previous instance to Unity3DTools.DestroyGameObject before taking over g_Self,
        // so self moves to the newest frame.
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(g_Self);

        g_Self = this;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        m_bStart = true;
        SelfUpdate();
    }

    // Update is called once per frame
    void Update()
    {
        // A reload requested during a load stays queued in m_bSetNeedUpdate until m_bLoading
        // clears.
        if (m_bLoading)
            return;

        if (m_bSetNeedUpdate)
        {
            SelfUpdate();
        }
    }

    void OnDestroy()
    {
        // The loaded panel belongs to this frame and is destroyed with it.
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_MainControll);
        m_MainControll = null;
    }
    #region
    protected void SelfUpdate()
    {
        // Before Start the reload is only queued; Start then runs it.
        if (!m_bStart)
        {
            m_bSetNeedUpdate = true;
			
            return;
        }

        m_bLoading = true;

        // Cancels any BeforLoadControll coroutine still pending on this component before a new
        // swap begins.
        StopAllCoroutines();

        if (m_MainControll != null)
        {
            // An existing panel has to leave before the new one loads; with none, the load starts
            // at once.
            StartCoroutine(BeforLoadControll());
        }
        else
        {
            LoadControll_Base();
        }

        m_bSetNeedUpdate = false;
    }
    #endregion

    private IEnumerator BeforLoadControll()
    {
        m_MainControll.currentStatus = STATUS.DISAPPEAR;

        // Polls once per frame until the panel itself reports DISAPPEAR, and only then destroys it
        // and loads the replacement.
        while(m_MainControll.currentStatus != STATUS.DISAPPEAR)
        {
            yield return null;
        }
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_MainControll);

        m_MainControll = null;

        LoadControll_Base();
    }

    void LoadControll_Base()
    {
        // Loads onto the Prompt layer, with setFrame as the result handler; the second delegate
        // also clears m_bLoading.
        DownLoadManage.LoadUI(this,
                              TargetLayer.Prompt,
                              MAINCONTROLLFLODER,
                              MAINCONTROLLTITLE + Convert.ToString(m_CurrentSelect),
                              setFrame,
                              delegate()
        {
            m_bLoading = false;
        });
    }

    #region Menu
    /// <summary>
    ///  目前是方便读取数据置于Event下的数据获取
    /// </summary>
    void setFrame(GameObject received)
    {
        m_MainControll = received.GetComponent<MainControll_Base>();
        if (m_MainControll == null)
        {
            Debug.Log("Get MainControll Null in MainControll Frame");
        }
        // The new panel starts at the hide position and receives all three stored positions before
        // any status is applied.
        m_MainControll.transform.localPosition = m_MainControllHidePosion;
        m_MainControll.startPosition = m_MainControllStartPosion;
        m_MainControll.hidePosition = m_MainControllEndPosion;
        m_MainControll.disappearPosition = m_MainControllHidePosion;
        if(finishCallBack != null)
            finishCallBack(received);
        finishCallBack = null;
        Debug.Log("TYPE "+m_CurrentSelect.ToString());
        // The event hook is attached at most once per event. Later cases replace SelfOnFinish
        // outright, so they attach it again after their own handler and clear the flag; after the
        // switch the flag is cleared for the other cases.
        if(Event_SetControllActive.EventFinish)
        {
            m_MainControll.SelfOnFinish += onFinish;
        }

        switch (m_CurrentSelect)
        {
            case MAINTYPE.Command:
                MainControll_Command mainControllCommand = m_MainControll.GetComponent<MainControll_Command>();
                m_MainControll.currentStatus = m_MainStatus;
                Debug.Log("Reset function in command");
                // Replaces any earlier SelfOnFinish handlers with one that runs when a tween
                // finishes. It reads the panel's status at that moment, clears the menu after HIDE
                // or DISAPPEAR and rebuilds it after SHOW. If the MainControll_Command component
                // is missing, it does nothing.
                m_MainControll.SelfOnFinish = delegate(UITweener tweenerReceiverd)
                {
                    if (mainControllCommand == null)
                        return;

                    switch (m_MainControll.currentStatus)
                    {
                        case STATUS.HIDE:
                        case STATUS.DISAPPEAR:
                            mainControllCommand.clearMenu();
                            break;

                        case STATUS.SHOW:
                            mainControllCommand.rebuildMenu();
                            break;
                    }
                };
                if(Event_SetControllActive.EventFinish)
                {
                    m_MainControll.SelfOnFinish += onFinish;
                    Event_SetControllActive.EventFinish = false;
                }
                break;
            case MAINTYPE.Building:
                MainControll_Building mainControllBuilding = m_MainControll.GetComponent<MainControll_Building>();
                m_MainControll.currentStatus = m_MainStatus;
                Debug.Log("Reset function in building");
                // Only HIDE and DISAPPEAR act here, clearing the active objects and the grid list;
                // SHOW does nothing.
                m_MainControll.SelfOnFinish = delegate(UITweener tweenerReceiverd)
                {
                    if (mainControllBuilding == null)
                        return;

                    switch (m_MainControll.currentStatus)
                    {

                        case STATUS.HIDE:
                        case STATUS.DISAPPEAR:
                            mainControllBuilding.activeGameObjectClear();
                            mainControllBuilding.gridListClear();
                            break;
                    }
                };
                if(Event_SetControllActive.EventFinish)
                {
                    m_MainControll.SelfOnFinish += onFinish;
                    Event_SetControllActive.EventFinish = false;
                }
                break;
            case MAINTYPE.BuildInfo:
                MainControll_BuildInfo builfBuildInfo = m_MainControll.GetComponent<MainControll_BuildInfo>();
                m_MainControll.currentStatus = m_MainStatus;
                Debug.Log("Reset function in buildinfo");
                // Only SHOW acts, calling setListener once the tween has finished.
                m_MainControll.SelfOnFinish = delegate(UITweener tweenerReceiverd)
                {
                    if (builfBuildInfo == null)
                        return;

                    switch (m_MainControll.currentStatus)
                    {
                        case STATUS.SHOW:
                            builfBuildInfo.setListener();
                            break;
                    }
                };
                if(Event_SetControllActive.EventFinish)
                {
                    m_MainControll.SelfOnFinish += onFinish;
                    Event_SetControllActive.EventFinish = false;
                }
                break;

            // These four types only apply the stored status and keep the panel's own SelfOnFinish,
            // plus the event hook if it was attached above.
            case MAINTYPE.AssaultForce:
                m_MainControll.currentStatus = m_MainStatus;
                break;
            case MAINTYPE.ArmyInfo:
                m_MainControll.currentStatus = m_MainStatus;
                break;

            case MAINTYPE.WorldMapInfo:
                m_MainControll.currentStatus = m_MainStatus;
                break;
            case MAINTYPE.WorldLordsInfo:
                m_MainControll.currentStatus = m_MainStatus;
                break;
            case MAINTYPE.CommandSub:
                MainControll_CommandSub mainControllCommandSub = m_MainControll.GetComponent<MainControll_CommandSub>();
                m_MainControll.currentStatus = m_MainStatus;
                Debug.Log("Reset function in CommandSub");
                // The same clear-on-hide, rebuild-on-show handler as Command, here for the
                // sub-menu component.
                m_MainControll.SelfOnFinish = delegate(UITweener tweenerReceiverd)
                {
                    if (mainControllCommandSub == null)
                        return;

                    switch (m_MainControll.currentStatus)
                    {
                        case STATUS.HIDE:
                        case STATUS.DISAPPEAR:
                            mainControllCommandSub.clearMenu();
                            break;

                        case STATUS.SHOW:
                            mainControllCommandSub.rebuildMenu();
                            break;
                    }
                };
                if(Event_SetControllActive.EventFinish)
                {
                    m_MainControll.SelfOnFinish += onFinish;
                    Event_SetControllActive.EventFinish = false;
                }
                break;
            case MAINTYPE.None:
            // None or an undefined value destroys the panel just loaded; the code after the switch
            // still runs.
            default:
                ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_MainControll);
                break;
        }
        Event_SetControllActive.EventFinish = false;

        // The load is finished here, so Update may act on any reload queued meanwhile.
        m_bLoading = false;


        // Sends only when both target and a method name are set, passing this frame's GameObject;
        // DontRequireReceiver keeps a missing method from raising an error, and clearing both
        // makes it fire once.
        if (target != null && !string.IsNullOrEmpty(functionName))
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);

            target = null;
            functionName = string.Empty;
        }
    }

    public void onFinish(UITweener received)
    {
        Debug.Log("Event call controll run1");
        // Reports the MainControllType events flow as finished, then removes itself from the
        // current panel's SelfOnFinish so it fires on one tween only.
        if (EventManager.self != null)
            EventManager.self.FinishEventsFlows(EventsFlows.MainControllType);

        // Uses the static self rather than this, so it detaches from whichever frame is current.
        MainControll_Frame frame = self;
        if (frame != null)
        {
            Debug.Log("Event call controll run2");
            MainControll_Base control = frame.mainControll;

            if (control == null)
            {
                Debug.Log("Event call null run2");
                return;
            }

            control.SelfOnFinish -= onFinish;
        }
        else
        {
            Debug.Log("DEVTRACE: Get frame null" + currentStatus);
            Debug.Log("DEVTRACE: " + (this == null));
        }
    }
    #endregion

    /// <summary>
    /// Every name except None is also a prefab suffix, so renaming a member changes which prefab
    /// loads.
    /// </summary>
    public enum MAINTYPE : byte
    {
        None = 0,

        AssaultForce,           // 出征部队详细信息

        Command,                // 指挥官背包和领地建设入口

        ArmyInfo,               // 农场部队信息

        Building,               // 建筑建造回调 05

        BuildInfo,              // 建筑数据详细-升级建造取消 05

        WorldMapInfo,           // 世界地图信息 05

        WorldLordsInfo,         // 世界侵略信息 05

        CommandSub,             // 子菜单项 05
    }

    /// <summary>
    /// Starts at 1, so default(STATUS), which is 0, is not a defined member and the static setters
    /// reject it.
    /// </summary>
    public enum STATUS : byte
    {
        WAIT = 1,               // 静止/马上消失

        ACTIVE,                 // 处于活跃状态/行进状态

        SHOW,                   // 显示静止状态

        HIDE,                   // 隐藏静止必须可以保证碰撞有效移除

        DISAPPEAR               //丢弃掉还没摧毁

    }

}
