/*
 * Entry flow of the app. Awaking starts the SDK helpers and loads the interlude. It then chains
 * the patch manager load, the request flow manager load and the server version download, and
 * reports AWAKEING only at the end of that chain. Initializing reports once the BGM has loaded,
 * and finish moves on to the MainStart scene before destroying its own GameObject.
 */
using UnityEngine;
using ObleFen;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

//=----------------------------------------------------------------------------
//                 遊戲流程：[程式進入點]
//=----------------------------------------------------------------------------
[AddComponentMenu("ObleFen/BaseFlow/MainAwake")]
public class MainAwake : BaseFlow
{
	/// <summary>
	/// 清除流程之前的靜態資訊
	/// </summary>
	public override void awakingVirtualFunction()
	{
		// 開啟除錯模式
		OblefenSDKTools.NoahEnableDebugMode();

		// noah正式開始收集使用者行爲訊息
		OblefenSDKTools.NoahStart();
		
		// PartyTrack會收集我們所需要的廣告資訊
		OblefenSDKTools.PartyTrackStart();
		
		// 關閉所有修改器
		StopAllCoroutines();

		//加載loading畫面大圖
		DownLoadManage.LoadUI(this,
		                      true,
		                      GLoader.TargetLayer.Loading,
		                      "Interlude",
		                      "Loading",
		                      (received)=>
		                      {
			
			interLudeObject = received;
			
			// The click effect is created, on the interlude's layer, only when the SQLite manager
			// already exists.
			if(SQLiteManager.self != null)
			{
				ClickEffect.Create(interLudeObject.layer);
			}
			
			StartCoroutine(GLoader.loadPatchManager(loadPatchManagerFinish));
		});
	}
	
	private void loadPatchManagerFinish()
	{
		// Failures while loading the request flow manager go to onReceivedFailureResponseBase
		// instead of loadRequestFlowManagerFinish.
		StartCoroutine(
			GLoader.loadRequestFlowManager(
				loadRequestFlowManagerFinish,
				onReceivedFailureResponseBase));
	}
	
	private void loadRequestFlowManagerFinish()
	{
		// 從server取得版本
		InternetManager tempInternetManager = InternetManager.currentPatchManage;
		tempInternetManager.startDownloadVersion(
			(receivedDownload)=>
			{
				// 通知流程輔助器已經完成此動作
				FinishBaseFlows(BASEFLOWSTATUS.AWAKEING);
			});
	}

	/// <summary>
	/// 初始化預載入參數
	/// </summary>
	public override void initializeingVirtualFunction()
	{
		// Load BGM
		SoundManage.LoadBGM(DownLoadManage.SoundPath.normal,
		                    (receivedAudio)=> 
		                    {
			
			// 通知流程輔助器已經完成此動作
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
		});
	}

	/// <summary>
	/// 結束流程
	/// </summary>
	public override void finishVirtualFunction()
	{
		OblefenSDKTools.ArtSendConversion();
		GLoader.startBeforeLoadLevel(
			MainStart.LEVELFLOW, 
			()=>
			{
				// 通知流程輔助器已經完成此動作
				FinishBaseFlows(BASEFLOWSTATUS.FINISH);
				
				// FINISH is reported first, and only then is this object destroyed.
				Unity3DTools.DestroyGameObject(gameObject);
			});
	}
}
