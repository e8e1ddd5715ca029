/*
 * Drives the main guild screen, a single live instance reached through self: Awake destroys any
 * earlier instance and takes its place. setupListener reads the GuildCheckResponse stored in
 * GData; with no guild it tells Guild_Frame to show None, otherwise it moves the guild and member
 * units into their own GData entries, highlights the current tab and wires the five tab buttons.
 * Choosing a tab scales the matching m_Tween object and passes the selection to Guild_Frame. Exit
 * returns to the last scene, or to the main town when that scene was the rank screen.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using static FrameCreateUser;

[AddComponentMenu("")]
public class GuildDetailDisplay : MonoBehaviour
{
	/// <summary>
	/// Blocks repeated exit clicks; it is never cleared, so each instance exits once.
	/// </summary>
	bool m_bEventReceived;
	public UIEventListener m_ExitButton;
	/// <summary>
	/// m_Tween[i] is enlarged when mainType's byte value equals i+1; a value outside 1 to 5
	/// enlarges none.
	/// </summary>
	public GameObject[] m_Tween = new GameObject[5];
	
	public UIEventListener[] m_Btn = new UIEventListener[5];
	
	public Guild_Frame.MAINTYPE mainType = Guild_Frame.MAINTYPE.Tap;
	public UISprite m_Face;
	

	// Singleton instance of this class.
	static GuildDetailDisplay g_Self = null;
	

	// Returns instance of this singleton.
	public static GuildDetailDisplay self {
		get {
			return g_Self;
		}
	}

	
	public void Awake ()
	{
		// The older instance is destroyed so only the newest one answers to self.
		Unity3DTools.DestroyGameObject (g_Self);
		g_Self = this;
	}

	public void ChangeFacePos() {
		UserParams getParams = GData.Instance.GetParam<UserParams> ();
		byte getFace = (byte)getParams.lieutenant;
		
		DownLoadManage.LoadUnit (m_Face, true, DownLoadManage.ResourceType.PIC, typeof(CreateUser).Name, string.Format ("Lieutenant_{0}", getFace.ToString ()), "select", delegate(GameObject receivedAtlas) {
			m_Face.atlas = receivedAtlas.GetComponent<UIAtlas>();
			m_Face.spriteName = "Owner";
			m_Face.MakePixelPerfect ();
		});
	
	}

	void OnEnable() {
		ChangeFacePos ();
	}

	public void setTypeAsNone ()
	{
		onSetActive (Guild_Frame.MAINTYPE.None);
	}
	
	public void setTypeAsTap ()
	{
		onSetActive (Guild_Frame.MAINTYPE.Tap);
	}
	
	public void onSetActive (Guild_Frame.MAINTYPE targetActive)
	{
		mainType = targetActive;
		SetupGuild ();
	}
	
	void SetupGuild ()
	{
		for (int i=0; i<m_Tween.Length; i++) {
			// With a byte value of 2, m_Tween[1] is scaled to (2,2,1) and the other four are reset
			// to one.
			m_Tween [i].transform.localScale = ((byte)mainType == i+1) ? new Vector3 (2, 2, 1) : Vector3.one;
		} // for end
		
		Guild_Frame.self.currentSelect = mainType;
		// Clears Guild_Frame's loading flag once the selection is applied.
		Guild_Frame.self.m_bLoading = false;
	}
	
	void onExitButtonClick (GameObject receivedActive)
	{
		// Ignores the click after the first one, or when GData is gone.
		if (m_bEventReceived || GData.Instance == null)
			return;
		
		m_bEventReceived = true;
		
		StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject,()=>{
			LevelFlows getLevel = LevelFlows.MainTown;
			if(GLoader.g_LastSceneLevel != LevelFlows.MainRank) {
				getLevel = GLoader.g_LastSceneLevel;
			}
			
			GLoader.startBeforeLoadLevel(getLevel, null);
		}));
	}

	public void setupListener ()
	{
		m_ExitButton.onClick = onExitButtonClick;
		
		GuildCheckResponse getParams = GData.Instance.GetParam<GuildCheckResponse>();
		if(getParams.guildUnit == null) {
			Guild_Frame.self.currentSelect = Guild_Frame.MAINTYPE.None;
			Guild_Frame.self.m_bLoading = false;
		} else {
			// The check entry is removed so its units live on only as separate GuildUnit and
			// GuildMemberUnit entries.
			GData.Instance.removeParam<GuildCheckResponse> ();
			GData.Instance.SetParam<GuildUnit> (getParams.guildUnit);
			GData.Instance.SetParam<GuildMemberUnit> (getParams.selfMemberDetail);
			SetupGuild ();
			
			m_Btn[0].onClick = (go)=>{
				onSetActive(Guild_Frame.MAINTYPE.Tap);
			};
			
			m_Btn[1].onClick = (go)=>{
				onSetActive(Guild_Frame.MAINTYPE.Member);
			};

			m_Btn[2].onClick = (go)=>{
				onSetActive(Guild_Frame.MAINTYPE.Contribute);
			};
			
			m_Btn[3].onClick = (go)=>{
				onSetActive(Guild_Frame.MAINTYPE.MessageBook);
			};
			
			m_Btn[4].onClick = (go)=>{
				onSetActive(Guild_Frame.MAINTYPE.Raise);
			};
			ChangeFacePos();
		}

	}
}
