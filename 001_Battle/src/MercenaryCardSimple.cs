/*
 * Fills a recruit card's labels and sprites from a mercenary data record, loads the mercenary's
 * portrait atlas, and forwards clicks to one of two callbacks. Assigning currentMercData picks the
 * card's server type from whichever unit is already set, so currentPostUnit or currentMercUnit
 * must be assigned before the data. Awake disables every child collider, and only a successful
 * atlas load turns them back on, so the card cannot be clicked while its image is loading.
 * CardUpdataRecruitAnime also moves the card under a given parent once loading ends and raises
 * LoadFinish on success or failure, while CardUpdate only fills the card.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Post;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using UnityEngine;

/// <summary>
///     招募戦士卡片.
/// </summary>
[AddComponentMenu("")]
public class MercenaryCardSimple : MonoBehaviour
{
    /// <summary>
    /// Called by onCardClick with this card's GameObject and the post unit when the server type is
    /// Post; if it is null the click does nothing.
    /// </summary>
    public RecruitedBox.onFireActivePost  m_OpenPost;
    public RecruitedBox.onFireActiveMercenary   m_OpenMercenary;
    public UISprite Mercenary;
    public UISprite ForceMark;
    public UILabel  ForceMarkLabel;
    public UILabel  Name;
    public UISprite Rarity;
    public UILabel  Loading;
    public UISprite m_CardBG;
    public UISprite m_Border;
    /// <summary>
    /// Read only by onCardClick and recomputed only in the currentMercData setter, so changing a
    /// unit after setting the data leaves it unchanged.
    /// </summary>
    private RecruitedMercenary.SERVERTYPE m_ServerType = RecruitedMercenary.SERVERTYPE.None;

    [HideInInspector] private MercenaryUnit m_CurrentMercUnit;
    [HideInInspector] private PostUnit m_CurrentPostUnit;
    [HideInInspector] private SQLMercenary._MERCENARYDATA_ m_CurrentMercData;

    public MercenaryUnit         currentMercUnit { get { return m_CurrentMercUnit; } set { m_CurrentMercUnit = value; } }
    public PostUnit              currentPostUnit { get { return m_CurrentPostUnit; } set { m_CurrentPostUnit = value; } }
    public SQLMercenary._MERCENARYDATA_ currentMercData
    {
        get { return m_CurrentMercData; }
        set
        {
            m_CurrentMercData = value;
            
            // Post wins when both units are set: with a post unit and a mercenary unit both
            // assigned, the type becomes Post and clicks go to m_OpenPost.
            if (m_CurrentPostUnit == null &&
                m_CurrentMercUnit == null)
            {
                m_ServerType = RecruitedMercenary.SERVERTYPE.None;
            }
            else if (m_CurrentPostUnit != null)
            {
                m_ServerType = RecruitedMercenary.SERVERTYPE.Post;
            }
            else if (m_CurrentMercUnit != null)
            {
                m_ServerType = RecruitedMercenary.SERVERTYPE.Mercenary;
            }
        }
    }

    //募兵影片播放
    private Transform m_RecruitAnimeParentTransform;
    /// <summary>
    /// Set by both the success and failure callbacks of CardUpdataRecruitAnime; nothing in this
    /// class sets it back to false.
    /// </summary>
    private bool m_bLoadFinish = false;
    /// <summary>
    /// Stored by CardUpdataRecruitAnime and applied as localPosition only after the atlas arrives.
    /// </summary>
    Vector3 m_RecruitAnimeCardPosition = Vector3.zero;

    public bool LoadFinish
    {
        get { return m_bLoadFinish; }
    }

    void Awake()
    {
        // The true argument includes inactive children, so colliders that are switched on later
        // are also disabled until the image has loaded.
        foreach( var obj in gameObject.GetComponentsInChildren<BoxCollider>( true ) )
        {
            obj.SetMonoBehaviourActive( false );
        }
    }

    /// <summary>
    /// 卡片更新.
    /// </summary>
    public void CardUpdataRecruitAnime(Transform parentTransform, Vector3 pos)
    {
        // With no data only the text and the force and rarity sprites are cleared; background,
        // border and portrait keep their old sprites, and no load starts, so LoadFinish is not
        // raised.
        if (m_CurrentMercData == null)
        {
            Name.text = string.Empty;
            ForceMarkLabel.text = string.Empty;
            ForceMark.spriteName = string.Empty;
            Rarity.spriteName = string.Empty;
        }
        else
        {
            Name.text = m_CurrentMercData.pName;
            ForceMarkLabel.text = m_CurrentMercData.uBaseLeader.ToString();
            ForceMark.spriteName = m_CurrentMercData.force.ToString();
            ForceMark.MakePixelPerfect();
            Rarity.spriteName = m_CurrentMercData.rarity.ToString();
            Rarity.MakePixelPerfect();
            // The same rarity value names three sprites: the rarity mark, the card background and
            // the border.
            m_CardBG.spriteName = m_CurrentMercData.rarity.ToString();
            m_CardBG.MakePixelPerfect();
            m_Border.spriteName = m_CurrentMercData.rarity.ToString();
            m_Border.MakePixelPerfect();
            
            // Kept for the finish callbacks, which reparent and place the card once the image is
            // ready.
            m_RecruitAnimeParentTransform = parentTransform;
            m_RecruitAnimeCardPosition = pos;
            
            //讀取中
            Loading.gameObject.SetActive(true);
            // Without a BaseFlow or with the preloader off, the atlas is downloaded; otherwise a
            // preloaded atlas is looked up under the key "Mercenaries,<folder>,image", and a
            // download is used only if the key is missing or its atlas is null.
            if (BaseFlow.self == null || !AtlasPreLoader.bUse)
            {
                DownLoadManage.LoadUnit( Mercenary, DownLoadManage.ResourceType.ResourcesType_Atlas, "Mercenaries", m_CurrentMercData.MercenariesImageFloader, "image", OnCardSimpleRecruitAnimeLoadFinish, OnCardSimpleRecruitAnimeLoadFailed );
            }
            else
            {
                AtlasData data = null;
                if (AtlasPreLoader.AtlasDataList.TryGetValue(
                    string.Format("{0},{1},{2}", "Mercenaries", currentMercData.MercenariesImageFloader, "image"), out data))
                {
                    if (data.Atlas != null)
                    {
                        // Runs synchronously, so the card is already placed and LoadFinish is
                        // already true when this method returns.
                        OnCardSimpleRecruitAnimeLoadFinish(data.Atlas);
                    }
                    else
                    {
                        DownLoadManage.LoadUnit(Mercenary, DownLoadManage.ResourceType.ResourcesType_Atlas,
                            "Mercenaries", m_CurrentMercData.MercenariesImageFloader, "image",
                            OnCardSimpleRecruitAnimeLoadFinish, OnCardSimpleRecruitAnimeLoadFailed);
                    }
                }
                else
                {
                    DownLoadManage.LoadUnit( Mercenary, DownLoadManage.ResourceType.ResourcesType_Atlas, "Mercenaries", m_CurrentMercData.MercenariesImageFloader, "image", OnCardSimpleRecruitAnimeLoadFinish, OnCardSimpleRecruitAnimeLoadFailed );
                }
            }
        }

    }


    /// <summary>
    /// 卡片卡图片加载完.
    /// </summary>
    private void OnCardSimpleRecruitAnimeLoadFinish(UIAtlas atlas)
    {
        Mercenary.atlas = atlas;
        Mercenary.spriteName = "c";
        Mercenary.MakePixelPerfect();
        foreach (BoxCollider component in gameObject.GetComponentsInChildren<BoxCollider>(true))
        {
            component.SetMonoBehaviourActive(true);
        }
        Loading.gameObject.SetActive(false);
        // The x scale is set to 0, so the card has no width until something scales it up; y is
        // fixed at 1.2, and z is copied from the world (lossy) scale.
        gameObject.transform.localScale = new Vector3(0, 1.2f, gameObject.transform.lossyScale.z);
        gameObject.transform.parent = m_RecruitAnimeParentTransform;
        // Applied after the reparent so the position is relative to the new parent.
        gameObject.transform.localPosition = m_RecruitAnimeCardPosition;
        
        m_bLoadFinish = true;
    }

    /// <summary>
    /// Same steps as the UIAtlas overload, but for download callbacks that pass the loaded
    /// GameObject and read its UIAtlas component.
    /// </summary>
    public void OnCardSimpleRecruitAnimeLoadFinish(GameObject receivedActive)
    {
        Mercenary.atlas = receivedActive.GetComponent<UIAtlas>();
        Mercenary.spriteName = "c";
        Mercenary.MakePixelPerfect();
        foreach (BoxCollider component in gameObject.GetComponentsInChildren<BoxCollider>(true))
        {
            component.SetMonoBehaviourActive(true);
        }
        Loading.gameObject.SetActive(false);
        gameObject.transform.localScale = new Vector3(0, 1.2f, gameObject.transform.lossyScale.z);
        gameObject.transform.parent = m_RecruitAnimeParentTransform;
        gameObject.transform.localPosition = m_RecruitAnimeCardPosition;

        m_bLoadFinish = true;

    }

    /// <summary>
    /// 卡片卡图片加载失敗.
    /// </summary>
    private void OnCardSimpleRecruitAnimeLoadFailed()
    {
        // Failure still raises LoadFinish so waiting code can move on; the loading indicator stays
        // visible, colliders stay off and the card is not reparented.
        m_bLoadFinish = true;
    }

    /// <summary>
    /// 卡片更新.
    /// </summary>
    public void CardUpdate()
    {
        if ( m_CurrentMercData == null )
        {
            Name.text           = string.Empty;
            ForceMarkLabel.text = string.Empty;
            ForceMark.spriteName = string.Empty;
            Rarity.spriteName   = string.Empty;
        }
        else
        {
            Name.text = m_CurrentMercData.pName;
            ForceMarkLabel.text = m_CurrentMercData.uBaseLeader.ToString();
            ForceMark.spriteName = m_CurrentMercData.force.ToString();
            ForceMark.MakePixelPerfect();
            Rarity.spriteName = m_CurrentMercData.rarity.ToString();
            Rarity.MakePixelPerfect();
            m_CardBG.spriteName = m_CurrentMercData.rarity.ToString();
            m_CardBG.MakePixelPerfect();
            m_Border.spriteName = m_CurrentMercData.rarity.ToString();
            m_Border.MakePixelPerfect();
            
            //讀取中
            Loading.gameObject.SetActive( true );
            // No failure callback is passed and nothing is reparented here; LoadFinish is never
            // touched on this path.
            DownLoadManage.LoadUnit( Mercenary, DownLoadManage.ResourceType.ResourcesType_Atlas, "Mercenaries", m_CurrentMercData.MercenariesImageFloader, "image", onCardAtlasLoadFinish );
        }

    }

    /// <summary>
    /// 卡片卡圖片讀完.
    /// </summary>
    private void onCardAtlasLoadFinish( GameObject receivedActive )
    {
        Mercenary.atlas = receivedActive.GetComponent<UIAtlas>();
        Mercenary.spriteName = "c";
        Mercenary.MakePixelPerfect();
        // Clicks become possible only from this point, because Awake disabled these colliders.
        foreach( var obj in gameObject.GetComponentsInChildren<BoxCollider>( true ) )
        {
            obj.SetMonoBehaviourActive( true );
        }
        Loading.gameObject.SetActive( false );
    }

    /// <summary>
    /// 卡片點擊.
    /// </summary>
    public void onCardClick( GameObject receivedActive )
    {
        // None means the data setter ran with no unit assigned, or never ran.
        if ( m_ServerType == RecruitedMercenary.SERVERTYPE.None )
        {
            return;
        }

        // If the callback that matches the type is null, the click is ignored and the other
        // callback is not tried.
        if ( m_ServerType == RecruitedMercenary.SERVERTYPE.Post &&
            m_OpenPost != null )
        {
            m_OpenPost( gameObject, m_CurrentPostUnit );
        }
        else if ( m_ServerType == RecruitedMercenary.SERVERTYPE.Mercenary &&
                 m_OpenMercenary != null )
        {
            m_OpenMercenary( gameObject, m_CurrentMercUnit );
        }
    }
}
