/*
 * Loads one guild section UI at a time and keeps a single live instance reachable through self.
 * Setting currentSelect flags a reload. Update runs that reload only while no load is in progress,
 * and SelfUpdate destroys the previous section before requesting the prefab named after the enum
 * value.
 */
using UnityEngine;


using ObleFen.Utilities.Common;

using static ObleFen.GameManager.GLoader;

[AddComponentMenu("ObleFen/Guild_Controll/Guild_Frame")]
public class Guild_Frame : MonoBehaviour {
	
	private const string GUILDTITLE = "Guild_";

	public enum MAINTYPE : byte
	{
		None = 0,
		Tap,
		Member,
		Contribute,
		MessageBook,
		Raise
	}
	
	/// <summary>
	/// Awake destroys any earlier instance, so the newest Guild_Frame replaces it as self.
	/// </summary>
	[HideInInspector]
	private static Guild_Frame g_Self = null;
	public static Guild_Frame self {

		get {
			return g_Self;
		}
	}
	
	void Awake()
	{
		Unity3DTools.DestroyGameObject(g_Self);
		
		g_Self = this;
	}
	
	[SerializeField][HideInInspector]private GameObject m_Guild;
	public GameObject mainControll {

		get {
			return m_Guild;
		}
	}
	
	[SerializeField][HideInInspector]private MAINTYPE m_CurrentSelect;
	public MAINTYPE currentSelect {

		get {
			return m_CurrentSelect;
		}
		
		// Only a real change flags a reload, so assigning the same section twice loads nothing.
		set {
			if (!m_CurrentSelect.Equals(value)) {

				m_CurrentSelect = value;
	
				m_bSetNeedUpdate = true;
			}
		}
			
	}
	
	private bool m_bStart;
	private bool m_bSetNeedUpdate;

	public bool m_bLoading;
	
	void Start()
	{
		m_bStart = true;
		
		if (!m_CurrentSelect.Equals(MAINTYPE.None)) {
			
			SelfUpdate();
		}
	}
	
	void Update()
	{
		if (m_bLoading) return;
		
		if (m_bSetNeedUpdate) {
			
			m_bSetNeedUpdate = false;
			
			SelfUpdate();
		}
	}

	void OnDestroy () {

		Unity3DTools.DestroyGameObject(m_Guild);
		
		m_Guild = null;
	}
	
	protected void SelfUpdate()
	{	
		// Calls made before Start are deferred through the flag, which Update later picks up.
		if (!m_bStart) {
			
			m_bSetNeedUpdate = true;
			
			return;
		}
		
		Unity3DTools.DestroyGameObject(m_Guild);
		m_Guild = null;

		m_bLoading = true;

		// For example, Member yields the prefab name Guild_Member.
		string UiPrefix = GUILDTITLE + System.Convert.ToString(m_CurrentSelect);

		DownLoadManage.LoadUI(this, true, TargetLayer.UI, "Guild", UiPrefix, (received) => {
		
			m_Guild = received;

			switch (m_CurrentSelect) {

				case MAINTYPE.Tap :
				break;

				case MAINTYPE.Member :
				break;
	
				case MAINTYPE.Contribute :
				break;
	
				case MAINTYPE.MessageBook :
				break;
				
				case MAINTYPE.Raise :
				break;
				
				// m_bLoading is cleared only for the five named sections; None and any other value
				// return first and leave it set.
				case MAINTYPE.None :
				default:
				return;
			}

			m_bLoading = false;
		});
	}
}
