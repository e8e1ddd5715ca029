/*
 * Runs a password dialog in three modes (request, display and use) and keeps at most one dialog
 * alive through the static g_CurrentExist, which each Awake replaces after destroying the previous
 * dialog. All three public static entry points go through Instance, which either reuses a live
 * dialog of the same mode or loads the prefab variant named after the TYPE member, then calls
 * listenerReset to fill the texts and bind the confirm and cancel buttons. Request mode checks the
 * typed password, posts it to cutoverinput_.php, passes the reply to FrameValidCutover and then
 * switches to display mode. Display mode shows the returned account, password and valid time. Use
 * mode posts account and password to cutoveruse_.php and closes both the dialog and the frame on
 * NO_ERROR. The callbacks are static and read the dialog back through currentExist, so they act on
 * whichever dialog is current when they run.
 */
using UnityEngine;
using ObleFen.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.ValidCutover;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class MessageValidCutover : MonoBehaviour
{
	#region TYPE && delegate && virtual
	/// <summary>
	/// Each member's name is also the prefab variant name passed to DownLoadManage.LoadUI, so
	/// renaming one needs a matching asset.
	/// </summary>
	public enum TYPE
	{
		MessageRequestCutover,
		MessageDisplayCutover,
		MessageUseCutover,
	};
	/// <summary>
	/// Setup callback that listenerReset calls with the dialog itself, to fill its labels and
	/// inputs for the chosen mode.
	/// </summary>
	public delegate void voidListenerBySelf( MessageValidCutover received );
	#endregion
	
	public UIEventListener m_ConfirmButton;
	public UIEventListener m_CancelButton;
	public UILabel m_MessageTitle;
	public UILabel m_MessageContent;
	public UILabel m_SystemAccountTitle;
	public UIInput m_SystemAccount;
	public UILabel m_UserPasswordTitle;
	/// <summary>
	/// Request and use mode read the typed password from this input; display mode fills it with the
	/// stored password and deactivates it.
	/// </summary>
	public UIInput m_UserPassword;//transfer password
	
	[HideInInspector]
	protected TYPE m_SelfType;
	[HideInInspector]
	static private MessageValidCutover g_CurrentExist = null;
	
	static public MessageValidCutover currentExist { get{ return g_CurrentExist;} }
	
	void Awake()
	{
		// Destroying the previous dialog first keeps a single dialog on screen, so a newly loaded
		// variant replaces one of another mode.
		Unity3DTools.DestroyGameObject( g_CurrentExist );
		g_CurrentExist = this;
	}
	
	#region MESSAGE_REQUEST_CUTOVER
	static public void messageRequestCutover( MonoBehaviour caller )
	{
		Instance( caller, TYPE.MessageRequestCutover, messageRequestfinish
					, messageRequestConfirm
					, messageBaseCancel );
	}
	
	protected static void messageRequestConfirm( GameObject received )
	{
		MessageValidCutover currentGameObject = currentExist;
		string inputPassword = string.Empty;
		if( currentGameObject != null && currentGameObject.m_UserPassword != null )
		{
			// Lowercased, so a password typed in any case is checked and sent the same way.
			inputPassword = currentGameObject.m_UserPassword.text.ToLower();
		}
		
		// An empty password never reaches the server: the PASSWORD_EMPTY text is shown and the
		// dialog stays open.
		if( string.IsNullOrEmpty( inputPassword ) )
		{
			string showInformation = ObleFen.Common.VALIDCUTOVER_DEFINE.ValidCutoverPostKey.resultParse( ValidCutoverResult.PASSWORD_EMPTY );
			Message.StatusMessage( currentGameObject, GLoader.TargetLayer.Default, showInformation, null );
		}
		else
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 308 );
			// The server call runs through connectServerForRequestProcess as the callback, which
			// takes no arguments, so it reads the password field again itself.
			Message.processMessage( currentGameObject, GLoader.TargetLayer.Default, sqlStringData.pString, connectServerForRequestProcess );
		}
	}
	
	private static void connectServerForRequestProcess()
	{
		MessageValidCutover currentGameObject = currentExist;
		string inputPassword = string.Empty;
		if( currentGameObject != null )
		{
			inputPassword = currentGameObject.m_UserPassword != null ? currentGameObject.m_UserPassword.text.ToLower() : string.Empty;
		}
		
		// The request starts from the patch manager's version parameters, adds the password, and
		// is wrapped by SQLiteManager.loginParams before posting.
		var requestParams = InternetManager.currentPatchManage.serverVersionParams();
		requestParams.Add( "password", inputPassword );
		RequestFlowManager.postRequest( "cutoverinput_.php", SQLiteManager.loginParams( requestParams ), onconnectServerForRequestFinish );
	}
	
	private static void onconnectServerForRequestFinish( ObleFen.GameManager.BaseParams receivedParams )
	{
		MessageValidCutover currentGameObject = currentExist;	
		CutoverDataResponse currentResponse = new CutoverDataResponse( receivedParams.jsonObject );
		
		// The delegate runs for every result, not only NO_ERROR, so the frame gets whatever
		// cutover and result the reply carried, and display mode opens afterwards. If
		// currentGameObject was null when the reply arrived, messageDisplayCutover stops at
		// Instance's caller check and no display dialog appears.
		Message.StatusMessage( currentGameObject,
		                      ObleFen.Common.VALIDCUTOVER_DEFINE.ValidCutoverPostKey.resultParse( currentResponse.validCutoverResult ),
		                      			delegate
										{
											FrameValidCutover.currentExist.setupDetails( currentResponse.validCutover, currentResponse.validCutoverResult );
											
											messageDisplayCutover( currentGameObject );
										}
		                     );
	}
	
	protected static void messageBaseCancel( GameObject received )
	{
		// Frame details are reset before the dialog is destroyed; display mode binds this to its
		// confirm button, so closing after viewing also resets the frame.
		FrameValidCutover.currentExist.reSetupDetails();
		Unity3DTools.DestroyGameObject( currentExist );
	}
	
	/// <summary>
	/// Request-mode setup sets the title and password caption from the string table and leaves the
	/// password field as it is.
	/// </summary>
	protected static void messageRequestfinish( MessageValidCutover received )
	{
		if( received.m_MessageTitle != null )
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 312 );
			received.m_MessageTitle.text = sqlStringData.pString;
		}
		
		if( received.m_UserPasswordTitle != null )
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 322 );
			received.m_UserPasswordTitle.text = sqlStringData.pString;
		}
	}
	#endregion
	
	#region MESSAGE_DISPLAY_CUTOVER
	static public void messageDisplayCutover( MonoBehaviour caller )
	{
		// Display mode binds messageBaseCancel as the confirm handler and passes no cancel
		// listener, so listenerReset hides the cancel button.
		Instance( caller, TYPE.MessageDisplayCutover, messageDisplayfinish
					, messageBaseCancel
					, null );
	}
	
	protected static void messageDisplayfinish( MessageValidCutover received )
	{
		// This is the cutover stored from the request reply; when it is null, only the title is
		// set.
		ValidCutover validcutover = FrameValidCutover.currentExist.activeValidCutover;
		if( received.m_MessageTitle != null )
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 314 );
			received.m_MessageTitle.text = sqlStringData.pString;
		}
		
		if( received.m_MessageContent != null && validcutover != null )
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 309 );
			string sqlContentData = sqlStringData.pString;
			
			// The time is appended to the prefix text. When bValid is false, it is wrapped in NGUI
			// [FF0000]...[-] colour markup so an entry that is not valid shows in red.
			received.m_MessageContent.text = sqlContentData + ( validcutover.bValid ? validcutover.Validtime.ToString("yyyy/MM/dd HH:mm:ss") : string.Format( "[FF0000]{0}[-]", validcutover.Validtime.ToString("yyyy/MM/dd HH:mm:ss") ) );
		}
		
		if( received.m_UserPasswordTitle != null && received.m_UserPassword != null && validcutover != null )
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 311 );
			
			received.m_UserPasswordTitle.text = sqlStringData.pString;
			
			// The stored password goes into the input, and the input is then deactivated through
			// SetMonoBehaviourActive; the account below gets the same treatment.
			received.m_UserPassword.text = validcutover.pPassword;
			Unity3DTools.SetMonoBehaviourActive( received.m_UserPassword, false );
		}
		
		if( received.m_SystemAccountTitle != null && received.m_SystemAccount != null && validcutover != null )
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 310 );
			
			received.m_SystemAccountTitle.text = sqlStringData.pString;;
			
			received.m_SystemAccount.text = validcutover.pAccount;
			Unity3DTools.SetMonoBehaviourActive( received.m_SystemAccount, false );
		}
	}
	#endregion
	
	#region MESSAGE_USE_CUTOVER
	static public void messageUseCutover( MonoBehaviour caller )
	{
		Instance( caller, TYPE.MessageUseCutover, messageUsefinish
					, messageUseConfirm
					, messageBaseCancel );
	}
	
	protected static void messageUseConfirm( GameObject received )
	{
		MessageValidCutover currentGameObject = currentExist;
		
		// Both fields are lowercased. If either one is empty, FIELD_EMPTY is shown instead of
		// contacting the server.
		string systemAccount = ( currentGameObject != null && currentGameObject.m_SystemAccount != null ) ? currentGameObject.m_SystemAccount.text.ToLower() : string.Empty;
		string systemUserPassword = ( currentGameObject != null && currentGameObject.m_UserPassword != null ) ? currentGameObject.m_UserPassword.text.ToLower() : string.Empty;
		
		if( string.IsNullOrEmpty( systemAccount ) || string.IsNullOrEmpty( systemUserPassword ) )
		{
			string showInformation = ObleFen.Common.VALIDCUTOVER_DEFINE.ValidCutoverPostKey.resultParse( ValidCutoverResult.FIELD_EMPTY );
			Message.StatusMessage( currentGameObject, GLoader.TargetLayer.Default, showInformation, null );
		}
		else
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 308 );
			Message.processMessage( currentGameObject, GLoader.TargetLayer.Default, sqlStringData.pString, connectServerForUseProcess );
		}
	}
	
	/// <summary>
	/// Rereads both fields at call time, since the callback passed to processMessage takes no
	/// arguments.
	/// </summary>
	private static void connectServerForUseProcess()
	{
		MessageValidCutover currentGameObject = currentExist;
		
		string systemAccount = ( currentGameObject != null && currentGameObject.m_SystemAccount != null ) ? currentGameObject.m_SystemAccount.text.ToLower() : string.Empty;
		string systemUserPassword = ( currentGameObject != null && currentGameObject.m_UserPassword != null ) ? currentGameObject.m_UserPassword.text.ToLower() : string.Empty;
		
		var requestParams = InternetManager.currentPatchManage.serverVersionParams();
		requestParams.Add( "account", systemAccount );
		requestParams.Add( "password", systemUserPassword );
		RequestFlowManager.postRequest( "cutoveruse_.php", SQLiteManager.loginParams( requestParams ), onconnectServerForUseFinish );
	}
	
	private static void onconnectServerForUseFinish( ObleFen.GameManager.BaseParams receivedParams )
	{
		MessageValidCutover currentGameObject = currentExist;
		CutoverDataResponse currentResponse = new CutoverDataResponse( receivedParams.jsonObject );
		
		Message.StatusMessage( currentGameObject,
		                      ObleFen.Common.VALIDCUTOVER_DEFINE.ValidCutoverPostKey.resultParse( currentResponse.validCutoverResult ),
		                      			delegate
										{
											// Only NO_ERROR closes the dialog and the frame; any
											// other result leaves the use dialog open with its
											// typed values.
											ValidCutoverResult receivedResultValue = currentResponse.validCutoverResult;
											if( receivedResultValue == ValidCutoverResult.NO_ERROR )
											{
												Unity3DTools.DestroyGameObject( currentExist );
												FrameValidCutover.currentExist.destroySelf( null );
											}
										}
		                     );
	}
	
	/// <summary>
	/// Use-mode setup clears both inputs. Because listenerReset also runs this when Instance reuses
	/// an open use dialog, reopening it wipes typed values.
	/// </summary>
	protected static void messageUsefinish( MessageValidCutover received )
	{
		if( received.m_MessageTitle != null )
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 313 );
			received.m_MessageTitle.text = sqlStringData.pString;
		}
		
		if( received.m_UserPasswordTitle != null && received.m_UserPassword != null )
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 311 );
			
			received.m_UserPasswordTitle.text = sqlStringData.pString;
			
			received.m_UserPassword.text = string.Empty;
		}
		
		if( received.m_SystemAccountTitle != null && received.m_SystemAccount != null )
		{
			ObleFen.GameData.SQLString._STRINGDATA_ sqlStringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 310 );
			
			received.m_SystemAccountTitle.text = sqlStringData.pString;;
			
			received.m_SystemAccount.text = string.Empty;
		}
	}
	#endregion
	
	static public void baseFinishActive()
	{
		Unity3DTools.DestroyGameObject( currentExist );
	}
	
	/// <summary>
	/// Example: calling messageUseCutover while a use dialog is open only reruns listenerReset on
	/// it. Calling it while a request dialog is open loads the "MessageUseCutover" variant, whose
	/// Awake destroys the request dialog. A null caller does nothing.
	/// </summary>
	static public void Instance( MonoBehaviour caller, TYPE instatnceMessageType, voidListenerBySelf finishActiveListener
									, UIEventListener.VoidDelegate confirmDelegateListener
									, UIEventListener.VoidDelegate cancelDelegateListener  )
	{
		if( caller == null )
			return;
		
		if( g_CurrentExist != null && g_CurrentExist.m_SelfType == instatnceMessageType )
		{
			g_CurrentExist.listenerReset( finishActiveListener, confirmDelegateListener, cancelDelegateListener );
		}
		else
		{
			
			DownLoadManage.LoadUI( caller, GLoader.TargetLayer.Dialog, typeof( MessageValidCutover ).Name, System.Enum.GetName( typeof( TYPE ), instatnceMessageType ) 
					, delegate( GameObject received )
					{
						// The load callback uses g_CurrentExist instead of the received object,
						// relying on the loaded component's Awake having already registered itself
						// there.
						g_CurrentExist.m_SelfType = instatnceMessageType;
						g_CurrentExist.listenerReset( finishActiveListener, confirmDelegateListener, cancelDelegateListener );
					} );	
		}
	}
	
	/// <summary>
	/// The finish listener runs first. Each button is then shown and bound when it has a delegate,
	/// or hidden and unbound when the delegate is null; a missing button reference is skipped.
	/// </summary>
	void listenerReset( voidListenerBySelf finishActiveListener, UIEventListener.VoidDelegate confirmDelegateListener, UIEventListener.VoidDelegate cancelDelegateListener )
	{
		if( finishActiveListener != null )
		{
			finishActiveListener( this );
		}
		
		if ( m_ConfirmButton != null && confirmDelegateListener != null )
		{
			Unity3DTools.SetGameObjectActive( this.m_ConfirmButton, true );
			m_ConfirmButton.onClick = confirmDelegateListener;			
		}
		else if ( m_ConfirmButton != null  )
		{
			Unity3DTools.SetGameObjectActive( this.m_ConfirmButton, false );
			m_ConfirmButton.onClick = null;	
		}
		
		if ( m_CancelButton != null && cancelDelegateListener != null )
		{
			Unity3DTools.SetGameObjectActive( this.m_CancelButton, true );
			m_CancelButton.onClick = cancelDelegateListener;
		}
		else if ( m_CancelButton != null  )
		{
			Unity3DTools.SetGameObjectActive( this.m_CancelButton, false );
			m_CancelButton.onClick = null;	
		}
	}
}
