/*
 * Scene-persistent MonoBehaviour singleton that holds the database name and extension type and
 * forwards connection requests to SQLiteActives, which also runs its opening coroutine on this
 * component. It closes the shared connection when destroyed, and separately builds login parameter
 * dictionaries from the SDK account id and token.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.Utilities.Common;
using static ObleFen.GameManager.GLoader;

[AddComponentMenu(null)]
public class SQLiteManager : MonoBehaviour {

    public const string WORDATLAS = "Word";
    public const string FONTFLODER = "PictureFont";

    public enum PATHVERISONTYPE : int
    {
        TW
        , JP
    }

    public enum DBTYPE : byte
    {
        SQLITE,
        DB,
    }

    [HideInInspector]
    [SerializeField]
    DBTYPE                              m_DBType;
    public SQLiteManager.PATHVERISONTYPE m_PathVerisonType;
    [SerializeField]
    [HideInInspector]
    string m_SQLiteURL                = string.Empty;

    [HideInInspector]
    private static SQLiteManager g_Self = null;

    public DBTYPE dbtype { get { return m_DBType; } set { m_DBType = value; } }
    public string dburl { get { return m_SQLiteURL; } set { m_SQLiteURL = value; } }
    
    public static Dictionary<string,string> loginParams()
    {
        return loginParams(null);
    }
    /// <summary>
    /// Adds account id, token and platform name (e.g. "Android") to the given dictionary or a new
    /// one; Dictionary.Add throws if the caller's dictionary already holds any of these keys.
    /// </summary>
    public static Dictionary<string, string > loginParams( Dictionary<string, string > baseParams)
    {
        if (baseParams == null)
        {
            baseParams = new Dictionary<string, string>();
        }

        string accId = GarnorexSDK.GarnorexID;
        string token = GarnorexSDK.GarnorexToken;
        baseParams.Add("garnorexauthaccid", accId);
        baseParams.Add("garnorexauthtoken", token);
        baseParams.Add("runtimedevicetype", System.Enum.GetName(typeof(RuntimePlatform), Application.platform));

        return baseParams;
    }

    public string FileName
    {
        get
        {
            // Empty when no base name is set; otherwise the extension follows the type, so "data"
            // with SQLITE gives "data.sqlite" and with DB gives "data.db".
            if (string.IsNullOrEmpty(m_SQLiteURL))
            {
                return string.Empty;
            }

            string theOutput = string.Empty;
            switch (m_DBType)
            {
                case DBTYPE.SQLITE:
                    theOutput = ".sqlite";
                    break;

                case DBTYPE.DB:
                    theOutput = ".db";
                    break;

                default:
                    return theOutput;
            }

            return m_SQLiteURL + theOutput;
        }
    }

    public static SQLiteManager self { get { return g_Self; } }

    void Awake()
    {
        // Destroys the game object of any earlier instance, so the newest one becomes self and
        // survives scene loads.
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;

        DontDestroyOnLoad(gameObject);
    }
    
    /// <summary>
    /// 連結數據庫
    /// </summary>
    public void openSQLiteConnection(voidListener successListener)
    {
        openSQLiteConnection(successListener, null);
    }
    
    /// <summary>
    /// 連結數據庫
    /// </summary>
    public void openSQLiteConnection( voidListener successListener, voidListener failedListener )
    {
        // When this component is SQLiteManager.self, this also stops an opening coroutine left
        // from an earlier call, because SQLiteActives starts it here.
        StopAllCoroutines();
        SQLiteActives.openSQLiteConnection(FileName, successListener, failedListener);
    }


    public void closeConnection()
    {
        SQLiteActives sql = SQLiteActives.self;
        if (sql == null)
        {
            return;
        }

        sql.CloseSQLiteDB();
    }

    void OnDestroy()
    {
        closeConnection();
    }
}
