/*
 * Drives one main-menu button: assigning currentType loads the button's background and word
 * sprites from atlases, wires the click listener and may add a new-content badge. A click plays a
 * sound and waits 0.1 s behind a re-entrancy flag. Then onClickActiveWithType opens a window,
 * loads a scene through GLoader, opens a web view or shows a sub-menu, in most cases hiding the
 * frame afterwards. For world-battle and serial buttons, FixedUpdate turns the background gray or
 * white as availability changes. Badge state lives in PlayerPrefs under the enum name plus
 * "_Record" and is compared against server new-request times.
 */
using UnityEngine;
using System.Collections;
using System;
using ObleFen.GameManager;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.NewRequest;
using System.Collections.Generic;
using ObleFen.GameManager.Quest;
using ObleFen.GameData.SQLQuest;
using ObleFen.GameData.SQLLieutenantTalk;
[AddComponentMenu(null)]
public class MainControll_MenuUnit : MonoBehaviour
{
	public const string MENUBUTTON = "Button";
	private const string g_Floder = "MainCommand_{0}";
	/// <summary>
	/// Rebuilt on every read by putting SQLiteManager.self.m_PathVerisonType into the
	/// "MainCommand_{0}" pattern; the result is the folder for the localized word atlas.
	/// </summary>
	public static string TargetFloder { get { return string.Format(g_Floder, SQLiteManager.self.m_PathVerisonType);} }
	/// <summary>
	/// Key suffix for the PlayerPrefs time stamp that records when a button's new content was last
	/// seen, for example "MainGuild_Record".
	/// </summary>
	private const string BUTTONTAP_RECORD = "_Record";
	
	[SerializeField]
	[HideInInspector]
	private UISprite m_BackGround = null;
	public UISprite backGround{get{return m_BackGround;} set{m_BackGround = value;}}
	[SerializeField]
	[HideInInspector]
	private UISprite m_SpriteFont = null;
	public UISprite spriteFont{get{return m_SpriteFont;} set{m_SpriteFont = value;}}
	[HideInInspector]
	private UISprite m_NewMask = null;
	public UISprite newMask{get{return m_NewMask;}}
	[HideInInspector]
	private MenuButton m_CurrentType = MenuButton.None;
	public MenuButton currentType
	{
		get{return m_CurrentType;} 
		set
		{
			// Values not defined in MenuButton, and repeats of the current value, are ignored, so
			// the atlas reloads run only on a real change.
			if(!Enum.IsDefined(typeof(MenuButton), value) ||m_CurrentType == value) return;
			m_CurrentType = value;
			// Both loads finish asynchronously, and their callbacks read m_CurrentType at that
			// moment, so they style the button for whichever type is current when they complete.
			DownLoadManage.LoadUnit(m_BackGround, true,DownLoadManage.ResourceType.Atlas,typeof(MainControll_Command).Name,MENUBUTTON,this.onMenuButtonAtlasLoadFinish);
			DownLoadManage.LoadUnit(m_SpriteFont, true,DownLoadManage.ResourceType.LocalizeAtlas,"PictureFont",TargetFloder,"Word",this.onMenuButtonFontAtlasLoadFinish);
			UIEventListener listener = gameObject.GetComponent<UIEventListener>();
			// An existing listener is reused, so repeated assignments replace onClick instead of
			// adding more components.
			if(listener==null) listener = gameObject.AddComponent<UIEventListener>();
			listener.onClick = this.clickActives;
		}
	}
	
	
	/// <summary>
	/// True while a click's 0.1 s delay is pending; ClickSound drops any further click during that
	/// time.
	/// </summary>
	private bool m_OnButtonClick = false;
	/// <summary>
	/// Enabled by the atlas callback only for MainWorldBattle and Serial buttons.
	/// </summary>
	private bool m_NeedFixedUpdate = false;
	void FixedUpdate()
	{
		// Polling needs a MainWorldBattle or Serial button with polling enabled. A Serial button
		// that is already white is skipped, because this method can only whiten it.
		if((m_CurrentType!=MenuButton.MainWorldBattle && m_CurrentType != MenuButton.Serial) || !m_NeedFixedUpdate || m_CurrentType == MenuButton.Serial && m_BackGround.color == Color.white) return;
		if(m_CurrentType == MenuButton.MainWorldBattle)
		{
			// The world map counts as open when start <= now < close in server UTC ticks; outside
			// that window the button is gray. The color is written only when it changes.
			if(RequestFlowManager.WorldMapStartTime.Ticks > ClientParams.NOWSERVERUTCTIME.Ticks || RequestFlowManager.WorldMapCloseTime.Ticks <= ClientParams.NOWSERVERUTCTIME.Ticks)
			{
				if(m_BackGround.color == Color.gray) return;
				m_BackGround.color = Color.gray;
			}
			else
			{
				if(m_BackGround.color == Color.white) return;
				m_BackGround.color = Color.white;
			}
		}
		else if(m_CurrentType == MenuButton.Serial)
		{
			var questsParams = GData.Instance.GetParam<QuestsParams>();
			if(questsParams.IsAllowToInputSerialCode())
			{
				m_BackGround.color = Color.white;
			}
		}
	}
		
	private void clickActives(GameObject receivedActive)
	{
		// A click before scene processing is done, or on the button whose enum name equals the
		// current level's name, only plays the cancel sound.
		if(GLoader.isSceneProcessDone == false || m_CurrentType.ToString() == GLoader.g_CurrentSceneLevel.ToString()) 
		{
			SoundManage.LoadSE(DownLoadManage.SoundEffect.SE05_CANCEL, receivedActive);
			return;
		}
		StartCoroutine(ClickSound(receivedActive,this.onClickActiveWithType));
	}
	
	/// <summary>
	/// Plays the sound, then waits 0.1 s before acting. m_OnButtonClick is set here and cleared
	/// after the wait, so clicks during the wait are ignored.
	/// </summary>
	private IEnumerator ClickSound(GameObject receivedActive,Action func)
	{
		if(m_OnButtonClick) yield break;
		m_OnButtonClick = true;
		SoundManage.LoadSE(DownLoadManage.SoundEffect.SE05_CANCEL, receivedActive);
		yield return new WaitForSeconds(0.1f);
		m_OnButtonClick = false;
		if(func != null)
		{
			func();
		}
	}
	
	private void onClickActiveWithType()
	{
		// Any open system or serial-code window is destroyed first, so the new choice does not
		// open on top of it.
		Common.Unity3DTools.DestroyGameObject(SystemWND.self);
		Common.Unity3DTools.DestroyGameObject(VirtualTreasureWnd.self);
		switch(m_CurrentType)
		{
			case MenuButton.LieutenantFirstTalk:
				var userParams = GData.Instance.GetParam<UserParams>();
				var gameRecordsParams = GData.Instance.GetParam<GameRecordParams>();
				LieutenantTalkWND.startlieutenantTalk(LieutenantTalkType.TalkManage, userParams, gameRecordsParams, ClientParams.NOWSERVERUTCTIME, false, null, string.Empty);
				break;
			case MenuButton.Serial:
				var quests1 = GData.Instance.GetParam<QuestsParams>();
				// Quest record 53 only supplies the name shown in the refusal message below.
				var questData = _QUESTDATA_.GetData(53U);
				if(!quests1.IsAllowToInputSerialCode())
				{
					Message.StatusMessage(this,string.Format(_STRINGDATA_.GetString(13057),questData.pName));	
					return;
				}
				onButtonClickCheckForNew(m_CurrentType);
				DownLoadManage.LoadUI(this,GLoader.TargetLayer.Command_Content,"VirtualTreasureWnd",typeof(VirtualTreasureWnd).Name, null);
				MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
				break;
			case MenuButton.InviteCode:
				DownLoadManage.LoadUI(this,GLoader.TargetLayer.Command_Content,"InviteCodeWnd",typeof(InviteCodeWnd).Name, null);
				MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
				break;
			case MenuButton.CashCharge:
				// The anonymous instance is replaced once both login values are read; the lambda
				// reads the variable when the window finishes loading, so it sees the final URL.
				var local = new { pStringContext = string.Empty };
				var loginParams1 = SQLiteManager.loginParams();
				string assmo = string.Empty;
				string assod = string.Empty;
				// A missing key leaves an empty string. Both values must be non-empty, or nothing
				// opens and the frame stays visible.
				if(!loginParams1.TryGetValue("garnorexauthtoken", out assmo)) assmo = string.Empty;
				if(!loginParams1.TryGetValue("garnorexauthaccid", out assod)) assod = string.Empty;
				local = new
				{
					pStringContext = string.Format(_STRINGDATA_.GetString(339),assod,assmo)
				};
				
				if(!string.IsNullOrEmpty(assmo)&&!string.IsNullOrEmpty(assod))
				{
					DownLoadManage.LoadUI(this,GLoader.TargetLayer.Title_Content,"WebView",typeof(WebViewManager).Name,GUIReceived =>
					{
						WebViewManager wm = GUIReceived.GetComponent<WebViewManager>();
						wm.SetURL(local.pStringContext);
						wm.loadWebView(MainControll_Frame.self.gameObject,"onShowActive");
					});
					MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
				}
				break;
			case MenuButton.MonthlyPayment:
				// Same flow as CashCharge, but string 340 is the URL format.
				var local2 = new { pStringContext = string.Empty };
				var loginParams2 = SQLiteManager.loginParams();
				string assmo2 = string.Empty;
				string assod2 = string.Empty;
				if(!loginParams2.TryGetValue("garnorexauthtoken", out assmo2)) assmo2 = string.Empty;
				if(!loginParams2.TryGetValue("garnorexauthaccid", out assod2)) assod2 = string.Empty;
				local2 = new
				{
					pStringContext = string.Format(_STRINGDATA_.GetString(340),assod2,assmo2)
				};
				
				if(!string.IsNullOrEmpty(assmo2)&&!string.IsNullOrEmpty(assod2))
				{
					DownLoadManage.LoadUI(this,GLoader.TargetLayer.Title_Content,"WebView",typeof(WebViewManager).Name,GUIReceived =>
					{
						WebViewManager wm = GUIReceived.GetComponent<WebViewManager>();
						wm.SetURL(local2.pStringContext);
						wm.loadWebView(MainControll_Frame.self.gameObject,"onShowActive");
					});
					MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
				}
				break;
			case MenuButton.System:
				onButtonClickCheckForNew(m_CurrentType);
				DownLoadManage.LoadUI(this,GLoader.TargetLayer.Command_Content,"System",typeof(SystemWND).Name, null);
				MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
				break;
			case MenuButton.Announce:
				DownLoadManage.LoadUI(this,GLoader.TargetLayer.Command_Content,"Announcement",typeof(AnnouncementWND).Name,this.onAnnouncementWNDLoadFinish);
				MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
				break;
			case MenuButton.BattlePractice:
			case MenuButton.MainArmy:
			case MenuButton.MainGuild:
			case MenuButton.MainWorldBattle:
			case MenuButton.Story:
			case MenuButton.GuildSkillPoint:
			case MenuButton.Talent:
			case MenuButton.Weapon:
			case MenuButton.MainRank:
			case MenuButton.Mission:
			case MenuButton.KingAndWife:
			case MenuButton.MainQuest:
			case MenuButton.MainTown:
			case MenuButton.MainMercenary:
			case MenuButton.MainMap:
			case MenuButton.MainStore:
			case MenuButton.MainPack:
			case MenuButton.MainPost:
			case MenuButton.MainProfile:
			case MenuButton.MainLieutenant:
			case MenuButton.MainBar:
			case MenuButton.MainMail:
			case MenuButton.MainFriend:
			{
				// Outside the open window a world-battle click only shows a message and stays on
				// the menu, which matches the gray color set in FixedUpdate.
				if(m_CurrentType == MenuButton.MainWorldBattle)
				{
					if(RequestFlowManager.WorldMapStartTime.Ticks > ClientParams.NOWSERVERUTCTIME.Ticks || RequestFlowManager.WorldMapCloseTime.Ticks <= ClientParams.NOWSERVERUTCTIME.Ticks)
					{
						Message.StatusMessage(this,_STRINGDATA_.GetString(5138));	
						return;
					}
				}
				if(m_CurrentType == MenuButton.MainQuest)
				{
					QuestSimpleTipWnd.CurrentQuestDataID = 0;
				}
				// Set to true only for the world-battle button, so WorldMapManager can tell the
				// map was entered from this menu.
				WorldMapManager.bFromMenuUnit = m_CurrentType == MenuButton.MainWorldBattle;
				onButtonClickCheckForNew(m_CurrentType);
				// Scene names match the enum names; for example, MainTown starts loading the level
				// "MainTown".
				GLoader.startBeforeLoadLevel(m_CurrentType.ToString());
				MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
				break;
			}
			case MenuButton.Repost:
				// The reports button: its scene is MainReport, not the button's own name.
				onButtonClickCheckForNew(m_CurrentType);
				GLoader.startBeforeLoadLevel(LevelFlows.MainReport);
				MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
				break;
			case MenuButton.Quit:
				BaseFlow.BackToStartScenes();
				break;
			case MenuButton.CommandSub:
				onFinishShowCommandSubActive();
				break;
			case MenuButton.Command:
				onFinishShowCommandActive();
				break;
		}
	}
	
	public void onFinishShowCommandSubActive()
	{
		MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.CommandSub, MainControll_Frame.STATUS.SHOW);
	}

	public void onFinishShowCommandActive()
	{
		MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW);
	}
	
	/// <summary>
	/// Marks a button's new content as seen. If the server's new-request update time is later than
	/// the stored record (DateTime.MinValue when none is stored), the current server time is saved
	/// as the new record. If there is no new request for this name, nothing is written.
	/// </summary>
	public static void onButtonClickCheckForNew(MenuButton targetType)
	{
		string targetTypeStr = System.Enum.GetName(typeof(MenuButton),targetType);
		string recordStr = PlayerPrefs.GetString(targetTypeStr + BUTTONTAP_RECORD,string.Empty);
		var recordTime = string.IsNullOrEmpty(recordStr) ? DateTime.MinValue : recordStr.ConvertToDateTime();
		var allNewRequestsParam = GData.Instance.GetParam<AllNewRequestParams>();
		var newRequest = allNewRequestsParam.GetNewRequest(targetTypeStr);
		if(newRequest!=null && newRequest.updateTime>recordTime)
		{
			var currentTime = ClientParams.NOWSERVERUTCTIME;
			var dateTimeStampStr = currentTime.GenerateTimeStamp();
			PlayerPrefs.SetString(targetTypeStr + BUTTONTAP_RECORD,dateTimeStampStr);
		}
	}
	
	/// <summary>
	/// The stored record and the new request are looked up for every type, but only the types
	/// listed in the second case group can return true. They do so when the update time is newer
	/// than the record; for example, with no record (MinValue) any update shows the badge until
	/// onButtonClickCheckForNew stores a later time.
	/// </summary>
	public static bool isButtonDisplayForNewMask(MenuButton targetType)
	{
		string targetTypeStr = System.Enum.GetName(typeof(MenuButton),targetType);
		string recordStr = PlayerPrefs.GetString(targetTypeStr + BUTTONTAP_RECORD,string.Empty);
		var recordTime = string.IsNullOrEmpty(recordStr) ? DateTime.MinValue : recordStr.ConvertToDateTime();
		var allNewRequestsParam = GData.Instance.GetParam<AllNewRequestParams>();
		var newRequest = allNewRequestsParam.GetNewRequest(targetTypeStr);
		switch(targetType)
		{
			case MenuButton.BattlePractice:
				return false;
			case MenuButton.MainGuild:
			case MenuButton.Story:
			case MenuButton.GuildSkillPoint:
			case MenuButton.Talent:
			case MenuButton.Weapon:
			case MenuButton.Event:
			case MenuButton.KingAndWife:
				return newRequest!=null && newRequest.updateTime>recordTime;
			case MenuButton.None:
			case MenuButton.MainArmy:
			case MenuButton.MainQuest:
			case MenuButton.InviteCode:
			case MenuButton.MonthlyPayment:
			case MenuButton.LieutenantFirstTalk:
			default:
				return false;
		}
	}
		
	/// <summary>
	/// Runs when the shared button atlas loads. The background uses the sprite named after the enum
	/// value, or is cleared if the atlas has no such sprite.
	/// </summary>
	private void onMenuButtonAtlasLoadFinish(GameObject receivedActive)
	{
		string targetTypeStr = System.Enum.GetName(typeof(MenuButton),m_CurrentType);
		var atlas = receivedActive.GetComponent<UIAtlas>();
		var sprite = atlas.GetSprite(targetTypeStr);
		QuestsParams quests = GData.Instance.GetParam<QuestsParams>();
		if(sprite!=null)
		{
			m_BackGround.atlas = atlas;
			m_BackGround.spriteName = targetTypeStr;
			m_BackGround.MakePixelPerfect();
			if(m_CurrentType == MenuButton.MainWorldBattle)
			{
				if(RequestFlowManager.WorldMapStartTime.Ticks > ClientParams.NOWSERVERUTCTIME.Ticks || RequestFlowManager.WorldMapCloseTime.Ticks <= ClientParams.NOWSERVERUTCTIME.Ticks)
				{
					m_BackGround.color = Color.gray;
				}
				else
				{
					m_BackGround.color = Color.white;
				}
				// Turns on FixedUpdate polling so the color keeps following the open window.
				m_NeedFixedUpdate = true;
			}
			if(m_CurrentType == MenuButton.Serial)
			{
				if(quests.IsAllowToInputSerialCode())
				{
					m_BackGround.color = Color.white;
				}
				else
				{
					m_BackGround.color = Color.gray;
				}
				// Serial gray turns white in FixedUpdate once serial input is allowed.
				m_NeedFixedUpdate = true;
			}
		}
		else
		{
			m_BackGround.atlas = null;
			m_BackGround.spriteName = string.Empty;
		}
		// The badge uses the same atlas's "NewMask" sprite at local z -1 on the button's layer. It
		// is created only once and destroyed when it is no longer needed.
		var needDisplayNewMask = isButtonDisplayForNewMask(m_CurrentType);
		if(needDisplayNewMask && m_NewMask == null)
		{
			GameObject newSpriteGameObject = new GameObject(targetTypeStr+"_New",typeof(UISprite));
			newSpriteGameObject.transform.parent = transform;
			newSpriteGameObject.transform.localPosition = new Vector3(0,0,-1);
			newSpriteGameObject.layer = gameObject.layer;
            m_NewMask = newSpriteGameObject.GetComponent<UISprite>();
            m_NewMask.atlas = atlas;
			m_NewMask.spriteName = "NewMask";
			m_NewMask.MakePixelPerfect();
		}
		else if(!needDisplayNewMask)
		{
			Common.Unity3DTools.DestroyGameObject(m_NewMask);
		}
	}
	
	/// <summary>
	/// Same lookup as the background: a sprite named after the enum value in the localized word
	/// atlas, or an empty sprite if there is none.
	/// </summary>
	private void onMenuButtonFontAtlasLoadFinish(GameObject receivedActive)
	{
		string targetTypeStr = System.Enum.GetName(typeof(MenuButton),m_CurrentType);
		var atlas = receivedActive.GetComponent<UIAtlas>();
		var sprite = atlas.GetSprite(targetTypeStr);
		if(sprite!=null)
		{
			m_SpriteFont.atlas = atlas;
			m_SpriteFont.spriteName = targetTypeStr;
			m_SpriteFont.MakePixelPerfect();
		}
		else
		{
			m_SpriteFont.atlas = null;
			m_SpriteFont.spriteName = string.Empty;
		}
	}
	
	/// <summary>
	/// The announcement window is given the frame object and the "onShowActive" method name.
	/// </summary>
	private void onAnnouncementWNDLoadFinish(GameObject receivedActive)
	{
		var awnd = receivedActive.GetComponent<AnnouncementWND>();
		awnd.tryStart(MainControll_Frame.self.gameObject,"onShowActive");
	}
	
	/// <summary>
	/// Hides the frame before marking new content as seen and loading the scene named after the
	/// button.
	/// </summary>
	private void onGetSpecialDataFinish()
	{
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
		onButtonClickCheckForNew(m_CurrentType);
		GLoader.startBeforeLoadLevel(m_CurrentType.ToString());
	}
}
