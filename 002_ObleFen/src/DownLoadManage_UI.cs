/*
 * Loads a UI prefab and places it under a panel, running the work as a coroutine on the caller's
 * MonoBehaviour. The shorter LoadUI and LoadUIAsync overloads fill in what they omit and reach one
 * of two eight-parameter forms. Those forms check the caller, optionally stop its coroutines, and
 * start loadUICoroutine or loadUIAsyncCoroutine. Both coroutines try Resources first, then fall
 * back to an asset bundle keyed by folder or UI name, downloading it through InternetManager and
 * waiting for it. The result is instantiated through GLoader. The async pair differs only in
 * starting its finish listener as a coroutine.
 */
using UnityEngine;

using System.Collections;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

// 主 class
public partial class DownLoadManage : MonoBehaviour
{
	#region UI of Active
	// UI 下載行為，由 GLoader 執行
	public static void LoadUI(	MonoBehaviour						caller,
								bool								bStopAll,
								GLoader.TargetLayer					layerType,
								string								pUIName,
								GameObject							parentObject,
								GLoader.voidListenerByGameObject	Listener_LoadGameObjectFinsish,
								GLoader.voidListener				Listener_LoadGameObjectError)
	{
		LoadUI(caller, bStopAll, layerType, string.Empty, pUIName, parentObject, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	/// <summary>
	/// Overloads without bStopAll pass false, so the caller's other coroutines keep running.
	/// </summary>
	public static void LoadUI(	MonoBehaviour						caller,
								GLoader.TargetLayer					layerType,
								string								pUIName,
								GameObject							parentObject,
								GLoader.voidListenerByGameObject	Listener_LoadGameObjectFinsish,
								GLoader.voidListener				Listener_LoadGameObjectError)
	{
		LoadUI(caller, false, layerType, string.Empty, pUIName, parentObject, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUI(	MonoBehaviour						caller,
								GLoader.TargetLayer					layerType,
								string								pFloderName,
								string								pUIName,
								GameObject							parentObject,
								GLoader.voidListenerByGameObject	Listener_LoadGameObjectFinsish,
								GLoader.voidListener				Listener_LoadGameObjectError)
	{
		LoadUI(caller, false, layerType, pFloderName, pUIName, parentObject, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUI(	MonoBehaviour						caller,
								bool								bStopAll,
								GLoader.TargetLayer					layerType,
								string								pUIName,
								GLoader.voidListenerByGameObject	Listener_LoadGameObjectFinsish,
								GLoader.voidListener				Listener_LoadGameObjectError)
	{
		// Overloads without a parentObject pass null, and the coroutine then uses GLoader's panel
		// for layerType.
		LoadUI(caller, bStopAll, layerType, string.Empty, pUIName, null, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUI(	MonoBehaviour						caller,
								bool								bStopAll,
								GLoader.TargetLayer					layerType,
								string								pFloderName,
								string								pUIName,
								GLoader.voidListenerByGameObject	Listener_LoadGameObjectFinsish,
								GLoader.voidListener				Listener_LoadGameObjectError)
	{
		LoadUI(caller, bStopAll, layerType, pFloderName, pUIName, null, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	// The forms without an error listener load the same way and report no failure.
	public static void LoadUI(MonoBehaviour caller, bool bStopAll, GLoader.TargetLayer layerType, string pFloderName, string pUIName, GLoader.voidListenerByGameObject Listener_LoadGameObjectFinsish) { LoadUI(caller, bStopAll, layerType, pFloderName, pUIName, Listener_LoadGameObjectFinsish, null); }

	public static void LoadUI(	MonoBehaviour						caller,
								GLoader.TargetLayer					layerType,
								string								pUIName,
								GLoader.voidListenerByGameObject	Listener_LoadGameObjectFinsish,
								GLoader.voidListener				Listener_LoadGameObjectError)
	{
		// With only a UI name, the folder is empty, so the UI name serves as both the Resources
		// name and the bundle key.
		LoadUI(caller, false, layerType, string.Empty, pUIName, null, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUI(MonoBehaviour caller, GLoader.TargetLayer layerType, string pUIName, GLoader.voidListenerByGameObject Listener_LoadGameObjectFinsish) { LoadUI(caller, layerType, pUIName, Listener_LoadGameObjectFinsish, null); }

	public static void LoadUI(	MonoBehaviour						caller,
								GLoader.TargetLayer					layerType,
								string								pFloderName,
								string								pUIName,
								GLoader.voidListenerByGameObject	Listener_LoadGameObjectFinsish,
								GLoader.voidListener				Listener_LoadGameObjectError)
	{
		LoadUI(caller, false, layerType, pFloderName, pUIName, null, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUI(MonoBehaviour caller, GLoader.TargetLayer layerType, string pFloderName, string pUIName, GLoader.voidListenerByGameObject Listener_LoadGameObjectFinsish) { LoadUI(caller, layerType, pFloderName, pUIName, Listener_LoadGameObjectFinsish, null); }
	#endregion

	#region UI of Async
	public static void LoadUIAsync(	MonoBehaviour								caller,
									bool										bStopAll,
									GLoader.TargetLayer							layerType,
									string										pUIName,
									GameObject									parentObject,
									GLoader.ienumeratorListenerByGameObject		Listener_LoadGameObjectFinsish,
									GLoader.voidListener						Listener_LoadGameObjectError)
	{
		LoadUIAsync(caller, bStopAll, layerType, string.Empty, pUIName, parentObject, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUIAsync(	MonoBehaviour								caller,
									GLoader.TargetLayer							layerType,
									string										pUIName,
									GameObject									parentObject,
									GLoader.ienumeratorListenerByGameObject		Listener_LoadGameObjectFinsish,
									GLoader.voidListener						Listener_LoadGameObjectError)
	{
		LoadUIAsync(caller, false, layerType, string.Empty, pUIName, parentObject, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUIAsync(	MonoBehaviour								caller,
									GLoader.TargetLayer							layerType,
									string										pFloderName,
									string										pUIName,
									GameObject									parentObject,
									GLoader.ienumeratorListenerByGameObject		Listener_LoadGameObjectFinsish,
									GLoader.voidListener						Listener_LoadGameObjectError)
	{
		LoadUIAsync(caller, false, layerType, pFloderName, pUIName, parentObject, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUIAsync(	MonoBehaviour								caller,
									bool										bStopAll,
									GLoader.TargetLayer							layerType,
									string										pUIName,
									GLoader.ienumeratorListenerByGameObject		Listener_LoadGameObjectFinsish,
									GLoader.voidListener						Listener_LoadGameObjectError)
	{
		LoadUIAsync(caller, bStopAll, layerType, string.Empty, pUIName, null, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUIAsync(	MonoBehaviour								caller,
									bool										bStopAll,
									GLoader.TargetLayer							layerType,
									string										pFloderName,
									string										pUIName,
									GLoader.ienumeratorListenerByGameObject		Listener_LoadGameObjectFinsish,
									GLoader.voidListener						Listener_LoadGameObjectError)
	{
		LoadUIAsync(caller, bStopAll, layerType, pFloderName, pUIName, null, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUIAsync(	MonoBehaviour								caller,
									GLoader.TargetLayer							layerType,
									string										pUIName,
									GLoader.ienumeratorListenerByGameObject		Listener_LoadGameObjectFinsish,
									GLoader.voidListener						Listener_LoadGameObjectError)
	{
		LoadUIAsync(caller, false, layerType, string.Empty, pUIName, null, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}

	public static void LoadUIAsync(	MonoBehaviour								caller,
									GLoader.TargetLayer							layerType,
									string										pFloderName,
									string										pUIName,
									GLoader.ienumeratorListenerByGameObject		Listener_LoadGameObjectFinsish,
									GLoader.voidListener						Listener_LoadGameObjectError)
	{
		LoadUIAsync(caller, false, layerType, pFloderName, pUIName, null, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError);
	}
	#endregion

	#region Coroutine of UI Methods
	/// <summary>
	/// This is the entry point with a plain finish listener. A null caller reports failure at once,
	/// because there is no MonoBehaviour to run the coroutine on.
	/// </summary>
	public static void LoadUI(	MonoBehaviour						caller,
								bool								bStopAll,
								GLoader.TargetLayer					layerType,
								string								pFloderName,
								string								pUIName,
								GameObject							parentObject,
								GLoader.voidListenerByGameObject	Listener_LoadGameObjectFinsish,
								GLoader.voidListener				Listener_LoadGameObjectError)
	{
		if(null == caller)
		{
			if(null != Listener_LoadGameObjectError)
			{
				Listener_LoadGameObjectError();
			}
			return;
		}

		// bStopAll stops every coroutine on caller, including earlier loads started here; their
		// listeners then never fire.
		if(bStopAll)
		{
			caller.StopAllCoroutines();
		}
		// The load runs on caller, so deactivating or destroying the caller's GameObject ends it
		// without calling either listener.
		caller.StartCoroutine(loadUICoroutine(layerType, pFloderName, pUIName, parentObject, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError));
	}

	/// <summary>
	/// Applies the same checks as LoadUI. Caller is also handed to the coroutine, because the
	/// finish listener is started as a coroutine on it.
	/// </summary>
	public static void LoadUIAsync(	MonoBehaviour								caller,
									bool										bStopAll,
									GLoader.TargetLayer							layerType,
									string										pFloderName,
									string										pUIName,
									GameObject									parentObject,
									GLoader.ienumeratorListenerByGameObject		Listener_LoadGameObjectFinsish,
									GLoader.voidListener						Listener_LoadGameObjectError)
	{
		if(null == caller)
		{
			if(null != Listener_LoadGameObjectError)
			{
				Listener_LoadGameObjectError();
			}
			return;
		}

		if(bStopAll)
		{
			caller.StopAllCoroutines();
		}
		caller.StartCoroutine(loadUIAsyncCoroutine(caller, layerType, pFloderName, pUIName, parentObject, Listener_LoadGameObjectFinsish, Listener_LoadGameObjectError));
	}

	 /// <summary>
	 /// Resolves the prefab, the parent panel and the layer name, then instantiates. Any miss calls
	 /// the error listener and ends the coroutine.
	 /// </summary>
	 static IEnumerator loadUICoroutine(GLoader.TargetLayer						layerType,
										string									pFloderName,
										string									pUIName,
										GameObject								parentObject,
										GLoader.voidListenerByGameObject		Listener_LoadGameObjectFinsish,
										GLoader.voidListener					Listener_LoadGameObjectError)
	{
		bool bIsFloderEmpty = string.IsNullOrEmpty(pFloderName);
		// pSource is a format string from GLoader, filled below with the folder name or the UI
		// name. It is built before the empty-name check, which ends the load on an empty pUIName.
		string pSource = bIsFloderEmpty ? GLoader.LayerPath() : GLoader.LayerPath(pUIName);

		if(string.IsNullOrEmpty(pUIName))
		{
			if(null != Listener_LoadGameObjectError)
			{
				Listener_LoadGameObjectError();
			}
			yield break;
		}

		// 實作讀取
		string pReadTarget = bIsFloderEmpty ? pUIName : pFloderName;

		GameObject LoadUIGameObject = null;
		// Resources.Load is synchronous, so yielding its result only delays one frame before the
		// bundle fallback is considered.
		yield return LoadUIGameObject = Resources.Load(string.Format(pSource, pReadTarget), typeof(GameObject)) as GameObject;

		// The bundle is keyed by the folder when one is given, otherwise by pUIName. The asset
		// inside the bundle is always requested by pUIName. For example, folder "Shop" and name
		// "ShopMain" search bundle "Shop" for "ShopMain".
		AssetBundleInfo theLoadTarget = AssetsBundlesLoader.searchAssetBundleInfo(pReadTarget);
		InternetManager currentInternetManager = InternetManager.currentPatchManage;

		// 如果找不到檔案，則會透過本地端管理來取得SqliteManage內的檔案，取得資訊
		// 若本地端的資訊毀損，則會啟動下載機制
		if(null == LoadUIGameObject && (null != theLoadTarget) && (null != currentInternetManager))
		{
			// The bundle route is taken only when Resources missed and both the bundle info and
			// the InternetManager exist. Otherwise a miss falls through to the error check below.
			if(null == theLoadTarget.selfAssetBundle)
			{
				// Within this class, downloadAssetBundle is what sets selfAssetBundle after a
				// successful download.
				currentInternetManager.requestForDownload(theLoadTarget);

				// This polls once per frame and continues once the download sets selfAssetBundle,
				// or once every download has ended without it, which reports the error below.
				while(null == theLoadTarget.selfAssetBundle && 0 < currentInternetManager.processCount)
				{
					yield return null; // 等待遊戲下載結束，再開始進行後續動作
				}

				AssetBundleRequest theRequest = null;
				// Yielding the AssetBundleRequest waits for the asynchronous load. If getAsync
				// returns null, the yield waits one frame and the prefab below stays null.
				yield return theRequest = theLoadTarget.getAsync(AssetBundleInfo.AsyncTo.UNITYOBJECT, pUIName);
				// This yields a bool, which waits only one more frame.
				yield return (null != theRequest) && theRequest.isDone;
				LoadUIGameObject = ((null != theRequest) ? theRequest.asset : null) as GameObject;
			}
			else
			{
				// The bundle is already loaded, so the asset is fetched by name without waiting.
				LoadUIGameObject = theLoadTarget.getObject(pUIName);
			}
		}

		// An explicit parentObject takes precedence over the layer's panel. layerType still
		// supplies the layer name.
		GameObject Panel = null == parentObject ? GLoader.getPanelGameObject(layerType) : parentObject;
		string LayerName = GLoader.getLayerName(layerType);

		// A missing prefab, panel or layer name all end the same way, through the error listener.
		if(null == LoadUIGameObject || null == Panel || string.IsNullOrEmpty(LayerName))
		{
			if(null != Listener_LoadGameObjectError)
			{
				Listener_LoadGameObjectError();
			}
			yield break;
		}

		// 實例化
		bool bResult = false;
		// bResult reports whether GLoader placed the instance. The instance is activated and
		// passed to the finish listener only when bResult is true.
		GameObject InstantiateObject = GLoader.Instantiate(LoadUIGameObject, Panel, pUIName, LayerName, out bResult);
		if(bResult)
		{
			Unity3DTools.SetGameObjectActive(InstantiateObject, true);
			if(null != Listener_LoadGameObjectFinsish)
			{
				Listener_LoadGameObjectFinsish(InstantiateObject);
			}
		}
		else if(!bResult && (null != Listener_LoadGameObjectError))
		{
			Listener_LoadGameObjectError();
		}
		yield break;
	}

	/// <summary>
	/// Follows the same steps as loadUICoroutine, with caller kept so the coroutine-style finish
	/// listener can be started on it.
	/// </summary>
	static IEnumerator loadUIAsyncCoroutine(MonoBehaviour							caller,
											GLoader.TargetLayer						layerType,
											string									pFloderName,
											string									pUIName,
											GameObject								parentObject,
											GLoader.ienumeratorListenerByGameObject	Listener_LoadGameObjectFinsish,
											GLoader.voidListener					Listener_LoadGameObjectError)
	{
		bool bIsFloderEmpty = string.IsNullOrEmpty(pFloderName);
		string pSource = bIsFloderEmpty ? GLoader.LayerPath() : GLoader.LayerPath(pUIName);

		if(string.IsNullOrEmpty(pUIName))
		{
			if(null != Listener_LoadGameObjectError)
			{
				Listener_LoadGameObjectError();
			}
			yield break;
		}

		// 實作讀取
		string pReadTarget = bIsFloderEmpty ? pUIName : pFloderName;

		GameObject LoadUIGameObject = null;
		yield return LoadUIGameObject = Resources.Load(string.Format(pSource, pReadTarget), typeof(GameObject)) as GameObject;

		// As in the synchronous form, the bundle is keyed by the folder or the UI name, and the
		// asset is picked by pUIName.
		AssetBundleInfo theLoadTarget = AssetsBundlesLoader.searchAssetBundleInfo(pReadTarget);
		InternetManager currentInternetManager = InternetManager.currentPatchManage;

		// 如果找不到檔案，則會透過本地端管理來取得SqliteManage內的檔案，取得資訊
		// 若本地端的資訊毀損，則會啟動下載機制
		if(null == LoadUIGameObject && (null != theLoadTarget) && (null != currentInternetManager))
		{
			if(null == theLoadTarget.selfAssetBundle)
			{
				// The download is requested only when the bundle is not loaded yet. The loop below
				// then waits frame by frame.
				currentInternetManager.requestForDownload(theLoadTarget);

				while(null == theLoadTarget.selfAssetBundle && 0 < currentInternetManager.processCount)
				{
					yield return null; // 等待遊戲下載結束，再開始進行後續動作
				}

				AssetBundleRequest theRequest = null;
				yield return theRequest = theLoadTarget.getAsync(AssetBundleInfo.AsyncTo.UNITYOBJECT, pUIName);
				yield return (null != theRequest) && theRequest.isDone;
				LoadUIGameObject = ((null != theRequest) ? theRequest.asset : null) as GameObject;
			}
			else
			{
				LoadUIGameObject = theLoadTarget.getObject(pUIName);
			}
		}

		// Here too, parentObject takes precedence over the layer panel.
		GameObject Panel = null == parentObject ? GLoader.getPanelGameObject(layerType) : parentObject;
		string LayerName = GLoader.getLayerName(layerType);

		if(null == LoadUIGameObject || null == Panel || string.IsNullOrEmpty(LayerName))
		{
			if(null != Listener_LoadGameObjectError)
			{
				Listener_LoadGameObjectError();
			}
			yield break;
		}

		// 實例化
		bool bResult = false;
		GameObject InstantiateObject = GLoader.Instantiate(LoadUIGameObject, Panel, pUIName, LayerName, out bResult);
		// The instance is activated here whatever bResult is.
		Unity3DTools.SetGameObjectActive(InstantiateObject, true);
		// If caller has been destroyed by this point, neither listener runs, even though the
		// instance exists.
		if(bResult && (null != caller))
		{
			Unity3DTools.SetGameObjectActive(InstantiateObject, true);
			if(null != Listener_LoadGameObjectFinsish)
			{
				// The listener returns an IEnumerator, so it runs as its own coroutine on caller,
				// and this coroutine ends without waiting for it.
				caller.StartCoroutine(Listener_LoadGameObjectFinsish(InstantiateObject));
			}
		}
		else if(!bResult && (null != Listener_LoadGameObjectError))
		{
			Listener_LoadGameObjectError();
		}
		yield break;
	}
	#endregion
}
