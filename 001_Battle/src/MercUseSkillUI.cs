/*
 * Shows a mercenary's portrait and skill name on a background panel that slides in, waits and
 * slides out. Assigning mercDate loads the portrait atlas straight away. animaStart places the
 * background at startPosition and tweens it to betweenPosition over inOutWaitFor seconds. It then
 * waits betweenWaitFor seconds and tweens to endPosition over the same duration. When that second
 * tween finishes, m_bTweenerFinish is set and tweenfinishCall receives this GameObject, so
 * positions and timings must be set before animaStart.
 */
using UnityEngine;
using ObleFen.Common;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;

[AddComponentMenu ("ObleFen/Battle/MercUseSkillUI")]
public class MercUseSkillUI : MonoBehaviour
{
	#region Variables
	public UISprite 						mercFace;							//초상화.
	public UILabel							mercSkillName;						//스킬 이름.
	private SQLMercenary._MERCENARYDATA_	m_MercDate;							//용병 데이터.
	public  bool							mercFaceFinish;						//초상화 출력이 끝났는가?
	public  GameObject						m_UIbackground;						//배경 이미지 오브젝트.
	[HideInInspector]
	private UITweener						m_CurreenTweener;					//실행중인 트윈.
	/// <summary>
	/// Cleared at the start of each run and set only after the second tween ends; finishCall relies
	/// on it.
	/// </summary>
	public	bool							m_bTweenerFinish;					//확실한 종료를 확인.
	[HideInInspector]
	public ObleFen.GameManager.GLoader.voidListenerByGameObject	tweenfinishCall;					
	
	[UnityEngine.SerializeField]
	[UnityEngine.HideInInspector]
	private Vector3							m_StartPosition = Vector3.zero;		//시작 좌표
	[UnityEngine.HideInInspector]
	[UnityEngine.SerializeField]
	private Vector3							m_BetweenPosition = Vector3.zero;	//중간 좌표
	[UnityEngine.HideInInspector]
	[UnityEngine.SerializeField]
	private Vector3							m_EndPosition = Vector3.zero;		//끝 좌표.
	[UnityEngine.SerializeField]
	[UnityEngine.HideInInspector]
	private float							m_fInOutWaitFor = float.NaN;		//출입시 시간
	[UnityEngine.SerializeField]
	[UnityEngine.HideInInspector]
	private float							m_fBetweenWaitFor = float.NaN;		//중간대기시 시간

	#endregion
	#region schemas
	public SQLMercenary._MERCENARYDATA_ mercDate 			//용병 데이터.
	{
		get {return m_MercDate;}
		// Assigning the data immediately starts loading the portrait atlas through LoadAtlas.
		set 
		{
			m_MercDate = value;
			LoadAtlas();
		}
	}
	public Vector3 startPosition 							//시작 좌표
	{
		get {return m_StartPosition;}
		// The setter also moves the background at once, so m_UIbackground must already be
		// assigned.
		set
		{
			m_StartPosition = value;
			m_UIbackground.transform.localPosition = m_StartPosition;
		}
	}
	public Vector3 betweenPosition  						//중간 좌표.
	{
		get {return m_BetweenPosition;}
		set {m_BetweenPosition = value;}
	}
	public Vector3 endPosition        						//끝 좌표.
	{
		get {return m_EndPosition;}
		set {m_EndPosition = value;}
	}
	public float inOutWaitFor                    			 //출입시 시간.
	{
		get {return m_fInOutWaitFor;}
		set {m_fInOutWaitFor = value;}
	}
	public float betweenWaitFor                    			 //중간대기시 시간.
	{
		get {return m_fBetweenWaitFor;}
		set {m_fBetweenWaitFor = value;}
	}
	#endregion
	#region public functions
	
	/// <summary>
	/// 윈도우 연출 시작.
	/// </summary>
	public void animaStart()
	{
		//별도의중첩 동작 방지
		Unity3DTools.DestroyMonoBehaviour(m_CurreenTweener);
		m_bTweenerFinish = false;
		//초기화
		m_UIbackground.transform.localPosition = m_StartPosition;
		
		// The first leg runs from startPosition to betweenPosition, taking inOutWaitFor seconds.
		m_CurreenTweener = TweenPosition.Begin(m_UIbackground, m_fInOutWaitFor, m_BetweenPosition);
		m_CurreenTweener.onFinished = (theTWeen) => {
		
			//로직에 따라 함수 실행.
			m_CurreenTweener = TweenPosition.Begin(m_UIbackground, m_fInOutWaitFor, m_EndPosition);
			// The pause at betweenPosition is applied as the delay of the second leg, so the whole
			// run takes inOutWaitFor * 2 + betweenWaitFor seconds.
			m_CurreenTweener.delay = m_fBetweenWaitFor;
			m_CurreenTweener.onFinished = (theTweener)=>{
				m_bTweenerFinish = true;
				// The flag is set first because finishCall does nothing while it is false.
				finishCall();
			};
		};
	}
	
	/// <summary>
	/// 연출 종료 시 실행
	/// </summary>
	public void finishCall()
	{
		// A call made before the second tween has finished returns without notifying anyone.
		if(m_bTweenerFinish == false)
			return;
		
		if(tweenfinishCall != null)
			tweenfinishCall(this.gameObject);
		
	}

	public void LoadAtlas()
	{
		// The loaded object's UIAtlas becomes the portrait atlas with a fixed sprite name, and the
		// sprite is then resized to its pixel size.
		DownLoadManage.LoadUnit	(
			this,
			DownLoadManage.ResourceType.ResourceFolder,
			"Mercenaries",
			m_MercDate.MercenariesImageFloader,
			"image",
			(receivedAtlas) =>
			{
				mercFace.atlas = receivedAtlas.GetComponent<UIAtlas>();
				mercFace.spriteName = "k";
				mercFace.MakePixelPerfect();
			}
			);
	}		
	#endregion
}
