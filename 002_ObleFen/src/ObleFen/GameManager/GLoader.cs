/*
 * Static helper for an NGUI-based UI stack and the scene flow around it. It names five UI layers
 * (MAIN, GUI, SUBGUI, EVENT, MASK), each with a Unity layer and tags for its camera, root and
 * panel, and exposes properties that find those objects by tag. Coroutines load network manager
 * prefabs from Resources. The startBeforeLoadLevel and startAfterLoadLevel calls run scene changes
 * as additive async loads hosted on InternetManager.currentPatchManage, destroy three layer roots
 * first, and track the previous and current LevelFlows. Only one load runs at a time:
 * g_CurrentSceneAsync is set while a load is awaited, and new requests are dropped until it is
 * cleared. ReleaseAll resets this static state and the shared parameter stores, and the class also
 * declares the callback delegate types used across the game code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Chat;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.Post;

namespace ObleFen.GameManager
{
    public class GLoader : IDisposable
    {
        public const float MAXRATE = 100f;
        /// <summary>
        /// Standard .NET percent formats with 0, 1 and 2 decimals: 0.256 becomes about 26 %, 25.6 %
        /// and 25.60 %, with the symbol and spacing set by the current culture.
        /// </summary>
        public const string BASERATEFORMAT = "P0";
        public const string BASERATEFORMATAFTER1 = "P1";
        public const string BASERATEFORMATAFTER2 = "P2";

        /*UI 관련 작업 */
        public const string MAINOBJECTTAG = "MAINObject";
        public const string GAMEDATATAG = "GameData";

        /// <summary>
        /// Each layer uses one Unity layer name plus three tags, for its camera, root and panel;
        /// getLayerName, getPanelGameObject and getGameObjectLocalPositionFromPanel map between
        /// these names and the TargetLayer values.
        /// </summary>
        public const string MAINLAYERNAME = "MAIN";
        public const string MAINCAMERATAG = "MAINCamera";
        public const string MAINROOTTAG = "MAINRoot";
        public const string MAINPANELTAG = "MAINPanel";

        public const string GUILAYERNAME = "GUI";
        public const string GUICAMERATAG = "GUICamera";
        public const string GUIROOTTAG = "GUIRoot";
        public const string GUIPANELTAG = "GUIPanel";

        public const string SUBGUILAYERNAME = "SUBGUI";
        public const string SUBGUICAMERATAG = "SUBGUICamera";
        public const string SUBGUIROOTTAG = "SUBGUIRoot";
        public const string SUBGUIPANELTAG = "SUBGUIPanel";

        public const string EVENTLAYERNAME = "EVENT";
        public const string EVENTCAMERATAG = "EVENTCamera";
        public const string EVENTROOTTAG = "EVENTRoot";
        public const string EVENTPANELTAG = "EVENTPanel";

        public const string MASKLAYERNAME = "MASK";
        public const string MASKCAMERATAG = "MASKCamera";
        public const string MASKROOTTAG = "MASKRoot";
        public const string MASKPANELTAG = "MASKPanel";

        #region 멀티 씬 여러군데서 관.....
        /// <summary>
        /// Before each scene load, g_LastSceneLevel takes the old g_CurrentSceneLevel;
        /// clearLastLoad and ReleaseAll reset them.
        /// </summary>
        public static LevelFlows g_LastSceneLevel = LevelFlows.NoneScene;
        public static LevelFlows g_CurrentSceneLevel = LevelFlows.NoneScene;

        /// <summary>
        /// Each property runs FindGameObjectWithTag again on every read, with no caching, so it
        /// reflects the objects present in the scene at that moment.
        /// </summary>
        public static GameObject GameMAINCamera { get { return GameObject.FindGameObjectWithTag(MAINCAMERATAG); } }
        public static GameObject GameMAINRoot { get { return GameObject.FindGameObjectWithTag(MAINROOTTAG); } }
        public static GameObject GameMAINPanel { get { return GameObject.FindGameObjectWithTag(MAINPANELTAG); } }

        public static GameObject GameGUICamera { get { return GameObject.FindGameObjectWithTag(GUICAMERATAG); } }
        public static GameObject GameGUIRoot { get { return GameObject.FindGameObjectWithTag(GUIROOTTAG); } }
        public static GameObject GameGUIPanel { get { return GameObject.FindGameObjectWithTag(GUIPANELTAG); } }

        public static GameObject GameSUBGUICamera { get { return GameObject.FindGameObjectWithTag(SUBGUICAMERATAG); } }
        public static GameObject GameSUBGUIRoot { get { return GameObject.FindGameObjectWithTag(SUBGUIROOTTAG); } }
        public static GameObject GameSUBGUIPanel { get { return GameObject.FindGameObjectWithTag(SUBGUIPANELTAG); } }

        public static GameObject GameEVENTCamera { get { return GameObject.FindGameObjectWithTag(EVENTCAMERATAG); } }
        public static GameObject GameEVENTRoot { get { return GameObject.FindGameObjectWithTag(EVENTROOTTAG); } }
        public static GameObject GameEVENTPanel { get { return GameObject.FindGameObjectWithTag(EVENTPANELTAG); } }

        public static GameObject GameMASKCamera { get { return GameObject.FindGameObjectWithTag(MASKCAMERATAG); } }
        public static GameObject GameMASKRoot { get { return GameObject.FindGameObjectWithTag(MASKROOTTAG); } }
        public static GameObject GameMASKPanel { get { return GameObject.FindGameObjectWithTag(MASKPANELTAG); } }

        public static IEnumerator loadPatchManager(voidListener finishActiveListener)
        {
            // The prefab is only instantiated when no InternetManager instance is recorded, so
            // repeated calls keep the first one.
            if (InternetManager.staticInstance == null)
            {
                GameObject theSource = null;
                // LayerPath gives "NGUI/{0}/InternetManager", and formatting it with "Internet"
                // gives the Resources path "NGUI/Internet/InternetManager".
                string pSource = LayerPath("InternetManager");
                // Resources.Load is synchronous; yielding its result only makes the coroutine wait
                // a frame before going on.
                yield return theSource = Resources.Load(string.Format(pSource, "Internet"), typeof(GameObject)) as GameObject;

                InternetManager.staticInstance = GameObject.Instantiate(theSource) as GameObject;
            }

            // The listener runs whether or not a new instance was created.
            if (finishActiveListener != null)
            {
                finishActiveListener();
            }
        }

        /// <summary>
        /// RequestFlow매니저 로드
        /// </summary>
        /// <param name="finishActiveListener"></param>
        /// <param name="responseReceivedProcesser"></param>
        /// <returns></returns>
        public static IEnumerator loadRequestFlowManager(voidListener finishActiveListener, voidListenerByResultCodeAndMonoBehaviourAndVoidListener responseReceivedProcesser)
        {
            // Any existing manager is destroyed first, so each call replaces it rather than adding
            // a second one.
            Unity3DTools.DestroyGameObject(RequestFlowManager.staticInstance);

            GameObject theSource = null;
            // Resolves to "NGUI/Internet/RequestFlowManager" once formatted below.
            string pSource = LayerPath(typeof(RequestFlowManager).Name);
            yield return theSource = Resources.Load(string.Format(pSource, "Internet"), typeof(GameObject)) as GameObject;

            GameObject theInstantiateGameObject = GameObject.Instantiate(theSource) as GameObject;
            RequestFlowManager.staticInstance = theInstantiateGameObject.GetComponent<RequestFlowManager>();
            // This handler is what RequestFlow.httpResponseProcess calls on timeouts, transport
            // errors and server-reported failures.
            RequestFlowManager.staticInstance.baseFailurePorcesser = responseReceivedProcesser;

            if (finishActiveListener != null)
            {
                finishActiveListener();
            }
        }
        #endregion

        /// <summary>
        /// The five base values run 0 to 4 from the front layer (MASK) to the back layer (MAIN);
        /// the int overload of getPanelGameObject casts to this enum. Every alias shares one of
        /// those five values, so a switch on an alias lands in the case for its base layer.
        /// </summary>
        public enum TargetLayer
        {
            MASKGUI = 0,
            EVENTGUI,
            SUBNGUI,
            NGUI,
            MAINGUI,
            // Other names the callers use for these five layers, each set to the layer its windows go on.
            HideLayer = MASKGUI, Loading = MASKGUI, MASK = MASKGUI, mask = MASKGUI, INTERLUDE = MASKGUI,
            TopLAYER = MASKGUI, FRAME = MASKGUI, SYSTEM = MASKGUI, LayerDTL = MASKGUI,
            Event = EVENTGUI, EVENT = EVENTGUI, Common = EVENTGUI,
            _UILayer_WindowsLayer = SUBNGUI, Default = SUBNGUI, nowLevel = SUBNGUI,
            MessageLayerOne = SUBNGUI, Pop_Layer = SUBNGUI, LAYER_WINDOW = SUBNGUI, Secondary = SUBNGUI,
            EMERGENCY = SUBNGUI, Wnd = SUBNGUI, TopMost = SUBNGUI, Top = SUBNGUI, LAYER_SUB_3D = SUBNGUI,
            TargetLayer_BattleUI = SUBNGUI, UIPANEL_LAYER = SUBNGUI, Map = SUBNGUI, UIPanel_Small = SUBNGUI,
            Title_Content = SUBNGUI, MovieMid = SUBNGUI, LAYER_UI = SUBNGUI, WNDLayer = SUBNGUI,
            E_DIALOG = SUBNGUI, Second = SUBNGUI, High = SUBNGUI, FIRST = SUBNGUI, UICamera = SUBNGUI,
            NONE = SUBNGUI, MAIL_WND = SUBNGUI, SECOND = SUBNGUI, WebView = SUBNGUI, Dialog = SUBNGUI,
            DelayBuildLayer = SUBNGUI, LayerPopup = SUBNGUI, TopLayer = SUBNGUI, MESSAGE = SUBNGUI,
            FadeBackTop = NGUI, UI = NGUI, Scence = NGUI, OtherWNDLayer = NGUI, FRONT = NGUI,
            FORWARD = NGUI, LocalLayer = NGUI, BaseFlowLAYER = NGUI, PAGE_BASE = NGUI, Front = NGUI,
            Bottom = NGUI, WND = NGUI, PunchLayer = NGUI, MAIN = NGUI, Shining = NGUI, UI_7 = NGUI,
            MID_LAYER = NGUI, DEFAULT_UI = NGUI, Local = NGUI, CACHE = NGUI, TOP_LAYER = NGUI,
            Command_Content = NGUI, StaticLayer = NGUI, GUILAYER = NGUI, SLOT_LAYER = NGUI, Third = NGUI,
            BattleLayer = NGUI, E_START_DOWNLOAD = NGUI, Augur = NGUI, Common3 = NGUI, UIBASE = NGUI,
            STORE = NGUI, MERCENARYCARD_DRAG = NGUI, WINDOW = NGUI, Active = NGUI, BottomMost = NGUI,
            LayerWnd = NGUI, LoadToUILayer_Current = NGUI, UITop = NGUI, BigAlert = NGUI, MainLayer = NGUI,
            Instance = NGUI, Prompt = NGUI, WEB = NGUI, TargetLayer_BattleHUD = NGUI,
            NGUIResidentLayer = NGUI, ACTIVE_LAYER = NGUI, BACK_LAYER = NGUI, UI_Background = NGUI,
            LAYER3 = NGUI, LayerUI = NGUI, HUD_TOP_ITEMS = NGUI, UIPanel = NGUI, Normal = NGUI,
            SCR_NT = NGUI,
            ActiveLayer = MAINGUI, Base = MAINGUI, TIP = MAINGUI, scence_background = MAINGUI,
            MainLAYER = MAINGUI, BACKGROUND = MAINGUI, BACK = MAINGUI
        }

        /// <summary>
        /// Maps a layer value to its Unity layer name; a value outside 0 to 4 matches no case and
        /// gives an empty string.
        /// </summary>
        public static string getLayerName(TargetLayer theLayer)
        {
            string resultLayerString = string.Empty;
            switch(theLayer)
            {
                case TargetLayer.MASKGUI:
                    resultLayerString = MASKLAYERNAME;
                    break;
                case TargetLayer.EVENTGUI:
                    resultLayerString = EVENTLAYERNAME;
                    break;
                case TargetLayer.SUBNGUI:
                    resultLayerString = SUBGUILAYERNAME;
                    break;
                case TargetLayer.NGUI:
                    resultLayerString = GUILAYERNAME;
                    break;
                case TargetLayer.MAINGUI:
                    resultLayerString = MAINLAYERNAME;
                    break;
            }

            return resultLayerString;
        }

        public static GameObject getPanelGameObject(int nLayer)
        {
            // Casts the raw number directly: 0 gives the MASK panel, 4 the MAIN panel, and any
            // other number gives null.
            return getPanelGameObject((TargetLayer)nLayer);
        }

        public static GameObject getPanelGameObject(TargetLayer theLayer)
        { 
            // Stays null for an out-of-range value, and is also null when no object carries the
            // panel tag.
            GameObject resultGameObject = null;

            switch(theLayer)
            {
                case TargetLayer.MASKGUI:
                    resultGameObject = GLoader.GameMASKPanel;
                    break;
                case TargetLayer.EVENTGUI:
                    resultGameObject = GLoader.GameEVENTPanel;
                    break;
                case TargetLayer.SUBNGUI:
                    resultGameObject = GLoader.GameSUBGUIPanel;
                    break;
                case TargetLayer.NGUI:
                    resultGameObject = GLoader.GameGUIPanel;
                    break;
                case TargetLayer.MAINGUI:
                    resultGameObject = GLoader.GameMAINPanel;
                    break;
            }

            return resultGameObject;
        }

        /// <summary>
        /// 패널을 기준으로 게임들의 포지션을 재설정
        /// </summary>
        /// <param name="checkTarget"></param>
        /// <returns></returns>
        public static Vector3 getGameObjectLocalPositionFromPanel(GameObject checkTarget, Vector3 offset)
        {
            if (checkTarget == null)
            {
                return Vector3.zero;
            }

            // The layer name of the target picks which panel is the reference; a target on any
            // other Unity layer gives Vector3.zero.
            string layerName = LayerMask.LayerToName(checkTarget.layer);

            Vector3 baseVector = Vector3.zero;
            switch (layerName)
            {
                case GLoader.MASKLAYERNAME:
                    baseVector = GLoader.GameMASKPanel.transform.position;
                    break;
                case GLoader.EVENTLAYERNAME:
                    baseVector = GLoader.GameEVENTPanel.transform.position;
                    break;
                case GLoader.SUBGUILAYERNAME:
                    baseVector = GLoader.GameSUBGUIPanel.transform.position;
                    break;
                case GLoader.GUILAYERNAME:
                    baseVector = GLoader.GameGUIPanel.transform.position;
                    break;
                case GLoader.MAINLAYERNAME:
                    baseVector = GLoader.GameMAINPanel.transform.position;
                    break;
                default:
                    return Vector3.zero;
            }

            Vector3 setPosition = checkTarget.transform.position;
            // The result is a world-space difference, not a transformed local position: a target
            // at (5,2,0), a panel at (1,1,0) and an offset of (0,1,0) give (4,2,0).
            return setPosition - baseVector + offset;
        }

        /// <summary>
        /// Returns "NGUI/{0}", leaving the {0} placeholder for the caller's string.Format.
        /// </summary>
        public static string LayerPath()
        {
            return LayerPath(string.Empty);
        }

        public static string LayerPath(string pFloderPath)
        {
            string path = "NGUI/{0}";

            // A folder name goes after the placeholder, so "Popup" gives "NGUI/{0}/Popup"; null or
            // empty leaves "NGUI/{0}".
            if (!string.IsNullOrEmpty(pFloderPath))
            {
                path += "/" + pFloderPath;
            }

            return path;
        }

        /// <summary>
        /// 게임오브젝트 생성
        /// </summary>
        /// <param name="source"></param>
        /// <param name="parentSource"></param>
        /// <param name="pName"></param>
        /// <param name="pLayerName"></param>
        /// <returns></returns>
        public static GameObject Instantiate(GameObject source, GameObject parentSource, string pName, string pLayerName, out bool bSetLeyer)
        {
            // The source prefab's own position is treated as an offset from the parent: a parent
            // at (0,10,0) and a prefab at (2,0,0) put the copy at (2,10,0).
            GameObject Instance = GameObject.Instantiate(source, parentSource.transform.position + source.transform.position, source.transform.rotation) as GameObject;
            // The copy is deactivated before it is named, parented and layered, so the caller must
            // activate it when ready.
            Unity3DTools.SetGameObjectActive(Instance, false);

            Instance.name = pName;
            // Setting transform.parent keeps the world position computed above.
            Instance.transform.parent = parentSource.transform;
            // bSetLeyer is false only when setLayer receives a null object; it is not affected by
            // whether the layer name resolved.
            bSetLeyer = setLayer(Instance, pLayerName, true);

            return Instance;
        }

        /// <summary>
        /// 게임오브젝트 레이어 셋팅
        /// </summary>
        /// <param name="setGameObject"></param>
        /// <param name="pLayerName"></param>
        /// <returns></returns>
        static bool setLayer(GameObject setGameObject, string pLayerName, bool bothChild)
        {
            // LayerMask.NameToLayer returns -1 for a layer name it does not know, and that value
            // is passed on as it is.
            int nLayer = LayerMask.NameToLayer(pLayerName);
            return setLayer(setGameObject, nLayer, bothChild);
        }

        /// <summary>
        /// 게임오브젝트 레이어 셋팅
        /// </summary>
        /// <param name="setGameObject"></param>
        /// <param name="nLayer"></param>
        /// <returns></returns>
        static bool setLayer(GameObject setGameObject, int nLayer, bool bothChild)
        {
            if (setGameObject == null)
            {
                return false;
            }

            if (bothChild)
            {
                // Passing true includes inactive children, which matters because Instantiate has
                // just deactivated the copy; the array also contains the object's own transform.
                Transform[] theTransforms = setGameObject.GetComponentsInChildren<Transform>(true);
                foreach(Transform theTransform in theTransforms)
                {
                    theTransform.gameObject.layer = nLayer;
                }
            }
            else
            { 
                setGameObject.layer = nLayer;
            }

            return true;
        }

        /// <summary>
        /// Non-null only while a load coroutine waits on it; it is cleared as soon as that load
        /// completes.
        /// </summary>
        private static AsyncOperation g_CurrentSceneAsync = null;
        public static bool isSceneProcessDone
        {
            get
            {
                if (g_CurrentSceneAsync == null)
                {
                    // With no load in progress the flow counts as done, which is what lets the
                    // load coroutines start.
                    return true;
                }

                return g_CurrentSceneAsync.isDone;
            }
        }

        public static string getSceneFlowString
        {
            get
            {
                // Outside a load there is no message. During a load, the text comes from one
                // string-table entry while loading and another once done, formatted with the
                // loaded level name.
                if (g_CurrentSceneAsync == null)
                {
                    return string.Empty;
                }

                ObleFen.GameData.SQLString._STRINGDATA_ theData = null;
                if (g_CurrentSceneAsync.isDone)
                {
                    theData = ObleFen.GameData.SQLString._STRINGDATA_.GetData(304);
                }
                else
                {
                    theData = ObleFen.GameData.SQLString._STRINGDATA_.GetData(303);
                }

                return theData == null ? string.Empty : string.Format(theData.pString, Application.loadedLevelName);
            }
        }

        /// <summary>
        /// The MAIN, GUI and SUBGUI roots are destroyed because the next load is additive and would
        /// otherwise stack new roots on the old ones; the EVENT and MASK roots stay across scene
        /// changes.
        /// </summary>
        private static void beforeAdditiveAsync()
        {
            Unity3DTools.DestroyGameObject(GameMAINRoot);
            Unity3DTools.DestroyGameObject(GameGUIRoot);
            Unity3DTools.DestroyGameObject(GameSUBGUIRoot);
        }

        // 이걸로만 변경하게 함시다.
        public static void startBeforeLoadLevel(string loadTargetLevel) { startBeforeLoadLevel(loadTargetLevel, null); }
        /// <summary>
        /// The coroutine runs on the InternetManager behaviour, so that object must exist, and the
        /// load stops if it is destroyed.
        /// </summary>
        public static void startBeforeLoadLevel(string loadTargetLevel, voidListener Listener_BeforeLoading)
        {
            InternetManager patchManager = InternetManager.currentPatchManage;
            patchManager.StartCoroutine(beforeLoadLevel(loadTargetLevel, Listener_BeforeLoading));
        }
        private static IEnumerator beforeLoadLevel(string loadTargetLevel, voidListener Listener_BeforeLoading)
        {
            // An empty name, or a load already running, drops the request silently, and the
            // listener does not run.
            if (string.IsNullOrEmpty(loadTargetLevel) || !isSceneProcessDone)
            {
                yield break;
            }            

            // The listener runs before the roots are destroyed, so it can still reach the old
            // scene's UI.
            if(Listener_BeforeLoading != null)
            {
                Listener_BeforeLoading();
            }

            beforeAdditiveAsync();

            g_LastSceneLevel = g_CurrentSceneLevel;
            // Enum.Parse is case-sensitive here and throws for a name that is not in LevelFlows.
            // At this point the listener has already run and the roots are already gone. Unlike
            // the LevelFlows overload, "NoneScene" is accepted.
            g_CurrentSceneLevel = (LevelFlows)Enum.Parse(typeof(LevelFlows), loadTargetLevel);

            // Assigning the operation before yielding makes isSceneProcessDone false for the whole
            // wait; the coroutine resumes once Unity finishes the load.
            yield return g_CurrentSceneAsync = Application.LoadLevelAdditiveAsync(Enum.GetName(typeof(LevelFlows), g_CurrentSceneLevel));
            g_CurrentSceneAsync = null;

            yield break;
        }

        public static void startBeforeLoadLevel(LevelFlows loadLevel) { startBeforeLoadLevel(loadLevel, null); }
        public static void startBeforeLoadLevel(LevelFlows loadLevel, voidListener Listener_BeforeLoading)
        {
            InternetManager patchManager = InternetManager.currentPatchManage;
            patchManager.StartCoroutine(beforeLoadLevel(loadLevel, Listener_BeforeLoading));
        }
        private static IEnumerator beforeLoadLevel(LevelFlows loadLevel, voidListener Listener_BeforeLoading)
        {
            // Rejects numbers cast to LevelFlows that are not defined members, the NoneScene
            // value, and any request made while another load runs.
            if (!Enum.IsDefined(typeof(LevelFlows), loadLevel) || loadLevel == LevelFlows.NoneScene || !isSceneProcessDone)
            {
                yield break;
            }

            if(Listener_BeforeLoading != null)
            {
                Listener_BeforeLoading();
            }

            beforeAdditiveAsync();

            g_LastSceneLevel = g_CurrentSceneLevel;
            g_CurrentSceneLevel = loadLevel;

            yield return g_CurrentSceneAsync = Application.LoadLevelAdditiveAsync(Enum.GetName(typeof(LevelFlows), g_CurrentSceneLevel));
            g_CurrentSceneAsync = null;
            
            yield break;
        }

        /// <summary>
        /// 현재 씬이 로딩되고, 뒤이어 비동기로 로드
        /// </summary>
        /// <param name="loadLevel"></param>
        /// <param name="Listener_AfterLoading"></param>
        public static void startAfterLoadLevel(LevelFlows loadLevel) { startAfterLoadLevel(loadLevel, null); }
        public static void startAfterLoadLevel(LevelFlows loadLevel, voidListener Listener_AfterLoading)
        {
            InternetManager patchManager = InternetManager.currentPatchManage;
            patchManager.StartCoroutine(afterLoadLevel(loadLevel, Listener_AfterLoading));
        }
        private static IEnumerator afterLoadLevel(LevelFlows loadLevel, voidListener Listener_AfterLoading)
        {
            // Unlike beforeLoadLevel, NoneScene passes this check, and there is no listener before
            // the load.
            if (!Enum.IsDefined(typeof(LevelFlows), loadLevel) || !isSceneProcessDone)
            {
                yield break;
            }

            beforeAdditiveAsync();

            g_LastSceneLevel = g_CurrentSceneLevel;
            g_CurrentSceneLevel = loadLevel;

            yield return g_CurrentSceneAsync = Application.LoadLevelAdditiveAsync(Enum.GetName(typeof(LevelFlows), g_CurrentSceneLevel));
            g_CurrentSceneAsync = null;

            // The listener runs only after the new scene has finished loading, and never when the
            // request was rejected above.
            if (Listener_AfterLoading != null)
            {
                Listener_AfterLoading();
            }

            yield break;
        }

        public static void clearLastLoad()
        {
            g_LastSceneLevel = LevelFlows.NoneScene;
        }

        public static void ReleaseAll()
        {
            // Runs first, before the download manager and parameter stores below are cleared.
            Resources.UnloadUnusedAssets();
            InternetManager manager =  InternetManager.currentPatchManage;
            if(manager!=null)
            {
                manager.clearAllDownload();
            }
            g_LastSceneLevel = LevelFlows.NoneScene;
            g_CurrentSceneLevel = LevelFlows.NoneScene;

            // Empties the five static parameter collections; GData is emptied through Close, which
            // leaves its currentLevel unchanged.
            PostsSetParams.Clear();
            ChatsSetParams.Clear();
            FriendDataSetParams.Clear();
            NewRequestesParams.Clear();
            FriendUserDataSetParams.Clear();

            GData currentGData = GData.Instance;
            if(currentGData != null)
            {
                currentGData.Close();
            }
        }

        /// <summary>
        /// ReleaseAll acts only on static state, so disposing any GLoader resets everything for
        /// every user.
        /// </summary>
        public void Dispose()
        {
            ReleaseAll();
        }

        public delegate void voidListenerByInt(int nSetValue);
        public delegate void voidListenerByUint(uint uSetValue);

        public delegate void voidListenerByFloat(float fFloat);

        public delegate void voidListener();

        public delegate bool boolListener();

        public delegate void voidListenerByException(Exception exceptions);

        public delegate void voidListenerByString(string pStrValue);

        public delegate void voidListenerByUintParams(uint[] uSetParam);

        public delegate void voidListenerByBool(bool bSetValue);

        public delegate bool boolListenerByString(string pStrValue);

        public delegate void voidListenerByBaseParams(BaseParams receivedParams);

        public delegate void voidListenerByWWW(WWW LoadWWW);

        public delegate bool boolListenerByWWW(WWW LoadWWW);

        public delegate void voidListenerByGameObject(GameObject gameObject);

        public delegate bool boolListenerByGameObject(GameObject gameObject);

        public delegate void voidListenerByRequestFlow(RequestFlow requestFlow);

        public delegate uint uintListener();

        public delegate string stringListener();

        public delegate void voidListenerByAudioClip(AudioClip audioClip);

        /// <summary>
        /// Signature of RequestFlowManager.baseFailurePorcesser: it receives the result code, the
        /// calling behaviour and the request's own failure callback, to run or skip as it decides.
        /// </summary>
        public delegate void voidListenerByResultCodeAndMonoBehaviourAndVoidListener(ServerResultCode resultCode, MonoBehaviour caller, voidListener activeListener);

        public delegate IEnumerator ienumeratorListenerByGameObject(GameObject gameObject);
    }
}
