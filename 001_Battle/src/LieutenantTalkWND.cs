/*
 * Shows queued lieutenant dialogue lines one at a time in one shared window, with a black mask
 * behind it. The static startlieutenantTalk overloads build a queue of talk entries and ask
 * EventManager to run the first entry's event group. In its callback they either load this
 * window's prefab or reuse the active instance, hand it the queue and finish the lieutenant-talk
 * event flow. UpdateTalk and OtherTalk peek the next entry, load its atlas when it names one, and
 * dequeue it in the load callback to fill sprites, voice and text. The exit button leads to
 * finalProcess, which may report a tutorial value to the server first, then starts a pending
 * event, advances the queue, chains another submarine talk, or tears down the event manager and
 * notifies the stored target by SendMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameData;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData.SQLLieutenantTalk;
using ObleFen.GameData.SQLEvent;
using System;

[AddComponentMenu("")]
public class LieutenantTalkWND : MonoBehaviour
{
	/// <summary>
	/// Folder passed to DownLoadManage.LoadUI when either startlieutenantTalk overload has to load
	/// this window's prefab.
	/// </summary>
	public const string TARGETFLODER = "TalkPrefab";

#region variable

	// -- object Link --
	[HideInInspector] private static GameObject g_CurrentMaskGameObject = null;

	// -- Object --
	public GameObject m_Skip = null; // -- 构造变量 -- //
	public GameObject m_Next = null; // -- 构造变量 -- //
	public UILabel TalkLabel = null;
	public UILabel TalkerName = null;
	public UISprite LieutenantBack = null;
	public UISprite Face = null;
	public UIEventListener ExitBtn = null;
	
	// -- Queue --
	private	Queue<_LIEUTENANTTALKDATA_> lieutenantQueue = null;

	// -- Object Link --
	private _LIEUTENANTTALKDATA_ currentLieutenantTalk = null;
	/// <summary>
	/// Set when UpdateTalk starts an atlas load and cleared in its callback; onExitButtonClick
	/// ignores clicks while it is set, so a line cannot be advanced mid-load. OtherTalk never sets
	/// it.
	/// </summary>
	private bool m_bTalkAtlasLoading = false;
	/// <summary>
	/// Assigned only by the UserParams overload of startlieutenantTalk; the atlas callback checks
	/// it for QuestAchievement to delay the voice.
	/// </summary>
	LieutenantTalkType m_CurrentTalkType = LieutenantTalkType.Null;
	/// <summary>
	/// Receiver and method name for SendMessage when the talk ends or is skipped. Both are assigned
	/// only when a non-empty method name is passed, so a later call without one keeps the earlier
	/// receiver.
	/// </summary>
	GameObject m_Target = null;
	string m_TargetMethod = string.Empty;
	
#endregion

#region start_end_process

	[HideInInspector] private static LieutenantTalkWND g_Self = null;
	public static LieutenantTalkWND self
		{ get { return g_Self; } }

	/// <summary>
	/// Destroys any earlier instance before taking its place, so self refers to the newest window.
	/// </summary>
	void Awake () 
		{ Unity3DTools.DestroyGameObject( g_Self ); g_Self = this; }


	/// <summary>
	/// Builds the queue from the player's data, either only trigger-group talks or all talks of the
	/// type. Returns false for LieutenantTalkType.Null or an empty or null queue.
	/// </summary>
	public static bool startlieutenantTalk( LieutenantTalkType talkType, UserParams targetUserParams, GameRecordParams targetUserRecordParams, DateTime nowServerTime, bool bWithTrigger, GameObject Target, string FunctionName )
	{
		if ( talkType == LieutenantTalkType.Null )
			return false;

		var targetLieutenantTalks = default(Queue<_LIEUTENANTTALKDATA_>);
		if ( bWithTrigger )
			targetLieutenantTalks = targetUserParams.lieutenantTriggerGroupTalks( talkType, targetUserRecordParams, nowServerTime );
		else
			targetLieutenantTalks = targetUserParams.lieutenantAllTalks( talkType, targetUserRecordParams, nowServerTime );


		if ( targetLieutenantTalks != null && targetLieutenantTalks.Count > 0 )
		{
			// Only the first entry's event group is passed to EventManager; the whole queue goes
			// to the window.
			_LIEUTENANTTALKDATA_ targetTalkData = targetLieutenantTalks.Peek();
			EventManager.instance( targetTalkData.eventGroup, new voidListenerByGameObject(
															( GameObject receivedManager ) =>
															{
																EventManager theEventManager = receivedManager.GetComponent<EventManager>();

																// With no window yet, the prefab is loaded and set
																// up in the load callback. An existing window is
																// reused only while active; if it exists but is
																// inactive, the callback does nothing and
																// FinishEventsFlows is not called.
																if ( self == null )
																	DownLoadManage.LoadUI( theEventManager, true, TargetLayer.Common, TARGETFLODER, typeof(LieutenantTalkWND).Name
																						 , ( GameObject receivedObject ) =>
																						 {
											LieutenantTalkWND newLieutenantTalk = receivedObject.GetComponent<LieutenantTalkWND>();
											if ( !string.IsNullOrEmpty( FunctionName ) )
											{
												newLieutenantTalk.m_TargetMethod = FunctionName;
												newLieutenantTalk.m_Target = Target;
											}

											newLieutenantTalk.m_CurrentTalkType = talkType;
											newLieutenantTalk.lieutenantTalks( targetLieutenantTalks );
											// Called after lieutenantTalks has shown the first
											// line, so the event flow continues only once the
											// window holds its queue.
											theEventManager.FinishEventsFlows( EventsFlows.Event_Flows_LieutenantTalk );
																						 } );
																else if ( NGUITools.GetActive( self.gameObject ) )
																{
																	LieutenantTalkWND newLieutenantTalk = self;
																	if ( !string.IsNullOrEmpty( FunctionName ) )
																	{
																		newLieutenantTalk.m_TargetMethod = FunctionName;
																		newLieutenantTalk.m_Target = Target;
																	}

											newLieutenantTalk.m_CurrentTalkType = talkType;
											newLieutenantTalk.lieutenantTalks( targetLieutenantTalks );
																	theEventManager.FinishEventsFlows( EventsFlows.Event_Flows_LieutenantTalk );
																}
															} ) );

			// True means the talk was handed to EventManager, not that the window is already
			// showing it, since the callbacks may run later.
			return true;
		}


		return false;
	}

	/// <summary>
	/// Plays talks for one given lieutenant with no player or record data and DateTime.MinValue as
	/// the time. Returns false for Lieutenants.None, LieutenantTalkType.Null or no matching talks.
	/// </summary>
	public static bool startlieutenantTalk( Lieutenants targetLieutenant, LieutenantTalkType talkType, bool bWithTrigger, GameObject Target, string FunctionName )
	{
		if ( targetLieutenant == Lieutenants.None || talkType == LieutenantTalkType.Null )
			return false;

		List<_LIEUTENANTTALKDATA_> targetLieutenantTalks = null;
		if ( bWithTrigger )
			targetLieutenantTalks = _LIEUTENANTTALKDATA_.getAllTriggerTalksWithType( targetLieutenant, talkType, null, null, DateTime.MinValue );
		else
			targetLieutenantTalks = _LIEUTENANTTALKDATA_.getTalksWithType( targetLieutenant, talkType, null, null, DateTime.MinValue );


		if ( targetLieutenantTalks != null && targetLieutenantTalks.Count > 0 )
		{
			// One candidate is chosen at random, and the queue becomes that talk's group as
			// getGroupTalks returns it.
			_LIEUTENANTTALKDATA_ targetTalkData = _LIEUTENANTTALKDATA_.randomSelect( targetLieutenantTalks );
			Queue<_LIEUTENANTTALKDATA_> targetQueue = _LIEUTENANTTALKDATA_.getGroupTalks( targetTalkData );

			_LIEUTENANTTALKDATA_ currentTalk = targetQueue.Peek();
			EventManager.instance(	currentTalk.eventGroup, new voidListenerByGameObject(
															( GameObject receivedManager ) =>
															{
																EventManager theEventManager = receivedManager.GetComponent<EventManager>();

																if ( self == null )
																	DownLoadManage.LoadUI( theEventManager, true, TargetLayer.Common, TARGETFLODER, typeof(LieutenantTalkWND).Name
																						 , ( GameObject receivedObject ) =>
																						 {
											LieutenantTalkWND newLieutenantTalk = receivedObject.GetComponent<LieutenantTalkWND>();
											if ( !string.IsNullOrEmpty( FunctionName ) )
											{
												newLieutenantTalk.m_TargetMethod = FunctionName;
												newLieutenantTalk.m_Target = Target;
											}

											// This overload does not assign m_CurrentTalkType, so
											// a reused window keeps its previous value.
											newLieutenantTalk.lieutenantTalks( targetQueue );
											theEventManager.FinishEventsFlows( EventsFlows.Event_Flows_LieutenantTalk );
																						 } );
																else if ( NGUITools.GetActive( self.gameObject ) )
																{
																	LieutenantTalkWND newLieutenantTalk = self;
																	if ( !string.IsNullOrEmpty( FunctionName ) )
																	{
																		newLieutenantTalk.m_TargetMethod = FunctionName;
																		newLieutenantTalk.m_Target = Target;
																	}

																	newLieutenantTalk.lieutenantTalks( targetQueue );
																	theEventManager.FinishEventsFlows( EventsFlows.Event_Flows_LieutenantTalk );
																}
															} ) );

			return true;
		}


		return false;
	}
	void OnEnable()
	{
		// The mask is shared through a static field and loaded on the High layer only when none is
		// held. setListener waits for the mask load when one is needed.
		if ( g_CurrentMaskGameObject == null )
		{
			DownLoadManage.LoadUI( this, TargetLayer.High, "Interlude", "BlackMask"
								 , ( GameObject WND ) =>
								 {
									 g_CurrentMaskGameObject = WND;

									 setListener();
								 } );
		}else
			setListener();



	}

	/// <summary>
	/// Stops the voice and destroys the shared mask, so the mask exists only while a window is
	/// enabled.
	/// </summary>
	void OnDisable()
	{
		SoundManage.stopCurrentVOICE();
		Unity3DTools.DestroyGameObject( g_CurrentMaskGameObject );
	}

	/// <summary>
	/// Restores background music that was changed for the talk, and removes the mask in case
	/// OnDisable did not.
	/// </summary>
	void OnDestroy()
	{
		SoundManage.ResetBGMAfterTalk ();
		Unity3DTools.DestroyGameObject( g_CurrentMaskGameObject );

	}
	/// <summary>
	/// Replaces the current queue after clearing the old queue object, then shows the first entry
	/// at once.
	/// </summary>
	protected void lieutenantTalks( Queue<_LIEUTENANTTALKDATA_> talksQueue )
	{
		
		if ( lieutenantQueue != null )
			lieutenantQueue.Clear();

		lieutenantQueue = talksQueue;

		UpdateTalk();
	}
	
	/// <summary>
	/// Besides binding the buttons, this hides the skip button. finalProcess calls it first and may
	/// show the skip button again afterwards.
	/// </summary>
	void setListener()
	{
		ExitBtn.onClick = onExitButtonClick;

		Unity3DTools.SetGameObjectActive( m_Skip, false );
        UIEventListener.Get( m_Skip ).onClick = OnSkipBtnClick;
    }

    /// <summary>
    /// Ends any running event, removes the EventManager and notifies the stored target, then closes
    /// the window. Without an EventManager, the window closes and no SendMessage is sent.
    /// </summary>
    void OnSkipBtnClick( GameObject receivedActive )
    {
        if ( EventManager.self != null )
		{
			EventManager.self.finishEvent();
			Unity3DTools.DestroyMonoBehaviour( EventManager.self );


			if ( m_Target != null && !string.IsNullOrEmpty( m_TargetMethod ) )
				m_Target.SendMessage( m_TargetMethod, SendMessageOptions.DontRequireReceiver );
		}

		Unity3DTools.DestroyGameObject( gameObject );
    }

	void onExitButtonClick( GameObject receivedActive )
	{
		EventManager theEventManager = EventManager.self;
		// Clicks are ignored while an event flow is still running or a portrait atlas is loading.
		if ( theEventManager != null && !theEventManager.isEventsFlowsNone() )
			return;
		if ( m_bTalkAtlasLoading )
			return;

		// Unbinding the button blocks double clicks during the server round trip; finalProcess
		// binds it again through setListener.
		ExitBtn.onClick = null;
		SoundManage.stopCurrentVOICE();
		// A non-zero valueToServer is posted as tutorialSteps with the session data, and the reply
		// goes through onConnectServerFinish before the window continues.
		if ( currentLieutenantTalk != null && currentLieutenantTalk.valueToServer != 0 )
		{
			Dictionary<string, string> postData = ClientParams.pushSID();
			postData.Add( "tutorialSteps", currentLieutenantTalk.valueToServer.ToString() );
			RequestFlowManager.postRequest( "lieutenantTalk_.php", postData
										  , new voidListenerByBaseParams( onConnectServerFinish ) );
		}else
			finalProcess();

	}

	/// <summary>
	/// Copies the server's updated flags into the local game record and then continues the same way
	/// as a talk with nothing to report.
	/// </summary>
	void onConnectServerFinish( BaseParams receivedParams )
	{
		GameRecordParams theGameRecordParams = GData.Instance.GetParam<GameRecordParams>();
		GameActiveFlags optGameUpdateFlags = new GameActiveFlags( receivedParams.jsonObject );
		theGameRecordParams.theTutorialsSteps = optGameUpdateFlags.theTutorialsSteps;
		theGameRecordParams.theControllButtons = optGameUpdateFlags.theControllButtons;
		theGameRecordParams.theBuildTypeButtons = optGameUpdateFlags.theBuildTypeButtons;
		// System control flags are OR-ed into the existing ones, so bits are only added, while the
		// other three values are replaced.
		theGameRecordParams.theSystemControll |= optGameUpdateFlags.theSystemControll;

		finalProcess();
	}

	/// <summary>
	/// Relies on currentLieutenantTalk having been set by UpdateTalk, since it reads that entry's
	/// event group and type.
	/// </summary>
	void finalProcess()
	{
		setListener();

        EventManager theEventManager = EventManager.self;
        var eventData = currentLieutenantTalk.eventGroup;
        // When the line just shown carries an event group and an EventManager exists, that event
        // starts and the queue does not advance on this click.
        if ( eventData != null && theEventManager != null )
		{
			theEventManager.startEvent( eventData );
            return;
        }


        LieutenantTalkType talkType = currentLieutenantTalk.type;

        var userParams = GData.Instance.GetParam<UserParams>();
        var recordParams = GData.Instance.GetParam<GameRecordParams>();


        // The skip button reappears once the recorded tutorial step is at least 59. UpdateTalk
        // then hides it again if only one entry is left.
        if ( recordParams.theTutorialsSteps >= 59 )
            Unity3DTools.SetGameObjectActive( m_Skip, true );

        bool bFinishUpdate = UpdateTalk();
        // A TriggerSubmarine talk whose queue is exhausted tries to start a further trigger talk
        // of the same type at server time. On the active window it reuses this instance, and with
        // an empty method name m_Target and m_TargetMethod stay unchanged.
        bool bFinishOtherTalk = talkType == LieutenantTalkType.TriggerSubmarine && bFinishUpdate == false ? startlieutenantTalk( talkType, userParams, recordParams, ClientParams.NOWSERVERUTCTIME, true, null, string.Empty ) : false;

        if ( bFinishUpdate == false && bFinishOtherTalk == false )
        {
            if ( theEventManager != null )
                theEventManager.finishEvent();
            Unity3DTools.DestroyMonoBehaviour( EventManager.self );

            if ( talkType == LieutenantTalkType.TriggerEnd )
                BaseFlow.BackToStartScenes();

            // A submarine talk notifies the main control object instead of m_Target; any other
            // type notifies m_Target only when both target and method are set.
            if ( talkType == LieutenantTalkType.TriggerSubmarine && !string.IsNullOrEmpty( m_TargetMethod ) )
                MainControll_Frame.self.mainControll.gameObject.SendMessage( m_TargetMethod, SendMessageOptions.DontRequireReceiver );
            else if ( m_Target != null && !string.IsNullOrEmpty( m_TargetMethod ) )
                m_Target.SendMessage( m_TargetMethod, SendMessageOptions.DontRequireReceiver );

            Unity3DTools.DestroyGameObject( gameObject );
        }
	}

	/// <summary>
	/// Returns true when an entry was started and false when the queue is null or empty;
	/// finalProcess uses false to decide the talk is over.
	/// </summary>
	public bool UpdateTalk()
	{
		SoundManage.stopCurrentVOICE();
		if ( lieutenantQueue != null && lieutenantQueue.Count > 0 )
		{
			if ( lieutenantQueue.Count == 1 )
				Unity3DTools.SetGameObjectActive( m_Skip, false );

			currentLieutenantTalk = lieutenantQueue.Peek();
			string lieutenantFolder = currentLieutenantTalk.lieutenantAtlasFloder;
			if ( !string.IsNullOrEmpty( lieutenantFolder ) )
			{
				m_bTalkAtlasLoading = true;
				// Dequeuing waits for the callback, so currentLieutenantTalk and the queue head
				// stay the same entry until the portrait is in place.
				DownLoadManage.LoadUnit( this, DownLoadManage.ResourceType.Atlas, typeof(FrameCreateUser.CreateUser).Name, lieutenantFolder, "select", onUpdateTalkImageAtlasLoadFinish );
			}
			else
				startTalkProcess( lieutenantQueue.Dequeue() );


			return true;
		}

		return false;
	}

	/// <summary>
	/// Applies the loaded atlas to the background and face, starts the voice if the setting allows,
	/// then dequeues and shows the entry peeked by UpdateTalk.
	/// </summary>
	void onUpdateTalkImageAtlasLoadFinish( GameObject receivedActive )
	{
		m_bTalkAtlasLoading = false;
		UIAtlas talkImageAtlas = receivedActive.GetComponent<UIAtlas>();
		LieutenantBack.atlas = talkImageAtlas;
		LieutenantBack.spriteName = "0";
		LieutenantBack.MakePixelPerfect();

		if ( string.IsNullOrEmpty(currentLieutenantTalk.pLieutenantFace ) )
		{
			Face.atlas = null;
			Face.spriteName = string.Empty;
		}else
		{
			Face.atlas = talkImageAtlas;
			Face.spriteName = currentLieutenantTalk.pLieutenantFace;
			Face.MakePixelPerfect();

		}



		string soundfolder = currentLieutenantTalk.lieutenantSoundFloder;
		if ( !string.IsNullOrEmpty( soundfolder ) && SystemSetting.getLIEUTENANTStates() )
		{
            // While the quest window is open for a QuestAchievement talk, the voice is delayed
            // until the quest-finish sound effect stops.
            if ( m_CurrentTalkType == LieutenantTalkType.QuestAchievement && QuestWND.self != null )
			    StartCoroutine( CallQuestFinish( soundfolder ) );
			else
			    SoundManage.LoadVOICE( currentLieutenantTalk.pSound, soundfolder, gameObject, null );
		}


		Unity3DTools.SetGameObjectActive( TalkLabel, true );
		Unity3DTools.SetGameObjectActive( TalkerName, true );

		startTalkProcess( lieutenantQueue.Dequeue() );

	}

	/// <summary>
	/// Starts the quest-finish effect on the quest window and waits each frame until the load
	/// callback supplies its SoundManage. It then waits until that audio source stops before
	/// loading the current line's voice.
	/// </summary>
	private IEnumerator CallQuestFinish( string pFolder ) 
	{
		if ( QuestWND.self == null )
			yield break;

		SoundManage currentSound = null;
		SoundManage.LoadSE( DownLoadManage.SoundEffect.QuestFinish, QuestWND.self.gameObject, ( AudioClip x ) =>
		{
			currentSound = QuestWND.self.GetComponent<SoundManage>();
		});

		while ( currentSound == null )
			yield return new WaitForEndOfFrame();

		if ( currentSound != null )
		{
			while ( currentSound.currentAudioSource != null && currentSound.currentAudioSource.isPlaying )
				yield return new WaitForEndOfFrame();
		}



		SoundManage.LoadVOICE( currentLieutenantTalk.pSound, pFolder, gameObject, null );
		yield break;

	}

	

	protected void startTalkProcess( _LIEUTENANTTALKDATA_ talkData )
	{
		
		// A null entry leaves the labels unchanged; a user-spoken line shows the player's name
		// instead of the lieutenant's.
		if ( talkData == null )
			return;

		TalkLabel.text = talkData.pTalkContent;
		if ( talkData.bUserTalk )
		{
			UserParams userparams = GData.Instance.GetParam<UserParams>();
			TalkerName.text = userparams.pName;
		}else
			TalkerName.text = talkData.lieutenantName;

	}

	/// <summary>
	/// 以另一种方式来进行对话
	/// </summary>
	public bool OtherTalk()
	{

		// Unlike UpdateTalk, this does not stop the voice, update currentLieutenantTalk or set the
		// loading flag; it blanks the text while the atlas loads.
		if ( lieutenantQueue != null && lieutenantQueue.Count > 0 )
		{
			if ( lieutenantQueue.Count == 1 )
				Unity3DTools.SetGameObjectActive( m_Skip, false );

			_LIEUTENANTTALKDATA_ nextLieutenantTalk = lieutenantQueue.Peek();
			string lieutenantFolder = nextLieutenantTalk.lieutenantAtlasFloder;
			TalkLabel.text = string.Empty;
			if ( !string.IsNullOrEmpty( lieutenantFolder ) )
				DownLoadManage.LoadUnit( this, DownLoadManage.ResourceType.Atlas, typeof(FrameCreateUser.CreateUser).Name, lieutenantFolder, "select", onOtherTalkImageAtlasLoadFinish );
			else
				startTalkProcess( lieutenantQueue.Dequeue() );



			return true;
		}

		return false;
	}

	/// <summary>
	/// Dequeues the entry peeked by OtherTalk only after its atlas is loaded, then applies the
	/// images and text.
	/// </summary>
	void onOtherTalkImageAtlasLoadFinish( GameObject receivedActive )
	{
		_LIEUTENANTTALKDATA_ nextLieutenantTalk = lieutenantQueue.Dequeue();
		UIAtlas talkImageAtlas = receivedActive.GetComponent<UIAtlas>();
		LieutenantBack.atlas = talkImageAtlas;
		LieutenantBack.spriteName = "0";
		LieutenantBack.MakePixelPerfect();

		if ( string.IsNullOrEmpty( nextLieutenantTalk.pLieutenantFace ) )
		{
			Face.atlas = null;
			Face.spriteName = string.Empty;
		}else
		{
			Face.atlas = talkImageAtlas;
			Face.spriteName = nextLieutenantTalk.pLieutenantFace;
			Face.MakePixelPerfect();
		}

		startTalkProcess( nextLieutenantTalk );

	}



	/// <summary>
	/// Replaces the queue with a random SubmarineOtherIntroduce group for the given lieutenant and
	/// shows it through OtherTalk.
	/// </summary>
	public void OthersInformation( Lieutenants otherLieutenant )
	{

		var otherTriggerTalk = _LIEUTENANTTALKDATA_.getAllTriggerTalksWithType( otherLieutenant, LieutenantTalkType.SubmarineOtherIntroduce, null, null, DateTime.MinValue );
		var theFirstTalk = _LIEUTENANTTALKDATA_.randomSelect( otherTriggerTalk );
		lieutenantQueue = _LIEUTENANTTALKDATA_.getGroupTalks( theFirstTalk );

		OtherTalk();
	}


#endregion
}
