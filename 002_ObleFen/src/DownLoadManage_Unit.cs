/*
 * Loads a unit resource prefab by ResourceType, source and name, as a coroutine on the caller's
 * MonoBehaviour. ResourcesPath turns the type into a two-slot Resources path. The LoadUnit and
 * LoadUnitAsync overloads fill in an omitted folder, stop flag or failure listener, then start
 * loadUnitCoroutine or loadUnitAsyncCoroutine. Each coroutine tries Resources first, then falls
 * back to an asset bundle keyed by folder or name, waiting for its download through
 * InternetManager. On the bundle path it also re-applies shaders on a UIAtlas component before
 * handing the prefab to the listener.
 */
using UnityEngine;
using System.Collections;
using ObleFen.GameManager;
using ObleFen.InterfaceManager;

// 主 class
public partial class DownLoadManage : MonoBehaviour
{
	/// <summary>
	/// A byte enum with six distinct values. Every alias below shares the value of ATLAS, so a
	/// switch treats each alias as ATLAS and ResourcesPath gives it the Datas atlas path.
	/// </summary>
	public enum ResourceType : byte
	{
		ATLAS,
		MATERIALS,
		TEXTURES,
		GAMEATLAS,
		GAMEMATERIALS,
		GAMETEXTURES,
		// Other names the callers use; each loads a UI atlas prefab, so each is ATLAS.
		ABD = ATLAS, Map = ATLAS, Atlas = ATLAS, Bundle = ATLAS, MercenaryAtlas = ATLAS, ICON = ATLAS,
		BattleAnimas = ATLAS, INGAME_RESOURCE = ATLAS, Item = ATLAS, TEXTURE = ATLAS, AtlasUI = ATLAS,
		UI = ATLAS, MERCENARIS = ATLAS, IMAGEFONT = ATLAS, UIAtlasType = ATLAS, Flow = ATLAS,
		Data = ATLAS, UNITY_PACK = ATLAS, CanLocal = ATLAS, Equipment = ATLAS, PIC = ATLAS,
		RT_Scenes = ATLAS, Local = ATLAS, Resource = ATLAS, MainControll = ATLAS, UnFormatUnit = ATLAS,
		UISprite = ATLAS, LocalizeAtlas = ATLAS, Login = ATLAS, Image = ATLAS, PNG = ATLAS,
		FrameCity = ATLAS, ResourceFolder = ATLAS, ResourcesType_Atlas = ATLAS, CreateUser = ATLAS,
		AtlasCharacter = ATLAS, MERCENARIES = ATLAS, COMMON = ATLAS, ResourcesType_Default = ATLAS,
		E_FROM_UI = ATLAS, E_FROM_PICTUREFONT_ATLAS = ATLAS, Dynamic = ATLAS, otherAssets = ATLAS,
		image = ATLAS, OtherResource = ATLAS, UI_ATLAS = ATLAS, Prefab = ATLAS, StaticResource = ATLAS,
		BaseResources = ATLAS, Font = ATLAS, AUTO = ATLAS, BUNDLE_SPRITE = ATLAS,
		UnitAtlases_Big = ATLAS, LANGTYPE_UI = ATLAS, atlas = ATLAS,
	}
	// Resource的路徑定義處
	public static string ResourcesPath(ResourceType searchType)
	{
		// {0} takes the source, or source/folder, and {1} takes the name. For example, ATLAS with
		// source "UI", folder "Shop" and name "Main" gives "Datas/UI/Shop/Atlas/Main". A value
		// outside the six yields an empty string, which the coroutines treat as a reason to stop.
		switch(searchType)
		{
		case ResourceType.ATLAS: return "Datas/{0}/Atlas/{1}";
		case ResourceType.MATERIALS: return "Datas/{0}/Materials/{1}";
		case ResourceType.TEXTURES: return "Datas/{0}/Textures/{1}";
		case ResourceType.GAMEATLAS: return "GameDatas/{0}/Atlas/{1}";
		case ResourceType.GAMEMATERIALS: return "GameDatas/{0}/Materials/{1}";
		case ResourceType.GAMETEXTURES: return "GameDatas/{0}/Textures/{1}";
		default: return string.Empty;
		}
	}

	#region Unit of Active
	// Unit 下載行為，由 GLoader 執行
	public static void LoadUnit(MonoBehaviour						caller,
								ResourceType						ReadType,
								string								pSource,
								string								pName,
								GLoader.voidListenerByGameObject	Listener_LoadFinsish)
	{
		// Overloads without a failure listener pass null, so a failed load reports nothing.
		LoadUnit(caller, false, ReadType, pSource, string.Empty, pName, Listener_LoadFinsish, null);
	}

	public static void LoadUnit(MonoBehaviour						caller,
								ResourceType						ReadType,
								string								pSource,
								string								pFolderName,
								string								pName,
								GLoader.voidListenerByGameObject	Listener_LoadFinsish)
	{
		LoadUnit(caller, false, ReadType, pSource, pFolderName, pName, Listener_LoadFinsish, null);
	}

	public static void LoadUnit(MonoBehaviour						caller,
								bool								bStopAll,
								ResourceType						ReadType,
								string								pSource,
								string								pName,
								GLoader.voidListenerByGameObject	Listener_LoadFinsish)
	{
		LoadUnit(caller, bStopAll, ReadType, pSource, string.Empty, pName, Listener_LoadFinsish, null);
	}

	public static void LoadUnit(MonoBehaviour						caller,
								bool								bStopAll,
								ResourceType						ReadType,
								string								pSource,
								string								pFolderName,
								string								pName,
								GLoader.voidListenerByGameObject	Listener_LoadFinsish)
	{
		LoadUnit(caller, bStopAll, ReadType, pSource, pFolderName, pName, Listener_LoadFinsish, null);
	}

	public static void LoadUnit(MonoBehaviour						caller,
								ResourceType						ReadType,
								string								pSource,
								string								pName,
								GLoader.voidListenerByGameObject	Listener_LoadFinsish,
								GLoader.voidListener				Listener_LoadFailure)
	{
		LoadUnit(caller, false, ReadType, pSource, string.Empty, pName, Listener_LoadFinsish, Listener_LoadFailure);
	}

	public static void LoadUnit(MonoBehaviour						caller,
								ResourceType						ReadType,
								string								pSource,
								string								pFolderName,
								string								pName,
								GLoader.voidListenerByGameObject	Listener_LoadFinsish,
								GLoader.voidListener				Listener_LoadFailure)
	{
		LoadUnit(caller, false, ReadType, pSource, pFolderName, pName, Listener_LoadFinsish, Listener_LoadFailure);
	}

	public static void LoadUnit(MonoBehaviour						caller,
								bool								bStopAll,
								ResourceType						ReadType,
								string								pSource,
								string								pName,
								GLoader.voidListenerByGameObject	Listener_LoadFinsish,
								GLoader.voidListener				Listener_LoadFailure)
	{
		LoadUnit(caller, bStopAll, ReadType, pSource, string.Empty, pName, Listener_LoadFinsish, Listener_LoadFailure);
	}

	public static void LoadUnit(MonoBehaviour						caller,
								bool								bStopAll,
								ResourceType						ReadType,
								string								pSource,
								string								pFolderName,
								string								pName,
								GLoader.voidListenerByGameObject	Listener_LoadFinsish,
								GLoader.voidListener				Listener_LoadFailure)
	{
		// A null caller is reported through the finish listener with null, not through the failure
		// listener, so finish listeners must accept null.
		if(null == caller)
		{
			if(null != Listener_LoadFinsish)
			{
				Listener_LoadFinsish(null);
			}
			return;
		}

		// As with the UI loader, bStopAll also cancels any earlier loads running on the same
		// caller.
		if(bStopAll)
		{
			caller.StopAllCoroutines();
		}
		// The load runs on caller and stops if the caller's GameObject is deactivated or
		// destroyed.
		caller.StartCoroutine(loadUnitCoroutine(ReadType, pSource, pFolderName, pName, Listener_LoadFinsish, Listener_LoadFailure));
	}
	#endregion

	#region Unit of Async
	public static void LoadUnitAsync(MonoBehaviour							caller,
									 ResourceType							ReadType,
									 string									pSource,
									 string									pName,
									 GLoader.ienumeratorListenerByGameObject	Listener_LoadFinsish)
	{
		LoadUnitAsync(caller, false, ReadType, pSource, string.Empty, pName, Listener_LoadFinsish);
	}

	public static void LoadUnitAsync(MonoBehaviour							caller,
									 ResourceType							ReadType,
									 string									pSource,
									 string									pFolderName,
									 string									pName,
									 GLoader.ienumeratorListenerByGameObject	Listener_LoadFinsish)
	{
		LoadUnitAsync(caller, false, ReadType, pSource, pFolderName, pName, Listener_LoadFinsish);
	}

	public static void LoadUnitAsync(MonoBehaviour							caller,
									 bool									bStopAll,
									 ResourceType							ReadType,
									 string									pSource,
									 string									pName,
									 GLoader.ienumeratorListenerByGameObject	Listener_LoadFinsish)
	{
		LoadUnitAsync(caller, bStopAll, ReadType, pSource, string.Empty, pName, Listener_LoadFinsish);
	}

	public static void LoadUnitAsync(MonoBehaviour							caller,
									 bool									bStopAll,
									 ResourceType							ReadType,
									 string									pSource,
									 string									pFolderName,
									 string									pName,
									 GLoader.ienumeratorListenerByGameObject	Listener_LoadFinsish)
	{
		// In the async form, a null caller likewise calls the finish listener with null. Here that
		// call returns an IEnumerator that is never started.
		if(null == caller)
		{
			if(null != Listener_LoadFinsish)
			{
				Listener_LoadFinsish(null);
			}
			return;
		}

		if(bStopAll)
		{
			caller.StopAllCoroutines();
		}
		caller.StartCoroutine(loadUnitAsyncCoroutine(caller, ReadType, pSource, pFolderName, pName, Listener_LoadFinsish));
	}
	#endregion

	#region Coroutine Methods
	static IEnumerator loadUnitCoroutine(	ResourceType						ReadType,
											string								pSource,
											string								pFloderName,
											string								pName,
											GLoader.voidListenerByGameObject	Listener_LoadFinsish,
											GLoader.voidListener				Listener_LoadFailure)
	{
		// The folder decides both where the folder goes in the Resources path and which name keys
		// the bundle.
		bool bIsFloderEmpty = string.IsNullOrEmpty(pFloderName);
		//	Load to 3DObject
		string ReadPath = ResourcesPath(ReadType);
		// An empty source, name or path ends the load without calling either listener.
		if(string.IsNullOrEmpty(pSource) || string.IsNullOrEmpty(pName) || string.IsNullOrEmpty(ReadPath))
		{
			yield break;
		}

		GameObject LoadGameObject = null;
		if(bIsFloderEmpty)
		{
			yield return LoadGameObject = Resources.Load(string.Format(ReadPath, pSource, pName), typeof(GameObject)) as GameObject;	
		}
		else
		{
			// The folder is joined into the {0} slot together with the source, not appended after
			// the name.
			yield return LoadGameObject = Resources.Load(string.Format(ReadPath, (pSource + "/" + pFloderName), pName), typeof(GameObject)) as GameObject;
		}

		// The bundle is keyed by the folder when one is given, otherwise by the name. The asset
		// inside is always looked up by pName.
		string pReadTarget = bIsFloderEmpty ? pName : pFloderName;
		AssetBundleInfo theLoadTarget = AssetsBundlesLoader.searchAssetBundleInfo(pReadTarget);
		// The bundle fallback below is used only when Resources missed and both the bundle info
		// and this manager exist.
		InternetManager currentInternetManager = InternetManager.currentPatchManage;
		
		// 如果找不到檔案，則會透過本地端管理來取得SqliteManage內的檔案，取得資訊
		// 若本地端的資訊毀損，則會啟動下載機制
		if(null == LoadGameObject && null != theLoadTarget && null != currentInternetManager)
		{
			if(null == theLoadTarget.selfAssetBundle)
			{
				currentInternetManager.requestForDownload(theLoadTarget);
				
				while(null == theLoadTarget.selfAssetBundle && 0 < currentInternetManager.processCount)
				{
					// yield return 0 waits one frame per check, just as yield return null does.
					yield return 0; // 等待遊戲下載結束，再開始進行後續動作
				}
				
				AssetBundleRequest theRequest = null;
				// Yielding the request waits for the asynchronous load. A null request leaves
				// LoadGameObject null.
				yield return theRequest = theLoadTarget.getAsync(AssetBundleInfo.AsyncTo.UNITYOBJECT, pName);
				yield return (null != theRequest) && theRequest.isDone;
				LoadGameObject = (null != theRequest) ? (theRequest.asset as GameObject) : null;
			}
			else
			{
				LoadGameObject = theLoadTarget.getObject(pName);
			}

			// Shader re-application happens only on this bundle path. Prefabs from Resources are
			// handed over as loaded.
			if(null != LoadGameObject)
			{
				// The component is found by its type name, and reShader runs only if that
				// component implements ReshaderInterface.
				Component theUIAtlas = LoadGameObject.GetComponent("UIAtlas");
				ReshaderInterface theInterface = null;
				if(null != theUIAtlas)
				{
					if(null != (theInterface = theUIAtlas as ReshaderInterface))
					{
						theInterface.reShader();
					}
				}
			}
		}
		
		// A loaded object with no finish listener also takes the failure branch.
		if(null != Listener_LoadFinsish && null != LoadGameObject)
		{
			Listener_LoadFinsish(LoadGameObject);
		}
		else if(null != Listener_LoadFailure)
		{
			Listener_LoadFailure();
		}

		yield break;
	}

	/// <summary>
	/// In the async form, the finish listener is started as a coroutine on caller. There is no
	/// failure listener, so any miss ends silently.
	/// </summary>
	static IEnumerator loadUnitAsyncCoroutine(	MonoBehaviour							caller,
												ResourceType							ReadType,
												string									pSource,
												string									pFloderName,
												string									pName,
												GLoader.ienumeratorListenerByGameObject	Listener_LoadFinsish)
	{
		bool bIsFloderEmpty = string.IsNullOrEmpty(pFloderName);
		//	Load to 3DObject
		string ReadPath = ResourcesPath(ReadType);
		// An empty source, name or path ends here without any callback.
		if(string.IsNullOrEmpty(pSource) || string.IsNullOrEmpty(pName) || string.IsNullOrEmpty(ReadPath))
		{
			yield break;
		}

		GameObject LoadGameObject = null;
		if(bIsFloderEmpty)
		{
			yield return LoadGameObject = Resources.Load(string.Format(ReadPath, pSource, pName), typeof(GameObject)) as GameObject;	
		}
		else
		{
			yield return LoadGameObject = Resources.Load(string.Format(ReadPath, (pSource + "/" + pFloderName), pName), typeof(GameObject)) as GameObject;
		}

		string pReadTarget = bIsFloderEmpty ? pName : pFloderName;
		AssetBundleInfo theLoadTarget = AssetsBundlesLoader.searchAssetBundleInfo(pReadTarget);
		InternetManager currentInternetManager = InternetManager.currentPatchManage;
		
		// 如果找不到檔案，則會透過本地端管理來取得SqliteManage內的檔案，取得資訊
		// 若本地端的資訊毀損，則會啟動下載機制
		if(null == LoadGameObject && null != theLoadTarget && null != currentInternetManager)
		{
			if(null == theLoadTarget.selfAssetBundle)
			{
				currentInternetManager.requestForDownload(theLoadTarget);
				
				while(null == theLoadTarget.selfAssetBundle && 0 < currentInternetManager.processCount)
				{
					yield return 0; // 等待遊戲下載結束，再開始進行後續動作
				}
				
				AssetBundleRequest theRequest = null;
				yield return theRequest = theLoadTarget.getAsync(AssetBundleInfo.AsyncTo.UNITYOBJECT, pName);
				yield return (null != theRequest) && theRequest.isDone;
				LoadGameObject = (null != theRequest) ? (theRequest.asset as GameObject) : null;
			}
			else
			{
				LoadGameObject = theLoadTarget.getObject(pName);
			}

			// As in loadUnitCoroutine, the UIAtlas reshade applies only to objects obtained from
			// the bundle.
			if(null != LoadGameObject)
			{
				Component theUIAtlas = LoadGameObject.GetComponent("UIAtlas");
				ReshaderInterface theInterface = null;
				if(null != theUIAtlas)
				{
					if(null != (theInterface = theUIAtlas as ReshaderInterface))
					{
						theInterface.reShader();
					}
				}
			}
		}
		
		if(null != Listener_LoadFinsish && null != LoadGameObject)
		{
			// The listener coroutine is started on the same caller that runs this coroutine, and
			// this one does not wait for it.
			caller.StartCoroutine(Listener_LoadFinsish(LoadGameObject));
		}
		yield break;
	}
	#endregion
}
