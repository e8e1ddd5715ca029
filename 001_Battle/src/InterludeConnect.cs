/*
 * Manages a connecting indicator made of a lieutenant portrait and a pulsing text label, reachable
 * through a static self reference set in Awake. Each enable reads the user's lieutenant from
 * UserParams and loads the matching atlas into the sprite. It then fades the portrait in and
 * starts the label pulsing. setEnable(false) fades both out and deactivates the object when the
 * label fade ends, which lets OnDisable destroy the tweens. setEnable(true) just reactivates the
 * object so OnEnable runs again.
 */
using UnityEngine;

using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameData;
using ObleFen.InterfaceManager;

[AddComponentMenu(null)]
public class InterludeConnect : MonoBehaviour , ConnectInterface
{
	/// <summary>
	/// Holds whichever instance ran Awake last.
	/// </summary>
	private static InterludeConnect g_self = null;
    public static InterludeConnect self
    {
        get { return g_self; }
    }
	
	private const string TIMAGEBUTTONNORMAL = "a";
	private const string TIMAGEBUTTONPRESS = "b";
	private const float DURATIONTIME = 0.5f;
	
	[SerializeField]	[HideInInspector]	UISprite	m_LieutenantSprite			= null;
	[HideInInspector]	[SerializeField]	UILabel		m_ConnectLabel				= null;
	
	TweenAlpha									m_LieutenantTweener			= null;
	TweenAlpha									m_LabelTweener				= null;
	SQLLieutenantTalk.Lieutenants				m_Currentlieutenant			= 0;
	
	public UISprite lieutenantSprite
	{
		set{m_LieutenantSprite = value;}
		get{return m_LieutenantSprite;}
	}
	public UILabel connectLabel
	{
		set{m_ConnectLabel = value;}
		get{return m_ConnectLabel;}
	}	
	public SQLLieutenantTalk.Lieutenants currentlieutenant
	{
		get{return m_Currentlieutenant;}
		set
		{
			// Cancels coroutines running on the sprite component before the new value is applied,
			// even when the value is unchanged.
			m_LieutenantSprite.StopAllCoroutines();
			// A load happens only for a new, defined, non-None value. An unchanged valid value
			// does nothing, and an undefined value or None clears the sprite.
			if(m_Currentlieutenant != value && System.Enum.IsDefined(typeof(SQLLieutenantTalk.Lieutenants), value) && value != SQLLieutenantTalk.Lieutenants.None)
			{
				// The enum's byte value names the atlas: a value of 3 requests Lieutenant_3 from
				// the bundle named after FrameCreateUser.CreateUser.
				byte lieutenantType = (byte)value;
				DownLoadManage.LoadUnit(
					m_LieutenantSprite,
					DownLoadManage.ResourceType.Local,
					typeof(FrameCreateUser.CreateUser).Name,
					string.Format("Lieutenant_{0}",lieutenantType.ToString()),
					"Button",
					delegate(GameObject atlasReceivedObject)
				{
					UIAtlas atlasUnit = atlasReceivedObject.GetComponent<UIAtlas>();
					m_LieutenantSprite.atlas						= atlasUnit;
					m_LieutenantSprite.spriteName					= TIMAGEBUTTONNORMAL;
					m_LieutenantSprite.MakePixelPerfect();
				});
			}
			else if(!System.Enum.IsDefined(typeof(SQLLieutenantTalk.Lieutenants), value) || value == SQLLieutenantTalk.Lieutenants.None)
			{
				m_LieutenantSprite.atlas						= null;
				m_LieutenantSprite.spriteName					= string.Empty;
				m_LieutenantSprite.MakePixelPerfect();
			}
			// Stored right away, before the atlas arrives, so setting the same value again while
			// it loads does not queue a second load.
			m_Currentlieutenant = value;
		}
	}

//------------------------------------------------
//	对接口的继承
//------------------------------------------------
	public void	setEnable(bool bStatus)
	{
		// Hiding fades both widgets out and then deactivates the object; showing only activates it,
		// and OnEnable runs the fade-in.
		bool orginalStatus = Unity3DTools.IsGameObjectActive(this);
		// Hiding runs only while the object is active. The object stays active until the label
		// fade ends, so a second hide during the fade runs this branch again and starts both fades
		// anew.
		if(orginalStatus && !bStatus)
		{
			// Each tween destroys itself on finish, and the label's also deactivates the object, so
			// the fields may point to destroyed components afterward.
			m_LieutenantTweener					= TweenAlpha.Begin(m_LieutenantSprite.gameObject,DURATIONTIME,0);
			m_LieutenantTweener.style			= UITweener.Style.Once;
			m_LieutenantTweener.method			= UITweener.Method.EaseOut;
			m_LieutenantTweener.onFinished		= selfOnFinish;
			
			m_LabelTweener						= TweenAlpha.Begin(m_ConnectLabel.gameObject,DURATIONTIME,0);
			m_LabelTweener.style				= UITweener.Style.Once;
			m_LabelTweener.method				= UITweener.Method.EaseOut;
			m_LabelTweener.onFinished			= selfOnFinishEx;		
		}
		else if(!orginalStatus && bStatus)
			Unity3DTools.SetGameObjectActive(gameObject,true);
	}

//------------------------------------------------
	private void Awake()
	{
		g_self = this;
	}
	
//------------------------------------------------
//	每次启动均会设置配置
//------------------------------------------------	
	private void OnEnable()
	{
		// Re-read on every enable, so a lieutenant changed while the indicator was hidden shows up
		// the next time it appears.
		UserParams connectUserParams		= GData.Instance.GetParam<UserParams>();
		if(connectUserParams != null)
			currentlieutenant				= connectUserParams.lieutenant;

		m_LieutenantTweener					= TweenAlpha.Begin(m_LieutenantSprite.gameObject,DURATIONTIME,1);
		m_LieutenantTweener.style			= UITweener.Style.Once;
		m_LieutenantTweener.method			= UITweener.Method.EaseIn;
		m_LieutenantTweener.onFinished		= selfOnFinish;
		
		// Missing string data leaves the label empty instead of failing.
		SQLString._STRINGDATA_ stringUnit = SQLString._STRINGDATA_.GetData(331);
		m_ConnectLabel.text					= stringUnit == null ? string.Empty : stringUnit.pString;
		m_LabelTweener						= TweenAlpha.Begin(m_ConnectLabel.gameObject,DURATIONTIME,1);
		// PingPong keeps the label fading in and out for as long as the indicator is shown.
		m_LabelTweener.style				= UITweener.Style.PingPong;
		m_LabelTweener.method				= UITweener.Method.EaseInOut;
		m_LabelTweener.onFinished			= selfOnFinish;		
	}	
	
//------------------------------------------------
//	不用时释放
//------------------------------------------------	
	private void OnDisable()
	{
		// Removes any remaining fades so that the next OnEnable starts with fresh tweens and
		// callbacks.
		Unity3DTools.DestroyMonoBehaviour(m_LieutenantTweener);
		Unity3DTools.DestroyMonoBehaviour(m_LabelTweener);
	}
	
//------------------------------------------------
//	动画释放回调函数
//------------------------------------------------
	private void selfOnFinish(UITweener tween)
	{
		Unity3DTools.DestroyMonoBehaviour(tween);
	}

	/// <summary>
	/// Used only by the label's hide fade; deactivating here completes setEnable(false) and
	/// triggers OnDisable.
	/// </summary>
	private void selfOnFinishEx(UITweener tween)
	{
		Unity3DTools.DestroyMonoBehaviour(tween);
		Unity3DTools.SetGameObjectActive(gameObject,false);
	}
	
	/// <summary>
	/// Applies a loaded atlas to the portrait: it takes the atlas's UIAtlas, selects the
	/// normal-state sprite and resizes the sprite to its pixel size.
	/// </summary>
	private void applyLieutenantAtlas(GameObject atlasReceivedObject)
	{
		UIAtlas atlasUnit = atlasReceivedObject.GetComponent<UIAtlas>();
		m_LieutenantSprite.atlas						= atlasUnit;
		m_LieutenantSprite.spriteName					= TIMAGEBUTTONNORMAL;
		m_LieutenantSprite.MakePixelPerfect();
	}	
}
