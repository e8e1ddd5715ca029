/*
 * Hosts one mercenary-details sub-panel at a time and swaps it according to an enum value.
 * setControllStatus on the static instance changes currentSelect, which only raises a flag; Update
 * later destroys the current panel and loads the prefab named after the selection. The loaded
 * panel is given the mercenary from MercenaryDetails.self, so that instance must be set before a
 * load completes. While a load is in flight, requested switches wait until the load callback
 * clears m_bLoading.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

using GObject = UnityEngine.Object;

[AddComponentMenu("")]
public class MercenaryDetails_Frame : MonoBehaviour
{
    private const string RAHKINGTITLE = "MercenaryDetails_";

    public enum MAINTYPE : byte
    {
        None = 0,
        Activits = 1,
        Quest = 2,
        Combination = 3,
    }

    [HideInInspector]
    private static MercenaryDetails_Frame g_Self = null;

    [HideInInspector][SerializeField]
    private GameObject m_MercenaryDetails;
    [HideInInspector][SerializeField]
    private MAINTYPE m_CurrentSelect = MAINTYPE.None;

    private bool m_bStart = false;
    private bool m_bSetNeedUpdate = false;

    public bool m_bLoading = false;

    public GameObject mainControll
    {
        get
        {
            return m_MercenaryDetails;
        }
    }

    public static void setControllStatus(MAINTYPE theMainType)
    {
        // Ignores calls made before any instance has woken, and values outside the enum such as a
        // cast byte 7.
        if (g_Self == null || !System.Enum.IsDefined(typeof(MAINTYPE), theMainType))
        {
            return;
        }

        g_Self.currentSelect = theMainType;
    }

    public MAINTYPE currentSelect
    {
        get
        {
            return m_CurrentSelect;
        }
        set
        {
            // Reselecting the type already shown does nothing only while a panel exists. With no
            // panel, the same value still triggers a reload.
            if (m_CurrentSelect.Equals(value) && m_MercenaryDetails != null)
            {
                return;
            }

            m_CurrentSelect = value;
            m_bSetNeedUpdate = true;
        }
    }

    public static MercenaryDetails_Frame self
    {
        get
        {
            return g_Self;
        }
    }

    void Awake()
    {
        // A newer instance replaces the previous one; the old instance is passed to
        // DestroyGameObject, so only the latest frame answers setControllStatus.
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }

	// Use this for initialization
	void Start()
    {
        m_bStart = true;
	}
	
	// Update is called once per frame
	void Update()
    {
        // The need-update flag stays set during a load, so a switch requested mid-load runs once
        // the callback clears m_bLoading.
        if (m_bLoading)
        {
            return;
        }

        if (m_bSetNeedUpdate)
        {
            m_bSetNeedUpdate = false;
            SelfUpdate();
        }
	}

    void OnDestroy()
    {
        Unity3DTools.DestroyGameObject(m_MercenaryDetails);
        m_MercenaryDetails = null;
    }

    protected void SelfUpdate()
    {
        if (!m_bStart)
        {
            m_bSetNeedUpdate = true;
            return;
        }

        Unity3DTools.DestroyGameObject(m_MercenaryDetails);

        // Selecting None clears the area without loading anything.
        if (MAINTYPE.None == m_CurrentSelect)
            return;

        m_MercenaryDetails = null;
        m_bLoading = true;
        // The type is captured before the asynchronous load, so the callback sets up the component
        // for the prefab that was requested even if currentSelect changes before it arrives. The
        // prefab name is the prefix plus the enum name; for example, Quest loads
        // MercenaryDetails_Quest.
        MAINTYPE loadingType = m_CurrentSelect;
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.E_START_DOWNLOAD, "MercenaryPrefab", string.Format("MercenaryDetails_{0}", System.Convert.ToString(m_CurrentSelect)),
            delegate(GameObject received)
            {
                m_MercenaryDetails = received;
                m_MercenaryDetails.transform.localPosition = new Vector3(0, 0, -20);

                switch (loadingType)
                {
                    case MAINTYPE.Activits:
                        MercenaryDetails_Activits sc1 = m_MercenaryDetails.GetComponent<MercenaryDetails_Activits>();
                        sc1.operateMercenary = MercenaryDetails.self.mercenaryUnit;
                        break;

                    case MAINTYPE.Quest:
                        MercenaryDetails_Quest sc2 = m_MercenaryDetails.GetComponent<MercenaryDetails_Quest>();
                        sc2.operateMercenary = MercenaryDetails.self.mercenaryUnit;
                        break;

                    case MAINTYPE.Combination:
                        Combination sc3 = m_MercenaryDetails.GetComponent<Combination>();
                        sc3.operateToMercenary = MercenaryDetails.self.mercenaryUnit;
                        sc3.setListener();
                        break;

                    default:
                        return;
                }
                m_bLoading = false;
            });
    }
}
