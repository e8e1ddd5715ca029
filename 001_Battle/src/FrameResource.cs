/*
 * Shows a resource frame's tooltip and icon, reading the resource type from the FrameUnitBase on
 * the same object. Start and Update both lead into SelfUpdate, which loads the CommonMarks atlas
 * for every type except People and clears the refresh flags. The load callback then sets the icon
 * and reapplies the mark scale. Because ExecuteInEditMode is set, this also runs in the editor.
 */
using UnityEngine;

using ObleFen.GameData;
using ObleFen.GameManager;

[RequireComponent(typeof(FrameUnitBase))]
[ExecuteInEditMode]
public class FrameResource : MonoBehaviour {

	#region - define -

	private const string TARGETFLODER = "Common";
	private const string TARGETALTAR  = "CommonMarks";
	#endregion - define - End

	#region - New Variable -

	protected FrameUnitBase m_FrameUnitBase = null;

	[HideInInspector]
	[SerializeField] UILabel m_ResoureLimit = null;
	public UILabel resoureLimit {
		get { return m_ResoureLimit; }
		set { m_ResoureLimit = value; }
	}

	[HideInInspector]
	[SerializeField] UILabel m_ResoureSUM = null;
	public UILabel resoureSUM {
		get { return m_ResoureSUM; }
		set { m_ResoureSUM = value; }
	}

	[HideInInspector]
	[SerializeField] UILabel m_ResoureAddRate = null;
	public UILabel resoureAddRate {
		get { return m_ResoureAddRate; }
		set { m_ResoureAddRate = value; }
	}

	[HideInInspector]
	[SerializeField] GameObject m_ResoureRoot = null;
	public GameObject resoureRoot {
		get { return m_ResoureRoot; }
		set { m_ResoureRoot = value; }
	}
	
	[SerializeField] [HideInInspector] UISprite m_ResoureMark = null;
	public UISprite resoureMark {
		get { return m_ResoureMark; }
		set { m_ResoureMark = value; }
	}

	/// <summary>
	/// NaN means no size was set and keeps the root at scale 1; a value of 0.8 scales it to (0.8,
	/// 0.8, 0.8).
	/// </summary>
	[SerializeField]
	[HideInInspector] float m_ResoureMarkSize = System.Single.NaN;
	public float resoureMarkSize {
		get { return m_ResoureMarkSize; }
		set { m_ResoureMarkSize = value;
			  m_ResoureRoot.transform.localScale = Vector3.one * (System.Single.IsNaN(m_ResoureMarkSize) ? 1: m_ResoureMarkSize);
		}
	}

	#endregion - New Variable - End

	#region - NGUI Function -

	/// <c> ----------- Tooltip function(Unity Event) ----------- </c>

	void OnPress(bool bReceived)
	{
		if (bReceived == false) {
			UITooltip.ShowText(string.Empty);
		} else {
			// The string id is offset by the frame type's numeric value, so each resource type
			// reads its own entry after FRANEUNIT_RESOURCE_TIP. The sum, limit and rate line is
			// appended to that entry.
			string _String = SQLString._STRINGDATA_.GetData((uint)SQLString.PUBLIC.FRANEUNIT_RESOURCE_TIP + (uint)m_FrameUnitBase.frameType).pString;
			string _MaxString = string.Format(SQLString._STRINGDATA_.GetData((uint)SQLString.PUBLIC.FRAMEUNIT_SHOW_RESOURCE).pString, m_ResoureSUM.text, m_ResoureLimit.text, m_ResoureAddRate.text);
			
			_String = _String + _MaxString;

			UITooltip.ShowText(_String);
		}
	}

	/// <c> ----------- Unity3D Base Function ----------- </c>

	// Use this for initialization
	void Start () {
		// Start runs before the first Update, so FrameUnitBase is usually still null here.
		// SelfUpdate then sets the pending flag, and the first Update retries once it has found
		// the component.
		m_bStart = true;
		SelfUpdate();
	}

	private bool m_bStart = false;
	private bool m_bSetNeedUpdate = false;

	// Update is called once per frame
	void Update () {
		if (m_FrameUnitBase == null) {
			m_FrameUnitBase = gameObject.GetComponent<FrameUnitBase>();
		}
		
		if ((m_FrameUnitBase != null && m_FrameUnitBase.needForUpdate) || m_bSetNeedUpdate) {
			SelfUpdate();
		}
	}

	/// <c> ----------- Reload Function ----------- </c>

	private void SelfUpdate()
	{
		// Until Start has run and the FrameUnitBase is found, the request is held in
		// m_bSetNeedUpdate, so Update retries it every frame.
		if (m_bStart == false || m_FrameUnitBase == null) {
			m_bSetNeedUpdate = true; return; }
		
		if (m_FrameUnitBase.frameType != Town.RESOURCE.People) {
			DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.CanLocal, TARGETFLODER, TARGETALTAR, onAtlasLoadFinish);
		}
		m_bSetNeedUpdate = false; m_FrameUnitBase.needForUpdate = false;
	}

	/// <c> ----------- Call back function ----------- </c>
	
	private void onAtlasLoadFinish(GameObject receivedActive) {
		UIAtlas _CommonMarkAtlas = receivedActive.GetComponent<UIAtlas>();
		
		m_ResoureMark.atlas = _CommonMarkAtlas;
		m_ResoureMark.spriteName = m_FrameUnitBase.frameType.ToString();
		m_ResoureMark.MakePixelPerfect();
		// Reassigning the size runs its setter, so the root's scale is applied after the icon has
		// been resized.
		resoureMarkSize = m_ResoureMarkSize;
	}
	
	#endregion  - NGUI Function -

}
