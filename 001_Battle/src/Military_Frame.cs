/*
 * Tracks which military tab is selected and swaps in its content. Setting currentSelect to a new
 * value flags a reload, and Update handles it once no load is running. SelfUpdate waits for Start,
 * destroys the previous content and loads the prefab named Military_ plus the tab name, for
 * example Military_Def.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData;
using ObleFen.GameManager.Town;
using System;

public class Military_Frame : MonoBehaviour
{
    public enum MAINTYPE : byte
    {
        None = 0,
        Atk,
        Def,
        Unit
    }

    private const string RAHKINGTITLE = "Military_";

    [SerializeField]
    [HideInInspector]
    private GameObject m_Military = default(GameObject);

    public GameObject mainControll
    {
        get
        {
            return m_Military;
        }
    }

    [SerializeField]
        [HideInInspector]
    private MAINTYPE m_CurrentSelect = MAINTYPE.None;

    // Use this for initialization
    void Start()
    {
        m_bStart = true;
    }

    public MAINTYPE currentSelect 
    { 
        get 
        { 
            return m_CurrentSelect; 
        } 
        set
        {
            // Reassigning the same tab does nothing, so repeated clicks do not reload.
            if(!m_CurrentSelect.Equals(value))
            {
                m_CurrentSelect = value;
                m_bSetNeedUpdate = true;
            }
        }
    }

    private bool m_bStart = default(bool);
    private bool m_bSetNeedUpdate = default(bool);
    /// <summary>
    /// True from the start of a load until its callback stores the new content; Update skips work
    /// meanwhile, so a tab change made during a load is applied afterwards.
    /// </summary>
    public bool m_bLoading = default(bool);

    void Update()
    {
        if( m_bLoading )
            return;

        if(m_bSetNeedUpdate)
        {
            m_bSetNeedUpdate = false;
            SelfUpdate();
        }
    }

    void OnDestroy()
    {
        if (m_Military != null)
        {
            Destroy(m_Military.gameObject);
        }
        m_Military = null;
    }

    protected void SelfUpdate()
    {
        // Before Start has run, the flag is put back so the reload happens on a later frame.
        if( !m_bStart )
        {
            m_bSetNeedUpdate = true;
            return;
        }

        m_Military.DestroyGameObject();

        m_bLoading = true;
        DownLoadManage.LoadUI(this
                , TargetLayer.MAIN
                , "Build"
                , string.Format(RAHKINGTITLE + "{0}", Convert.ToString(m_CurrentSelect))
                , delegate(GameObject received)
        {
            m_Military = received;
            m_bLoading = false;
        });
    }
}
