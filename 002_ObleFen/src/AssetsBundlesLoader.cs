/*
 * Keeps one static, name-sorted table of asset bundle entries shared by every instance, and fills
 * it from a remote version list. startVersionDownload fetches the list with WWW; on success the
 * table is cleared, each line is parsed into an AssetBundleInfo, and only then is the caller's
 * completion listener run. The search methods then pick entries by cache and load state: not
 * cached or not loaded, cached but not loaded, or not cached and matching the user's lieutenant.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.User;

[AddComponentMenu( null )]
public class AssetsBundlesLoader : MonoBehaviour
{
    [HideInInspector]
    private static SortedDictionary<string, AssetBundleInfo> g_RemoteABInfoList = new SortedDictionary<string, AssetBundleInfo>();

    /// <summary>
    /// Unloads each loaded bundle while keeping objects already taken from it, lets Unity free
    /// assets no longer referenced, then empties the table.
    /// </summary>
    public static void clearAssetBundlesLists()
    {
        foreach (KeyValuePair<string, AssetBundleInfo> theTargetInfo in g_RemoteABInfoList)
        {
            AssetBundleInfo theValue = theTargetInfo.Value;
            if (theValue.selfAssetBundle != null)
            {
                theValue.selfAssetBundle.Unload(false);
            }
        }

        Resources.UnloadUnusedAssets();
        g_RemoteABInfoList.Clear();
    }

    /// <summary>
    /// Lines that fail to parse, such as blank ones, are skipped without notice.
    /// </summary>
    public static void pushAssetBundlesLists( string assetBundleInfoString )
    {
        AssetBundleInfo received = null;
        if (!AssetBundleInfo.Parse(assetBundleInfoString, out received))
        {
            return;
        }

        pushAssetBundlesLists(received);
    }

    public static void pushAssetBundlesLists( AssetBundleInfo pushTarget )
    {
        AssetBundleInfo findUpAssetBundle = null;

        if (pushTarget == null || string.IsNullOrEmpty(pushTarget.fileName))
        {
            return;
        }

        // An entry with the same file name is replaced, so the last line for a name wins; removing
        // it first keeps Add from throwing on the duplicate key.
        if (g_RemoteABInfoList.TryGetValue(pushTarget.fileName, out findUpAssetBundle ))
        {
            g_RemoteABInfoList.Remove(pushTarget.fileName);
        }

        g_RemoteABInfoList.Add(pushTarget.fileName, pushTarget);
    }

    public static AssetBundleInfo searchAssetBundleInfo( string theTargetName )
    {
        AssetBundleInfo  theOutput = null;

        if (string.IsNullOrEmpty(theTargetName))
        {
            return theOutput;
        }

        if (g_RemoteABInfoList.TryGetValue(theTargetName, out theOutput))
        {
            return theOutput;
        }

        return null;
    }


    /// <summary>
    /// Names absent from the table are skipped; an entry is returned when its version is not cached
    /// or no bundle is loaded for it, that is, when it still needs downloading or loading.
    /// </summary>
    public static List<AssetBundleInfo> searchAllAssetBundleInfo(List<string> theTargetName)
    {
        List<AssetBundleInfo> theOutput = new List<AssetBundleInfo>();

        foreach (string targetString in theTargetName)
        {
            AssetBundleInfo theLoadTarget;
            if (g_RemoteABInfoList.TryGetValue(targetString, out theLoadTarget))
            {
                if (!theLoadTarget.isVersionCaching || theLoadTarget.selfAssetBundle == null)
                {
                    theOutput.Add(theLoadTarget);
                }
            }
        }

        return theOutput;
    }
    
    //Load all Object, but not load AssetBundle done.
    public static List<AssetBundleInfo> searchAllVersionedAssetBundleInfo()
    {
        List<AssetBundleInfo> theOutput = new List<AssetBundleInfo>();

        foreach (AssetBundleInfo theTargetInfo in g_RemoteABInfoList.Values)
        {
            if (theTargetInfo == null)
            {
                continue;
            }

            if (theTargetInfo.isVersionCaching && theTargetInfo.selfAssetBundle == null)
            {
                theOutput.Add(theTargetInfo);
            }
        }

        return theOutput;
    }

    public static List<AssetBundleInfo> SearchAllLieutenantVoiceAssetBundle(UserParams userParam)
    {
        List<AssetBundleInfo> theOutput = new List<AssetBundleInfo>();

        foreach (var something in g_RemoteABInfoList)
        {
            var value = something.Value;
            if (value == null || value.isVersionCaching)
            {
                continue;
            }

            // A substring test of the file-name key against the lieutenant value's text.
            if (something.Key.Contains(userParam.lieutenant.ToString()))
            {
                theOutput.Add(value);
            }
        }

        return theOutput;
    }

    public void startVersionDownload(string versionPath, voidListenerByWWW onDownloadComplete, voidListenerByException onDownloadError)
    {
        // Stops any earlier list download on this component, so two downloads cannot rebuild the
        // table at once.
        StopAllCoroutines();
        StartCoroutine(this.DownloadCall(versionPath, onDownloadComplete, onDownloadError));
    }

    void onRemoteVersionTextDownloadComplete(WWW download)
    {
        clearAssetBundlesLists();

        // Splitting on both characters turns each CRLF into an extra empty entry, which Parse
        // rejects as having one field.
        string[] spliter = download.text.Split(new char[] { '\r', '\n' });
        foreach (string targetText in spliter)
        {
            pushAssetBundlesLists(targetText);
        }
    }

    private IEnumerator DownloadCall(string requestFilePath
        , voidListenerByWWW onDownloadComplete, voidListenerByException onDownloadError)
    {
        WWW download = null;
        // Yielding the WWW suspends the coroutine until the request finishes.
        yield return download = new WWW(requestFilePath);
        yield return download.isDone;

        // Success means empty error text. The table is rebuilt before onDownloadComplete, so the
        // listener sees the new entries; a failure only reaches onDownloadError, wrapped in an
        // Exception.
        bool bSuccess = string.IsNullOrEmpty(download.error);
        if (bSuccess)
        {
            onRemoteVersionTextDownloadComplete(download);

            if (onDownloadComplete != null)
            {
                onDownloadComplete(download);
            }
        }
        else if (!bSuccess && onDownloadError != null)
        {
            onDownloadError(new Exception(download.error));
        }
    }

}
