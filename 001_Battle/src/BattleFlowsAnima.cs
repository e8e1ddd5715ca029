/*
 * Drives a two-part intro animation: a title slides through three positions while a background
 * scales through three sizes, and a callback fires once both are done. animaStart resets any
 * previous run and assigns the background's images first. The background's reload callback then
 * assigns the title's images, and the title's reload callback, onTitleReloadFinish, starts both
 * tweens together. Each tween goes from start to between, waits, then goes from between to end.
 * finishCall invokes allTweenfinishCall with this object only after both end legs have finished.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;
 
[AddComponentMenu("ObleFen/Interlude/BattleFlowsAnima")]
public class BattleFlowsAnima : MonoBehaviour
{
	public const string	INTERLUDFLOADERNAME		= "Interlude";
	public const string	INTERLUDLOADINGBGENAME	= "Loading";
	public const string	INTERLUDSPERATEMASKBGENAME	= "SperateMask";
	public const string	INTERLUDBATTLESTARTBGENAME	= "BattleStart";
	public const string	INTERLUDEFONTSATLASNAME = "FlowsFonts";
	public const string	INTERLUDEBACKGROUNDATLASNAME = "FlowsBackground";
	public const string	INTERLUDEBACKGROUNDNAME	= "Background";
	public const string	INTERLUDEWINSPRITENAME	= "_Win";
	
	[HideInInspector]
	[SerializeField]	private BattleMercenaryList m_Title					= null;
	[SerializeField]	[HideInInspector]	private Vector3	m_StartTitlePosition			= Vector3.zero;
	[SerializeField]	[HideInInspector]	private Vector3	m_BetweenTitlePosition		= Vector3.zero;
	[SerializeField]	[HideInInspector]	private Vector3	m_EndTitlePosition			= Vector3.zero;
	/// <summary>
	/// Duration in seconds of each of the two title legs; it is NaN until set, so it needs a real
	/// value before animaStart.
	/// </summary>
	[SerializeField]	[HideInInspector]	private float	m_fInOutTitleWaitFor		= float.NaN;
	[SerializeField]	[HideInInspector]	private float	m_fBetweenTitleWaitFor		= float.NaN;
	[HideInInspector]	private UITweener	m_CurreenTitleTweener		= null;
	/// <summary>
	/// Set when the title's end leg finishes; only animaStart resets it.
	/// </summary>
	[HideInInspector]	private bool		m_bTitleTweenerFinish		= false;
	
	[HideInInspector]	[SerializeField]	private BattleMercenaryList m_TitleBackground = null;
	[HideInInspector]	[SerializeField]	private Vector3	m_StartBackgroundSized		= Vector3.zero;
	[HideInInspector]	[SerializeField]	private Vector3	m_BetweenBackgroundSized		= Vector3.zero;
	[SerializeField]	[HideInInspector]	private Vector3	m_EndBackgroundSized		= Vector3.zero;
	[SerializeField]	[HideInInspector]	private float	m_fInOutBackgroundWaitFor 	= float.NaN;
	[HideInInspector]	[SerializeField]	private float	m_fBetweenBackgroundWaitFor	= float.NaN;
	[HideInInspector]	private UITweener	m_CurreenBackgroundTweener	= null;
	[HideInInspector]	private bool		m_bBackgroundTweenerFinish	= false;
	
	/// <summary>
	/// Invoked with this GameObject once both the title and background end legs have finished.
	/// </summary>
	[HideInInspector]	
	public GLoader.voidListenerByGameObject	 allTweenfinishCall			= null;
	
//------------------------------------------------
// 外部调用
//------------------------------------------------
	public BattleMercenaryList title
	{
		set{ m_Title = value;}
		get{return m_Title;}
	}
	public Vector3	startTitlePosition
	{
		set
		{
			m_StartTitlePosition = value;
			// Setting the start position also snaps the title there at once, so the widget shows
			// its start pose before any run.
			if(m_Title != null)
				m_Title.transform.localPosition = m_StartTitlePosition;
		}
		get{return m_StartTitlePosition;}
	}
	public Vector3	betweenTitlePosition
	{
		set{m_BetweenTitlePosition = value;}
		get{return m_BetweenTitlePosition;}
	}
	public Vector3	endTitlePosition
	{
		set{m_EndTitlePosition = value;}
		get{return m_EndTitlePosition;}
	}
	public float	inOutTitleWaitFor
	{
		set{m_fInOutTitleWaitFor = value;}
		get{return m_fInOutTitleWaitFor;}
	}
	public float	betweenTitleWaitFor
	{
		set{m_fBetweenTitleWaitFor = value;}
		get{return m_fBetweenTitleWaitFor;}
	}

	
	
	
	
	
	public BattleMercenaryList titleBackground
	{
		set{ m_TitleBackground = value;}
		get{return m_TitleBackground;}
	}
	public Vector3 startBackgroundSize
	{
		set
		{
			m_StartBackgroundSized = value;
			// As with startTitlePosition, the background's scale is applied immediately.
			if(m_TitleBackground != null)
				m_TitleBackground.transform.localScale = m_StartBackgroundSized;
		}
		get{return m_StartBackgroundSized;}
	}
	public Vector3	betweenBackgroundSize
	{
		set{m_BetweenBackgroundSized = value;}
		get{return m_BetweenBackgroundSized;}
	}	
	public Vector3 endBackgroundSize
	{
		set{m_EndBackgroundSized = value;}
		get{return m_EndBackgroundSized;}
	}	
	public float inOutBackgroundWaitFor
	{
		set{m_fInOutBackgroundWaitFor = value;}
		get{return m_fInOutBackgroundWaitFor;}
	}	
	public float betweenBackgroundWaitFor
	{
		set{m_fBetweenBackgroundWaitFor = value;}
		get{return m_fBetweenBackgroundWaitFor;}
	}	
//------------------------------------------------
	public void animaStart(
		string titleAtlasName,
		string titleName,
		string backgroundAtlasName,
		string backgroundName
		)
	{
		// Any empty name aborts before anything is reset, so an animation already running carries
		// on untouched.
		if(string.IsNullOrEmpty(titleName)	|| string.IsNullOrEmpty(titleAtlasName) 
		|| string.IsNullOrEmpty(backgroundName) || string.IsNullOrEmpty(backgroundAtlasName))
			return;
			
		// 清空上次的Tweener处理
		Unity3DTools.DestroyMonoBehaviour(m_CurreenTitleTweener);
		// The old callback is detached before the names are emptied, so any reload the clearing
		// causes cannot reach the previous chain.
		m_Title.reloadFinishCall				= null;
		m_Title.backgroundAtlasName				= string.Empty;
		m_Title.backgroundSpriteName			= string.Empty;
		m_bTitleTweenerFinish					= false;
		
		Unity3DTools.DestroyMonoBehaviour(m_CurreenBackgroundTweener);
		m_TitleBackground.reloadFinishCall				= null;
		m_TitleBackground.backgroundAtlasName			= string.Empty;
		m_TitleBackground.backgroundSpriteName			= string.Empty;
		m_bBackgroundTweenerFinish						= false;
		
		// 清空所有定时处理协程
		StopAllCoroutines();
		
		// 初始化标题数值
		m_Title.transform.localPosition					= m_StartTitlePosition;
		m_Title.reloadFinishCall						= onTitleReloadFinish;
		
		// 初始化背景数值
		m_TitleBackground.transform.localScale			= m_StartBackgroundSized;
		// Chains the loads: the title's names are assigned only after the background has reloaded,
		// and the title's reload then starts the tweens.
		m_TitleBackground.reloadFinishCall				= delegate()
		{
			m_Title.backgroundAtlasName			= titleAtlasName;
			m_Title.backgroundSpriteName		= titleName;
		};
		// The callback is installed before these names are set, so a reload that finishes right
		// after assignment still continues the chain.
		m_TitleBackground.backgroundAtlasName			= backgroundAtlasName;
		m_TitleBackground.backgroundSpriteName			= backgroundName;
	}
	
	
//------------------------------------------------
	private void onTitleReloadFinish()
	{	
		// Both first legs start here together, so title and background run in parallel from the
		// moment the title image is ready.
		m_CurreenTitleTweener = TweenPosition.Begin(m_Title.gameObject,m_fInOutTitleWaitFor,m_BetweenTitlePosition);
		m_CurreenTitleTweener.onFinished = onTitleTweenerStart;
		
		m_CurreenBackgroundTweener = TweenScale.Begin(m_TitleBackground.gameObject,m_fInOutBackgroundWaitFor,m_BetweenBackgroundSized);
		m_CurreenBackgroundTweener.onFinished = onBackgroundTweenerStart;
	}
//------------------------------------------------
	private void onTitleTweenerStart(UITweener receivedTweener)
	{
		// Second title leg: after betweenTitleWaitFor seconds it moves from the between position
		// to the end. For example, 0.5 s legs with a 1 s hold give 0.5 + 1 + 0.5 = 2 s in total.
		m_CurreenTitleTweener = TweenPosition.Begin(m_Title.gameObject,m_fInOutTitleWaitFor,m_EndTitlePosition);
		m_CurreenTitleTweener.delay = m_fBetweenTitleWaitFor;
		m_CurreenTitleTweener.onFinished = onTitleTweenerFinish;
	}
//------------------------------------------------
	private void onTitleTweenerFinish(UITweener receivedTweener)
	{
		m_bTitleTweenerFinish = true;
		finishCall();
	}
//------------------------------------------------
	private void onBackgroundTweenerStart(UITweener receivedTweener)
	{
		// Mirrors the title's second leg for the background scale, using the background's own
		// duration and hold.
		m_CurreenBackgroundTweener = TweenScale.Begin(m_TitleBackground.gameObject,m_fInOutBackgroundWaitFor,m_EndBackgroundSized);
		m_CurreenBackgroundTweener.delay = m_fBetweenBackgroundWaitFor;
		m_CurreenBackgroundTweener.onFinished = onBackgroundTweenerFinish;
	}
//------------------------------------------------
	private void onBackgroundTweenerFinish(UITweener receivedTweener)
	{
		m_bBackgroundTweenerFinish = true;
		finishCall();
	}
//------------------------------------------------
	private void finishCall()
	{
		// Whichever end leg finishes first returns here; the second one finds both flags set and
		// fires the callback.
		if(!m_bTitleTweenerFinish || !m_bBackgroundTweenerFinish)
			return;
			
		if(allTweenfinishCall != null)
			allTweenfinishCall(gameObject);
	}
}
