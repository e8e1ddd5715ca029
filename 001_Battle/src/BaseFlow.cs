/*
 * Drives a scene's loading as a chain of stages held in one flag set, and turns server failure
 * codes into on-screen messages. Start loads all five stage bits; SelfUpdate runs the lowest stage
 * still set, marks the flow as waiting and calls that stage's virtual hook. The hook, at once or
 * from a later callback, calls FinishBaseFlows, which clears the stage and the waiting bit and
 * flags the next Update to continue. Subclasses override the hooks to load their own UI and data,
 * and they share the static interlude object with the failure handler, while the newest instance
 * is published through self.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.InterfaceManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Purchase;
using Newtonsoft.Json.Linq;
using System;

[AddComponentMenu(null)]
public class BaseFlow : MonoBehaviour ,BaseFlowsInterface
{
    #region BaseFlow_const_and_myType
    public const string MAPBACKGROUNDNAME = "BackGround";

    /// <summary>
    /// Static, so every flow shares it through interLudeObject: a subclass loads the loading
    /// overlay once and later flows reuse it, and the failure handler hides or destroys it.
    /// </summary>
    [SerializeField,HideInInspector]
    private static GameObject m_InterLudeObject;

    [HideInInspector, SerializeField]
    private static GameObject m_InterSperateObject;

    /// <summary>
    /// Each stage bit is cleared when its stage finishes, so the value works as a to-do list; STOP
    /// (zero) means nothing is left to run.
    /// </summary>
    [System.Flags]
    public enum BASEFLOWSTATUS
    {
        STOP = 0b0000000000000000,
        AWAKEING = 0b0000000000000001,
        SQLCONNECT = 0b0000000000000010,
        INITIALIZEING = 0b0000000000000100,
        STARTLOADING = 0b0000000000001000,
        FINISH = 0b0000000000010000,
        /// <summary>
        /// 0b100000000 shifted left by 16 is bit 24 (16777216), far above the stage bits, so
        /// setting or clearing it never touches a stage.
        /// </summary>
        WAITTING = 0b0000000100000000 << 16,
        /// <summary>
        /// All five stage bits, 1+2+4+8+16 = 31; Start loads this so every stage runs once, in bit
        /// order.
        /// </summary>
        PREPAREONCE = 0b0000000000011111
    }

    /// <summary>
    /// Shows the message for a server result code and decides what its confirm button does. Nothing
    /// happens when caller is null, even on success. On SUCCESS the given callback runs at once
    /// with no message, and SUCCESS with no callback does nothing. Any other code picks a
    /// string-table text, may swap confirmActive for a scene return, and ends in
    /// Message.StatusMessage.
    /// </summary>
    public static void onReceivedFailureResponseBase(ServerResultCode receivedResultCode, MonoBehaviour caller, GLoader.voidListener confirmActive)
    {
        if (caller == null)
            return;

        if (receivedResultCode == ServerResultCode.SUCCESS && confirmActive!=null)
        {
            confirmActive();
            return;
        }

        if (receivedResultCode != ServerResultCode.SUCCESS)
        {
            string displayText = string.Empty;

            // Switches on the numeric value so plain integer cases, including -1, match; unlisted
            // codes fall to default.
            switch ((int)receivedResultCode)
            {
                #region common
                // Closes any open message and the interlude, then shows text 342 with the app
                // bundle version appended on a new line.
                case 120:
                    if (Message.currentExist != null)
                        Message.destroyCurrent();
                    if (m_InterLudeObject != null)
                        Unity3DTools.DestroyGameObject(m_InterLudeObject);
                    displayText = SQLString._STRINGDATA_.GetString(342U);
                    displayText = string.Format("{0}\n Version: {1}", displayText, InternetManager.currentPatchManage.AppBundleVersion);
                    // This delegate replaces the caller's callback, so for this code confirming
                    // opens the address held in string 19013 and then returns to the start scene;
                    // the caller's own action never runs.
                    confirmActive = delegate() { Application.OpenURL(SQLString._STRINGDATA_.GetString(19013U));
                        BackToStartScenes(); };
                    break;
                case 119:
                    if (Message.currentExist != null)
                        Message.destroyCurrent();
                    if (m_InterLudeObject != null)
                        Unity3DTools.DestroyGameObject(m_InterLudeObject);
                    displayText = SQLString._STRINGDATA_.GetString(341U);
                    confirmActive = BackToStartScenes;
                    break;
                // 118 and -1 share the cleanup, which also removes the InterludeConnect object; -1
                // shows text 328, 118 shows 5250, and both return to the start scene.
                case 118:
                case -1:
                    if (Message.currentExist != null)
                        Message.destroyCurrent();
                    if (m_InterLudeObject != null)
                        Unity3DTools.DestroyGameObject(m_InterLudeObject);
                    if (InterludeConnect.self != null)
                        Unity3DTools.DestroyGameObject(InterludeConnect.self.gameObject);
                    displayText = (int)receivedResultCode == -1 ? SQLString._STRINGDATA_.GetString(328U) : SQLString._STRINGDATA_.GetString(5250U);
                    confirmActive = BackToStartScenes;
                    break;
                // Fills template 13014 with string 9501 as its {0} argument; if either entry is
                // missing the message is still shown, with empty text. Cases 2 to 4 do the same
                // with 9502, 9503 and 9510.
                case 1:
                    SQLString._STRINGDATA_ stringData1 = SQLString._STRINGDATA_.GetData(13014U);
                    SQLString._STRINGDATA_ stringData2 = SQLString._STRINGDATA_.GetData(9501U);
                    displayText = (stringData2 == null || stringData1 == null) ? string.Empty : string.Format(stringData1.pString, stringData2.pString);
                    break;
                case 2:
                    SQLString._STRINGDATA_ stringData3 = SQLString._STRINGDATA_.GetData(13014U);
                    SQLString._STRINGDATA_ stringData4 = SQLString._STRINGDATA_.GetData(9502U);
                    displayText = (stringData4 == null || stringData3 == null) ? string.Empty : string.Format(stringData3.pString, stringData4.pString);
                    break;
                case 3:
                    SQLString._STRINGDATA_ stringData5 = SQLString._STRINGDATA_.GetData(13014U);
                    SQLString._STRINGDATA_ stringData6 = SQLString._STRINGDATA_.GetData(9503U);
                    displayText = (stringData6 == null || stringData5 == null) ? string.Empty : string.Format(stringData5.pString, stringData6.pString);
                    break;
                case 4:
                    SQLString._STRINGDATA_ stringData7 = SQLString._STRINGDATA_.GetData(13014U);
                    SQLString._STRINGDATA_ stringData8 = SQLString._STRINGDATA_.GetData(9510U);
                    displayText = (stringData8 == null || stringData7 == null) ? string.Empty : string.Format(stringData7.pString, stringData8.pString);
                    break;
                // 5 and 9 share text 6012.
                case 5:
                case 9:
                    SQLString._STRINGDATA_ stringData9 = SQLString._STRINGDATA_.GetData(6012U);
                    displayText = (stringData9 == null) ? string.Empty : stringData9.pString;
                    break;
                #endregion
                #region twitter
                case 75:
                    SQLString._STRINGDATA_ stringData11 = SQLString._STRINGDATA_.GetData(13045U);
                    displayText = (stringData11 == null) ? string.Empty : stringData11.pString;
                    break;
                case 73:
                    SQLString._STRINGDATA_ stringData12 = SQLString._STRINGDATA_.GetData(13043U);
                    displayText = (stringData12 == null) ? string.Empty : stringData12.pString;
                    break;
                case 74:
                    SQLString._STRINGDATA_ stringData13 = SQLString._STRINGDATA_.GetData(13044U);
                    displayText = (stringData13 == null) ? string.Empty : stringData13.pString;
                    break;
                #endregion
                #region gift
                case 77:
                    SQLString._STRINGDATA_ stringData14 = SQLString._STRINGDATA_.GetData(13048U);
                    displayText = (stringData14 == null) ? string.Empty : stringData14.pString;
                    break;
                #endregion
                #region login
                // After confirming, these two login codes send the player back to the previous
                // scene.
                case 27:
                case 78:
                    SQLString._STRINGDATA_ stringData15 = SQLString._STRINGDATA_.GetData(17015U);
                    displayText = (stringData15 == null) ? string.Empty : stringData15.pString;
                    confirmActive = BackToLastScenes;
                    break;
                case 51:
                    SQLString._STRINGDATA_ stringData16 = SQLString._STRINGDATA_.GetData(30U);
                    displayText = (stringData16 == null) ? string.Empty : stringData16.pString;
                    break;
                #endregion
                #region error search
                case 79:
	                SQLString._STRINGDATA_ stringData17 = SQLString._STRINGDATA_.GetData(11012U);
                    displayText = (stringData17 == null) ? string.Empty : stringData17.pString;
                    break;
                #endregion
                #region Error Inputnumber won't enough
                case 82:
	                SQLString._STRINGDATA_ stringData18 = SQLString._STRINGDATA_.GetData(11530U);
                    displayText = (stringData18 == null) ? string.Empty : stringData18.pString;
                    break;
                #endregion
                #region Error letter need more then * than *
                case 83:
                    SQLString._STRINGDATA_ stringData19 = SQLString._STRINGDATA_.GetData(11528U);
                    displayText = (stringData19 == null) ? string.Empty : stringData19.pString;
                    break;
                #endregion
                #region nickname or room name exist
                case 87:
	                SQLString._STRINGDATA_ stringDataNick = SQLString._STRINGDATA_.GetData(7020U);
                    displayText = (stringDataNick == null) ? string.Empty : stringDataNick.pString;
                    break;
                case 88:
                    SQLString._STRINGDATA_ stringDataRoom = SQLString._STRINGDATA_.GetData(11042U);
                    displayText = (stringDataRoom == null) ? string.Empty : stringDataRoom.pString;
                    break;
                case 89:
                    SQLString._STRINGDATA_ stringDataRoom89 = SQLString._STRINGDATA_.GetData(11043U);
                    displayText = (stringDataRoom89 == null) ? string.Empty : stringDataRoom89.pString;
                    break;
                #endregion
                #region timeUp battle

                case 59:
                    displayText = SQLString._STRINGDATA_.GetString(6023U);
                    break;

                #endregion
                #region battle
                // Unlike every other listed code, 103 shows no message: it hides (not destroys)
                // the interlude, removes the battle readiness object and asks ActivitiesManager
                // for fresh world data, then returns before the Store_Convenient and message
                // steps.
                case 103:
                    if (interLudeObject != null)
                        Unity3DTools.SetGameObjectActive(interLudeObject, false);
                    if (BattleReadiness.self != null)
                        Unity3DTools.DestroyGameObject(BattleReadiness.self);
                    if (ActivitiesManager.self != null)
                        ActivitiesManager.self.RequestLatestWorldData();
                    return;
                // 91 to 94 and 99 to 101 also remove the battle readiness object before the
                // message; 95 to 98 leave it in place.
                case 91:
                    displayText = SQLString._STRINGDATA_.GetString(5121U);
                    if (BattleReadiness.self != null)
                        Unity3DTools.DestroyGameObject(BattleReadiness.self);
                    break;
                case 92:
                    displayText = SQLString._STRINGDATA_.GetString(5122U);
                    if (BattleReadiness.self != null)
                        Unity3DTools.DestroyGameObject(BattleReadiness.self);
                    break;
                case 93:
                    displayText = SQLString._STRINGDATA_.GetString(5123U);
                    if (BattleReadiness.self != null)
                        Unity3DTools.DestroyGameObject(BattleReadiness.self);
                    break;
                case 94:
                    displayText = SQLString._STRINGDATA_.GetString(5124U);
                    if (BattleReadiness.self != null)
                        Unity3DTools.DestroyGameObject(BattleReadiness.self);
                    break;
                case 95:
                    displayText = SQLString._STRINGDATA_.GetString(5125U);
                    break;
                case 96:
                    displayText = SQLString._STRINGDATA_.GetString(5126U);
                    break;
                case 97:
                    displayText = SQLString._STRINGDATA_.GetString(5127U);
                    break;
                case 98:
                    displayText = SQLString._STRINGDATA_.GetString(5128U);
                    break;
                case 99:
                    displayText = SQLString._STRINGDATA_.GetString(5132U);
                    if (BattleReadiness.self != null)
                        Unity3DTools.DestroyGameObject(BattleReadiness.self);
                    break;
                case 100:
                    displayText = SQLString._STRINGDATA_.GetString(5133U);
                    if (BattleReadiness.self != null)
                        Unity3DTools.DestroyGameObject(BattleReadiness.self);
                    break;
                case 101:
                    displayText = SQLString._STRINGDATA_.GetString(5134U);
                    if (BattleReadiness.self != null)
                        Unity3DTools.DestroyGameObject(BattleReadiness.self);
                    break;
                case 104:
                    displayText = SQLString._STRINGDATA_.GetString(5140U);
                    break;
                case 105:
                    displayText = SQLString._STRINGDATA_.GetString(5149U);
                    break;
                case 106:
                    displayText = SQLString._STRINGDATA_.GetString(5150U);
                    break;
                case 107:
                    displayText = SQLString._STRINGDATA_.GetString(5151U);
                    break;
                case 108:
                    displayText = SQLString._STRINGDATA_.GetString(5152U);
                    break;
                case 109:
                    displayText = SQLString._STRINGDATA_.GetString(5159U);
                    break;
                case 110:
                    displayText = SQLString._STRINGDATA_.GetString(5160U);
                    break;
                case 111:
                    displayText = SQLString._STRINGDATA_.GetString(5161U);
                    break;
                #endregion
                #region Buttle Health up to 
                // The code itself fills {0}, so string 257 is formatted with "13".
                case 13:
                    displayText = string.Format(SQLString._STRINGDATA_.GetString(257U), ((int)receivedResultCode).ToString());
                    break;
                #endregion
                #region Deck Save
                case 113:
                    displayText = SQLString._STRINGDATA_.GetString(5179);
                    break;
                case 114:
                    displayText = SQLString._STRINGDATA_.GetString(5180);
                    break;
                case 115:
                    displayText = SQLString._STRINGDATA_.GetString(5189);
                    break;
                case 116:
                    displayText = SQLString._STRINGDATA_.GetString(5249);
                    break;
                case 117:
                    displayText = SQLString._STRINGDATA_.GetString(5248);
                    break;
                #endregion
                #region recruit case failed and request exception
                case 121:
                    displayText = SQLString._STRINGDATA_.GetString(3332U);
                    break;
                case 122:
                    displayText = SQLString._STRINGDATA_.GetString(3334U);
                    break;
	            #endregion
                #region Stamina Full
		        case 123:
                    displayText = SQLString._STRINGDATA_.GetString(6030U);
                    break;
	            #endregion
                #region ReturnMemo
		        case 124:
                    displayText = SQLString._STRINGDATA_.GetString(6034U);
                    break;
		        case 125:
                    displayText = SQLString._STRINGDATA_.GetString(6035U);
                    break;
		        case 126:
                    displayText = SQLString._STRINGDATA_.GetString(6036U);
                    break;
		        case 127:
                    displayText = SQLString._STRINGDATA_.GetString(6037U);
                    break;
                case 128:
                    displayText = SQLString._STRINGDATA_.GetString(6038U);
                    break;
                case 129:
                    displayText = SQLString._STRINGDATA_.GetString(6039U);
                    break;
	            #endregion
                #region COOL_TIME_SOLDIER_OUT
		        case 130:
                    displayText = SQLString._STRINGDATA_.GetString(6032U);
                    break;
		        case 131:
                    displayText = SQLString._STRINGDATA_.GetString(6033U);
                    break;
                #endregion
                #region CODE_SERIES_MISSING
                case 132:
                    displayText = SQLString._STRINGDATA_.GetString(13058U);
                    break;
                case 133:
                    displayText = SQLString._STRINGDATA_.GetString(13059U);
                    break;
                case 134:
                    displayText = SQLString._STRINGDATA_.GetString(13060U);
                    break;
                case 135:
                    displayText = SQLString._STRINGDATA_.GetString(13061U);
                    break;
                case 136:
                    displayText = SQLString._STRINGDATA_.GetString(13062U);
                    break;
                case 137:
                    displayText = SQLString._STRINGDATA_.GetString(13063U);
                    break;
                case 138:
                    displayText = SQLString._STRINGDATA_.GetString(13064U);
                    break;
                #endregion
                case 6:
                    displayText = SQLString._STRINGDATA_.GetString(9010U);
                    break;
                // kFailureCode_TargetMercenaryIsDefault: the first mercenary is not dismissed.
                case 65:
                    displayText = SQLString._STRINGDATA_.GetString(4018U);
                    break;
                // Unlisted codes show nothing; the callback, if given, runs at once, just as on
                // SUCCESS.
                default:
                    if (confirmActive != null)
                        confirmActive();
                    return;
            }

            // Reached by every listed code except 103; an open Store_Convenient is told to finish
            // before the message appears.
            if (Store_Convenient.self != null)
                Store_Convenient.self.onFinish();

            // confirmActive here may be the caller's callback, a scene return chosen above, or
            // null.
            Message.StatusMessage(caller, GLoader.TargetLayer.EVENT, displayText, confirmActive);
        }
    }
    #endregion

    #region BaseFlowsInterface实现

    public string updateUrl { get { return m_UpdateUrl; } set { m_UpdateUrl = value; } }
    [SerializeField, HideInInspector]
    private string m_UpdateUrl = string.Empty;

    public string updateDomain { get { return m_UpdateDomain; } set { m_UpdateDomain = value; } }
    [SerializeField, HideInInspector]
    private string m_UpdateDomain = string.Empty;

    /// <summary>
    /// Static, so every BaseFlow subclass and the failure handler read and replace the same
    /// interlude object.
    /// </summary>
    public static GameObject interLudeObject { get { return m_InterLudeObject; } set { m_InterLudeObject = value; } }
    public static GameObject interSperateObject { get { return m_InterSperateObject; } set { m_InterSperateObject = value; } }
    /// <summary>
    /// True when any bit of containFlows is set in the current status; with STOP (zero) it is
    /// always false.
    /// </summary>
    public bool BaseFlowsContain(BASEFLOWSTATUS containFlows) { return (this.m_CurrentStatus & containFlows)!=0; }
    /// <summary>
    /// Marks stages done and does nothing once the flow is already stopped. Passing STOP ends the
    /// whole flow; otherwise the given bits and WAITTING are cleared through currentStatus, whose
    /// setter schedules the next SelfUpdate. Example: status 31 plus WAITTING, finishing AWAKEING
    /// leaves 30, so the next Update runs SQLCONNECT.
    /// </summary>
    public void FinishBaseFlows(BASEFLOWSTATUS finishFlows) 
    {
        if (this.m_CurrentStatus == 0)
            return;

        if (finishFlows == 0)
            currentStatus = BASEFLOWSTATUS.STOP;
        else
            currentStatus &= ~(BASEFLOWSTATUS.WAITTING | finishFlows); ;
    }
    /// <summary>
    /// Writes the field directly rather than through currentStatus, so it schedules no update;
    /// SelfUpdate then stalls until FinishBaseFlows clears the bit.
    /// </summary>
    public void StartBaseFlows() { m_CurrentStatus = m_CurrentStatus | BASEFLOWSTATUS.WAITTING; }

    /// <summary>
    /// Every write through this setter raises m_bSetNeedUpdate, which is how Update learns to
    /// advance the flow.
    /// </summary>
    public BASEFLOWSTATUS currentStatus { get { return this.m_CurrentStatus; } protected set { this.m_CurrentStatus = value; this.m_bSetNeedUpdate = true; } }
    #endregion
    protected BASEFLOWSTATUS m_CurrentStatus = BASEFLOWSTATUS.STOP;
    /// <summary>
    /// Stays false until Start runs; SelfUpdate will not advance any stage before then.
    /// </summary>
    bool m_bStarted = false;
    /// <summary>
    /// Polled each frame by Update; raised by the currentStatus setter and by SelfUpdate while it
    /// must keep retrying.
    /// </summary>
    bool m_bSetNeedUpdate = false;

    #region Instance
    /// <summary>
    /// Holds the most recent flow to reach Awake.
    /// </summary>
    static BaseFlow g_Self = null;
    public static BaseFlow self { get { return g_Self; } }

    /// <summary>
    /// Frees unused assets, keeps the GLoader event and mask roots alive across scene loads, passes
    /// the ActivitiesManager instance and the previously registered flow to
    /// Unity3DTools.DestroyGameObject, then registers itself as self.
    /// </summary>
    protected virtual void Awake()
    {
        Resources.UnloadUnusedAssets();

        DontDestroyOnLoad(GLoader.GameEVENTRoot);
        DontDestroyOnLoad(GLoader.GameMASKRoot);

        Unity3DTools.DestroyGameObject(ActivitiesManager.onlyGet);
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }
    #endregion

    #region unity resource virtual function
	/// <summary>
	/// Loads every stage through currentStatus and runs the first step in this same frame instead
	/// of waiting for Update.
	/// </summary>
	public virtual void Start () 
    {
        this.m_bStarted = true;
        currentStatus = BASEFLOWSTATUS.PREPAREONCE;
        SelfUpdate();
    }
    /// <summary>
    /// Acts only when something asked for an update, so an idle flow costs one flag check per
    /// frame.
    /// </summary>
    void Update() { if (this.m_bSetNeedUpdate) { SelfUpdate(); } }

    /// <summary>
    /// Advances at most one stage per call. While not started or waiting on a stage, it re-raises
    /// the update flag so Update keeps calling it every frame until the stage finishes. Otherwise
    /// it clears the flag, returns if no bits remain, and runs the lowest stage bit still set. A
    /// stage that finishes at once still raises the flag through FinishBaseFlows, so each following
    /// stage begins no earlier than the next frame.
    /// </summary>
    private void SelfUpdate()
    {
        if (!this.m_bStarted || this.BaseFlowsContain(BASEFLOWSTATUS.WAITTING))
        {
            this.m_bSetNeedUpdate = true;
            Debug.Log("step1");
            return;
        }

        this.m_bSetNeedUpdate = false;

        if (this.m_CurrentStatus == BASEFLOWSTATUS.STOP)
            return;

        if (BaseFlowsContain(BASEFLOWSTATUS.AWAKEING))
        {
            Debug.Log("step2");
            // WAITTING is set before the hook, so a hook that finishes synchronously clears it
            // again within this same call.
            StartBaseFlows();
            awakingVirtualFunction();
        }
        else if (BaseFlowsContain(BASEFLOWSTATUS.SQLCONNECT))
        {
            Debug.Log("step3");
            StartBaseFlows();
            sqlConnectVirtualFunction();
        }
        else if (BaseFlowsContain(BASEFLOWSTATUS.INITIALIZEING))
        {
            Debug.Log("step4");
            StartBaseFlows();
            initializeingVirtualFunction();
        }
        else if (BaseFlowsContain(BASEFLOWSTATUS.STARTLOADING))
        {
            Debug.Log("step5");
            StartBaseFlows();
            startloadingVirtualFunction();
        }
        else if (BaseFlowsContain(BASEFLOWSTATUS.FINISH))
        {
            Debug.Log("step6");
            StartBaseFlows();
            finishVirtualFunction();
        }
    }

    /// <summary>
    /// The default stages finish at once; subclasses override them to finish later from load or
    /// request callbacks.
    /// </summary>
    public virtual void awakingVirtualFunction(){FinishBaseFlows(BASEFLOWSTATUS.AWAKEING);}
    /// <summary>
    /// Without an SQLiteManager the stage finishes at once; otherwise it stays waiting until
    /// openSQLiteConnection calls back.
    /// </summary>
    public virtual void sqlConnectVirtualFunction() 
    {
        if (SQLiteManager.self == null)
        {
            this.FinishBaseFlows(BASEFLOWSTATUS.SQLCONNECT);
            return;
        }
        SQLiteManager.self.openSQLiteConnection(delegate()
        {
            this.FinishBaseFlows(BASEFLOWSTATUS.SQLCONNECT);
        });
    }
    public virtual void initializeingVirtualFunction() { FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING); }
    public virtual void startloadingVirtualFunction() { FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING); }
    /// <summary>
    /// Clearing FINISH, the last bit, leaves zero, so the flow reads as STOP before its object is
    /// destroyed.
    /// </summary>
    public virtual void finishVirtualFunction()
    {
        FinishBaseFlows(BASEFLOWSTATUS.FINISH);

        Unity3DTools.DestroyGameObject(this.gameObject);
    }
    #endregion

    #region receivedResultCode functions
    /// <summary>
    /// Closes the current message and loads GLoader.g_LastSceneLevel with no completion callback;
    /// the confirm action for codes 27 and 78.
    /// </summary>
    public static void BackToLastScenes()
    {
        Message.destroyCurrent();
        GLoader.startBeforeLoadLevel(GLoader.g_LastSceneLevel,null);
    }

    /// <summary>
    /// Closes the current message; outside MainStart it loads MainStart and destroys the
    /// EventManager component once loading completes. Inside MainStart only the message closes.
    /// </summary>
    public static void BackToStartScenes()
    {
        Message.destroyCurrent();
        if (GLoader.g_CurrentSceneLevel != LevelFlows.MainStart)
        {
            GLoader.startBeforeLoadLevel(LevelFlows.MainStart, delegate()
            {
                Unity3DTools.DestroyMonoBehaviour(EventManager.self);
            });
        }
    }
    #endregion


}
