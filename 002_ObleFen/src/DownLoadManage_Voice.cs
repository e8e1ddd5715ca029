/*
 * Sound helpers: enums for sound kinds and effects, the mapping from an effect to its clip name,
 * coroutines that play a closing effect before destroying a UI object, and a one-shot clip loader.
 * LoadSound checks the caller and the GUI camera, stops the caller's coroutines, and starts
 * loadSoundCoroutine. That coroutine tries Resources under the folder for the sound type, then an
 * asset bundle keyed by folder or clip name, downloading it through InternetManager if needed. The
 * listener receives the clip, or null when every route missed.
 */
using UnityEngine;
using System.Collections;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

// 主 class
public partial class DownLoadManage : MonoBehaviour
{
	public enum SoundType : byte
	{
		BGM,
		SE,
		VOICE,
	}
	public enum SoundPath
	{
		normal,
		battle,
		map,
	}
	/// <summary>
	/// Each alias shares the value of the effect it names, so GetSEName maps an alias exactly like
	/// that effect.
	/// </summary>
	public enum SoundEffect : byte
	{
		itemdel,				// 刪除物品
		mercCardSelectAttack,	// 點選戰鬥中的傭兵卡  se13
		buttonClick,			// 按下按鈕 se01
		mercCardSelectCommon,	// 點選一般模式的傭兵卡，進行移動 se25
		buildStart,				// 設施開始建造 se05
		buildFinish,			// 設施建設完畢 se06
		buildFinishLevelUp,		// 設施建設完畢且等級提升 se07
		buildDestroy,			// 設施拆除 se08
		mercStartAdventure,		// 開始出擊 se09
		questComplete,			// 任務完成 se10
		skillmergesuccess,		// 技能合成成功 se11
		skillmergefailed,		// 技能合成失敗 se12
		battleButton,			// 戰鬥中按下按鈕(非左右移動、攻擊)   se17
		battleStart,			// 任務開始 se15
		battleUIOpen,			// 戰鬥畫面轉換至行動畫面 se16
		battleMove,				// 戰鬥中移動   se18
		battleskill,			// 戰鬥中施放技能  se19
		battlehit,				// 攻擊命中  se20
		battlePlayer,			// 玩家回合   se21
		battleEnemy,			// 敵方回合  se22
		battleWin,				// 戰鬥勝利結算  se23
		battleLoss,				// 戰鬥敗北   se24
		itemUse,				// 道具使用   se27
		itemBuy,				// 道具購買    se28
		closeUI,				// 關閉UI用  se02
		cancelSelectUI,			// 戰鬥中的技能選擇、裝備選擇按下右鍵取消回上一頁用
		talk,					// 按下不同角色說話時的聲音 se03
		recruitMagic,			// 抽到蛋後的演出   se32
		recruitReelCommon,		// 快速抽一般   se33
		recruitReelEx,			// 前十次抽特定期間    se34
		recruitCard,			// 傭兵卡抽到畫面演出    se35
		// Other names the callers use for the sounds above.
		TEAROFF = itemdel, OKITEM = itemUse, WinSE = battleWin, LoseSE = battleLoss,
		SE_CHOOSE_2 = mercCardSelectCommon, UPBUILDING = buildStart, UPBUILDT = buildFinishLevelUp,
		COMPLTE = buildFinish, Fire = battleskill, Elec = battlehit, BOMB = buildDestroy,
		SE05_CANCEL = closeUI, SystemButton = buttonClick, QuestFinish = questComplete,
		ADVENTURE = mercStartAdventure, DIAMND = itemBuy, OK = buttonClick, btn_normal = buttonClick,
		Decline = closeUI, Select = mercCardSelectCommon, SE_016_REEL_SPIN = recruitReelCommon,
		SE_017_CARD_TURN = recruitCard, COMMON_BUTTON_CONFIRM = buttonClick, UIBuyItem = itemBuy,
		SE_UICLICK = buttonClick, SE_10_BUY = itemBuy, SE_0028 = recruitReelCommon,
		SE_0030 = recruitCard, STORE = itemBuy, Sound23 = itemBuy, SE_0029 = recruitReelEx,
		SE_0027 = recruitMagic, BattleRound = battleStart, BattleMenu = battleUIOpen,
		BattleButton = battleButton, SE_Button1Clip = buttonClick, BattleMove = battlePlayer,
		BattleAttack = battleEnemy, Win = battleWin, Faild = battleLoss, Cancel = closeUI,
		UI_CLOSE = closeUI, E_Added = questComplete,
	}

	public static string GetSEName( SoundEffect effect )
	{
		// Each effect value maps to a clip name. cancelSelectUI has no case, and like any unlisted
		// value it yields an empty string.
		switch( effect )
		{
		case SoundEffect.itemdel: return "se31";
		case SoundEffect.mercCardSelectAttack: return "se13";
		case SoundEffect.buttonClick: return "se01";
		case SoundEffect.mercCardSelectCommon: return "se25";
		case SoundEffect.buildStart: return "se05";
		case SoundEffect.buildFinish: return "se06";
		case SoundEffect.buildFinishLevelUp: return "se07";
		case SoundEffect.buildDestroy: return "se08";
		case SoundEffect.mercStartAdventure: return "se09";
		case SoundEffect.questComplete: return "se10";
		case SoundEffect.skillmergesuccess: return "se11";
		case SoundEffect.skillmergefailed: return "se12";
		case SoundEffect.battleButton: return "se17";
		case SoundEffect.battleStart: return "se15";
		case SoundEffect.battleUIOpen: return "se16";
		case SoundEffect.battleMove: return "se18";
		case SoundEffect.battleskill: return "se19";
		case SoundEffect.battlehit: return "se20";
		case SoundEffect.battlePlayer: return "se21";
		case SoundEffect.battleEnemy: return "se22";
		case SoundEffect.battleWin: return "se23";
		case SoundEffect.battleLoss: return "se24";
		case SoundEffect.itemUse: return "se27";
		case SoundEffect.itemBuy: return "se28";
		case SoundEffect.closeUI: return "se02";
		case SoundEffect.talk: return "se03";
		case SoundEffect.recruitMagic: return "se32";
		case SoundEffect.recruitReelCommon: return "se33";
		case SoundEffect.recruitReelEx: return "se34";
		case SoundEffect.recruitCard: return "se35";
		default: return string.Empty;
		}
	}

	/// <summary>
	/// These coroutines do nothing unless started with StartCoroutine. receivedActive is destroyed
	/// about 0.1 seconds later, after func runs.
	/// </summary>
	public static IEnumerator CloseUISoundEffect( GameObject receivedActive ) { return CloseUISoundEffect(receivedActive, null); }

	public static IEnumerator CloseUISoundEffect( GameObject receivedActive, System.Action func )
	{
		// 播放關閉的聲音
		SoundManage.LoadSE(SoundEffect.closeUI, receivedActive, null);

		// 延遲動作
		yield return new WaitForSeconds(0.1f);

		// 如果有動作的話，進行執行
		if(null != func)
		{
			// func runs before the destroy, so it can still reach receivedActive.
			func();
		}

		// 自行關閉
		Unity3DTools.DestroyGameObject(receivedActive);
		yield break;
	}

	/// <summary>
	/// Follows the same sequence, playing the chosen effect instead of closeUI.
	/// </summary>
	public static IEnumerator CloseUISoundEffect( SoundEffect effect, GameObject receivedActive, System.Action func )
	{
		// 播放關閉的聲音
		SoundManage.LoadSE(effect, receivedActive, null);

		// 延遲動作
		yield return new WaitForSeconds(0.1f);

		// 如果有動作的話，進行執行
		if(null != func)
		{
			func();
		}

		// 自行關閉
		Unity3DTools.DestroyGameObject(receivedActive);
		yield break;
	}
	
	// 取得檔案路徑
	public static string getSoundPath(SoundType searchType)
	{
		// The clip name fills {0}. With a folder, the folder fills {0} and the name is appended:
		// SE with folder "Battle" and name "se01" loads "sounds/SE/Battle/se01".
		switch(searchType)
		{
		case SoundType.BGM: return "sounds/BGM/{0}";
		case SoundType.SE: return "sounds/SE/{0}";
		case SoundType.VOICE: return "sounds/LIEUENTANT/{0}";
		default: return string.Empty;
		}
	}

	// 一次讀取
	public static void LoadSound(	MonoBehaviour								caller,
									SoundType									ReadType,
									string										pFolderName,
									string										pName,
									GLoader.voidListenerByAudioClip				Listener_LoadFinsish)
	{
		GameObject theGUICamera = GLoader.GameGUICamera;
		// With no caller or no GUI camera, the listener gets null immediately.
		if(null == caller || null == theGUICamera)
		{
			if(null != Listener_LoadFinsish)
			{
				Listener_LoadFinsish(null);
			}
			return;
		}
		// Because every coroutine on caller is stopped, a second LoadSound on the same caller
		// cancels the first, whose listener then never runs.
		caller.StopAllCoroutines(); // 先行關閉所有 Coroutine
		caller.StartCoroutine(loadSoundCoroutine(ReadType, pFolderName, pName, Listener_LoadFinsish));
	}

	static IEnumerator loadSoundCoroutine(	SoundType									ReadType,
											string										pFolderName,
											string										pName,
											GLoader.voidListenerByAudioClip				Listener_LoadFinsish)
	{
		// 防呆
		string ReadPath = getSoundPath(ReadType);
		// An empty name or path ends the load without calling the listener.
		if(string.IsNullOrEmpty(pName) || string.IsNullOrEmpty(ReadPath))
		{
			yield break;
		}

		bool bIsFloderEmpty = string.IsNullOrEmpty(pFolderName);

		AudioClip	LoadAudioClip = null;
		if(bIsFloderEmpty)
		{
			yield return LoadAudioClip = Resources.Load(string.Format(ReadPath, pName), typeof(AudioClip)) as AudioClip;
		}
		else
		{
			yield return LoadAudioClip = Resources.Load(string.Format(ReadPath, pFolderName) + "/" + pName, typeof(AudioClip)) as AudioClip;
		}

		AssetBundleInfo theLoadTarget = null;
		if(bIsFloderEmpty)
		{
			// The bundle key is the folder when one is given, otherwise the clip name. The clip
			// inside is always looked up by pName.
			theLoadTarget = AssetsBundlesLoader.searchAssetBundleInfo(pName);
		}
		else
		{
			theLoadTarget = AssetsBundlesLoader.searchAssetBundleInfo(pFolderName);
		}
		
		InternetManager currentInternetManager = InternetManager.currentPatchManage;
		
		// 明確指引 load 的方式
		if(null == LoadAudioClip && null != theLoadTarget && null != currentInternetManager)
		{
			if(null == theLoadTarget.selfAssetBundle)
			{
				currentInternetManager.requestForDownload(theLoadTarget);
				// Polls once per frame until the bundle is set or no downloads remain.
				while(null == theLoadTarget.selfAssetBundle && 0 < currentInternetManager.processCount)
				{
					yield return 0; // 等待遊戲下載結束，再開始進行後續動作
				}
				
				AssetBundleRequest theRequest = null;
				// If getAsync returns null, the yield waits one frame and the clip stays null.
				yield return theRequest = theLoadTarget.getAsync(AssetBundleInfo.AsyncTo.UNITYSOUND, pName);
				yield return (null != theRequest) && theRequest.isDone;
				LoadAudioClip = (null != theRequest) ? theRequest.asset as AudioClip : null;
			}
			else
			{
				LoadAudioClip = theLoadTarget.getSound(pName);
			}
		}
		
		// 執行接收到的對應函式
		if(null != Listener_LoadFinsish)
		{
			// Runs whether or not a clip was found, so listeners must handle null.
			Listener_LoadFinsish(LoadAudioClip);
		}
		yield break;
	}
}
