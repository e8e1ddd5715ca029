/*
 * Tent technology list window built on TechnologyUI<TentWND>, so TechnologyAllUITools can refresh
 * it while its Self is set. Start wires the escape button, calls CleanUpTechnologyList, then loads
 * the Technology item into mDrag with onTechnologyLoadFinish as the callback. The escape press
 * locks after the first use, sets the main frame status to SHOW and closes the window with its
 * sound effect.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.Technology;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using Newtonsoft.Json.Linq;
using UnityEngine;
using STRINGDATA = ObleFen.GameData.SQLString._STRINGDATA_;

[RequireComponent(typeof(FuncBase))]
public partial class TentWND : TechnologyUI<TentWND>
{
    public UIEventListener EseBtn;
    public UILabel titleLabel;

    public UIDraggablePanel mDrag;

    /// <summary>
    /// Set by the first escape press and never cleared, so later presses do nothing while the close
    /// runs.
    /// </summary>
    private bool m_ButtonLock = false;

    void OnEnable()
    {
        STRINGDATA _tilte = STRINGDATA.GetData(14505);
        titleLabel.text = _tilte == null ? string.Empty : _tilte.pString;
    }

    public void setListener()
    {
        if (EseBtn != null)
        {
            EseBtn.onClick = delegate (GameObject click)
            {
                if (m_ButtonLock)
                {
                    return;
                }
                m_ButtonLock = true;
                // The main frame is set to SHOW before the close coroutine starts.
                MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
                StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject));
            };
        }
    }

    void Start()
    {
        setListener();
        // Listeners are wired before the technology items start loading.
        loadTechnology();
    }

    private void loadTechnology()
    {
        CleanUpTechnologyList();
        DownLoadManage.LoadUI(
            mDrag,
            GLoader.TargetLayer.Pop_Layer,
            "Build",
            typeof(Technology).Name,
            onTechnologyLoadFinish);
    }

}
