/*
 * Player creation flow. Initializing loads the interlude and downloads every creation-screen
 * lieutenant line before reporting INITIALIZEING. It reports at once instead when an interlude is
 * already present or there is nothing to download. Start-loading shows the background, fills in
 * its atlas and loads the creation GUI; when the GUI arrives, the interlude is destroyed and
 * STARTLOADING is reported.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ObleFen;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;

//=----------------------------------------------------------------------------
//                 遊戲主流程：[創建玩家]
//=----------------------------------------------------------------------------
[AddComponentMenu("ObleFen/BaseFlow/MainCreate")]
public class MainCreate : BaseFlow
{
	// 目標流程場景
	private const string TARGETPATH = "CreateUser_Common"; // 預計讀取場景的本地位置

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
				RequestLieutenantTalkAssetBundle);
		}
	}

	private void RequestLieutenantTalkAssetBundle(GameObject receivedActive)
	{
		interLudeObject = receivedActive;

		// 搜集助手的所有台詞
		List <string> tempPath = SQLLieutenantTalk._LIEUTENANTTALKDATA_.getAllCreateUserLieutenantsTalk();
		
		// 填充每一句台詞的路徑
		List<AssetBundleInfo> tempAssetBundleInfo = AssetsBundlesLoader.searchAllAssetBundleInfo(tempPath);

		// With no asset bundles to fetch, no download callback will come, so the stage is reported
		// here and the method returns.
		if(tempAssetBundleInfo.Count <= 0)
		{
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
			
			return;
		}
		
		// 檔案請求
		InternetManager.currentPatchManage.sendTarget = this.gameObject;
		// The patch manager calls back by this method name on sendTarget, so the string must match
		// FinishLieutantTalkDownload exactly.
		InternetManager.currentPatchManage.sendTargetMethod = "FinishLieutantTalkDownload";
		InternetManager.currentPatchManage.requestForDownload(
			tempAssetBundleInfo
			);
	}
	
	private void FinishLieutantTalkDownload()
	{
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
			MAPBACKGROUNDNAME,
			(received)=>
			{
				UISprite backGround = received.GetComponent<UISprite>();
				// The GUI load below starts right after this request rather than inside its
				// callback, so STARTLOADING does not wait for the atlas callback.
				DownLoadManage.LoadUnit(
					backGround,
					DownLoadManage.ResourceType.Login,
					TARGETPATH,
					MAPBACKGROUNDNAME,
					(atlasReceived)=>
					{
						UIAtlas tempUIAtlas = atlasReceived.GetComponent<UIAtlas>();
						backGround.atlas = tempUIAtlas;
						backGround.spriteName = MAPBACKGROUNDNAME;
						backGround.pivot = UIWidget.Pivot.Center;
						// The sprite takes the same name as the atlas unit, MAPBACKGROUNDNAME, and
						// is then centred and resized to its pixel size.
						backGround.MakePixelPerfect();
					});
				
				// 顯示GUI
				DownLoadManage.LoadUI(
					backGround,
					GLoader.TargetLayer.Front,
					typeof(FrameCreateUser.CreateUser).Name,
					typeof(FrameCreateUser).Name,
					(GUIReceived)=>
					{
						// 刪除唯一的過場動畫
						Unity3DTools.DestroyGameObject(interLudeObject);
					
						// 通知流程輔助器已經完成此動作
						FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
					});
			});
	}
}
