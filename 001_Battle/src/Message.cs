/*
 * Shows one message window at a time and keeps it in a static slot. The window is loaded from a UI
 * prefab picked by a window type. Each public helper (status, choose, big choose, quick, error,
 * invite code) captures its text and callbacks in closures and hands them to Instance. Instance
 * reuses the window it holds if that window has the same type; otherwise it destroys it and asks
 * DownLoadManage to load the prefab for the new type, finishing in a callback. Once a window is
 * ready, listenerReset turns every button on, runs the setup closure that writes the text, and
 * then shows only the buttons that got a click handler. Each click handler runs the caller's
 * listener and then either destroys the window or only hides its buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

/// <summary>
/// Passing null keeps the component out of the Add Component menu. Instance gets this component
/// from the loaded prefab with GetComponent.
/// </summary>
[AddComponentMenu(null)]
public class Message : MonoBehaviour {

	/// <summary>
	/// The enter button.
	/// </summary>
	public UIEventListener EnterBtn;
	
	/// <summary>
	/// The cancel button.
	/// </summary>
	public UIEventListener CancelBtn;

	/// <summary>
	/// Of the helpers here, only QuickMessage gives this button a click handler. setAllButtonActive
	/// and the non-destroying confirm branches also switch it.
	/// </summary>
	public UIEventListener ExitBtn;

	/// <summary>
	/// The message label.
	/// </summary>
	public UILabel MessageLabel;

	/// <summary>
	/// MessageInviteCode's setup writes maxChars and the label's lineWidth here, so the invite-code
	/// prefab has to assign this field.
	/// </summary>
	public UIInput FilledText;

	/// <summary>
	/// Member names double as prefab names: Instance passes Enum.GetName of the value to LoadUI, so
	/// renaming a member changes which asset gets loaded.
	/// </summary>
	public enum WindowsType {
		StatusMessage,
		GuildJoinMessage,
		MessageCreat,
		Quick_CancelMessage,
		SkillMessage,
		ChooseMessage,
		MessageInviteCode,
		MessageBigChoose,
	}
	/// <summary>
	/// The type of my windows.
	/// </summary>
	[HideInInspector]
	protected WindowsType m_SelfType;

	/// <summary>
	/// Static, so it outlives any single window. CleanUpBattleProcessMessageList destroys each
	/// entry's GameObject and then empties it.
	/// </summary>
	public static  List<Message>		m_BattleProcessMessageList	= new List<Message>();

	#region Singleton

	/// <summary>
	/// The one tracked window. Instance either reuses it or replaces it, so the class never tracks
	/// more than one window at a time.
	/// </summary>
	[HideInInspector]
	private static Message g_CurrentExist = null;
    
    /// <summary>
    /// The loop only destroys and Clear comes afterwards, because changing a List inside its own
    /// foreach throws.
    /// </summary>
    public static void CleanUpBattleProcessMessageList()
    {
        foreach(Message message in m_BattleProcessMessageList)
        {
            Unity3DTools.DestroyGameObject( message );
        }
        m_BattleProcessMessageList.Clear();
    }

	/// <summary>
	/// Read-only view of the slot; it is null until the first load callback has assigned a window.
	/// </summary>
	public static Message currentExist {
		get {
			return g_CurrentExist;
		}
	}

	public static void destroyCurrent() {
		Unity3DTools.DestroyGameObject(g_CurrentExist);
		// The window goes at the end of the frame: a message opened after this in the same frame is a new one.
		g_CurrentExist = null;
	}

	/// <summary>
	/// The GameObject parameter gives this method the UIEventListener.VoidDelegate shape, so it can
	/// be assigned directly as a button's onClick; the clicked object is not used.
	/// </summary>
	public static void destroyCurrentWithClick(GameObject receivedActive) {
		Unity3DTools.DestroyGameObject(g_CurrentExist);
	}

	/// <summary>
	/// Does nothing when no window is held. listenerReset calls this with true before it decides,
	/// button by button, which buttons to show.
	/// </summary>
	public static void setAllButtonActive(bool bStates) {
		if(g_CurrentExist == null) {
			return;
		}
		Unity3DTools.SetMonoBehaviourActive(g_CurrentExist.EnterBtn, bStates);
		Unity3DTools.SetMonoBehaviourActive(g_CurrentExist.CancelBtn, bStates);
		Unity3DTools.SetMonoBehaviourActive(g_CurrentExist.ExitBtn, bStates);
	}

	/// <summary>
	/// Resets the context.
	/// </summary>
	public static void resetContexts(string pUpdateString) {
		// Only rewrites the label of the window already held; the text is not stored for a window
		// that is still loading.
		if(g_CurrentExist != null) {
			g_CurrentExist.MessageLabel.text = pUpdateString;
		}
	}

	/// <summary>
	/// Processes the message.
	/// </summary>
	/// <param name="caller">Caller.</param>
	/// <param name="tipMessage">Tip message.</param>
	/// <param name="activeListener">Active listener.</param>
	public static void processMessage(MonoBehaviour caller, string tipMessage, GLoader.voidListener activeListener) {
		// All three click delegates are null, so listenerReset hides every button and the window
		// stays until something else destroys or replaces it. activeListener runs during setup,
		// right after the text is set, not on a click.
		GLoader.voidListener recordListener = activeListener;
		Instance(caller, WindowsType.StatusMessage, delegate() {
			g_CurrentExist.MessageLabel.text = tipMessage;
			if(recordListener != null) {
				recordListener();
			}
		}, null, null, null);
	}

	/// <summary>
	/// Same as the overload above, but the window is loaded into the given layer instead of
	/// _UILayer_WindowsLayer.
	/// </summary>
	public static void processMessage(MonoBehaviour caller, GLoader.TargetLayer loadTarget, string tipMessage, GLoader.voidListener activeListener) {
		GLoader.voidListener recordListener = activeListener;
		Instance(caller, WindowsType.StatusMessage, loadTarget, delegate() {
			g_CurrentExist.MessageLabel.text = tipMessage;
			if(recordListener != null) {
				recordListener();
			}
		}, null, null, null);
	}

	/// <summary>
	/// Statues the message.
	/// </summary>
	/// <param name="caller">Caller.</param>
	/// <param name="tipMessage">Tip message.</param>
	/// <param name="activeListener">Active listener.</param>
	public static void StatusMessage(MonoBehaviour caller, string tipMessage) { StatusMessage(caller, tipMessage, null); }

	/// <summary>
	/// Only the Enter button gets a handler. Clicking it runs the listener first and then destroys
	/// the window.
	/// </summary>
	public static void StatusMessage(MonoBehaviour caller, string tipMessage, GLoader.voidListener activeListener) {
		GLoader.voidListener recordListener = activeListener;
		Instance(caller, WindowsType.StatusMessage, delegate() {
			g_CurrentExist.MessageLabel.text = tipMessage;
		}, delegate(GameObject go) {
			if(recordListener != null) {
				recordListener();
			}
			Unity3DTools.DestroyGameObject(g_CurrentExist);
		}, null, null);
	}
	
	/// <summary>
	/// Same as the overload above, with an explicit target layer.
	/// </summary>
	public static void StatusMessage(MonoBehaviour caller, GLoader.TargetLayer loadTarget, string tipMessage, GLoader.voidListener activeListener) {
		GLoader.voidListener recordListener = activeListener;
		Instance(caller, WindowsType.StatusMessage, loadTarget, delegate() {
			g_CurrentExist.MessageLabel.text = tipMessage;
		}, delegate(GameObject go) {
			if(recordListener != null) {
				recordListener();
			}
			Unity3DTools.DestroyGameObject(currentExist);
		}, null, null);
	}

	/// <summary>
	/// Chooses the message.
	/// </summary>
	/// <param name="caller">Caller.</param>
	/// <param name="tipMessage">Tip message.</param>
	/// <param name="messageConfirmListener">Message confirm listener.</param>
	public static void ChooseMessage(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener) {
		// The shorter overloads fill in _UILayer_WindowsLayer, a null cancel listener and
		// bDestroySelf = true when those arguments are not given.
		ChooseMessage(caller, tipMessage, GLoader.TargetLayer._UILayer_WindowsLayer, messageConfirmListener, null, true);
	}

	public static void ChooseMessage(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener, bool bDestroySelf) {
		ChooseMessage(caller, tipMessage, GLoader.TargetLayer._UILayer_WindowsLayer, messageConfirmListener, null, bDestroySelf);
	}

	public static void ChooseMessage(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener) {
		ChooseMessage(caller, tipMessage, GLoader.TargetLayer._UILayer_WindowsLayer, messageConfirmListener, messagecancelListener, true);
	}

	public static void ChooseMessage(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener, bool bDestroySelf) {
		ChooseMessage(caller, tipMessage, GLoader.TargetLayer._UILayer_WindowsLayer, messageConfirmListener, messagecancelListener, bDestroySelf);
	}

	public static void ChooseMessage(MonoBehaviour caller, string tipMessage, GLoader.TargetLayer loadTarget, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener) {
		ChooseMessage(caller, tipMessage, loadTarget, messageConfirmListener, messagecancelListener, true);
	}

	/// <summary>
	/// Chooses the message.
	/// </summary>
	/// <param name="caller">Caller.</param>
	/// <param name="loadTarget">Load target.</param>
	/// <param name="tipMessage">Tip message.</param>
	/// <param name="messageConfirmListener">Message confirm listener.</param>
	/// <param name="messagecancelListener">Messagecancel listener.</param>
	/// <param name="bDestroySelf">If set to <c>true</c> b destroy self.</param>
	public static void ChooseMessage(MonoBehaviour caller, string tipMessage, GLoader.TargetLayer loadTarget, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener, bool bDestroySelf) {
		// The cancel delegate below is never null, so the cancel button always shows even when
		// messagecancelListener is null; clicking it then only closes the window.
		GLoader.voidListener recordConfirmListener = messageConfirmListener;
		GLoader.voidListener recordCancelListener = messagecancelListener;

		Instance(caller, WindowsType.ChooseMessage, loadTarget, delegate() {
			g_CurrentExist.MessageLabel.text = tipMessage;
		}, delegate (GameObject go){
			// With bDestroySelf false, the window stays open with only its text, and the caller
			// must close it with destroyCurrent or replace it with another message.
			if(bDestroySelf) {
				if(recordConfirmListener != null) {
					recordConfirmListener();
				}
				Unity3DTools.DestroyGameObject(currentExist);
			} else {
				// Buttons are hidden before the listener runs. If the listener opens another
				// ChooseMessage, Instance reuses this window and listenerReset turns the buttons
				// back on; hiding them afterwards would undo that.
				Unity3DTools.SetGameObjectActive(currentExist.EnterBtn, false);
				Unity3DTools.SetGameObjectActive(currentExist.CancelBtn, false);
				Unity3DTools.SetGameObjectActive(currentExist.ExitBtn, false);
				if(recordConfirmListener != null) {
					recordConfirmListener();
				}
			}
		}, delegate (GameObject cancel){
			if(recordCancelListener != null) {
				recordCancelListener();
			}
			Unity3DTools.DestroyGameObject(currentExist);
		}, null);
	}
	
	/// <summary>
	/// Behaves like ChooseMessage, but loads the MessageBigChoose prefab, so it never reuses a held
	/// ChooseMessage window.
	/// </summary>
	public static void MessageBigChoose(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener) {
		MessageBigChoose(caller, tipMessage, GLoader.TargetLayer._UILayer_WindowsLayer, messageConfirmListener, null, true);
	}
	
	public static void MessageBigChoose(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener, bool bDestroySelf) {
		MessageBigChoose(caller, tipMessage, GLoader.TargetLayer._UILayer_WindowsLayer, messageConfirmListener, null, bDestroySelf);
	}
	
	public static void MessageBigChoose(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener) {
		MessageBigChoose(caller, tipMessage, GLoader.TargetLayer._UILayer_WindowsLayer, messageConfirmListener, messagecancelListener, true);
	}
	
	public static void MessageBigChoose(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener, bool bDestroySelf) {
		MessageBigChoose(caller, tipMessage, GLoader.TargetLayer._UILayer_WindowsLayer, messageConfirmListener, messagecancelListener, bDestroySelf);
	}
	
	public static void MessageBigChoose(MonoBehaviour caller, string tipMessage, GLoader.TargetLayer loadTarget, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener) {
		MessageBigChoose(caller, tipMessage, loadTarget, messageConfirmListener, messagecancelListener, true);
	}
	
	public static void MessageBigChoose(MonoBehaviour caller, string tipMessage, GLoader.TargetLayer loadTarget, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener, bool bDestroySelf) {
		GLoader.voidListener recordConfirmListener = messageConfirmListener;
		GLoader.voidListener recordCancelListener = messagecancelListener;
		
		Instance(caller, WindowsType.MessageBigChoose, loadTarget, delegate() {
			g_CurrentExist.MessageLabel.text = tipMessage;
		}, delegate (GameObject go){
			if(bDestroySelf) {
				if(recordConfirmListener != null) {
					recordConfirmListener();
				}
				Unity3DTools.DestroyGameObject(currentExist);
			} else {
				Unity3DTools.SetGameObjectActive(currentExist.EnterBtn, false);
				Unity3DTools.SetGameObjectActive(currentExist.CancelBtn, false);
				Unity3DTools.SetGameObjectActive(currentExist.ExitBtn, false);
				if(recordConfirmListener != null) {
					recordConfirmListener();
				}
			}
		}, delegate (GameObject cancel){
			if(recordCancelListener != null) {
				recordCancelListener();
			}
			Unity3DTools.DestroyGameObject(currentExist);
		}, null);
	}

	/// <summary>
	/// All three buttons get handlers here. Confirm and cancel follow bDestroySelf, while exit
	/// always destroys the window.
	/// </summary>
	public static void QuickMessage(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener, GLoader.voidListener messageexitListener) {
		QuickMessage(caller, tipMessage, messageConfirmListener, messagecancelListener, messageexitListener, true);
	}
	
	/// <summary>
	/// No layer parameter: the six-argument Instance loads into _UILayer_WindowsLayer.
	/// </summary>
	public static void QuickMessage(MonoBehaviour caller, string tipMessage, GLoader.voidListener messageConfirmListener, GLoader.voidListener messagecancelListener, GLoader.voidListener messageexitListener, bool bDestroySelf) {
		GLoader.voidListener recordConfirmListener = messageConfirmListener;
		GLoader.voidListener recordCancelListener = messagecancelListener;
		GLoader.voidListener recordExitListener = messageexitListener;
		
		Instance(caller, WindowsType.Quick_CancelMessage, delegate() {
			g_CurrentExist.MessageLabel.text = tipMessage;
		}, delegate (GameObject go){
			if(bDestroySelf) {
				if(recordConfirmListener != null) {
					recordConfirmListener();
				}
				Unity3DTools.DestroyGameObject(currentExist);
			} else {
				Unity3DTools.SetGameObjectActive(currentExist.EnterBtn, false);
				Unity3DTools.SetGameObjectActive(currentExist.CancelBtn, false);
				Unity3DTools.SetGameObjectActive(currentExist.ExitBtn, false);
				if(recordConfirmListener != null) {
					recordConfirmListener();
				}
			}
		}, delegate (GameObject cancel){
			if(bDestroySelf) {
				if(recordCancelListener != null) {
					recordCancelListener();
				}
				Unity3DTools.DestroyGameObject(currentExist);
			} else {
				Unity3DTools.SetGameObjectActive(currentExist.EnterBtn, false);
				Unity3DTools.SetGameObjectActive(currentExist.CancelBtn, false);
				Unity3DTools.SetGameObjectActive(currentExist.ExitBtn, false);
				if(recordCancelListener != null) {
					recordCancelListener();
				}
			}
		}, delegate (GameObject cancel){
			if(recordExitListener != null) {
				recordExitListener();
			}
			Unity3DTools.DestroyGameObject(currentExist);
		});
	}
	#endregion

	/// <summary>
	/// Uses the StatusMessage window type, so a status window that is already held is reused and
	/// its text replaced.
	/// </summary>
	public static void ErrorMessage(MonoBehaviour caller, string errorMessage, GLoader.voidListener messageConfirmListener) {
		GLoader.voidListener recordConfirmListener = messageConfirmListener;

		Instance(caller, WindowsType.StatusMessage, delegate() {
			g_CurrentExist.MessageLabel.text = errorMessage;
		}, delegate (GameObject go){
			if(recordConfirmListener != null) {
				recordConfirmListener();
			}
			Unity3DTools.DestroyGameObject(currentExist);
		}, null, null);
	}


	/// <summary>
	/// The confirm listener takes no arguments. In the destroying branch it runs before the destroy
	/// call, while currentExist still refers to this window, so the caller can read the typed text
	/// from FilledText there.
	/// </summary>
	public static void MessageInviteCode(MonoBehaviour caller, string tipMessage
	                                     , GLoader.TargetLayer loadTarget
	                                     , GLoader.voidListener messageConfirmListener
	                                     , GLoader.voidListener messagecancelListener
	                                     , bool bDestroySelf
	                                     , int? nInputLenth = null
	                                     , int? nMessageLength = null) {
		GLoader.voidListener recordConfirmListener = messageConfirmListener;
		GLoader.voidListener recordCancelListener = messagecancelListener;
		
		// Null lengths fall back to defaults: nInputLenth null gives maxChars 12, and nInputLenth
		// 6 gives 6. nMessageLength null gives lineWidth 0.
		int nMaxInput = (nInputLenth != null)? (int)nInputLenth : 12;
		int nMaxLength = (nMessageLength != null)? (int)nMessageLength : 0;



		Instance(caller, WindowsType.MessageInviteCode, loadTarget, delegate() {
			g_CurrentExist.MessageLabel.text = tipMessage;
			g_CurrentExist.FilledText.maxChars = nMaxInput;
			g_CurrentExist.FilledText.label.lineWidth = nMaxLength;
		}, delegate (GameObject go){
			if(bDestroySelf) {
				if(recordConfirmListener != null) {
					recordConfirmListener();
				}
				Unity3DTools.DestroyGameObject(currentExist);
			} else {
				// Unlike the other non-destroying branches, only Enter and Cancel are hidden here;
				// ExitBtn keeps whatever state listenerReset gave it.
				Unity3DTools.SetGameObjectActive(currentExist.EnterBtn, false);
				Unity3DTools.SetGameObjectActive(currentExist.CancelBtn, false);
				if(recordConfirmListener != null) {
					recordConfirmListener();
				}
			}
		}, delegate (GameObject cancel){
			if(recordCancelListener != null) {
				recordCancelListener();
			}
			Unity3DTools.DestroyGameObject(currentExist);
		}, null);
	}

	/// <summary>
	/// Fills in _UILayer_WindowsLayer as the layer and forwards everything else unchanged.
	/// </summary>
	public static void Instance(MonoBehaviour caller, WindowsType instatnceMessageType
	                            , GLoader.voidListener finishActiveListener
	                            , UIEventListener.VoidDelegate confirmDelegateListener
	                            , UIEventListener.VoidDelegate cancelDelegateListener
	                            , UIEventListener.VoidDelegate exitDelegateListener) {
		Instance(caller, instatnceMessageType, GLoader.TargetLayer._UILayer_WindowsLayer
		         , finishActiveListener, confirmDelegateListener, cancelDelegateListener, exitDelegateListener);
	}

	public static void Instance(MonoBehaviour caller, WindowsType instatnceMessageType
	                            , GLoader.TargetLayer loadTarget
	                            , GLoader.voidListener finishActiveListener
	                            , UIEventListener.VoidDelegate confirmDelegateListener
	                            , UIEventListener.VoidDelegate cancelDelegateListener
	                            , UIEventListener.VoidDelegate exitDelegateListener) {
		// Returns without any callback when caller is null or loadTarget is not a defined
		// TargetLayer member, such as a value cast from an out-of-range int.
		if(caller == null || !System.Enum.IsDefined(typeof(GLoader.TargetLayer), loadTarget)) {
			return;
		}
		GLoader.voidListener recordListener = finishActiveListener;
		UIEventListener.VoidDelegate recordConfirmListener = confirmDelegateListener;
		UIEventListener.VoidDelegate recordCancelListener = cancelDelegateListener;
		UIEventListener.VoidDelegate recordExitListener = exitDelegateListener;

		// Same type: no load happens, and listenerReset runs right away, inside this call, with
		// the new text and handlers.
		if(g_CurrentExist != null && g_CurrentExist.m_SelfType == instatnceMessageType) {
			g_CurrentExist.listenerReset(recordListener, recordConfirmListener, recordCancelListener, recordExitListener);
		} else {
			// Different type, or no window held: the old window goes first, and the new one
			// appears only when LoadUI invokes the callback.
			Unity3DTools.DestroyGameObject(g_CurrentExist);
			// LoadUI receives "Message" and the member name. For example,
			// WindowsType.ChooseMessage requests ("Message", "ChooseMessage").
			DownLoadManage.LoadUI(caller, loadTarget, typeof(Message).Name, System.Enum.GetName(typeof(WindowsType), instatnceMessageType), delegate(GameObject received) {
				// Destroys whatever the slot holds when this load finishes. If another load
				// assigned a window after this request, only the newest window is kept.
				Unity3DTools.DestroyGameObject(g_CurrentExist);
				g_CurrentExist = received.GetComponent<Message>();
				// Drops the loaded object if the caller was destroyed while loading, or if the
				// prefab has no Message component.
				if(caller == null || g_CurrentExist == null) {
					Unity3DTools.DestroyGameObject(received);
					return;
				}
				// The type is stored before listenerReset, so later calls of the same type reuse
				// this window instead of loading again.
				g_CurrentExist.m_SelfType = instatnceMessageType;
				g_CurrentExist.listenerReset(recordListener, recordConfirmListener, recordCancelListener, recordExitListener);
			}, null);
		}
	}

	/// <summary>
	/// Resets the listeners of the buttons.
	/// </summary>
	/// <param name="confirmDelegateListener">Confirm delegat listener.</param>
	/// <param name="cancelDelegateListener">Cancel delegat listener.</param>
	private void listenerReset(GLoader.voidListener finishActiveListener
	                           , UIEventListener.VoidDelegate confirmDelegateListener
	                           , UIEventListener.VoidDelegate cancelDelegateListener
	                           , UIEventListener.VoidDelegate exitDelegateListener) {
		// Turns every button back on first, so buttons hidden by an earlier non-destroying confirm
		// come back when the window is reused.
		setAllButtonActive(true);

		// Setup, which usually writes the label text, runs before the buttons get their handlers.
		if(finishActiveListener != null) {
			finishActiveListener();
		}

		// Each button is null-checked, so a prefab may leave out any of the three. onClick is
		// assigned, not added to, so a reused window drops its old handlers.
		if(EnterBtn != null) {
			Unity3DTools.SetGameObjectActive(EnterBtn, confirmDelegateListener != null);
			EnterBtn.onClick = confirmDelegateListener;
		}

		if(CancelBtn != null) {
			Unity3DTools.SetGameObjectActive(CancelBtn, cancelDelegateListener != null);
			CancelBtn.onClick = cancelDelegateListener;
		}

		if(ExitBtn != null) {
			Unity3DTools.SetGameObjectActive(ExitBtn, exitDelegateListener != null);
			ExitBtn.onClick = exitDelegateListener;
		}
	}

	private void LateUpdate () {
	}
}
