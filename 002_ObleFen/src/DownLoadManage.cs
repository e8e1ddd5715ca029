/*
 * Runs one asset bundle download as a single-use component. startDownloadActive stores the
 * AssetBundleInfo, then either finishes at once when a cached bundle is already loaded, or starts
 * a coroutine. For SqliteNeed targets, that coroutine first fetches the database file and writes
 * it to disk. It then loads the bundle through Unity's version cache and stores it on the info.
 * finishSelf ends both paths: it reports this component to the current InternetManager, clears
 * both fields and destroys the component, so each instance serves one target.
 */
using UnityEngine;

using System.IO;

using System.Collections;
using ObleFen.GameManager;

[AddComponentMenu(null)]
public partial class DownLoadManage : MonoBehaviour
{
	// Resource folders (and the loading prefab) the battle screens load from.
	public const string BattleGUI = "BattleGUI";
	public const string BattleMain = "BattleMain";
	public const string BattleMaps = "BattleMaps";
	public const string BattleAnimas = "BattleAnimas";
	public const string BattleEffects = "BattleEffects";
	public const string Interlude = "Interlude";
	public const string Loading = "Loading";

	/// <summary>
	/// Holds the WWW in flight. It is reassigned for the database step and again for the bundle
	/// step, so downloadRate tracks whichever step is running.
	/// </summary>
	[HideInInspector]
	private WWW 							m_downLoadTarget				= null;

	[HideInInspector]
	private AssetBundleInfo					m_ProcessTarget					= null;
	
	#region static ensureResChanged

	/// <summary>
	/// 取得下載進度
	/// </summary>
	public float downloadRate
	{ 
		get
		{
			return ((null == this.m_downLoadTarget) ? 0f : this.m_downLoadTarget.progress);
		}
	}

	/// <summary>
	/// 取得目前 loading的資料
	/// </summary>
	public AssetBundleInfo currentProcess
	{
		get
		{
			return this.m_ProcessTarget;
		}
	}

	/// <summary>
	/// 執行下載流程
	/// </summary>
	/// <param name="assetBundleSourcePath">組合後準備讀取的網址</param>
	/// <param name="theDownloadSource">當前下載目標</param>
	public void startDownloadActive(string assetBundleSourcePath, AssetBundleInfo theDownloadSource)
	{
		this.m_ProcessTarget = theDownloadSource;
		// Both conditions must hold. A cached version whose bundle is not yet loaded still goes
		// through downloadAssetBundle.
		if(this.m_ProcessTarget.isVersionCaching && (null != this.m_ProcessTarget.selfAssetBundle))
		{
			// 如果當前檔案在本地已有取得並快取過，則不需再次下載
			this.finishSelf();
		}
		else
		{
			// 開始下載流程
			base.StartCoroutine(this.downloadAssetBundle(assetBundleSourcePath));
		}
	}

	#endregion

	/// <summary>
	/// 下載、紀錄目標的Script
	/// </summary>
	/// <returns>系統標準 Enumerator</returns>
	private IEnumerator downloadAssetBundle(string requestFilePath)
	{
		// 藉由requestFilePath，設定readPath
		this.m_ProcessTarget.readPath = requestFilePath;
		if(AssetBundleInfo.DOWNLOADTYPE.SqliteNeed == this.m_ProcessTarget.currentDownLoadType)
		{
			// The database is fetched again when caching is off or the file is missing. A failed
			// fetch keeps any old file, and the flow still goes on to the bundle.
			if(!this.m_ProcessTarget.isVersionCaching || !File.Exists(SQLiteActives.ReadLocation))
			{
				yield return this.m_downLoadTarget = new WWW(this.m_ProcessTarget.readPath + SQLiteActives.dataBaseName);
				yield return this.m_downLoadTarget.isDone;
				if(!Directory.Exists(SQLiteActives.READURLBASE))
				{
					Directory.CreateDirectory(SQLiteActives.READURLBASE);
				}
				// On success, the old file is removed and then replaced with the whole downloaded byte array.
				if(string.IsNullOrEmpty(m_downLoadTarget.error))
				{
					if(File.Exists(SQLiteActives.ReadLocation))
					{
						File.Delete(SQLiteActives.ReadLocation);
					}
					File.WriteAllBytes(SQLiteActives.ReadLocation, m_downLoadTarget.bytes);
				}
				m_downLoadTarget.Dispose();
			}
		}
		// Yielding the WWW suspends until it completes. On error, selfAssetBundle keeps its
		// previous value, and finishSelf runs either way.
		yield return this.m_downLoadTarget = WWW.LoadFromCacheOrDownload(m_ProcessTarget.readTarget, m_ProcessTarget.versionNumber);
		yield return this.m_downLoadTarget.isDone;

		// 產生結果後做處理
		if(string.IsNullOrEmpty(m_downLoadTarget.error))
		{
			this.m_ProcessTarget.selfAssetBundle = m_downLoadTarget.assetBundle;
		}
		this.finishSelf();

		yield break;
	}

	/// <summary>
	/// 下載流程完畢後進行清理工作
	/// </summary>
	void finishSelf()
	{
		base.StopAllCoroutines();
		
		InternetManager theInternetUI = InternetManager.currentPatchManage;
		if(null != theInternetUI)
		{
			theInternetUI.finish(this);
		}
		
		this.m_downLoadTarget = null;
		this.m_ProcessTarget = null;
		ObleFen.Utilities.Common.Unity3DTools.DestroyMonoBehaviour(this);
	}

	void OnDestroy()
	{
	}
}
