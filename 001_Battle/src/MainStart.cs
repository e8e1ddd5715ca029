/*
 * Login flow. Awaking clears static window setup, loaded assets and SDK relays before the base
 * awaking runs. Initializing swaps in a freshly loaded interlude, and start-loading shows the
 * background and a hidden FrameLogin. Finish destroys the interlude and reactivates that frame
 * before running the base finish.
 */
using UnityEngine;
using ObleFen;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.User;
using ObleFen.GameData;

//=----------------------------------------------------------------------------
//                 遊戲流程：[創建/登入 玩家流程]
//=----------------------------------------------------------------------------
[AddComponentMenu("BaseFlow/MainStart")]
public class MainStart : BaseFlow
{
	// 目標流程場景
	private const string TARGETPATH = "Login";

	/// <summary>
	/// The scene this flow runs in, which the first scene loads.
	/// </summary>
	public const LevelFlows LEVELFLOW = LevelFlows.MainStart;

	// 結束紀錄
	private FrameLogin m_RecordFrameLogin = null;

    public override void awakingVirtualFunction()
	{
		// 個人流程開始
		// 清空Dictionary
		ArmyWND.clearStaticSetup();
		
		// 清除記憶體
		GLoader.ReleaseAll();
		
		// 清除Garnorex以及五彩雲之遊戲中繼器(有必要)
		OblefenSDKTools.GarnorexClear();
		OblefenSDKTools.FiveRocksDestroyFiveRocksHandlerMonoBehavior();
		
		base.awakingVirtualFunction();
	}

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
				GLoader.TargetLayer.Loading,
				"Interlude",
				"Loading",
				awakeActive);
		}
		else
		{
			awakeActive(null);
		}
	}

	/// <summary>
	/// Receives the new interlude after a load, or null when one already exists; with null, the
	/// current interlude is kept and only INITIALIZEING is reported.
	/// </summary>
	private void awakeActive(GameObject receivedActive)
	{
		if(receivedActive != null)
		{
			// The previous interlude is destroyed before the new one is stored, so only the new
			// one stays referenced.
			Unity3DTools.DestroyGameObject(interLudeObject);
			interLudeObject = receivedActive;
		}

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
				// The sprite is searched for in the loaded object's children as well as on the
				// object itself.
				UISprite backGround = received.GetComponentInChildren<UISprite>();
				DownLoadManage.LoadUnit(
					backGround,
					DownLoadManage.ResourceType.Login,
					TARGETPATH,
					MAPBACKGROUNDNAME,
					(atlasReceived)=>
					{
						// UIAtlas暫存
						UIAtlas tempUIAtlas = atlasReceived.GetComponent<UIAtlas>();
						backGround.atlas = tempUIAtlas;
						backGround.spriteName = MAPBACKGROUNDNAME;
						backGround.pivot = UIWidget.Pivot.Center;
						backGround.MakePixelPerfect();
					});
				
				// 顯示GUI，目前大部分都沒用到GUI
				DownLoadManage.LoadUI(
					backGround,
					GLoader.TargetLayer.Front,
					TARGETPATH,
					typeof(FrameLogin).Name,
					onFrameLoainFinish);
			});
	}

	private void onFrameLoainFinish(GameObject receivedActive)
	{
		m_RecordFrameLogin = receivedActive.GetComponent<FrameLogin>();
		// The login frame stays hidden until onFinishCheck calls recoverActive.
		m_RecordFrameLogin.setObjectActive(false);

		// 通知流程輔助器已經完成此動作
		FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
	}
	
	
	/// <summary>
	/// 結束流程
	/// </summary>
	public override void finishVirtualFunction()
	{
		onFinishCheck();
	}
	
	private void onFinishCheck()
	{
		// 刪除唯一的過場動畫
		Unity3DTools.DestroyGameObject(interLudeObject);
		
		// m_RecordFrameLogin is set only once the start-loading GUI has arrived, so finish depends
		// on that stage having completed.
		m_RecordFrameLogin.recoverActive();
		
		base.finishVirtualFunction();
	}
}
