/*
 * Plays each sprite named in picNmae in turn as a full-screen splash. Each one fades in over 1 s,
 * holds for m_fBetweenWaitFor seconds, then fades out over 1 s before the next begins. After the
 * last, it calls tweenfinishCall and destroys its own GameObject.
 */
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;

public class SplashImage : MonoBehaviour
{
    public GLoader.voidListener		tweenfinishCall				= null;
    private UITweener				m_CurreenTweener			= null;
	public 		UISprite			m_UIbackground				= null;
	
	
	public float m_fBetweenWaitFor 								= 1.0f;
	private int index 											= 0;
		
	public			bool				m_bTweenerFinish			= false;
	
	public string[] picNmae = new string[2];
	
	void Start () 
	{
		animaStart();
	}
	
	public void animaStart()
	{
		//以当前长宽比判断什么图片能占满屏幕
        float width = Screen.width;
        float height	= Screen.height;
        // The scale keeps a 960x640 base and stretches one side to match the screen's aspect. A
        // 1920x1080 screen gives a ratio of 1.78 > 1.5, so 1137.8 x 640; a 1024x768 screen gives
        // 1.33, so 960 x 720.
        float Ratio = width/height;
		
				m_UIbackground.spriteName = picNmae[index];
	
        //放大倍数
        if (Ratio > 1.5f)
        {
            m_UIbackground.transform.localScale = new Vector3(
                640.0f * Ratio, 
                640.0f, 
                1.0f);
        }
        else if (Ratio < 1.5f)
        {
            m_UIbackground.transform.localScale = new Vector3(
                960.0f, 
                960.0f / Ratio, 
                1.0f);
        }
        else
        {
            m_UIbackground.transform.localScale = new Vector3(
                960.0f, 
                640.0f, 
                1.0f);
        }
		
		m_CurreenTweener = TweenAlpha.Begin(m_UIbackground.gameObject, 1, 1.0f);
		Unity3DTools.SetMonoBehaviourActive(m_CurreenTweener, true);
		m_CurreenTweener.onFinished = delegate(UITweener theTWeen)
		{
			m_CurreenTweener = TweenAlpha.Begin(m_UIbackground.gameObject, 1, 0);
			m_CurreenTweener.delay = m_fBetweenWaitFor;
			m_CurreenTweener.onFinished = delegate(UITweener theTweener)
			{	
				m_bTweenerFinish = true;
				finishCall();
			};
		};
	}
	
	public void finishCall()
	{
        // index advances before the check, so a two-entry picNmae plays both images and then
        // finishes.
        index++;
	    if (index<picNmae.Length)
		{
			animaStart();
		}
		else
		{
			tweenfinishCall();
			Unity3DTools.DestroyGameObject(gameObject);
		}
	}
}
