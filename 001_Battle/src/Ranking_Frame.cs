/*
 * Hosts one ranking panel at a time, chosen by rankingSelect, and rebuilds it when the selection
 * changes. The setter only flags a rebuild. Update then runs SelfUpdate unless a load is still
 * pending, and Start runs the first rebuild. SelfUpdate destroys the current panel and, for any
 * type but None, asks DownLoadManage.LoadUI for a "Rank" asset named from the selection; setFrame
 * stores the result and clears the loading flag. Awake passes any earlier instance to
 * Unity3DTools.DestroyGameObject before taking over self.
 */
using UnityEngine;
using System;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Rank;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class Ranking_Frame : MonoBehaviour
{
    /// <summary>
    /// Joined with the MAINTYPE name to form the asset name, e.g. WorldBattle_Day loads
    /// "Ranking_WorldBattle_Day".
    /// </summary>
    const string RAHKINGTITLE = "Ranking_";

    [UnityEngine.HideInInspector]
    [UnityEngine.SerializeField] GameObject m_Ranking;

    /// <summary>
    /// Member names become asset-name suffixes, so renaming one changes which asset SelfUpdate
    /// loads.
    /// </summary>
    public enum MAINTYPE : byte
    {
        None = 0, Force,

        Mercenary,
        Guild,

        WorldBattle_Day,
        WorldBattle_Month,
        WorldBattle_Country,
    }

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    MAINTYPE m_RankingSelect = MAINTYPE.None;

    /// <summary>
    /// Set only in Start; before that SelfUpdate just records a pending rebuild.
    /// </summary>
    bool m_bStart = false;
    bool m_bSetNeedUpdate = false;
    /// <summary>
    /// True from the LoadUI request until setFrame runs; while set, Update defers rebuilds, so a
    /// selection changed mid-load is applied after the panel arrives.
    /// </summary>
    public bool m_bLoading = false;

    [UnityEngine.HideInInspector]
    static Ranking_Frame g_Self = null;
    public static Ranking_Frame self { get { return g_Self; } }

    
    private void Awake()
    {
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }


    public GameObject mainControll { get { return m_Ranking; } }

    public MAINTYPE rankingSelect
    {
        get { return m_RankingSelect; }
        set
        {
            // Assigning the current value again triggers no rebuild.
            if (!m_RankingSelect.Equals(value))
            {
                m_RankingSelect = value;
                m_bSetNeedUpdate = true;
            }
        }
    }

    void Start()
    {
        m_bStart = true;
        SelfUpdate();
    }



    private void Update()
    {
        if (m_bLoading)
            return;

        if (m_bSetNeedUpdate)
        {
            SelfUpdate();
        }
    }

    private void OnDestroy()
    {
        // The loaded panel belongs to this frame and goes with it.
        Unity3DTools.DestroyGameObject(m_Ranking);
        m_Ranking = null;
    }

    protected void SelfUpdate()
    {
        if (!m_bStart)
        {
            m_bSetNeedUpdate = true;
            return;
        }

        m_bSetNeedUpdate = false;

        // The old panel is removed before any new load, so selecting None leaves the frame empty.
        Unity3DTools.DestroyGameObject(m_Ranking);
        m_Ranking = null;
        if (MAINTYPE.None != m_RankingSelect)
        {
            m_bLoading = true;

            DownLoadManage.LoadUI(this, TargetLayer.MID_LAYER, "Rank", string.Format("{0}{1}", RAHKINGTITLE, Convert.ToString(m_RankingSelect)), setFrame, null);
        }
    }



    void setFrame(GameObject received)
    {
        m_Ranking = received;
        switch (m_RankingSelect)
        {
            case MAINTYPE.Force:
                break;
            case MAINTYPE.Mercenary:
                break;
            case MAINTYPE.Guild:
                break;
            case MAINTYPE.WorldBattle_Day:
                break;
            case MAINTYPE.WorldBattle_Month:
                break;
            case MAINTYPE.WorldBattle_Country:
                break;
        }
        m_bLoading = false;
    }


}
