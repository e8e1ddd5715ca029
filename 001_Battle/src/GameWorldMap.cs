/*
 * Runs the world map flow. Initializing loads the interlude and, only when it was freshly loaded,
 * may stop to offer a one-time battle movie before reporting INITIALIZEING. Start-loading builds
 * the WorldMapManager prefab, starts the activities manager and initializes the map data before
 * reporting STARTLOADING.
 */
using UnityEngine;
using System.Text;
using ObleFen;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.Utilities.Common;

//=----------------------------------------------------------------------------
//                 遊戲流程：[世界版圖]
//=----------------------------------------------------------------------------
[AddComponentMenu("ObleFen/BaseFlow/GameWorldMap")]
public class GameWorldMap : BaseFlow
{
	// 目標流程場景
	public const string TARGETFLODER = "WorldMap"; // 預計讀取場景的名稱

	/// <summary>
	/// Method name given to the web view as its close response; it must keep matching
	/// FinishShowMovie, or closing the movie never resumes the flow.
	/// </summary>
	private const string FINISHSHOWMOVIE = "FinishShowMovie";
	
	/// <summary>
	/// 清除流程之前的靜態資訊
	/// </summary>
	public override void initializeingVirtualFunction()
	{
		// Load BGM
		SoundManage.LoadBGM(DownLoadManage.SoundPath.map, null);
		
		// 載入過場動畫
		if (interLudeObject == null)
		{
			DownLoadManage.LoadUI(
				this,
				GLoader.TargetLayer.Loading,
				"Interlude",
				"Loading",
				(received) =>
				{
					interLudeObject = received;
					ShowWorldMapBattleMovie();
				});
		}
		else
		{
			// 通知流程輔助器已經完成此動作
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
		}
	}

	/// <summary>
	/// The movie is offered only when the tutorial step is 59 or more and the novice flag allows
	/// it; otherwise INITIALIZEING is reported at once. The interlude is hidden while the prompt is
	/// up, and FinishShowMovie shows it again.
	/// </summary>
	private void ShowWorldMapBattleMovie()
	{
		
		GameRecordParams tempGameRecord = GData.Instance.GetParam< GameRecordParams >();
		if(tempGameRecord.theTutorialsSteps >= 59 &&
		   NoviceSetting.IsPlayWorldMapBattleMovieFirst)
		{
			Unity3DTools.SetGameObjectActive(interLudeObject, false);
			
			Message.ChooseMessage(
				this,
				SQLString._STRINGDATA_.GetString(19009),
				() =>
				{
				// This string is read here and used as the URL that SetURL receives.
				string tempStringContext = SQLString._STRINGDATA_.GetString(19002);

					DownLoadManage.LoadUI(
						this,
						GLoader.TargetLayer.Loading,
						"WebView",
						typeof(WebViewManager).Name,
						(GUIReceived) =>
						{
							WebViewManager tempWebViewManager = GUIReceived.GetComponent<WebViewManager>();
							tempWebViewManager.SetURL(tempStringContext);
							
							// loadWebView(關閉按鈕的targer, 關閉回應函式)
							tempWebViewManager.loadWebView(this.gameObject, FINISHSHOWMOVIE);
						});
				},
				() =>
				{
					// Skipping still shows a status message and finishes only through
					// FinishShowMovie, so the movie is marked as played on both paths.
					Message.StatusMessage(
						this,
						SQLString._STRINGDATA_.GetString(19012),
						FinishShowMovie);
				}, true); // 播影片 , 請略過 , true
		}
		else
		{
			// 通知流程輔助器已經完成此動作
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
		}
	}
	
	private void FinishShowMovie()
	{
		Unity3DTools.SetGameObjectActive(interLudeObject, true);
		NoviceSetting.SetHasPlayWorldBattleMovie();
		
		// 通知流程輔助器已經完成此動作
		FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
	}


	/// <summary>
	/// 下載流程辨識資料
	/// </summary>
	public override void startloadingVirtualFunction()
	{
		// 顯示背景圖
		DownLoadManage.LoadUI(
			this,
			GLoader.TargetLayer.Base,
			TARGETFLODER,
			typeof(WorldMapManager).Name, // 世界版圖自己的 Prefab
			(received)=>
			{
				//activityManager 流程：connect Server --> 判斷是否有任務完成 --> 有有寶箱可以領取--> 初始化
				ActivitiesManager.instantiateSelf(true, true);

				//world map 一定要初始化完畢就不用再呼叫initialData 可節省時間
				// 此Script 應該放置再要呼叫初始化的地方
				WorldMapManager worldMapManager = received.GetComponent<WorldMapManager>();
				worldMapManager.InitializeData();

				// 通知流程輔助器已經完成此動作
				FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
			});
	}
}
