/*
 * Town flow. Initializing loads the interlude. Start-loading loads the FrameTown GUI, then the
 * background, then a background atlas chosen by race; only after the atlas arrives does it enter
 * the town and report STARTLOADING. Below the quest-switch tutorial step that report comes
 * directly. From that step on it waits for the quest tip window, and both of that window's
 * callbacks report the stage and start the activities manager. Finish destroys the interlude and
 * runs the base finish.
 */
using UnityEngine;
using System;
using ObleFen;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Quest;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;

//=----------------------------------------------------------------------------
//    				遊戲主流程：[城鎮]
//=----------------------------------------------------------------------------
[AddComponentMenu("ObleFen/BaseFlow/MapBuild")]
public class MainTown : BaseFlow
{
	// 目標流程場景
	public const string BUILDFLODER = "Build";
	public const string BUILDUNITMASK = "BuildUnit_Back"; // 未開啟->通常不會開啟 || 找不到的WasteLand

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
			DownLoadManage.LoadUI(
				this,
				true,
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
		else
		{
			// 通知流程輔助器已經完成此動作
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
		}
	}
	
	/// <summary>
	/// 下載流程辨識資料
	/// </summary>
	public override void startloadingVirtualFunction()
	{
		// 顯示GUI
		DownLoadManage.LoadUI(
			this,
			GLoader.TargetLayer.Base,
			"Town",
			typeof(FrameTown).Name,
			onFrameTownLoadFinish);
	}

	/// <summary>
	/// The town GUI object is passed into the background load, so the background is requested only
	/// once FrameTown exists.
	/// </summary>
	private void onFrameTownLoadFinish(GameObject receivedActive)
	{
		DownLoadManage.LoadUI(
			this,
			true,
			GLoader.TargetLayer.Base,
			MAPBACKGROUNDNAME,
			receivedActive,
			onBackgroundLoadFinish, null);
	}
	
	private void onBackgroundLoadFinish(GameObject receivedActive)
	{
		// The background stays hidden until its atlas arrives, so an empty sprite is never shown.
		Unity3DTools.SetGameObjectActive(receivedActive, false);

		// 存取玩家狀態
		GameRecordParams tempGameRecord = GData.Instance.GetParam<GameRecordParams>();
		// The race value picks the atlas unit: race 2 gives the unit name FrameTown_2.
		UserParams tempUserParam = GData.Instance.GetParam<UserParams>();
		// Captured before the atlas request; the callback checks it for null and skips town setup
		// when there is no FrameTown instance.
		FrameTown tempTownFrame = FrameTown.self;
		
		// 背景圖
		DownLoadManage.LoadUnit(
			this,
			DownLoadManage.ResourceType.CreateUser,
			typeof(FrameCreateUser.CreateUser).Name,
			string.Format(typeof(FrameTown).Name + "_{0}",
			              Convert.ToInt32(tempUserParam.race)),
			MAPBACKGROUNDNAME,
			(atlasReceived)=>
			{
				UIAtlas tempUIAtlas = atlasReceived.GetComponent<UIAtlas>();
				Unity3DTools.SetGameObjectActive(receivedActive, true);

				// 開啟背景圖
				UISprite backGround = receivedActive.GetComponentInChildren<UISprite>();
				// The sprite is disabled while its atlas, name, pivot and size change, then
				// enabled, so it refreshes once with all the new values.
				Unity3DTools.SetMonoBehaviourActive(backGround, false);
				backGround.atlas = tempUIAtlas;
				backGround.spriteName = MAPBACKGROUNDNAME;
				backGround.pivot = UIWidget.Pivot.Center;
				backGround.MakePixelPerfect();
				Unity3DTools.SetMonoBehaviourActive(backGround, true);

				if (tempTownFrame != null)
				{
					tempTownFrame.backgroundListener = receivedActive.AddComponent<UIEventListener>();
					tempTownFrame.enterTown(-1);
				}

				// Below QuestSwitch the quest tip is skipped: the stage is reported and the
				// activities manager started without it.
				if (tempGameRecord.theTutorialsSteps < (int)GameRecordParams.TheTutorialsSteps.QuestSwitch)
				{
					// 通知流程輔助器已經完成此動作
					FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);

					//activityManager 流程：connect Server --> 判斷是否有任務完成 --> 有有寶箱可以領取--> 初始化
					ActivitiesManager.instantiateSelf(true, true);

					return;
				}

				UIBase< QuestSimpleTipWnd >.CreateRootUI(
					this,
					false,
					GLoader.TargetLayer.Front,
					"QuestPrefab",
					typeof(QuestSimpleTipWnd).Name,
					()=>
					{
						// 通知流程輔助器已經完成此動作
						FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);

						//activityManager 流程：connect Server --> 判斷是否有任務完成 --> 有有寶箱可以領取--> 初始化
						ActivitiesManager.instantiateSelf(true, true);
					},
					()=>
					{
						// Moves the tip window to (-1000, -150, 0), then starts its data coroutine
						// on the window itself; STARTLOADING is reported only from that
						// coroutine's callback.
						UIBase< QuestSimpleTipWnd >.Self.gameObject.transform.localPosition = new Vector3(-1000.0f,-150.0f,0.0f);
						UIBase< QuestSimpleTipWnd >.Self.StartCoroutine(
							UIBase< QuestSimpleTipWnd >.Self.StartCallData(
							()=>
							{
								// 通知流程輔助器已經完成此動作
								FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);

								//activityManager 流程：connect Server --> 判斷是否有任務完成 --> 有有寶箱可以領取--> 初始化
								ActivitiesManager.instantiateSelf(true, true);
							}
							)
						);
					});
			});
	}
	
	/// <summary>
	/// 結束流程
	/// </summary>
	public override void finishVirtualFunction()
	{
		// The interlude is destroyed before the base finish runs.
		Unity3DTools.DestroyGameObject(interLudeObject);
		
		// 刪除自身
		base.finishVirtualFunction();
	}
}
