/*
 * Mercenary screen flow. Initializing loads the interlude, builds a duplicate-free list of image
 * atlas paths for the player's mercenaries and preloads them. It then polls until the preloader
 * says it is done, or about five minutes pass, before reporting INITIALIZEING. Start-loading keeps
 * the background instance. Finish hands that background to the Mercenary window, asks the server
 * for dismiss state and updates the remembered open time.
 */
using UnityEngine;
using System.Collections;
using System;
using ObleFen;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;

//=----------------------------------------------------------------------------
//                 遊戲流程：[佣兵]
//=----------------------------------------------------------------------------
[AddComponentMenu("ObleFen/BaseFlow/MainMercenary")]
public class MainMercenary : BaseFlow
{
	// 目標流程場景
	public const string TARGETFLODER = "MercenaryPrefab";
	
	// 紀錄物件Instance
	private GameObject m_BackGround = null;

	/// <summary>
	/// Static, so it keeps its value across flow instances; finish sets it to the open time saved
	/// on the previous visit.
	/// </summary>
	private static long m_LastOpenTime = 0;
	public static long LastOpenTime
	{
		get {return m_LastOpenTime;}
		set {m_LastOpenTime = value;}
	}

	/// <summary>
	/// 清除流程之前的靜態資訊
	/// </summary>
	public override void initializeingVirtualFunction()
	{
		// Load BGM
		SoundManage.LoadBGM(DownLoadManage.SoundPath.normal, null);

		// 載入過場動畫
		if (interLudeObject != null)
		{
			// 通知流程輔助器已經完成此動作
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
		}
		else
		{
			DownLoadManage.LoadUI(
				this,
				GLoader.TargetLayer.Loading,
				"Interlude",
				"Loading",
				(received)=>
				{
					// 在這一段前已經載入過，避免重複建立
					if(!AtlasPreLoader.bUse)
					{
						// When bUse is false, the interlude is kept and the stage is reported
						// right away; the atlas preload below runs in both cases.
						interLudeObject = received;

						// 通知流程輔助器已經完成此動作
						FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
					}
					PreLoadMercenaryAtlas(received);
				});
		}
	}

	// 預載佣兵圖集
	private void PreLoadMercenaryAtlas(GameObject receivedActive)
	{
		// 取得目前玩家所有擁有佣兵
		MercenariesParams tempMercenariesParam = GData.Instance.GetParam<MercenariesParams>();
		
		// 用來存載入的圖集
		System.Collections.Generic.List<string> tempPreLoadAtlas = new System.Collections.Generic.List<string>();
		
		foreach (MercenaryUnit tempMercenary in tempMercenariesParam.GetAll())
		{
			// 佣兵圖片位置
			string tempFolderName = "Mercenaries";
			string tempFileName = tempMercenary.mercenaryData.MercenariesImageFloader;
			string tempCategoryName = "image";
			// Example: the image folder "Knight" gives "Mercenaries,Knight,image", so mercenaries
			// that share a folder add only one entry.
			string tempFullPath = string.Format("{0},{1},{2}",
			                                    tempFolderName,
			                                    tempFileName,
			                                    tempCategoryName);
			
			// 剔除重複名稱
			if (!tempPreLoadAtlas.Contains(tempFullPath))		
				tempPreLoadAtlas.Add(tempFullPath);
		}
		AtlasPreLoader.LoadMercAtlasList(tempPreLoadAtlas, this,
		                                 () =>
		                                 {
			StartCoroutine(PreLoadAtlasCheck(receivedActive));
		});
	}
	
	/// <summary>
	/// Polls once per second. totalCost counts 1, 2, … and the loop ends once it passes 300, so
	/// after about 301 seconds the flow continues even if loading isn't finished.
	/// </summary>
	private IEnumerator PreLoadAtlasCheck(GameObject receivedActive)
	{
		float totalCost = 0f;
		while (true)
		{
			if(AtlasPreLoader.IsCheckAtlasLoadFinish)
				break;
			
			yield return new WaitForSeconds(1f);
			totalCost = totalCost + 1f;
			if(totalCost > 60f * 5)
				break;
		}
		
		// The interlude is stored only after the wait, and then INITIALIZEING is reported.
		interLudeObject = receivedActive;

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
			"MercenaryBackground",
			(received)=>
			{
				m_BackGround = received;

				// 通知流程輔助器已經完成此動作
				FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
			});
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
			typeof(Mercenary).Name,
			(received)=>
			{
				Mercenary tempGameObject = received.GetComponent<Mercenary>();
				tempGameObject.m_InterfaceScence = m_BackGround;
				tempGameObject.connectServerForDismissState();

				// 斷線回復資訊
				m_LastOpenTime = SystemSetting.getMercenaryDetailOpenUITime();
				// A stored value of zero means there was no earlier visit, so the current server
				// time is used instead; the current time is then saved for the next visit.
				if (m_LastOpenTime == 0)
				{
					m_LastOpenTime = ClientParams.NOWSERVERUTCTIME.Ticks;
				}

				SystemSetting.setMercenaryDetailOpenUITime(ClientParams.NOWSERVERUTCTIME.Ticks);
				
				// 刪除自身
				FinishBaseFlows(BASEFLOWSTATUS.FINISH);

			});
	}
}
