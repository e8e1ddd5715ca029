/*
 * Displays one mercenary unit as a HUD entry with a force mark, a troop count, a row of rank
 * icons, a portrait and an HP bar. Assigning mercenaryForce only raises a redraw flag. Update then
 * redraws on the next frame, and Start does the first draw; if SelfUpdate is called before Start,
 * it just raises the flag again. A missing unit, a unit with nHP of 0 or a unit without
 * mercenaryData clears and hides the widgets. Otherwise the images load asynchronously through
 * DownLoadManage.LoadUnit, and its callbacks fill in atlases and sprites from whatever unit is
 * assigned when each load finishes.
 */
#region

using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;
using UnityEngine;
using Convert = System.Convert;

#endregion

[AddComponentMenu("ObleFen/MainControll/ForceUnit")]
public class MainControll_ForceUnit : MonoBehaviour
{
    #region

    [HideInInspector]
    [SerializeField]
    private GameObject m_ForceDetailRoot;

    [HideInInspector]
    [SerializeField]
    private UISprite m_MarkType;

    [HideInInspector]
    [SerializeField]
    private UILabel m_ForceCount;

    [HideInInspector]
    [SerializeField]
    private UISprite m_ForceRank;

    [HideInInspector]
    [SerializeField]
    private UISprite m_MercenarySprite;

    [HideInInspector]
    [SerializeField]
    private UISlider m_HPSlider;

    #endregion

    #region Unity

    /// <summary>
    /// Set by Start; until then SelfUpdate only re-raises m_bSetNeedUpdate instead of touching
    /// widgets.
    /// </summary>
    private bool m_bStarted = false;

    #endregion

    #region
    /// <summary>
    /// Pending-redraw flag polled by Update and cleared at the end of every SelfUpdate that gets
    /// past the Start check.
    /// </summary>
    private bool m_bSetNeedUpdate = false;

    [HideInInspector]
    [SerializeField]
    private MercenaryUnit m_MercenaryForce;

    #endregion

    #region Properties
    public GameObject forceDetailRoot
    {
        get
        {
            return m_ForceDetailRoot;
        }
        set
        {
            m_ForceDetailRoot = value;
        }
    }

    public UISprite markType
    {
        get
        {
            return m_MarkType;
        }
        set
        {
            m_MarkType = value;
        }
    }

    public UILabel forceCount
    {
        get
        {
            return m_ForceCount;
        }
        set
        {
            m_ForceCount = value;
        }
    }

    public UISprite forceRank
    {
        get
        {
            return m_ForceRank;
        }
        set
        {
            m_ForceRank = value;
        }
    }

    public UISprite mercenarySprite
    {
        get
        {
            return m_MercenarySprite;
        }
        set
        {
            m_MercenarySprite = value;
        }
    }

    public UISlider hpSlider
    {
        get
        {
            return m_HPSlider;
        }
        set
        {
            m_HPSlider = value;
        }
    }

    public MercenaryUnit mercenaryForce
    {
        get
        {
            return m_MercenaryForce;
        }
        // A second assignment before the pending redraw runs replaces the first, so the last unit
        // assigned in a frame is drawn.
        set
        {
            m_MercenaryForce = value;
            m_bSetNeedUpdate = true;
        }
    }

    public uint MercenaryID
    {
        get
        {
            // Returns 0 when no unit is assigned, so callers see 0 for an empty slot.
            uint uID = 0;
            if (m_MercenaryForce != null)
            {
                uID = m_MercenaryForce.uId;
            }
            return uID;
        }
    }
    #endregion

    #region Unity
    // Use this for initialization  
    void Start()
    {
        m_bStarted = true;
        SelfUpdate();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bSetNeedUpdate)
        {
            SelfUpdate();
        }
    }
    #endregion

    #region
    protected void SelfUpdate()
    {
        if (!m_bStarted)
        {
            m_bSetNeedUpdate = true;
            return;
        }

        // A unit with nHP of 0 is handled like no unit: the entry is blanked rather than drawn
        // with an empty bar.
        if (m_MercenaryForce == null || m_MercenaryForce.nHP == 0 || m_MercenaryForce.mercenaryData == null)
        {
            // Unity's bool conversion is false for a null or destroyed root, and then the mark,
            // count and rank widgets are left alone; the portrait and HP bar below are reset
            // either way.
            if ((bool)m_ForceDetailRoot)
            {
                // Halts any coroutines running on the mark and rank sprites before their atlas is
                // dropped.
                m_MarkType.StopAllCoroutines();
                m_MarkType.atlas = null;
                m_MarkType.spriteName = string.Empty;

                m_ForceCount.text = string.Empty;

                m_ForceRank.StopAllCoroutines();
                m_ForceRank.atlas = null;
                m_ForceRank.spriteName = string.Empty;

                NGUITools.SetActive(m_ForceDetailRoot, false);
            }

            m_MercenarySprite.atlas = null;
            m_MercenarySprite.spriteName = string.Empty;

            NGUITools.SetActive(m_MercenarySprite.gameObject, false);

            m_HPSlider.sliderValue = 0;
            NGUITools.SetActive(m_HPSlider.gameObject, false);
        }
        else
        {
            if ((bool)m_ForceDetailRoot)
            {
                NGUITools.SetActive(m_ForceDetailRoot, true);

                // The mark and the rank both come from the CommonMarks atlas, so this one load
                // fills both in onForceLoadFinish.
                DownLoadManage.LoadUnit(m_MarkType,true,DownLoadManage.ResourceType.Image,"Common","CommonMarks",onForceLoadFinish);

                // Rented units show uRentMercDefenceCount only when a world map unit is current
                // and show uMaxMilitaryCount otherwise; non-rented units show uMilitaryCount in
                // all three branches.
                if (WorldMapManager.self != null)
                {
                    if (WorldMapManager.self.currentMapUnit != null)
                    {
                        m_ForceCount.text = m_MercenaryForce.mercenaryData.bIsRent ?
                            m_MercenaryForce.uRentMercDefenceCount.ToString() :
                            m_MercenaryForce.uMilitaryCount.ToString();
                    }
                    else
                    {
                        m_ForceCount.text = m_MercenaryForce.mercenaryData.bIsRent ?
                            m_MercenaryForce.uMaxMilitaryCount.ToString() :
                            m_MercenaryForce.uMilitaryCount.ToString();
                    }
                }
                else
                {
                    m_ForceCount.text = m_MercenaryForce.mercenaryData.bIsRent ?
                        m_MercenaryForce.uMaxMilitaryCount.ToString() :
                        m_MercenaryForce.uMilitaryCount.ToString();
                }
            }

            NGUITools.SetActive(m_MercenarySprite.gameObject, true);

            // The portrait atlas comes from the unit's own MercenariesImageFloader folder; the
            // widget is already active and gets its atlas when onMercenaryIconLoadFinish runs.
            DownLoadManage.LoadUnit(m_MercenarySprite,true,DownLoadManage.ResourceType.PNG,"Mercenaries",m_MercenaryForce.mercenaryData.MercenariesImageFloader,"image", onMercenaryIconLoadFinish);

            //血条更新
            NGUITools.SetActive(m_HPSlider.gameObject, true);
            // The proportion goes straight into sliderValue, whose range is 0 to 1.
            m_HPSlider.sliderValue = m_MercenaryForce.fHPProportion;
        }

        // A unit assigned while an image is still loading sets the flag again after this, so it
        // gets its own redraw on the next frame.
        m_bSetNeedUpdate = false;
    }
    #endregion

    void onMercenaryIconLoadFinish(GameObject receivedActive)
    {
        // Takes the UIAtlas from the loaded object and a fixed sprite name inside it, then sizes
        // the widget to that sprite's pixels.
        m_MercenarySprite.atlas = receivedActive.GetComponent<UIAtlas>() as UIAtlas;
        m_MercenarySprite.spriteName = "s";
        m_MercenarySprite.MakePixelPerfect();
    }

    void onForceLoadFinish(GameObject receivedActive)
    {
        UIAtlas finderAtlas = receivedActive.GetComponent<UIAtlas>() as UIAtlas;

        m_MarkType.atlas = finderAtlas;
        // The mark is picked by the unit's force value as text; for example, force 2 selects the
        // sprite named "2".
        m_MarkType.spriteName = Convert.ToString(m_MercenaryForce.mercenaryData.force);
        m_MarkType.MakePixelPerfect();

        m_ForceRank.atlas = finderAtlas;
        m_ForceRank.spriteName = "Rank";
        // Because the rank sprite is tiled and scaled below to one icon width times nForceRank, it
        // repeats once per rank. An icon 16 wide with nForceRank 3 gives an x scale of 48, and
        // rank 0 gives width 0. The scale set after MakePixelPerfect overrides its width and keeps
        // z.
        m_ForceRank.type = UISprite.Type.Tiled;
        m_ForceRank.MakePixelPerfect();
        UIAtlas.Sprite RankSprite = m_ForceRank.atlas.GetSprite("Rank");
        m_ForceRank.transform.localScale = new Vector3(
            RankSprite.outer.width * m_MercenaryForce.nForceRank,
            RankSprite.outer.height,
            m_ForceRank.transform.localScale.z);
    }
}
