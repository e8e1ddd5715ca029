/*
 * Shows a paged carousel of server announcements. tryStart or OpenWorldMapAnnounce posts a
 * request, turns the reply into a linked list, and SetAnnounceWnd splits each entry's content into
 * an atlas and sprite pair, then loads up to five pictures. After a two-second wait,
 * CheckLoadAtlas runs InitializeState, which picks the first page and starts AutoDetect.
 * AutoDetect advances a page every 3.5 seconds. Arrow buttons, list buttons and drag release all
 * take the same steps: stop auto paging, reset the old page's marker, highlight the new page,
 * spring the panel to it, then restart auto paging.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
/// <summary>
///  活動公告
/// </summary>
public class AnnouncementWND : UIBase<AnnouncementWND>
{
    /// <summary>
    /// Folder name used both to load the window prefab and to load announcement atlases.
    /// </summary>
    public const string TARGETFLODER = "Announcement";
    #region // variables
    #region // content
    public UIEventListener ExitBtn;
    public UILabel TitleLabel;
    public UILabel SubTitleLabel;
    public UILabel TimeLabel;
    public GameObject AnnounceWnd;
    /// <summary>
    /// These five-slot arrays are indexed by page number from 0 to 4; SetListener wires exactly
    /// five list and page buttons.
    /// </summary>
    public UIEventListener[] m_ListBtn;
    public UIEventListener[] m_ListPage;
    public UISprite[] m_CurrentPageBtnPic;
    public UISprite[] m_ListPageBtnPic;
    public UISprite[] m_Pictures;
    public UIEventListener m_LeftBtn;
    public UIEventListener m_RightBtn;
    public UIDraggablePanel m_Panel;
    public UIGrid m_Grid;
    #endregion
    /// <summary>
    /// Filled from the server reply; SetAnnounceWnd drains it while copying it into m_AnnounceList.
    /// </summary>
    private LinkedList<AnnounceUnit> m_AllReceivedAnnounces;
    private AnnounceUnit[] m_AnnounceList;
    /// <summary>
    /// Page currently shown. ListBtnClick reads it to clear the old highlight, so MoveOnListBtn
    /// must update it afterwards.
    /// </summary>
    private int m_CurrentIndex;
    /// <summary>
    /// Shrinks to the announcement count when there are fewer than five, and bounds paging,
    /// highlighting and the auto-paging wrap.
    /// </summary>
    private int m_MaxLength = 5;
    /// <summary>
    /// Blocks button handlers while set; a drag holds it from inDrog until onDragRelease.
    /// </summary>
    private bool m_ButtonLock;
    private bool m_StartDetect;
    private IEnumerator m_AutoDetectRoutine;
    private bool m_LoadAtlas;
    /// <summary>
    /// Drags are ignored until InitializeState has finished.
    /// </summary>
    private bool m_InitializeFinish;
    private Vector3 m_StartDragPosition;
    private Vector3 m_EndDragPosition;
    private Vector3 m_CurrentDragPoision;
    private Vector3 m_StartCenterPosition;

    [HideInInspector]
    public GameObject m_Target;
    [HideInInspector]
    public string m_TargetMethod = string.Empty;
    #endregion

    #region // public Function

    public static bool INBAR_STORE = false;

    /// <summary>
    /// 撈取公告列表
    /// </summary>
    private void GetAnnounce()
    {
        // Both the reply handler and the window setup run only on success; no failure callback is
        // passed.
        RequestFlowManager.postRequest("serverannounce_.php", ClientParams.pushSID(), LoadSuccessResult, null);
    }

    /// <summary>
    /// 讀取公告資料
    /// </summary>
    /// <param name="receivedParams"></param>
    private void LoadSuccessResult(BaseParams receivedParams)
    {
        AnnounceParams m_AnnouceParams = new AnnounceParams(receivedParams.jsonObject);
        m_AllReceivedAnnounces = m_AnnouceParams.transformAsLinkedList();
        SetAnnounceWnd();
    }

    /// <summary>
    /// 設定公告畫面
    /// </summary>
    private void SetAnnounceWnd()
    {
        // Arrows and panel start hidden; the non-empty branch turns them back on as needed.
        Unity3DTools.SetGameObjectActive(AnnounceWnd, true);
        Unity3DTools.SetGameObjectActive(m_RightBtn, false);
        Unity3DTools.SetGameObjectActive(m_LeftBtn, false);
        Unity3DTools.SetGameObjectActive(m_Panel, false);

        // With no announcements, the labels are blanked and only the listeners are set; no
        // pictures load and auto paging never starts.
        if (m_AllReceivedAnnounces == null || m_AllReceivedAnnounces.Count <= 0)
        {
            TimeLabel.text = string.Empty;
            SubTitleLabel.text = string.Empty;
            Unity3DTools.SetGameObjectActive(TitleLabel, false);
        }
        else
        {
            Unity3DTools.SetGameObjectActive(TitleLabel, true);
            // The title comes from the string table; if the entry is missing, an empty title is
            // shown.
            SQLString._STRINGDATA_ tmpData = SQLString._STRINGDATA_.GetData(259);
            TitleLabel.text = tmpData == null ? string.Empty : tmpData.pString;

            Unity3DTools.SetGameObjectActive(m_Panel, true);
            int tmpCount = m_AllReceivedAnnounces.Count;
            m_AnnounceList = new AnnounceUnit[tmpCount];
            m_AllReceivedAnnounces.CopyTo(m_AnnounceList, 0);
            // With more than five announcements tmpCount stays larger; loops over the five-slot
            // arrays are bounded by m_MaxLength.
            if (tmpCount < m_MaxLength)
            {
                m_MaxLength = tmpCount;
            }
            // Content has the form "atlas:sprite". For example, "Event:banner01" gives atlas Event
            // and sprite banner01, while "banner01" with no colon gives sprite banner01 in the
            // default "Announce" atlas.
            string[] m_CurrentAtlasName = new string[tmpCount];
            string[] m_CurrentSpriteID = new string[tmpCount];
            for (int i = 0; i < tmpCount; i++)
            {
                string[] device = m_AnnounceList[i].pContent.Split(':');

                if (device.Length != 2)
                {
                    m_CurrentSpriteID[i] = device.Length == 0 ? "Announce" : device[0];

                    m_CurrentAtlasName[i] = "Announce";
                }
                else
                {
                    m_CurrentSpriteID[i] = device[1];
                    m_CurrentAtlasName[i] = device[0];
                }
                // Each pass drops the head of the linked list, so the list is empty after the
                // loop; m_AnnounceList keeps the copy.
                m_AllReceivedAnnounces.RemoveFirst();
            }

            Unity3DTools.SetGameObjectActive(m_LeftBtn, false);
            // The right arrow is offered only when there is a second page to move to.
            Unity3DTools.SetGameObjectActive(m_RightBtn, m_MaxLength > 1);

            for (int i = 0; i < m_MaxLength; i++)
            {
                if (string.IsNullOrEmpty(m_CurrentSpriteID[i]))
                {
                    continue;
                }
                // Copies the loop index so each load callback fills its own picture slot rather
                // than the value the loop variable ends with.
                int nReadIndex = i;
                DownLoadManage.LoadUnit(m_Pictures[nReadIndex], DownLoadManage.ResourceType.Atlas, TARGETFLODER, m_CurrentAtlasName[nReadIndex], "Announce", delegate(GameObject receivedActive)
                {
                    m_Pictures[nReadIndex].atlas = receivedActive.GetComponent<UIAtlas>();
                    m_Pictures[nReadIndex].spriteName = m_CurrentSpriteID[nReadIndex];
                    m_Pictures[nReadIndex].MakePixelPerfect();
                });
            }
            // Initialization is delayed so the atlas loads started above have time to arrive.
            StartCoroutine(CheckLoadAtlas());
        }
        SetListener();
    }

    /// <summary>
    /// Shows the selected entry's title and end time. When the string-table entry exists, it is
    /// used as a format string that receives the time text.
    /// </summary>
    private void updateWithAnnounceUnit(AnnounceUnit theTarget)
    {
        if (theTarget == null)
        {
            return;
        }
        TitleLabel.gameObject.SetActive(false);
        SubTitleLabel.text = theTarget.pTitle;

        SQLString._STRINGDATA_ tmpData = SQLString._STRINGDATA_.GetData(12502);
        TimeLabel.text = tmpData == null ? theTarget.endTime.ToString("yyyy/MM/dd HH:mm:ss") : string.Format(tmpData.pString, theTarget.endTime.ToString("yyyy/MM/dd HH:mm:ss"));
    }

    //設置UI初始狀態
    private void InitializeState()
    {
        for (int i = 0; i < m_MaxLength; i++)
        {
            Unity3DTools.SetGameObjectActive(m_ListBtn[i], true);
            // Shifts each visible list button right to centre a shorter row; with 3 announcements,
            // each moves (5 - 3) * 75 = 150 units.
            m_ListBtn[i].transform.localPosition += new Vector3((5 - m_MaxLength) * 75, 0);
        }

        m_CurrentIndex = 0;
        updateWithAnnounceUnit(m_AnnounceList[m_CurrentIndex]);

        if (m_AnnounceList.Length == 1)
        {
            // With a single announcement, only page button 0 stays clickable.
            for (int i = 1; i < 5; i++)
            {
                Unity3DTools.SetGameObjectActive(m_ListPage[i], false);
            }
        }

        // m_CurrentIndex is already 0 here, so this only sets the highlight and arrows for the
        // first page.
        ListBtnClick(0);

        ResetAutoDetect();

        m_InitializeFinish = true;
    }

    /// <summary>
    /// Waits about two seconds of frames, then initializes the window unless m_LoadAtlas is set.
    /// </summary>
    private IEnumerator CheckLoadAtlas()
    {
        float time = Time.time;
        while (Time.time - time < 2)
        {
            yield return new WaitForEndOfFrame();
        }
        if (!m_LoadAtlas)
        {
            Unity3DTools.SetGameObjectActive(m_RightBtn, true);
            openAutoEffect(m_Pictures[0]);
            InitializeState();
        }
        yield break;
    }

    private void SetListener()
    {
        // Each list button maps to a fixed page index; every page button opens the link of
        // whichever page is current.
        ExitBtn.onClick = onExitButtonClick;
        m_ListBtn[0].onClick = onListBtnClick01;
        m_ListBtn[1].onClick = onListBtnClick02;
        m_ListBtn[2].onClick = onListBtnClick03;
        m_ListBtn[3].onClick = onListBtnClick04;
        m_ListBtn[4].onClick = onListBtnClick05;
        m_ListPage[0].onClick = onButtonClick;
        m_ListPage[1].onClick = onButtonClick;
        m_ListPage[2].onClick = onButtonClick;
        m_ListPage[3].onClick = onButtonClick;
        m_ListPage[4].onClick = onButtonClick;
        m_LeftBtn.onClick = LeftBtnClick;
        m_RightBtn.onClick = RightBtnClick;
        m_Panel.inDrog = inDrog;
        m_Panel.onDragFinished = onDragRelease;
    }

    private void onExitButtonClick(GameObject receivedActive)
    {
        if (m_ButtonLock) return;
        m_ButtonLock = true;

        // The caller's method is notified only after the close effect coroutine invokes its
        // callback; without a target or method name, the window just closes.
        StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, delegate
        {
            if (m_Target != null && !string.IsNullOrEmpty(m_TargetMethod))
            {
                m_Target.SendMessage(m_TargetMethod, SendMessageOptions.DontRequireReceiver);
            }
        }));
    }

    private void onListBtnClick01(GameObject receivedActive)
    {
        onButtonActive(0);
    }

    private void onListBtnClick02(GameObject receivedActive)
    {
        onButtonActive(1);
    }

    private void onListBtnClick03(GameObject receivedActive)
    {
        onButtonActive(2);
    }

    private void onListBtnClick04(GameObject receivedActive)
    {
        onButtonActive(3);
    }

    private void onListBtnClick05(GameObject receivedActive)
    {
        onButtonActive(4);
    }

    /// <summary>
    /// Clicking the page already shown does nothing, so auto paging is not restarted.
    /// </summary>
    private void onButtonActive(int nTarget)
    {
        if (m_CurrentIndex == nTarget)
        {
            return;
        }
        CloseAutoDetect();
        // Order matters: ResetList and ListBtnClick use the old m_CurrentIndex, and only
        // MoveOnListBtn then stores the new one.
        ResetList(m_CurrentIndex);
        ListBtnClick(nTarget);
        MoveOnListBtn(nTarget);
        ResetAutoDetect();
    }

    public void onButtonClick(GameObject receivedActive)
    {
        openPage(m_AnnounceList[m_CurrentIndex].pUrl);
    }

    /// <summary>
    /// 點擊選單
    /// </summary>
    /// <param name="i"></param>
    private void ListBtnClick(int i)
    {
        // The lock is taken and released within this call, so it only rejects calls made while
        // another is running. Indexes past the last page are ignored.
        if (m_ButtonLock || i >= m_MaxLength) return;
        m_ButtonLock = true;
        Unity3DTools.SetGameObjectActive(m_CurrentPageBtnPic[m_CurrentIndex], false);
        Unity3DTools.SetGameObjectActive(m_ListPageBtnPic[i], false);
        Unity3DTools.SetGameObjectActive(m_CurrentPageBtnPic[i], true);
        // The left arrow hides on the first page and the right arrow hides on the last.
        Unity3DTools.SetGameObjectActive(m_LeftBtn, !(i == 0));
        Unity3DTools.SetGameObjectActive(m_RightBtn, !(i == m_MaxLength - 1));
        openAutoEffect(m_Pictures[i]);
        updateWithAnnounceUnit(m_AnnounceList[i]);
        m_ButtonLock = false;
    }

    /// <summary>
    /// 移到左邊
    /// </summary>
    /// <param name="receivedActive"></param>
    private void LeftBtnClick(GameObject receivedActive)
    {
        if (m_ButtonLock) return;
        // Moving left from page 0 is ignored.
        if (m_CurrentIndex - 1 >= 0)
        {
            CloseAutoDetect();
            ResetList(m_CurrentIndex);
            ListBtnClick(m_CurrentIndex - 1);
            MoveOnListBtn(m_CurrentIndex - 1);
            ResetAutoDetect();
        }
    }

    /// <summary>
    /// 移到右邊
    /// </summary>
    /// <param name="receivedActive"></param>
    private void RightBtnClick(GameObject receivedActive)
    {
        if (m_ButtonLock) return;
        // Moving right from the last page, m_MaxLength - 1, is ignored.
        if (m_CurrentIndex + 1 <= m_MaxLength - 1)
        {
            CloseAutoDetect();
            ResetList(m_CurrentIndex);
            ListBtnClick(m_CurrentIndex + 1);
            MoveOnListBtn(m_CurrentIndex + 1);
            ResetAutoDetect();
        }
    }

    /// <summary>
    /// Stores where to send the close notification, then fetches announcements; the window fills in
    /// when the reply arrives.
    /// </summary>
    public void tryStart(GameObject messageTarget, string messageTargetMethod = "")
    {
        m_Target = messageTarget;
        m_TargetMethod = messageTargetMethod;

        GetAnnounce();
    }

    #region // 自動換頁
    /// <summary>
    /// 開始動畫
    /// </summary>
    /// <param name="sprite">要動畫播放的物件</param>
    private void openAutoEffect(UISprite sprite)
    {
        #region // 漸入
        // Fades the picture's alpha to 1 over half a second, played once with ease-in.
        UITweener Tweener = TweenAlpha.Begin(sprite.gameObject, 0.5f, 1.0f);
        Tweener.style = UITweener.Style.Once;
        Tweener.method = UITweener.Method.EaseIn;
        #endregion
    }

    /// <summary>
    /// 關閉動畫
    /// </summary>
    /// <param name="sprite">要動畫隱藏的物件</param>
    private void closeAutoEffect(UISprite sprite)
    {

    }

    /// <summary>
    /// 自動偵測
    /// </summary>
    /// <returns></returns>
    private IEnumerator AutoDetect()
    {
        // Loops while m_StartDetect holds. Each pass waits 3.5 seconds, then moves to the next
        // page; after the last page it wraps to page 0. For example, with 3 pages the order is 0,
        // 1, 2, 0.
        float time = Time.time;
        while (m_StartDetect)
        {
            while (Time.time - time < 3.5f)
            {
                yield return null;
            }
            closeAutoEffect(m_Pictures[m_CurrentIndex]);
            ResetList(m_CurrentIndex);
            int nClickTarget = 0;
            if (m_CurrentIndex < m_MaxLength - 1)
            {
                nClickTarget = m_CurrentIndex + 1;
            }
            else
            {
                nClickTarget = 0;
            }
            ListBtnClick(nClickTarget);
            MoveOnListBtn(nClickTarget);
            openAutoEffect(m_Pictures[nClickTarget]);
            // Restarts the 3.5-second timer from the moment the page changed.
            time = Time.time;
            yield return new WaitForEndOfFrame();
        }
        yield break;
    }

    /// <summary>
    /// 重新設置偵測
    /// </summary>
    private void ResetAutoDetect()
    {
        // With a single page m_StartDetect stays false, so the new AutoDetect coroutine ends at
        // once. Any previous routine is stopped first so that only one ever pages.
        if (m_MaxLength > 1)
        {
            m_StartDetect = true;
        }
        if (m_AutoDetectRoutine != null)
        {
            StopCoroutine(m_AutoDetectRoutine);
        }
        m_AutoDetectRoutine = AutoDetect();
        StartCoroutine(m_AutoDetectRoutine);
    }

    /// <summary>
    /// 關閉偵測
    /// </summary>
    private void CloseAutoDetect()
    {
        m_StartDetect = false;
        // Stops only the auto paging coroutine; the pending CheckLoadAtlas wait keeps running.
        if (m_AutoDetectRoutine != null)
        {
            StopCoroutine(m_AutoDetectRoutine);
            m_AutoDetectRoutine = null;
        }
        ResetAllPicture();
    }
    #endregion
    #endregion

    #region // private Function
    /// <summary>
    /// 打開指定的Page
    /// </summary>
    private void openPage(string page)
    {
        Debug.Log(page);
        // "page01" and "page02" open the bar with crystal or VIP-point currency preselected;
        // "page03" and "page04" open the store on the convenient or gold frame.
        switch (page)
        {
            case "page01":
                MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
                MainControll_MenuUnit.onButtonClickCheckForNew(MenuButton.MainBar);
                INBAR_STORE = true;
                GameBar.g_RecordCurrencyType = CurrencyType.Crystal;
                GLoader.startBeforeLoadLevel(MenuButton.MainBar.ToString());
                break;
            case "page02":
                MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
                MainControll_MenuUnit.onButtonClickCheckForNew(MenuButton.MainBar);
                INBAR_STORE = true;
                GameBar.g_RecordCurrencyType = CurrencyType.VipPoint;
                GLoader.startBeforeLoadLevel(MenuButton.MainBar.ToString());
                break;
            case "page03":
                MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
                MainControll_MenuUnit.onButtonClickCheckForNew(MenuButton.MainStore);
                GameStore.g_RecordStoreFrame = Store_Frame.MAINTYPE.Convenient;
                GLoader.startBeforeLoadLevel(MenuButton.MainStore.ToString());
                break;
            case "page04":
                MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
                MainControll_MenuUnit.onButtonClickCheckForNew(MenuButton.MainStore);
                GameStore.g_RecordStoreFrame = Store_Frame.MAINTYPE.Gold;
                GLoader.startBeforeLoadLevel(MenuButton.MainStore.ToString());
                break;
            // Any other non-empty value except "0" is treated as a URL and opened externally;
            // empty and "0" do nothing.
            default:
                if (!string.IsNullOrEmpty(page) && !string.Equals("0", page))
                    Application.OpenURL(page);
                break;
        }
    }

    private void openMainControlUI(MenuButton m_CurrentType)
    {
        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
        MainControll_MenuUnit.onButtonClickCheckForNew(m_CurrentType);
        GLoader.startBeforeLoadLevel(m_CurrentType.ToString());
    }
    #region // 拉曳回傳
    private void inDrog()
    {
        if (!m_InitializeFinish || m_ButtonLock) return;
        m_ButtonLock = true;
        CloseAutoDetect();
    }

    private void onDragRelease()
    {

        // Clears the lock taken in inDrog so that the ListBtnClick below is not rejected.
        m_ButtonLock = false;
        Vector4 ClipPanel = m_Panel.panel.clipRange;
        // Picks the page nearest the clip offset. For example, x 1150 with width 600 gives 1.92,
        // which rounds to page 2; the result is clamped to 0 through m_MaxLength - 1.
        int i = (int)System.Math.Round((ClipPanel.x / ClipPanel.z));
        if (i <= 0)
        {
            i = 0;
        }
        else if (i >= m_MaxLength)
        {
            i = m_MaxLength - 1;
        }
        CloseAutoDetect();
        ResetList(m_CurrentIndex);
        ListBtnClick(i);
        Vector3 MovePanelPos = Vector3.zero;
        // Same page-to-offset rule as MoveOnListBtn, applied here after the drag has already
        // chosen the index.
        MovePanelPos.x = -(ClipPanel.z + (m_Grid.bSpacing ? m_Grid.Spacing : 0)) * i;
        SpringPanel.Begin(m_Panel.gameObject, MovePanelPos, 13f);
        m_CurrentIndex = i;
        ResetAutoDetect();
    }

    #endregion

    #region // 重設圖片
    /// <summary>
    /// 重新設置按鈕
    /// </summary>
    /// <param name="i"></param>
    private void ResetList(int i)
    {
        // Puts the page's normal marker back and hides its current-page marker.
        Unity3DTools.SetGameObjectActive(m_ListPageBtnPic[i], true);
        Unity3DTools.SetGameObjectActive(m_CurrentPageBtnPic[i], false);
        closeAutoEffect(m_Pictures[i]);
    }

    /// <summary>
    /// 重設所有圖片
    /// </summary>
    private void ResetAllPicture()
    {
        foreach (UISprite sprite in m_Pictures)
        {
            closeAutoEffect(sprite);
        }
    }

    /// <summary>
    ///移動面版及按鈕
    /// </summary>
    /// <param name="i"></param>
    private void MoveOnListBtn(int i)
    {
        Vector4 ClipPanel = m_Panel.panel.clipRange;
        Vector3 MovePanelPos = Vector3.zero;
        // Each page sits one clip width plus optional grid spacing further left. For example,
        // width 600, spacing 10 and page 2 give x = -1220; the spring strength is 13.
        MovePanelPos.x = -(ClipPanel.z + (m_Grid.bSpacing ? m_Grid.Spacing : 0)) * i;
        SpringPanel.Begin(m_Panel.gameObject, MovePanelPos, 13f);
        m_CurrentIndex = i;
    }

    /// <summary>
    /// Creates the window on the UI camera layer; the load callback then fills it with the
    /// world-map announcement list.
    /// </summary>
    public static void OpenWorldMapAnnounce(MonoBehaviour mono)
    {
        CreateRootUI(mono, false, GLoader.TargetLayer.UICamera, TARGETFLODER, typeof(AnnouncementWND).Name, null, OnLoadWorldMapAnnouceFinish);
    }

    private static void OnLoadWorldMapAnnouceFinish()
    {
        RequestFlowManager.postRequest("serverannounce_.php", ClientParams.pushSID(), delegate(BaseParams x)
        {
            AnnounceParams m_AnnouceParams = new AnnounceParams(x.jsonObject);
            // The static callback has no instance of its own, so it fills the window through Self,
            // using the world-map variant of the list conversion.
            Self.m_AllReceivedAnnounces = m_AnnouceParams.transformAsWorldLinkedList();
            Self.SetAnnounceWnd();
        }, null);
    }
    #endregion
    #endregion
}
