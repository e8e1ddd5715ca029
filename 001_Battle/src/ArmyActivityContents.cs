/*
 * Displays one campaign event entry and keeps it in step with server time. Assigning campaignData
 * fills the time label and starts an asynchronous load of the event image, which fades in when it
 * arrives. After that, LateUpdate runs every frame: it shows the plain name and attaches the click
 * handler while the event is open, and otherwise adds a not-available suffix and detaches the
 * handler. A click hides the army window's main object and loads the ArmyMap UI, then hands it
 * this event once loading finishes. m_bStopLateUpdate pauses the per-frame refresh while there is
 * no data and while the map is loading.
 */
using UnityEngine;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.UserBattle;
using static ObleFen.GameManager.GLoader;

[AddComponentMenu("")]
public class ArmyActivityContents : MonoBehaviour
{
	public UISprite m_EventGraphic;
    public UISprite m_EventBackground;
    public UILabel activityName;
	public UILabel activityTime;

	[HideInInspector]
    private CampaignEventUnit m_CampaignData;
    private UIEventListener m_ActivityBtn;
    private bool m_bStopLateUpdate;
//Property
    public const string EVENTPICFOLDER = "eventActivity";

    public CampaignEventUnit campaignData
    {
        get
        {
            return m_CampaignData;
        }
        set
        {
            m_CampaignData = value;
            // Every assignment reloads the entry, even when the same value is assigned again.
            reoloadMapUnit();
        }
    }
//cpde
    /// <summary>
    /// ボタンを押せないように
    /// </summary>
    private void onButtonClick()
    {
        // Only clears the handler; the listener component stays on the object, so setListener can
        // reuse it later.
        if(null != m_ActivityBtn)
        {
            m_ActivityBtn.onClick = null;
        }
    }
//Delegate
    private void setListener()
    {
        if(null == m_ActivityBtn)
        {
            // The listener is added the first time it is needed and reused after that, so calling
            // this every frame never stacks components.
            m_ActivityBtn = base.gameObject.AddComponent<UIEventListener>();
        }
        m_ActivityBtn.onClick = activityCampaign;
    }
    private void reoloadMapUnit()
    {
        if (m_CampaignData != null)
        {
            // The time text is worked out once, at assignment, from the server UTC clock;
            // LateUpdate refreshes only the name label.
            activityTime.text = m_CampaignData.dateFormatString(ClientParams.NOWSERVERUTCTIME);
            DownLoadManage.LoadUnit(m_EventGraphic , true, DownLoadManage.ResourceType.ABD, "Events", EVENTPICFOLDER, m_CampaignData.imagePicPath, onCardAtlasLoadFinish , onCardAtlasLoadFailure);
            // Turns the per-frame refresh back on, so the name and the click state are set on the
            // next LateUpdate.
            m_bStopLateUpdate = false;
        }
        else
        {
            activityName.text   = string.Empty;
            activityTime.text   = string.Empty;
            m_EventGraphic.atlas = null;
            m_EventGraphic.spriteName   = string.Empty;
            
            // With the atlas and sprite cleared, the graphic is resized to empty, and clicks are
            // detached so a blank entry cannot open a map.
            m_EventGraphic.MakePixelPerfect();
            onButtonClick();
            m_bStopLateUpdate = true;
        }
    }
	private void onCardAtlasLoadFinish(GameObject receivedActives)
	{
		m_EventGraphic.atlas = receivedActives.GetComponent<UIAtlas>();
        m_EventGraphic.spriteName = m_CampaignData.imagePicPath;
		m_EventGraphic.MakePixelPerfect();
        m_EventGraphic.type = UISprite.Type.Sliced;
        // MakePixelPerfect runs first, then the sprite is switched to sliced and forced to a fixed
        // 290 x 160, so its borders stay intact at that size.
        m_EventGraphic.transform.localScale = new Vector3(290, 160,1);

        TweenColor.Begin(m_EventGraphic.gameObject, 0.5f, Color.white);
        TweenAlpha.Begin(m_EventGraphic.gameObject, 0.5f, 1.0f);
        TweenColor.Begin(m_EventBackground.gameObject, 0.5f, Color.white);
        TweenAlpha.Begin(m_EventBackground.gameObject, 0.5f, 1.0f);
	}
    private void onCardAtlasLoadFailure()
    {
        // If the load fails, only the background fades in and the event graphic stays as it was.
        TweenColor.Begin(m_EventBackground.gameObject, 0.5f, Color.white);
        TweenAlpha.Begin(m_EventBackground.gameObject, 0.5f, 1.0f);
    }
//Button
    /// <summary>
    /// キャンペーンマップを開く
    /// </summary>
	private void activityCampaign(GameObject recruit)
	{
        ArmyWND armyWND = ArmyWND.self;
        if(null == armyWND)
        {
            return;
        }
        
        // Stops LateUpdate first; otherwise, with the event still open, its next run would call
        // setListener again and allow a second click while the map loads.
        m_bStopLateUpdate = true;

        onButtonClick();
        // No failure callback is passed, so if the load fails, onLoadArmyMapFinish never runs and
        // the refresh stays paused.
        DownLoadManage.LoadUI(ArmyWND.self, TargetLayer.Bottom, "Army", typeof(ArmyMap).Name, onLoadArmyMapFinish, null);
        
        armyWND.mainGameObjectActive(false);
    }
    // ロード終了
    private void onLoadArmyMapFinish(GameObject receivedActive)
    {
        ArmyMap armyMap = receivedActive.GetComponent<ArmyMap>();
        // Resumes the per-frame refresh, so this entry's name and click state are set again once
        // the map is up.
        armyMap.armyEventMap = m_CampaignData;
        // 一度消したからキャンペーンが正しい場合は　もとに戻す
        m_bStopLateUpdate = false;
    }
//Update
    private void LateUpdate()
    {
        // 情報がないときはだめ
        if (null == m_CampaignData || true == m_bStopLateUpdate)
        {
            return;
        }

        System.DateTime systemTime = ClientParams.NOWSERVERUTCTIME;
        // Evaluated against the server clock on every frame, so an event opens or closes on screen
        // without being reassigned.
        if (true == CampaignEventUnit.isOpened(systemTime, m_CampaignData))
        {
            // 有効時
            activityName.text = m_CampaignData.pName;
            setListener();
        }
        else
        {
            // 有効時意外は　ボタンを外す
            activityName.text = string.Format("{0}{1}", m_CampaignData.pName , CampaignEventUnit.notAbleString(systemTime,m_CampaignData) );
            // Clicks are detached for as long as the event is not open.
            onButtonClick();
        }
    }
}
