/*
 * Sets the window title from string entry 14506 each time the window is enabled. On Start it wires
 * the close button, then asks the loader to place a Technology UI into the drag panel, with
 * onTechnologyLoadFinish receiving the result.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameData;

[RequireComponent(typeof(FuncBase))]
public class ForgingWND : TechnologyUI<ForgingWND>
{
    public UIEventListener EseBtn;

	public UIDraggablePanel mDrag;
	
    private bool m_ButtonLock = false;
	
	public UILabel titleLabel;

    public ForgingWND() { }

    void OnEnable()
    {
        // If the entry is missing, the title becomes empty instead of throwing.
        var data = SQLString._STRINGDATA_.GetData(14506);
        this.titleLabel.text = data == null ? string.Empty : data.pString;
    }

    public void setListener()
    {
        if (EseBtn != null)
        {
            EseBtn.onClick = (GameObject click) =>
            {
                // The lock is never cleared here, so only the first click closes the window and
                // later clicks return early.
                if (m_ButtonLock) return;
                m_ButtonLock = true;
                MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
                StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, null));

            };
        }
    }

    void Start()
    {
        setListener();
        loadTechnology();
    }

    void loadTechnology()
    {
        CleanUpTechnologyList();
        DownLoadManage.LoadUI(mDrag, GLoader.TargetLayer.UITop, "Build", typeof(Technology).Name, onTechnologyLoadFinish, null);
    }
}
