/*
 * Wraps one SQLite connection to a database file under Application.persistentDataPath, held in a
 * static singleton with a static file name. Opening runs as a coroutine on SQLiteManager.self: it
 * checks that the SQLite asset bundle entry and the database file are present, asks
 * InternetManager to download them when needed and waits frame by frame, then opens the connection
 * and calls the success listener. Once open, ExecuteCommand and ExecuteQuery each run one
 * statement inside its own transaction, committing on success and rolling back on an exception.
 */
using UnityEngine;
using System.Collections;
using static ObleFen.GameManager.GLoader;
using System;
using System.IO;
using System.Data;

using Mono.Data.Sqlite;

public class SQLiteActives : IDisposable
{

    SqliteConnection    m_DBConnection;
    SqliteCommand       m_DBCommand;

    private static SQLiteActives g_Self = null;
    private static WWW g_CurrentDownloader = null;

    private static string g_SQLiteName = string.Empty;

    public static string ReadLocation { get { return READURLBASE + g_SQLiteName; } }
    public static string READURLBASE { get { return Application.persistentDataPath + "/"; } }
    /// <summary>
    /// Builds the connection string, e.g. "URI=file:" + persistentDataPath + "/" + file name.
    /// </summary>
    public static string DataLocation { get { return DATABASEDOMAIN + ReadLocation; } }
    public static string DATABASEDOMAIN { get { return "URI=file:"; } }

    public static SQLiteActives self { get { return g_Self; } }
    public static WWW currentDownloader { get { return g_CurrentDownloader; } }

    /// <summary>
    /// The file name is replaced on every call, but the instance is created only once and then
    /// reused.
    /// </summary>
    public static void instance(string fileName)
    {
        g_SQLiteName = fileName;

        if (g_Self == null)
        {
            g_Self = new SQLiteActives();
        }
    }

    public static void openSQLiteConnection(string fileName, voidListener successListener, voidListener failedListener) 
    { 
        instance(fileName); 
        openSQLiteConnection(successListener, failedListener); 
    }

    /// <summary>
    /// Returns without calling either listener when no SQLiteManager or instance exists or a
    /// tracked download is still running; the coroutine is hosted by SQLiteManager because this
    /// class is not a MonoBehaviour.
    /// </summary>
    public static void openSQLiteConnection(voidListener successListener, voidListener failedListener)
    {
        if (SQLiteManager.self == null || g_Self == null || (g_CurrentDownloader != null && !g_CurrentDownloader.isDone))
        {
            return;
        }

        SQLiteManager.self.StartCoroutine(g_Self.OpenSQLiteDB(successListener, failedListener));
    }

    public ConnectionState ConnectedStates()
    {
        if (m_DBConnection == null)
        {
            return ConnectionState.Closed;
        }

        return m_DBConnection.State;
    }

    public static string dataBaseName { get { return g_SQLiteName; } }

    /// <summary>
    /// Expects a transaction already attached to m_DBCommand. Returns the affected row count, or -1
    /// after a rollback when execution or commit throws.
    /// </summary>
    private int ExecuteCommand()
    {
        try
        {
            int result = m_DBCommand.ExecuteNonQuery();
            m_DBCommand.Transaction.Commit();
            return result;
        }
        catch
        {
            m_DBCommand.Transaction.Rollback();
            return -1;
        }
    }

    public int ExecuteCommand(string sqlQuery)
    {
        // Returns -1 without touching the database when the connection is missing or not open, or
        // the text is empty.
        if (m_DBConnection == null || m_DBConnection.State != ConnectionState.Open || string.IsNullOrEmpty(sqlQuery))
        {
            return -1;
        }

        if (m_DBCommand == null)
        {
            m_DBCommand = m_DBConnection.CreateCommand();
        }

        SqliteTransaction sqliteTranaction = m_DBConnection.BeginTransaction();

        // A new command is created on every call, so it carries only this statement and its
        // transaction.
        m_DBCommand = m_DBConnection.CreateCommand();
        m_DBCommand.CommandText = sqlQuery;
        m_DBCommand.Transaction = sqliteTranaction;

        return ExecuteCommand();
    }

    /// <summary>
    /// The transaction is committed right after ExecuteReader returns, before the caller reads any
    /// rows; on an exception it is rolled back and null returned.
    /// </summary>
    private SqliteDataReader ExecuteQuery()
    {
        try
        {
            SqliteDataReader result = m_DBCommand.ExecuteReader();
            m_DBCommand.Transaction.Commit();
            return result;
        }
        catch
        {
            m_DBCommand.Transaction.Rollback();
            return null;
        }
    }

    public SqliteDataReader ExecuteQuery(string sqlQuery)
    {
        if (m_DBConnection == null || m_DBConnection.State != ConnectionState.Open || string.IsNullOrEmpty(sqlQuery))
        {
            return null;
        }

        if (m_DBCommand == null)
        {
            m_DBCommand = m_DBConnection.CreateCommand();
        }

        SqliteTransaction sqliteTranaction = m_DBConnection.BeginTransaction();

        // Unlike ExecuteCommand, the same command object is reused, with only its text and
        // transaction replaced.
        m_DBCommand.CommandText = sqlQuery;
        m_DBCommand.Transaction = sqliteTranaction;

        return ExecuteQuery();
    }


    private IEnumerator OpenSQLiteDB(voidListener successListener, voidListener failedListener)
    {
        if (string.IsNullOrEmpty(g_SQLiteName))
        {
            if (failedListener != null)
            {
                failedListener();
            }

            yield break;
        }
        
        AssetBundleInfo theLoadTarget = null;
        // The SQLite bundle is looked up by SQLiteScriptable.FloderName in the shared bundle
        // table; if it or the InternetManager is missing, the download step is skipped and the
        // file at ReadLocation is opened as it is.
        yield return theLoadTarget = AssetsBundlesLoader.searchAssetBundleInfo(SQLiteScriptable.FloderName);

        InternetManager currentInternetManager = InternetManager.currentPatchManage;
        if (theLoadTarget != null && currentInternetManager != null)
        {
            if (!Directory.Exists(READURLBASE))
            {
                Directory.CreateDirectory(READURLBASE);
            }

            // A download is requested when the file is absent, the bundle is not loaded, or its
            // version is not in Unity's cache.
            if (!File.Exists(ReadLocation) || theLoadTarget.selfAssetBundle == null || !theLoadTarget.isVersionCaching)
            {
                currentInternetManager.requestForDownload(theLoadTarget, AssetBundleInfo.DOWNLOADTYPE.SqliteNeed);
            }

            // Waits frame by frame until both the bundle and the file are present; when every
            // download has ended without them, only the failure listener is called.
            while (theLoadTarget.selfAssetBundle == null || !File.Exists(ReadLocation))
            {
                if (currentInternetManager.processCount <= 0)
                {
                    if (failedListener != null)
                    {
                        failedListener();
                    }
                    yield break;
                }
                yield return null;
            }
        }

        // A first open creates the connection; a later open closes the current one and points it
        // at the current DataLocation before opening again.
        if (m_DBConnection == null)
        {
            yield return m_DBConnection = new SqliteConnection(DataLocation);
        }
        else
        {
            CloseSQLiteDB();
            m_DBConnection.ConnectionString = DataLocation;
        }

        // An exception from Open is not caught here, so it ends the coroutine without calling
        // either listener.
        m_DBConnection.Open();

        if (successListener != null)
        {
            successListener();
        }
    }

    /// <summary>
    /// Disposes the command, then closes, disposes and clears the pool for the connection; a field
    /// that was never created is skipped.
    /// </summary>
    public void CloseSQLiteDB()
    {
        if (m_DBCommand != null)
        {
            m_DBCommand.Dispose();
        }

        if (m_DBConnection != null)
        {
            m_DBConnection.Close();
            m_DBConnection.Dispose();
            SqliteConnection.ClearPool(m_DBConnection);            
        }
    }

    public void Dispose()
    {
        CloseSQLiteDB();
    }



}
