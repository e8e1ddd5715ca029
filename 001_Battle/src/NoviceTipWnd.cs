/*
 * Shows a four-page tip carousel that pages with left and right buttons, a tap on the picture
 * area, or a horizontal drag. tryStart stores a notification target and method. The Initialize
 * coroutine then loads the atlas if needed, assigns the sprites for the chosen tip type, selects
 * page 0 and binds the listeners. The flags m_OnInitialize, m_OnBtnClick and m_OnDrag gate input
 * so that setup, a tap and a drag do not overlap. The paging listeners stay unbound from drag
 * release until the drag settles. Destroying the window sends the stored method to the target.
 */
using UnityEngine;
using System.Collections;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

public class NoviceTipWnd : MonoBehaviour
{
    public const string TARGETFLODER = "NoviceTip";

    const string TARGETUNIT = "Tip";

    public enum TipType { lieutenant, worldmap, };

    TipType m_CurrentTipType;

    public GameObject m_WarningTip;

    public GameObject m_Grid;

    public UIEventListener m_ExitButton;

    public UIEventListener m_LeftBtn;

    public UIEventListener m_RightBtn;

    public UISprite[] m_Pictures;

    public GameObject[] m_ListBtns;

    public UISprite[] m_ListBtnBGs;

    public UILabel m_ExitLabel;

    /// <summary>
    /// For receiveing drag event. Cause the list button would disappear when device is sliding.
    /// So we need to setup hide collider, and receive event by this collider.
    /// </summary>
    public GameObject m_DragPicBtn;

    private int m_CurrentIndex;

    /// <summary>
    /// Page count. m_Pictures and m_ListBtnBGs need at least this many entries, and m_ListBtns
    /// needs at least five because Initialize first hides indices 0 to 4.
    /// </summary>
    private int m_MaxLength = 4;

    [HideInInspector]
    public GameObject m_Target;

    [HideInInspector]
    public string m_TargetMethod = string.Empty;

    /// <summary>
    /// True from the first drag event until release. While it is set, taps and new drags are
    /// ignored and the OnDrag loop keeps moving the grid.
    /// </summary>
    private bool m_OnDrag;

    private bool m_OnInitialize;

    private bool m_OnBtnClick;

    private Vector3 m_StartDragPosition;

    private Vector3 m_EndDragPosition;

    private Vector3 m_CurrentDragPoision;

    private Vector3 m_StartCenterPosition;

    /// <summary>
    /// Grid position of page 0. MoveOnListBtn always offsets from it, while m_StartCenterPosition
    /// tracks where the last drag settled.
    /// </summary>
    private Vector3 m_StartOriginPosition;

    private UIAtlas m_NovieTipAtlas;

    void OnDestroy()
    {
        if (m_Target != null && string.IsNullOrEmpty(m_TargetMethod) == false)
        {
			// DontRequireReceiver means the target need not implement the method; this fires on
			// every destruction, including through Exit.
			m_Target.SendMessage(m_TargetMethod, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void tryStart(GameObject messageTarget, string targetMethod, TipType tipType)
    {
        m_Target = messageTarget;

        m_TargetMethod = targetMethod;

        // Set before the coroutine starts, so taps and drags are ignored until Initialize
        // finishes.
        m_OnInitialize = true;

        m_CurrentTipType = tipType;

        StartCoroutine(Initialize());
    }


    IEnumerator Initialize()
    {
        //initialize value
        for (int i = 0; i < 5; ++i)
        {
            Unity3DTools.SetGameObjectActive(m_ListBtns[i], false);

            // Hides one list button per frame.
            yield return null;
        }

        //initialize content
        if (m_NovieTipAtlas == null)
        {
            DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.Atlas, "Announcement", "Announce", TARGETFLODER, x =>
            {
                m_NovieTipAtlas = x.GetComponent<UIAtlas>();
            });

            while (m_NovieTipAtlas == null) yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < m_MaxLength; ++i)
        {
            m_Pictures[i].atlas = m_NovieTipAtlas;

            // Sprite names are one-based: lieutenant page 0 uses "hint01" and worldmap page 3 uses
            // "worldnovice04".
            m_Pictures[i].spriteName = m_CurrentTipType == TipType.lieutenant ? "hint0" + (i + 1) : "worldnovice0" + (i + 1);

            m_Pictures[i].MakePixelPerfect();

            Unity3DTools.SetGameObjectActive(m_ListBtns[i], true);
        }

        m_ExitLabel.text = SQLString._STRINGDATA_.GetString(18001);

        Unity3DTools.SetGameObjectActive(m_WarningTip, false);

        m_CurrentIndex = 0;

        m_StartCenterPosition = m_Grid.transform.localPosition;

        m_StartOriginPosition = m_StartCenterPosition;

        ListBtnClick(0);

        SetListener();

        m_OnInitialize = false;
    }

    /// <summary>
    /// Highlights list button i in green and the rest in white, hides Left on the first page and
    /// Right on the last, and restores full alpha on the current picture after CloseAutoDetect
    /// dimmed all pictures to 0.5. It does not move the grid; callers do that.
    /// </summary>
    void ListBtnClick(int i)
    {
        foreach (UISprite pic in m_ListBtnBGs)
        {
            pic.color = Color.white;
        }

        m_ListBtnBGs[i].color = Color.green;

        Unity3DTools.SetGameObjectActive(m_LeftBtn, i == 0 ? false : true);

        Unity3DTools.SetGameObjectActive(m_RightBtn, i == m_MaxLength - 1 ? false : true);

        m_CurrentIndex = i;

        if (m_Pictures.Length > 0 && m_CurrentIndex < m_Pictures.Length && m_Pictures != null)
        {
            m_Pictures[m_CurrentIndex].color = new Color(m_Pictures[m_CurrentIndex].color.r, m_Pictures[m_CurrentIndex].color.g, m_Pictures[m_CurrentIndex].color.b, 1f);
        }
    }

    void SetListener()
    {
        m_ExitButton.onClick = Exit;

        m_LeftBtn.onClick = LeftBtnClick;

        m_RightBtn.onClick = RightBtnClick;

        UIEventListener.Get(m_DragPicBtn).onDrag = OnNoviceTipDrag;
        UIEventListener.Get(m_DragPicBtn).onPress = OnNoviceTipPress;
        UIEventListener.Get(m_DragPicBtn).onClick = OnNoviceTipClick;
    }

    void CleanUpAllBtnEvent()
    {
        m_OnDrag = false;

        m_LeftBtn.onClick = null;
        m_RightBtn.onClick = null;

        UIEventListener.Get(m_DragPicBtn).onClick = null;
        UIEventListener.Get(m_DragPicBtn).onDrag = null;
        UIEventListener.Get(m_DragPicBtn).onPress = null;
    }

    void OnNoviceTipClick(GameObject receivedActive)
    {
        if (m_OnDrag || m_OnBtnClick || m_OnInitialize)
        {
            return;
        }

        m_OnBtnClick = true;

        // A tap advances one page and wraps: index 3 goes to 0, and any other index goes to index
        // + 1.
        int moveIndex = m_CurrentIndex == m_MaxLength - 1 ? 0 : m_CurrentIndex + 1;

        CloseAutoDetect();

        ListBtnClick(moveIndex);

        MoveOnListBtn(moveIndex);

        m_OnBtnClick = false;
    }

    void OnNoviceTipPress(GameObject receivedActive, bool state)
    {
        if (!state)
        {
            DragRelease();
        }
    }

    void OnNoviceTipDrag(GameObject receivedActive, Vector2 v)
    {
        DragPress();

    }

    void Exit(GameObject receivedActive)
    {
        UIEventListener.Get(receivedActive).onClick = null;

        StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, () =>
        {
            m_WarningTip.gameObject.SetActive(true);

            Confirm();
        }));
    }

    void Cancel()
    {
        m_WarningTip.gameObject.SetActive(false);
    }

    void Confirm()
    {
        Unity3DTools.DestroyGameObject(gameObject);
    }

    void LeftBtnClick(GameObject receivedActive)
    {
        if ((m_CurrentIndex - 1) >= 0)
        {
            CloseAutoDetect();

            ListBtnClick(m_CurrentIndex - 1);

            // ListBtnClick has already updated m_CurrentIndex, so the grid moves to the new page.
            MoveOnListBtn(m_CurrentIndex);
        }
    }

    void RightBtnClick(GameObject receivedActive)
    {
        if ((m_CurrentIndex + 1) <= m_MaxLength - 1)
        {
            CloseAutoDetect();

            ListBtnClick(m_CurrentIndex + 1);

            MoveOnListBtn(m_CurrentIndex);
        }
    }

    void CloseAutoDetect()
    {
        // Stops only the coroutines started on this component; the drag loop runs on the UIGrid,
        // so it survives this call.
        StopAllCoroutines();

        foreach (UISprite pic in m_Pictures)
        {
            pic.color = new Color(pic.color.r, pic.color.g, pic.color.b, 0.5f);
        }
    }
    
    void MoveOnListBtn(int i)
    {
        // Example: page 2 places the grid 1500 units left of the page 0 position.
        m_Grid.transform.localPosition = m_StartOriginPosition - new Vector3(750 * i, 0, 0);
    }

    /// <summary>
    /// Called on every drag event, but only the first passes the m_OnDrag guard. It reads
    /// Input.touches[0], so it needs an active touch.
    /// </summary>
    void DragPress()
    {
        if (m_OnInitialize || m_OnBtnClick || m_OnDrag)
        {
            return;
        }

        m_OnDrag = true;

        m_StartDragPosition = new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0);

        CloseAutoDetect();

        if (m_Pictures.Length > 0 && m_CurrentIndex < m_Pictures.Length && m_Pictures != null)
        {
            m_Pictures[m_CurrentIndex].color = new Color(m_Pictures[m_CurrentIndex].color.r, m_Pictures[m_CurrentIndex].color.g, m_Pictures[m_CurrentIndex].color.b, 1f);
        }

        m_CurrentDragPoision = m_StartDragPosition;

        m_StartCenterPosition = m_Grid.transform.localPosition;

        // Started on the UIGrid so that CloseAutoDetect's StopAllCoroutines on this component does
        // not cancel it.
        m_Grid.GetComponent<UIGrid>().StartCoroutine(OnDrag());
    }

    void DragRelease()
    {
        if (m_OnInitialize || m_OnBtnClick || !m_OnDrag)
        {
            return;
        }

        // Clearing m_OnDrag ends the OnDrag loop at its next check, and the end position below is
        // set in the same call, before the coroutine next resumes. All paging listeners stay
        // unbound until OnDrag rebinds them.
        CleanUpAllBtnEvent();

        m_EndDragPosition = new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0);
    }

    IEnumerator OnDrag()
    {
        if (m_OnInitialize || m_OnBtnClick)
        {
            yield break;
        }

        float move = 0f;

        while (m_OnDrag)
        {
            m_Grid.gameObject.transform.localPosition += new Vector3(Input.mousePosition.x - m_CurrentDragPoision.x, 0f, 0f);

            m_CurrentDragPoision = new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0);

            yield return new WaitForEndOfFrame();
        }

        // A positive move means the finger went left and advances a page. For example, start x 600
        // and end x 400 give 200, which moves the grid 750 left of where the drag began if a next
        // page exists, or snaps it back otherwise. A move of exactly zero leaves the grid where
        // the drag put it.
        move = m_StartDragPosition.x - m_EndDragPosition.x;

        if (move > 0f)
        {
            if ((m_CurrentIndex + 1) <= m_MaxLength - 1)
            {
                m_Grid.transform.localPosition = m_StartCenterPosition - new Vector3(750f, 0f, 0f);

                ListBtnClick(m_CurrentIndex + 1);
            }
            else
            {
                m_Grid.transform.localPosition = m_StartCenterPosition;
            }
        }
        else if (move < 0f)
        {
            if ((m_CurrentIndex - 1) >= 0)
            {
                m_Grid.transform.localPosition = m_StartCenterPosition + new Vector3(750f, 0f, 0f);

                ListBtnClick(m_CurrentIndex - 1);

            }
            else
            {
                m_Grid.transform.localPosition = m_StartCenterPosition;
            }
        }

        // The settled position becomes the base for the next drag, and the listeners removed at
        // release are bound again.
        m_StartCenterPosition = m_Grid.transform.localPosition;

        SetListener();
    }
}
