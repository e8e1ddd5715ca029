/*
 * Runs the store screen in three stages: initializing plays the BGM and makes sure a loading
 * interlude exists, start-loading shows the background and then asks the server for purchasable
 * items and activity records, and finish builds the store window. Each stage ends by calling
 * FinishBaseFlows with its own status. The server request starts only after the background prefab
 * has arrived. The static g_RecordStoreFrame keeps its value between visits and chooses which tab
 * the window opens on.
 */
using UnityEngine;
using ObleFen;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.User;
using ObleFen.GameManager.GameActivityRecord;
using ObleFen.Utilities.Common;

//=----------------------------------------------------------------------------
//                 遊戲流程：[商店]
//=----------------------------------------------------------------------------
[AddComponentMenu("ObleFen/BaseFlow/GameStore")]
public class GameStore : BaseFlow
{
	// 目標流程場景
	public const string TARGETFLODER = "Store"; // 預計讀取場景的名稱

	// 進入商店板子
	public static Store_Frame.MAINTYPE g_RecordStoreFrame = Store_Frame.MAINTYPE.DIA;

	/// <summary>
	/// 清除流程之前的靜態資訊
	/// </summary>
	public override void initializeingVirtualFunction()
	{
		// Load BGM
		SoundManage.LoadBGM(DownLoadManage.SoundPath.normal, null);

		// 載入過場動畫
		if (interLudeObject == null)
		{
			// The interlude is loaded only when no earlier flow has left one behind; both branches
			// report INITIALIZEING once.
			DownLoadManage.LoadUI(
				this,
				GLoader.TargetLayer.Loading,
				"Interlude",
				"Loading",
				(received)=>
				{
					interLudeObject = received;

					// 通知流程輔助器已經完成此動作
					FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
				});
		}
		else // 是否已經進場
		{
			// 通知流程輔助器已經完成此動作
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
		}
	}

	/// <summary>
	/// 下載流程辨識資料
	///發送request商店和副本日誌
	/// </summary>
	public override void startloadingVirtualFunction()
	{
		// 顯示背景圖
		DownLoadManage.LoadUI(
			this,
			GLoader.TargetLayer.Base,
			TARGETFLODER,
			"StoreBackGround",
			onStartLoadingVirtualFunctionFinish);
	}

	private void onStartLoadingVirtualFunctionFinish(GameObject receivedActive)
	{
		//其他在loading商店東西此次，先發送get請求伺服端
		RequestFlowManager.postRequest(
			"storepruchaseable_.php",
			Client.ClientParams.pushSID(),
			onConnectServerFinish);
	}

	/// <summary>
	/// One JSON reply feeds both parsers, so the store data and the activity record are both stored
	/// in GData before STARTLOADING is reported.
	/// </summary>
	private void onConnectServerFinish(BaseParams receovedParams)
	{
		// 初始化商店
		PurchaseableResponse tempPurchaseableResponse = new PurchaseableResponse(receovedParams.jsonObject);
		GData.Instance.SetParam<PurchaseableResponse>(tempPurchaseableResponse);

		// 初始化活動紀錄
		GameActivityRecordResponseParams tempGameActivityRecordResponseParams =
			new GameActivityRecordResponseParams(receovedParams.jsonObject);
		
		// 將服務端回傳的活動紀錄參數紀錄起來
		GData.Instance.SetParam<GameActivityRecordParams>(
			tempGameActivityRecordResponseParams.gameActivityParam);

		// 通知流程輔助器已經完成此動作
		FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
	}

	/// <summary>
	/// 結束流程
	/// </summary>
	public override void finishVirtualFunction()
	{
		// 加載唯一GUI
		DownLoadManage.LoadUI(
			this,
			GLoader.TargetLayer.Front,
			TARGETFLODER,
			typeof(StoreWND).Name,
			(received)=>
			{
				StoreWND tempStoreWND = received.GetComponent<StoreWND>();
				// The remembered tab is set before SetupListener so the window starts on it; it
				// stays DIA unless other code changes g_RecordStoreFrame before the store is
				// entered.
				tempStoreWND.mainType = g_RecordStoreFrame;
				tempStoreWND.SetupListener();
				
				// 刪除過場動畫
				Unity3DTools.DestroyGameObject(interLudeObject);

				// 刪除自身
				Unity3DTools.DestroyGameObject(this);
				
				FinishBaseFlows(BASEFLOWSTATUS.FINISH);
			});
	}
}
