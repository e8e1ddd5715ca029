/*
 * Slides its GameObject between three stored local positions (shown, hidden, collapsed) with an
 * NGUI TweenPosition, and tracks each move in a bit-flag status. Assigning currentStatus picks the
 * target and marks START. SelfUpdate then either starts a tween or finishes at once, and
 * completion reaches SelfOnFinish and onFinish. After Start, LateUpdate drives a chain of one-shot
 * startup prompts encoded as bits in the game record's theSystemControll. Each pass handles the
 * first pending bit, clears it and collapses the frame, then opens a window or message whose
 * callback re-arms the request flag, so the next bit is handled on a later frame. When nothing is
 * pending, the frame is restored.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.Post;
using ObleFen.GameData.SQLEvent;

[ExecuteInEditMode()]
[AddComponentMenu(null)]
public class MainControll_Base : MonoBehaviour 
{
	/// <summary>
	/// Frame 可能狀態
	/// -----------------------------------------------
	/// START:	為 true 時 不可做任何事情
	/// HIDE:	為 true 該物件已經隱藏 
	/// ACTIVING:為 true 正在做動作 
	/// -----------------------------------------------
	/// </summary>
	[System.Flags]
	private enum FLAGSTATUS : int
	{
		/// <summary>
		/// The setter stores START plus exactly one position bit (DISAPPEAR, HIDE or SHOW).
		/// SelfUpdate then swaps START for ACTIVING or FINISH and keeps the position bit.
		/// </summary>
		START	 	= 1 << 0, //不可作任何動作 
		ACTIVING 	= 1 << 1, //正在運作狀態 
		FINISH 		= 1 << 2, //動作完成狀態
		HIDE		= 1 << 3, //隱藏確定狀態 
		DISAPPEAR	= 1 << 4, 
		SHOW		= 1 << 5, 
	}
	/// <summary>
	/// Starts as FINISH with no position bit, so currentStatus reads WAIT until a status is first
	/// assigned.
	/// </summary>
	[SerializeField, HideInInspector] 
	private FLAGSTATUS m_FlagStatus = FLAGSTATUS.FINISH; 

	/// <summary>
	/// Last status accepted by the setter, read by SelfLateUpdate's final branch. Starting at
	/// DISAPPEAR means the first idle pass restores the frame (SHOW, or HIDE while
	/// AnnouncementWND.INBAR_STORE is set).
	/// </summary>
	[HideInInspector] 
	private MainControll_Frame.STATUS	m_TargetStatus = MainControll_Frame.STATUS.DISAPPEAR; 

	// 起始值 
	[HideInInspector, SerializeField] 
	private Vector3						m_StartPosition = Vector3.zero; 
	// 隱藏點
	[SerializeField, HideInInspector] 
	private Vector3						m_HidePosition = Vector3.zero; 
	// 縮起來的點
	[SerializeField, HideInInspector] 
	private Vector3						m_DisappearPosition = Vector3.zero; 

	// 目標值
	[SerializeField, HideInInspector] 
	private Vector3 		   			m_Target = Vector3.zero; 

	// 動作時間 
	[SerializeField, HideInInspector] 
	private float			   			m_fDuration = 0.15f; 

	public MainControll_Frame.STATUS currentStatus
	{
		get
		{
			// START or ACTIVING reports ACTIVE. Otherwise DISAPPEAR outranks HIDE, which outranks
			// SHOW, and no position bit gives WAIT. Example: FINISH|HIDE gives HIDE.
			FLAGSTATUS theStatus = m_FlagStatus & (FLAGSTATUS.START | FLAGSTATUS.ACTIVING);; 
	
			// 如果為 (START | ACTIVING) 即不是等候狀態 
			if ((theStatus & FLAGSTATUS.START) != 0 || (theStatus & FLAGSTATUS.ACTIVING) != 0)
			{
				return MainControll_Frame.STATUS.ACTIVE; 
			}

			// 更換取得  
			theStatus = m_FlagStatus & (FLAGSTATUS.HIDE | FLAGSTATUS.DISAPPEAR | FLAGSTATUS.SHOW); 

			if ((theStatus & FLAGSTATUS.DISAPPEAR) != 0)
			{
				return MainControll_Frame.STATUS.DISAPPEAR;
			}
			else if ((theStatus & FLAGSTATUS.HIDE) != 0)
			{
				return MainControll_Frame.STATUS.HIDE;
			}
			else if ((theStatus & FLAGSTATUS.SHOW) != 0)
			{
				return MainControll_Frame.STATUS.SHOW; 
			}

			return MainControll_Frame.STATUS.WAIT; 
		}
		set
		{
			// ACTIVE and WAIT are only derived from the flags, so requesting them is ignored and
			// nothing changes.
			if(value.Equals(MainControll_Frame.STATUS.ACTIVE) || value.Equals(MainControll_Frame.STATUS.WAIT))
			{
				return ; 
			}

			switch (value)
			{
			case MainControll_Frame.STATUS.DISAPPEAR:
			{
				// Replaces the whole flag set, discarding any ACTIVING or FINISH left from the
				// previous move.
				m_FlagStatus = FLAGSTATUS.START | FLAGSTATUS.DISAPPEAR; 
				m_Target = m_DisappearPosition; 
				break; 
			}
			case MainControll_Frame.STATUS.HIDE:
			{
				m_FlagStatus = FLAGSTATUS.START | FLAGSTATUS.HIDE; 
				m_Target = m_HidePosition; 
				break; 
			}
			case MainControll_Frame.STATUS.SHOW:
			{
				m_FlagStatus = FLAGSTATUS.START | FLAGSTATUS.SHOW; 
				m_Target = m_StartPosition; 
				break; 
			}
			default: 
				return ; 
			}

			// SelfUpdate runs before m_TargetStatus is updated. If the object already sits at the
			// target, completion handlers run synchronously inside this call.
			SelfUpdate();
			m_TargetStatus = value; 
		}
	}

	/// <summary>開啟時位置(顯示位置)</summary> 
	public Vector3 startPosition
	{
		get
		{
			return m_StartPosition; 
		}
		set
		{
			m_StartPosition = value; 
		}
	}

	/// <summary>隱藏起來的位置(ex: 上面導航列)</summary>
	public Vector3 hidePosition
	{
		get
		{
			return m_HidePosition; 
		}
		set
		{
			m_HidePosition = value; 
		}
	}

	/// <summary>消失時位置</summary> 
	public Vector3 disappearPosition
	{
		get
		{
			return m_DisappearPosition; 
		}
		set
		{
			m_DisappearPosition = value; 
		}
	}

	/// <summary>移動目標位置</summary>
	public Vector3 targetPosition
	{
		get
		{
			return m_Target; 
		}
	}

	/// <summary>時間(可調整時間長度比例)</summary>
	public float duration
	{
		get
		{
			return m_fDuration; 
		}
		set
		{
			// NaN and infinity are rejected and the previous duration is kept; zero or negative
			// values are stored as given.
			if(float.IsNaN(value) || float.IsInfinity(value))
			{
				return ; 
			}

			m_fDuration = value; 
		}
	}

	#region Unity Message 
	/// <summary>
	/// Name of setNeedLateUpdate, handed with this GameObject to the windows and talks opened
	/// below.
	/// </summary>
	private const string TARGETMETHOD = "setNeedLateUpdate"; 


	/// <summary>
	/// Set in Start; LateUpdate does nothing before it.
	/// </summary>
	private bool bStarted; 

	/// <summary>
	/// One-shot request consumed by SelfLateUpdate and re-armed by callbacks, which is what
	/// advances the prompt chain.
	/// </summary>
	private bool bNeedSelfLateUpdate;  // 自行 late update 需求 

	// Use this for initialization
	void Start () 
	{
		bStarted = true; 

		// Arms the first prompt pass.
		setNeedLateUpdate(); 

	}

	protected void SelfUpdate()
	{
		TweenPosition theTweenPosition = null; 
		// Vector3.Equals compares components exactly, so a position that differs only by a
		// rounding error still starts a tween.
		if(!gameObject.transform.localPosition.Equals(m_Target))
		{
			// Clears the progress bits but keeps the position bit, so currentStatus reports ACTIVE
			// while moving.
			m_FlagStatus &= ~(FLAGSTATUS.START | FLAGSTATUS.ACTIVING | FLAGSTATUS.FINISH); 
			m_FlagStatus |= FLAGSTATUS.ACTIVING; 

			theTweenPosition = TweenPosition.Begin(gameObject, m_fDuration, m_Target); 
			theTweenPosition.method = UITweener.Method.EaseInOut; // 由靜change to 動                                                               
			// On completion the flags become FINISH. If SelfOnFinish has handlers, the frame's own
			// onFinish is removed first (or the delegate is cleared when there is no frame). Then
			// this.onFinish is added and the delegate is invoked with the tweener.
			theTweenPosition.onFinished = delegate(UITweener received) 
			{
				m_FlagStatus &= ~(FLAGSTATUS.START | FLAGSTATUS.ACTIVING | FLAGSTATUS.FINISH);
				m_FlagStatus |= FLAGSTATUS.FINISH;

				if(SelfOnFinish != null)
				{
					Debug.Log("Event call controll self on finish call ");
					if(MainControll_Frame.self != null)
					{
						SelfOnFinish -= MainControll_Frame.self.onFinish; 
					}
					else
					{
						SelfOnFinish = null; 
					}

					SelfOnFinish += this.onFinish; 

					SelfOnFinish.Invoke(received); 
				}
			}; 
		}
		else
		{
			m_FlagStatus &= ~(FLAGSTATUS.START | FLAGSTATUS.ACTIVING | FLAGSTATUS.FINISH);
			m_FlagStatus |= FLAGSTATUS.FINISH; 

			// Already at the target: an existing tween's onFinished is called directly so the same
			// completion path runs. Without a tween, SelfOnFinish gets null.
			theTweenPosition = gameObject.GetComponent<TweenPosition>(); 

			if(theTweenPosition != null)
			{
				theTweenPosition.onFinished(theTweenPosition); 
			}
			else if(SelfOnFinish != null)
			{
				SelfOnFinish.Invoke(null); 
			}
		}

	}

	/// <summary>
	/// Completion hook; receives the finished tweener, or null when no tween component exists.
	/// </summary>
	public System.Action<UITweener> SelfOnFinish; 

	/// <summary>
	/// Reports CONTROLDO_CONTROLLDONE to EventManager, then removes this handler from the frame's
	/// mainControll so it does not fire again on the next move.
	/// </summary>
	private void onFinish(UITweener received)
	{
		Debug.Log("Event call controll run1"); 
		if(EventManager.self != null)
		{	
			EventManager.self.FinishEventsFlows(EventsFlows.CONTROLDO_CONTROLLDONE); 
		}
		MainControll_Frame theFrame = MainControll_Frame.self; 
		if(theFrame != null)
		{
			Debug.Log("Event call controll run2"); 
			MainControll_Base theControl = theFrame.mainControll; 
			if(theControl == null)
			{
				Debug.Log("Event call null run2"); 
				return ; 
			}
	
			theControl.SelfOnFinish -= onFinish; 
		}
		else
		{
			Debug.Log("TRACELOG: Get frame null" + MainControll_Frame.currentStatus);
			Debug.Log("TRACELOG: " + (this == null));
		}
	}

	void LateUpdate()
	{
		if(!bStarted)
		{
			return ; 
		}

		SelfLateUpdate(); 
	}

	/// <summary>沒有層事件去執行時，考慮載入玩家請求事件 call for request event</summary>
	private void SelfLateUpdate()
	{
		// While an EventManager instance exists, the flag is left set, so the request simply waits
		// for a later frame.
		if(!bNeedSelfLateUpdate || EventManager.self != null)
		{
			return ; 
		}
		// Cleared before the branches; each branch must re-arm, directly or via a window callback,
		// or the chain stops here.
		bNeedSelfLateUpdate = false; 

		// Missing records drop the request, since the flag is already cleared.
		GameRecordParams theRecord = GData.Instance.GetParam<GameRecordParams>(); 
		if(theRecord == null)
		{
			return ; 
		}
		UserParams theUser = GData.Instance.GetParam<UserParams>(); 
		if(theUser == null)
		{
			return ; 
		}

		System.DateTime checkDate = ClientParams.NOWSERVERUTCTIME; 
		// Bits are tested in a fixed priority and only one is handled per pass. The guide branch
		// also clears showLieutenantSupply, skipping that later branch.
		if((theRecord.theSystemControll & SystemControll.showStartGuide) != 0)		// 玩家引導動作 
		{
			currentStatus = MainControll_Frame.STATUS.DISAPPEAR; 

			theRecord.theSystemControll &= ~(SystemControll.showStartGuide | SystemControll.showLieutenantSupply); 

			// If an EventManager appeared after the collapse, the pass ends without re-arming.
			if(EventManager.self != null)
			{
				return ; 
			}

			// Steps of 59 or more are reported to the SDK trace.
			if(theRecord.theTutorialsSteps >= 59)
			{
				OblefenSDKTools.MetapsTraceEvent ("Tutorial", theUser.pName, theRecord.theTutorialsSteps);
			}
			
			// If no talk starts, the request is re-armed at once; otherwise the talk window gets
			// TARGETMETHOD to resume the chain.
			if(!LieutenantTalkWND.startlieutenantTalk(SQLLieutenantTalk.LieutenantTalkType.STEP_INDEX, theUser, theRecord, checkDate, true, gameObject, TARGETMETHOD))
			{
				setNeedLateUpdate(); 
			}
		}
		else if((theRecord.theSystemControll & SystemControll.showNoviceTipWnd) != 0)
		{
			currentStatus = MainControll_Frame.STATUS.DISAPPEAR; 

			theRecord.theSystemControll &= ~SystemControll.showNoviceTipWnd; 
			
			DownLoadManage.LoadUI(this, TargetLayer.Wnd, "NoviceTip", typeof(NoviceTipWnd).Name, onNoviceTipWndLoadFinish); 
		}
		else if((theRecord.theSystemControll & SystemControll.showIsCheatWnd) != 0)
		{
			currentStatus = MainControll_Frame.STATUS.DISAPPEAR;
			
			theRecord.theSystemControll &= ~SystemControll.showIsCheatWnd;

			// Confirm opens a web view on string 19001 that calls back through TARGETMETHOD.
			// Cancel shows string 19012 and re-arms when dismissed.
			Message.ChooseMessage(this , SQLString._STRINGDATA_.GetString(19008), delegate {
				string pStringContext = SQLString._STRINGDATA_.GetString(19001);
				DownLoadManage.LoadUI(this, TargetLayer.WebView, "WebView", typeof(WebViewManager).Name, delegate(GameObject GUIReceived) {
					WebViewManager webView = GUIReceived.GetComponent<WebViewManager>(); 
					webView.SetURL(pStringContext);
					webView.loadWebView(gameObject, TARGETMETHOD);
				});
			}, delegate {
				Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(19012), setNeedLateUpdate); 
			}, true); 
		}
		else if((theRecord.theSystemControll & SystemControll.showLoginGift) != 0)
		{
			currentStatus = MainControll_Frame.STATUS.DISAPPEAR; 
			theRecord.theSystemControll &= ~SystemControll.showLoginGift; 
		

			// The gift window opens only when isGetGift is 0 or 1; otherwise the chain moves
			// straight on.
			if(theRecord.isGetGift < 2U)
			{
				DownLoadManage.LoadUI(this, TargetLayer.Wnd, "LoginGift", typeof(LoginGiftWnd).Name, onLoginGiftWndLoadFinish); 
			}
			else
			{
				setNeedLateUpdate (); 
			}
		}
		else if((theRecord.theSystemControll & SystemControll.showNoticeWnd) != 0)
		{
			currentStatus = MainControll_Frame.STATUS.DISAPPEAR; 

			// The notice bit is cleared and the chain re-armed without showing anything.
			theRecord.theSystemControll &= ~SystemControll.showNoticeWnd; 

			// 公告 
			setNeedLateUpdate (); 
		}
		else if((theRecord.theSystemControll & SystemControll.showLieutenantSupply) != 0)		// 玩家註冊時的狗頭幫助系統介紹 
		{
			currentStatus = MainControll_Frame.STATUS.DISAPPEAR; 

			theRecord.theSystemControll &= ~SystemControll.showLieutenantSupply; 


			// && short-circuits, so the talk types are tried in order and the first that starts
			// wins; re-arming happens only if all three decline.
			if(!LieutenantTalkWND.startlieutenantTalk(SQLLieutenantTalk.LieutenantTalkType.GAMEPLAY_SUPPLY, theUser, theRecord, checkDate, true, gameObject, TARGETMETHOD)
			   && !LieutenantTalkWND.startlieutenantTalk(SQLLieutenantTalk.LieutenantTalkType.GAMEPLAY_AIRFORCE_OR_ARMY_ENHANCE, theUser, theRecord, checkDate, true, gameObject, TARGETMETHOD)
			   && !LieutenantTalkWND.startlieutenantTalk(SQLLieutenantTalk.LieutenantTalkType.STAGEQUESTION_2_PAGE, theUser, theRecord, checkDate, false, gameObject, TARGETMETHOD))
			{
				setNeedLateUpdate(); 
			}
		}
		else if((theRecord.theSystemControll & SystemControll.showNews) != 0)	// 查看是否遊戲公告 
		{
			// 利用ID直接加入獲得ＵＩＤ
			string UID = string.Format("{0}{1}{2}", "1", "GAME", GData.Instance.GetParam<ClientParams>().user.nId.ToString());  // 打帶UID的廣告牆
			OblefenSDKTools.NoahOffer(UID); 
			
			currentStatus = MainControll_Frame.STATUS.DISAPPEAR; 
			theRecord.theSystemControll &= ~SystemControll.showNews; 


			DownLoadManage.LoadUI(this, TargetLayer.Wnd, "Announcement", typeof(AnnouncementWND).Name, onAnnouncementWNDLoadFinish); 
			
			//邀請系統的補償：
			gameObject.AddComponent <InvitedItemHandler>();
		}
		else if((theRecord.theSystemControll & SystemControll.showMail) != 0)
		{
			currentStatus = MainControll_Frame.STATUS.DISAPPEAR; 
			theRecord.theSystemControll &= ~SystemControll.showMail; 
			// 郵件本體管理 
			
			PostParams thePostParams = GData.Instance.GetParam<PostParams>(); 
			PostArrayParams thePosts = thePostParams.allPosts; 
			List<PostUnit> allNormalPosts = thePosts.GetPostWithPostExistType(POSTTYPE.GIFT); 
			List<PostUnit> allSpecialPosts = thePosts.GetPostWithPostExistType(POSTTYPE.REWARD); 
			StringBuilder theWarningContext = new StringBuilder(); 

			SQLString._STRINGDATA_ theFormat = SQLString._STRINGDATA_.GetData(17011);    // -> %s 剩下%d

			// 警告一般郵件數量 
			if(allNormalPosts.Count >= thePostParams.uWarningNormalCount)
			{
				SQLString._STRINGDATA_ theProperty = SQLString._STRINGDATA_.GetData(17009);   // -> 一般郵箱
				if(theFormat != null && theProperty != null)
				{
					// Remaining capacity is clamped at zero. Example: max 100 with 95 posts gives
					// 5; with 103 posts it gives 0.
					long fEndValue = thePostParams.uMaxNormalCount >= allNormalPosts.Count? thePostParams.uMaxNormalCount - allNormalPosts.Count:0; 
					theWarningContext.AppendFormat(theFormat.pString, theProperty.pString, fEndValue.ToString()); theWarningContext.AppendLine(); 
				}

			}

			// 警告特殊郵件數量 
			if(allSpecialPosts.Count >= thePostParams.uWarningSpecialCount)
			{
				SQLString._STRINGDATA_ theProperty = SQLString._STRINGDATA_.GetData(17010);   // -> 特殊郵箱
				if(theFormat != null && theProperty != null)
				{
					long fEndValue = thePostParams.uMaxSpecialCount >= allSpecialPosts.Count? thePostParams.uMaxSpecialCount - allSpecialPosts.Count:0; 
					theWarningContext.AppendFormat(theFormat.pString, theProperty.pString, fEndValue.ToString()); theWarningContext.AppendLine(); 
				}

			}

			// Both warnings share one message; the chain re-arms after it is dismissed, or
			// immediately if there is nothing to warn about.
			if(theWarningContext.Length != 0)
			{
				Message.StatusMessage(this, theWarningContext.ToString(), setNeedLateUpdate); 
			}
			else
			{
				setNeedLateUpdate(); 
			}
		}
		else if(GData.Instance.GetParam<FriendGiftUnit>() != null)
		{
			// removeParam consumes the gift so this branch fires once per gift.
			FriendGiftUnit theGiftUnit = GData.Instance.removeParam<FriendGiftUnit>();    

			SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11533);  // -> 已獲得 %d
			Message.StatusMessage(this, theData == null?string.Empty: string.Format(theData.pString, theGiftUnit.uIncParam), setNeedLateUpdate); 
		}
		else
		{
			// Idle branch: nothing pending. A DISAPPEAR target returns to SHOW, or to HIDE while
			// INBAR_STORE is set; a HIDE target is re-applied only in the store case. It does not
			// re-arm, so passes stop until setNeedLateUpdate is called again.
			if(m_TargetStatus == MainControll_Frame.STATUS.DISAPPEAR || 
			   (m_TargetStatus == MainControll_Frame.STATUS.HIDE && AnnouncementWND.INBAR_STORE))		// 在儲值狀態時，就不要改變外部設定 
			{
				if(!AnnouncementWND.INBAR_STORE)		// 在儲值狀態時，就不要改變外部設定 
				{
					currentStatus = MainControll_Frame.STATUS.SHOW; 
				}
				else
				{
					currentStatus = MainControll_Frame.STATUS.HIDE; 
				}
				// Reset here so the store case affects only one restore.
				AnnouncementWND.INBAR_STORE = false;  
			}
		}
	}

	/// <summary>顯示提示頁：特殊劇情</summary>
	private void onNoviceTipWndLoadFinish(UnityEngine.GameObject receivedActive)
	{
		// Each load callback starts its window with this GameObject and TARGETMETHOD, so closing
		// it resumes the chain.
		NoviceTipWnd theWndControll = receivedActive.GetComponent<NoviceTipWnd>(); 
		theWndControll.tryStart(gameObject, TARGETMETHOD, NoviceTipWnd.TipType.lieutenant);
	}

	private void onAnnouncementWNDLoadFinish(UnityEngine.GameObject receivedActive)
	{
		AnnouncementWND theWndControll = receivedActive.GetComponent<AnnouncementWND>(); 
		theWndControll.tryStart(gameObject, TARGETMETHOD);
	}

	private void onLoginGiftWndLoadFinish(UnityEngine.GameObject receivedActive)
	{
		LoginGiftWnd theWndControll = receivedActive.GetComponent<LoginGiftWnd>(); 
		theWndControll.tryStart(gameObject, TARGETMETHOD);
	}

	/// <summary>請求提示</summary>
	private void setNeedLateUpdate()
	{
		// Only sets the flag; the work happens in the next LateUpdate.
		bNeedSelfLateUpdate = true; 
	}

	#endregion
}
