/*
 * Tracks which game and patch servers the client talks to and runs asset bundle downloads from the
 * patch server. Callers queue AssetBundleInfo requests through requestForDownload. Each frame,
 * Update starts at most one queued request on a new DownLoadManage component, with no more than
 * five running at once, and finish moves a completed request into the finished list. When nothing
 * is queued or running, Update sends the configured message to sendTarget once and then clears
 * every list and loader. The static staticInstance holds the one persistent GameObject, and the
 * URL properties build addresses from the selected connect types.
 */
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu(""),RequireComponent(typeof(InternetManager))]
public class InternetManager : MonoBehaviour
{
    public  enum PATCHCONNECTTYPE { NONE, FY, GarnorexTest, GarnorexServer };    
    /// <summary>
    /// The connect type picks the game server host in oauthRemoteHost; any type without a case
    /// there, including every type after TW_1758, falls through to the loopback default.
    /// </summary>
    public enum SERVERTYPE { NONE, FY_Inner,FY_Outside ,Garnorex_46, Garnorex_server, Garnorex_iOS ,TW_1758,
        // Other server builds the windows check for.
        ALBUM, PRESERVER, INDONESIA, KAOPU, gReview, SYSTEMCLOSED };
    public const string INTERNETFLOADERNAME = "Internet";
    public const string INTERNETMANAGERNAME = "InternetManager";
    [HideInInspector]
    GameObject m_SendTarget = null;
    
    [HideInInspector, SerializeField]
    SERVERTYPE m_ConnectType   = SERVERTYPE.NONE;
    [HideInInspector, SerializeField]
    PATCHCONNECTTYPE m_PatchConnectType = PATCHCONNECTTYPE.NONE;
    
    [HideInInspector,SerializeField]
    string m_ActiveDomain = string.Empty;
    [HideInInspector,SerializeField]
    string   m_PatchDomain           = string.Empty;
    [HideInInspector, SerializeField]
    string   m_Version               = string.Empty;
    [HideInInspector, SerializeField]
    string m_AppBundleVersion = string.Empty;
    [HideInInspector]
    string   m_SendTargetMethod      = string.Empty;

    [HideInInspector]
    Queue<AssetBundleInfo>          m_RequestsForDownload = new Queue<AssetBundleInfo>();                
    [HideInInspector]
    SortedList<string, AssetBundleInfo> m_DownloadingRequest = new SortedList<string, AssetBundleInfo>();                
    [HideInInspector]
    List < DownLoadManage> m_WaitForFinish = new List<DownLoadManage>();                            
    [HideInInspector]
    List<AssetBundleInfo> m_FinishDownloads = new List<AssetBundleInfo>();                

    static GameObject g_selfInstance                                     = null;

    static string MapControlUrl = string.Empty;

    static SQLString._STRINGDATA_ g_ProceLabel   = SQLString._STRINGDATA_.GetData(306u);


    public string serverConnect
    {get{return urlPrefix+activeDomain+@"/";}}   
    public string activeDomain
    {get{return m_ActiveDomain;}set{m_ActiveDomain = value;}} 
    public string patchConnect
    {get{return urlPatchPrefix+patchDomain;}}   
    public string patchDomain
    {get{return m_PatchDomain;}set{m_PatchDomain = value;}} 

    #region version model
    /// <summary>
    /// Builds a new one-entry map that sends the current version under the key serverversion.
    /// </summary>
    public Dictionary<string, string> serverVersionParams()
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("serverversion", m_Version);        
        return parms;
    }

    public string version
    {
        get { return m_Version; }
        set { m_Version = value; }
    } 
    public string AppBundleVersion
    {
        get { return m_AppBundleVersion; }
        set { m_AppBundleVersion = value; }
    }
    #endregion

    #region send model
    public GameObject sendTarget
    {
        get { return m_SendTarget; }
        set { m_SendTarget = value;}
    }
    public string sendTargetMethod
    {
        get{ return m_SendTargetMethod;} 
        set { m_SendTargetMethod = value; }
    } 
    #endregion

    #region single instance model
    public static InternetManager currentPatchManage
    {
        get
        {
            if (g_selfInstance != null)
            {
                return g_selfInstance.GetComponent<InternetManager>();
            }

            return null;
        }
    }

    public static GameObject staticInstance
    {
        get
        {
            return g_selfInstance;
        }
        // Replacing the instance destroys the previous GameObject first, then renames the new one
        // and keeps it across scene loads, so it and its download components survive scene
        // changes.
        set
        {
            Unity3DTools.DestroyGameObject(g_selfInstance);
            g_selfInstance = value;

            if (g_selfInstance != null)
            {

                g_selfInstance.name = InternetManager.INTERNETFLOADERNAME;
                g_selfInstance.transform.position = Vector3.zero;

                GameObject.DontDestroyOnLoad(g_selfInstance);
            }
        }
    }   
    #endregion


    #region connect and version
    public SERVERTYPE connectType
    { get { return m_ConnectType; } set { m_ConnectType = value; } }

    public PATCHCONNECTTYPE patchConnectType
    { get { return m_PatchConnectType; } set { m_PatchConnectType = value; } }

    public string urlPrefix {
        get {
            return string.Format("http://{0}/" , oauthRemoteHost);
        }
    }

    public string urlPatchPrefix
    {
        get
        {
            return string.Format("http://{0}/", patchRemoteHost);
        }
    }

    public string MapConnenctUrl { get {return MapControlUrl; } }
    /// <summary>
    /// A non-empty value set here overrides every connect type in oauthRemoteHost until it is set
    /// back to empty or null.
    /// </summary>
    public static void SetMapControlUrl(string pMapIP)
    {
        MapControlUrl = pMapIP;
    }

        public string patchRemoteHost
        {
            get
            {
            switch (m_PatchConnectType)
                {
                    case PATCHCONNECTTYPE.NONE:
                        return "127.0.0.1";                    
                    case PATCHCONNECTTYPE.FY:
                        return "203.0.113.10";
                    case PATCHCONNECTTYPE.GarnorexTest:
                        return "203.0.113.20";
                    case PATCHCONNECTTYPE.GarnorexServer:
                        return "patch.example/data";
                    default:
                        return "127.0.0.1";
                }
            }
        }


        public  string oauthRemoteHost
        {
            get
            {
                // MapControlUrl takes priority whenever it is non-empty; otherwise the host comes
                // from m_ConnectType.
                if (string.IsNullOrEmpty(MapControlUrl))
                {
                    switch (m_ConnectType)
                    {
                        case SERVERTYPE.FY_Inner:
                            return "192.168.50.2";

                        case SERVERTYPE.FY_Outside:
                            return "203.0.113.10";
                        
                        case SERVERTYPE.Garnorex_46:
                            return "203.0.113.20";
                        
                        case SERVERTYPE.Garnorex_server:
                            return "203.0.113.30";
                          case SERVERTYPE.Garnorex_iOS:
                            return "203.0.113.30";

                        case SERVERTYPE.TW_1758:
                            return "203.0.113.10";

                        case SERVERTYPE.NONE:
                        default:
                            return "127.0.0.1";
                    }
                }
                else
                {
                    return MapControlUrl;
                }
            }
        }

        public ushort oauthRemotePort
        {
            get
            {                
                return 62002; 
            }
        }
    #endregion
    public string httpPatchURL
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:   
                    return string.Empty + patchConnect + "/iOS/";

                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:

                    return string.Empty + patchConnect + "/OSX/";

                case RuntimePlatform.Android:
                    return string.Empty + patchConnect + "/Android/";

                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:                    
                    return string.Empty + patchConnect + "/Windows/";

                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.OSXWebPlayer:

                    return string.Empty + patchConnect + "/WebPlayer/";

                default:

                    return string.Empty;
            }
        }
    }

    public void startDownloadVersion(GLoader.voidListenerByWWW completeListener)
    {
        startDownloadVersion( completeListener, null);

    }

    /// <summary>
    /// Reuses the AssetsBundlesLoader on this GameObject or adds one, then asks it for version.tsv
    /// under the platform patch folder; the one-argument overload passes null as the failure
    /// listener.
    /// </summary>
    public void startDownloadVersion(GLoader.voidListenerByWWW completeListener, GLoader.voidListenerByException failureListener)
    {

        AssetsBundlesLoader loader = this.gameObject.GetComponent<AssetsBundlesLoader>();
        if (loader == null)
        {
            loader = this.gameObject.AddComponent<AssetsBundlesLoader>();
        }

        loader.startVersionDownload(httpPatchURL + "version.tsv", completeListener, failureListener);
    }

    public string processLabel
    {
        get
        {
            // While the text entry is missing, it is looked up again on every read, and a fixed
            // English label is used in its place.
            if (g_ProceLabel == null)
            {
                g_ProceLabel = SQLString._STRINGDATA_.GetData(306u);
            }         

            // Example: 3 queued, 2 in flight and 5 finished insert "5 / 10" into the format.
            return g_ProceLabel == null ? "Update DataBase Now" : String.Format(g_ProceLabel.pString, processCount+ " / "+totalProcessCount);
        }
    }

    public int processCount
    {
        get
        {
            return m_RequestsForDownload.Count + m_WaitForFinish.Count;
        }
    }

    public int totalProcessCount
    {
        get
        {
            return m_RequestsForDownload.Count + m_WaitForFinish.Count + m_FinishDownloads.Count;
        }
    }

    public float currentDownLoadRate
    {
        get
        {
            // Each finished download counts as 1 and each running one adds its downloadRate.
            // Example: 5 finished, two loaders at 0.5 and 0.25, and 3 queued give (5 + 0.75) / 10
            // = 0.575.
            float finishcount = m_FinishDownloads.Count*1f;
            float downloadingRate = 0f;
            foreach (DownLoadManage downloading in m_WaitForFinish)
            {
                downloadingRate += downloading.downloadRate;
            }

            float maxRate = totalProcessCount *1f;

            return (downloadingRate+finishcount)/ maxRate;
        }

    }

    public void requestForDownload(List<AssetBundleInfo> theRequestList )
    {
        // A null list is ignored; each item goes through the single-request overload with the
        // WhenNeed type.
        if(theRequestList == null)
        {
            return;
        }

        foreach (AssetBundleInfo bundleInfo in theRequestList )
        {
            requestForDownload(bundleInfo);
        }

    }

    public void requestForDownload(AssetBundleInfo theStartRequest)
    {
        requestForDownload(theStartRequest, AssetBundleInfo.DOWNLOADTYPE.WhenNeed);
    }

    public void requestForDownload(AssetBundleInfo theStartRequest,  AssetBundleInfo.DOWNLOADTYPE needType)
    {

        AssetBundleInfo pCheckingAssetBundle = null;

        // Skips null, a request already in the queue, and any file whose name is in flight.
        // Finished requests are not checked, so a finished file can be queued again.
        if (theStartRequest == null || m_RequestsForDownload.Contains(theStartRequest) || m_DownloadingRequest.TryGetValue(theStartRequest.fileName, out pCheckingAssetBundle) )
        {
            return;
        }

        // Queues the request only when it is not version-cached or has no loaded bundle, unless
        // SqliteNeed forces the download. The chosen type is written onto the request itself
        // before it is enqueued.
        if (!theStartRequest.isVersionCaching || theStartRequest.selfAssetBundle ==null || needType == AssetBundleInfo.DOWNLOADTYPE.SqliteNeed )
        {
            theStartRequest.currentDownLoadType = needType;
            m_RequestsForDownload.Enqueue(theStartRequest);            
        }
    }

    public void Update()
    {
        int requestforDownload = m_RequestsForDownload.Count;
        int waiting = m_WaitForFinish.Count;

        // The idle branch runs on every frame while nothing is queued or running. The message goes
        // out at most once because the target and method are cleared right after it.
        // RequireReceiver makes Unity report an error if no component receives it.
        if (requestforDownload <= 0 && waiting <= 0)
        {
            if (m_SendTarget != null && !string.IsNullOrEmpty(m_SendTargetMethod) )
            {
                m_SendTarget.SendMessage(m_SendTargetMethod, SendMessageOptions.RequireReceiver);
            }

            m_SendTarget = null;
            m_SendTargetMethod = null;

            clearAllDownload();
            return;
        }

        // Starts nothing when the queue is empty or five loaders are already running; otherwise
        // exactly one request starts this frame.
        if (requestforDownload <= 0 || waiting >= 5)
        {
            return;
        }

        AssetBundleInfo newProcessRequest = m_RequestsForDownload.Dequeue();

        // Each download gets its own DownLoadManage component on this GameObject and is registered
        // in both in-flight collections before it starts.
        DownLoadManage newdownLoader = this.gameObject.AddComponent<DownLoadManage>();

        // The fileName must not already be a key, because SortedList.Add throws on a duplicate
        // key.
        m_DownloadingRequest.Add(newProcessRequest.fileName, newProcessRequest);    
        m_WaitForFinish.Add(newdownLoader);        

        newdownLoader.startDownloadActive (httpPatchURL, newProcessRequest);
    }

    /// <summary>
    /// Moves the loader's request out of the in-flight collections and into the finished list. The
    /// loader component stays on the GameObject until clearAllDownload destroys it.
    /// </summary>
    public void finish(DownLoadManage theFinishDownLoader)
    {                
        m_WaitForFinish.Remove(theFinishDownLoader);
        m_DownloadingRequest.Remove(theFinishDownLoader.currentProcess.fileName);    

        m_FinishDownloads.Add(theFinishDownLoader.currentProcess);        
    }

    /// <summary>
    /// Empties the lists, then stops and destroys every DownLoadManage on this GameObject,
    /// including any that are not in m_WaitForFinish.
    /// </summary>
    public void clearAllDownload()
    {
        m_RequestsForDownload.Clear();
        m_WaitForFinish.Clear();
        m_FinishDownloads.Clear();

        DownLoadManage[] allLoadComps = this.gameObject.GetComponents<DownLoadManage>();
        foreach( DownLoadManage remove in allLoadComps)
        {            
            remove.StopAllCoroutines();
            Unity3DTools.DestroyMonoBehaviour(remove);
        }
    }
    

}
