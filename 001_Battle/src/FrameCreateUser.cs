/*
 * Drives the create-user screen through a single live instance. Start hides the title, both
 * buttons and the activity window, then loads the title atlas and moves the flow to Detail once it
 * arrives. Each frame, Update turns a Detail, Lieutenant or Mercenary flow into a component named
 * after it and falls back to Wait, so other code advances the screen by setting currentFlow. The
 * two setup methods show, skin and wire the next and previous buttons, loading a sprite's atlas
 * only when it changes.
 */
using UnityEngine;
using System.Collections.Generic;

using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class FrameCreateUser : MonoBehaviour {

	#region - Enum -

	public enum CreateUser
	{
		None = -1,
		Wait = 0,
		Detail,
		Lieutenant,
		Mercenary,
	}

	#endregion - Enum - End

	#region - define -

	private const string TITLE = "Title";
	
	public const int MONTHS = 12;
	public const int SELECTLEAPYEAR = 2012;

	public const string CARDATLAS = "Card";
	public const string OWNERATLAS = "Owner";

	public const string BUTTONATLAS = "ActiveButtons";
	public const string BUTTONNEXT  = "ButtonNext";
	public const string BUTTONGO    = "ButtonGo"; 
	public const string BUTTONBACK  = "ButtonBack";

	#endregion - define - End
	
	#region - Variable -

	private static FrameCreateUser g_Self = null;
	public  static FrameCreateUser self { get { return g_Self; } }
	/// <summary>
	/// Returns null rather than throwing when no instance has woken yet.
	/// </summary>
	public  static CreateUser_Activity theActivity { get {
										return (g_Self == null ? null : g_Self.activityWnd); }
	}

	/// <summary>
	/// Starts at None, which Update ignores, until Start sets Wait.
	/// </summary>
	[HideInInspector] CreateUser m_CurrentFlow = CreateUser.None;
	public CreateUser currentFlow { 
		get { return m_CurrentFlow; } 
		set { m_CurrentFlow = value; } 
	}

	/// <c> ------  talk ------ </c>

	[HideInInspector] List<SQLLieutenantTalk._LIEUTENANTTALKDATA_> m_LieutenantTalks;
	public List<SQLLieutenantTalk._LIEUTENANTTALKDATA_> lieutenantTalks {
		get { return m_LieutenantTalks; }
		set { m_LieutenantTalks = value; }
	}
	
	/// <c> ------ Title ------ </c>
	
	[SerializeField]
	[HideInInspector] UISprite m_Title = null;
	public UISprite title {
		get {  return m_Title; }
		set {  m_Title = value; }
	}

	/// <c> ------ next ------ </c>

	[SerializeField]
	[HideInInspector] UIEventListener m_NextListener = null;
	public UIEventListener nextListener {
		get { return m_NextListener; }
		set { m_NextListener = value; }
	}
	
	[SerializeField]
	[HideInInspector] UISprite m_NextListenerSprite = null;
	public UISprite nextListenerSprite {
		get { return m_NextListenerSprite; }
		set { m_NextListenerSprite = value; }
	}

	/// <summary>
	/// If any of the three names is empty, hides the next button and clears its sprite; otherwise
	/// shows it and sets the sprite from the named atlas.
	/// </summary>
	public void setupNextListener(string pFloder, string pAtlasName, string pSpriteName, UIEventListener.VoidDelegate voidEventListener)
	{
		// Both references must be set. If either is missing, the method returns before onClick is
		// touched.
		if (m_NextListenerSprite == null || m_NextListener == null) {
			return;
		}

		if (string.IsNullOrEmpty(pFloder) || string.IsNullOrEmpty(pAtlasName) || string.IsNullOrEmpty(pSpriteName)) {
			m_NextListener.SetGameObjectActive(false);
			m_NextListenerSprite.SetGameObjectActive(false);
			
			m_NextListenerSprite.atlas = null;
			m_NextListenerSprite.spriteName = string.Empty;
			m_NextListenerSprite.StopAllCoroutines();

		} else {
			m_NextListener.SetGameObjectActive(true);
			m_NextListenerSprite.SetGameObjectActive(true);

			// Reloads only when the atlas is missing, has a different name, or the sprite name
			// differs. The atlas arrives through a callback, so the sprite name and size are set
			// there rather than straight away.
			if ((m_NextListenerSprite.atlas == null) || (m_NextListenerSprite.atlas.name != pAtlasName) || 
				(m_NextListenerSprite.spriteName != pSpriteName)) {
				DownLoadManage.LoadUnit(m_NextListenerSprite, DownLoadManage.ResourceType.CanLocal,pFloder, pAtlasName,
					delegate (GameObject nextReceived) {
						UIAtlas _Atlas = nextReceived.GetComponent<UIAtlas>();
						
						m_NextListenerSprite.atlas = _Atlas;
						m_NextListenerSprite.spriteName = pSpriteName;
						m_NextListenerSprite.MakePixelPerfect();
					}
				);

			} else {
				m_NextListenerSprite.spriteName = pSpriteName;
				m_NextListenerSprite.MakePixelPerfect();
			}
		}
		
		// Assigned in both branches, so a hidden button still gets the given handler, which may be
		// null.
		m_NextListener.onClick = voidEventListener;
	}

	/// <c> ------ previous ------ </c>

	[SerializeField]
	[HideInInspector] UIEventListener m_PreviousListener = null;
	public UIEventListener previousListener {
		get { return m_PreviousListener; }
		set { m_PreviousListener = value; }
	}
	
	[SerializeField]
	[HideInInspector] UISprite m_PreviousListenerSprite = null;
	public UISprite previousListenerSprite {
		get { return m_PreviousListenerSprite; }
		set { m_PreviousListenerSprite = value; }
	}

	/// <summary>
	/// Same steps as setupNextListener, applied to the previous button and its sprite.
	/// </summary>
	public void setupPreviousNextListener(string pFloder, string pAtlasName, string pSpriteName, UIEventListener.VoidDelegate voidEventListener)
	{
		if (m_PreviousListenerSprite == null || m_PreviousListener == null) {
			return;
		}
		
		if (string.IsNullOrEmpty(pFloder) || string.IsNullOrEmpty(pAtlasName) || string.IsNullOrEmpty(pSpriteName)) {
			m_PreviousListener.SetGameObjectActive(false);
			m_PreviousListenerSprite.SetGameObjectActive(false);
			
			m_PreviousListenerSprite.atlas = null;
			m_PreviousListenerSprite.spriteName = string.Empty;
			m_PreviousListenerSprite.StopAllCoroutines();
			
		} else {
			m_PreviousListener.SetGameObjectActive(true);
			m_PreviousListenerSprite.SetGameObjectActive(true);
			
			if ((m_PreviousListenerSprite.atlas == null) || (m_PreviousListenerSprite.atlas.name != pAtlasName) || 
				(m_PreviousListenerSprite.spriteName != pSpriteName)) {
				DownLoadManage.LoadUnit(m_PreviousListenerSprite, DownLoadManage.ResourceType.CanLocal, pFloder, pAtlasName,
				    delegate (GameObject nextReceived) {
						UIAtlas _Atlas = nextReceived.GetComponent<UIAtlas>();
						
						m_PreviousListenerSprite.atlas = _Atlas;
						m_PreviousListenerSprite.spriteName = pSpriteName;
						m_PreviousListenerSprite.MakePixelPerfect();
					}
				);
				
			} else {
				m_PreviousListenerSprite.spriteName = pSpriteName;
				m_PreviousListenerSprite.MakePixelPerfect();
			}
		}

		m_PreviousListener.onClick = voidEventListener;
	}

	/// <c> ------ Activity ------ </c>

	[SerializeField]
	[HideInInspector] CreateUser_Activity m_ActivityWnd = null;
	public CreateUser_Activity activityWnd { 
		get { return m_ActivityWnd; }
		set { m_ActivityWnd = value; }
	}

	#endregion - Variable - End

	#region - Unity Core Function - 

	///---------------------------------------------------------------------------------------------------

	void Awake() {
		// Hands any earlier instance to Unity3DTools.DestroyGameObject before this one takes over
		// the static reference.
		Unity3DTools.DestroyGameObject(g_Self);
		g_Self = this;
	}
	
	// Use this for initialization
	void Start () {
		
		m_CurrentFlow = CreateUser.Wait;
		
		// These children stay hidden until their sprites have loaded; the title's are shown again
		// in the load callback below.
		NGUITools.SetActiveChildren(title.gameObject, false);
		NGUITools.SetActiveChildren(m_NextListener.gameObject, false);
		NGUITools.SetActiveChildren(m_PreviousListener.gameObject, false);
		NGUITools.SetActiveChildren(m_ActivityWnd.gameObject, false);
		
		DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.CanLocal,
								"CreateUser_Common", TITLE,
		    					delegate (GameObject received) {
										m_Title.atlas = received.GetComponent<UIAtlas>();
										m_Title.spriteName = TITLE;
										m_Title.MakePixelPerfect();

										NGUITools.SetActiveChildren(title.gameObject, true);
										// Moving to Detail here makes the next Update add the
										// CreateUser_Detail component.
										m_CurrentFlow = CreateUser.Detail; 
		});
	}
	
	// Update is called once per frame
	void Update () {
		switch (m_CurrentFlow) {
			case CreateUser.Detail:
			case CreateUser.Lieutenant:
			case CreateUser.Mercenary:
				// The component name is the enum's type name, an underscore and the flow name, so
				// Mercenary gives "CreateUser_Mercenary".
				gameObject.AddComponent(typeof(CreateUser).Name + "_" + m_CurrentFlow.ToString());
				// Resetting to Wait means each flow value adds its component once, not once per
				// frame.
				m_CurrentFlow = CreateUser.Wait;
				break;

			case CreateUser.Wait:
				break;

			default:
				break;
		}
	}

	///---------------------------------------------------------------------------------------------------

	#endregion - Unity Core Function - End

	///---------------------------------------------------------------------------------------------------

}
