/*
 * Runs the quest window. On enable it loads the portrait, condition and title sprites.
 * setupListener wires the exit button and builds one radio-style tab per quest type. Choosing a
 * tab sets the type and raises an update flag. Update then either opens a pending quest's detail
 * or replaces the scroll panel. Its load callback raises a second flag, which LateUpdate consumes
 * to load the button template. onQuestBtnLoadFinish adds one button per quest that passes the
 * acceptance check. Clicking a button drops the list and opens QuestContentWND for that quest.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Quest;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Build;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using System.Collections.Generic;

// 任務 選單
[AddComponentMenu("")]
public partial class QuestWND : MonoBehaviour {
    // 資料夾
    private const string g_Floder = "Quest_";
    /// <summary>
    /// The resource folder name depends on the SQLite path version type, so the condition and title
    /// images come from a folder that matches the loaded data set.
    /// </summary>
    public static string TargetFloder { get { return g_Floder + SQLiteManager.self.m_PathVerisonType.ToString(); } }

    #region - 訊息 Code 區 -

    #region 畫面初始

    //===============================================

    #region 大頭照 vriable
    public UISprite Face;
    #endregion

    #region 任務描述 vriable
    public UISprite m_Condition; // 條件
    #endregion

    #region 匣頭 Titile vriable
    public UISprite m_TitleName;
    #endregion

    #region 範圍 vriable
    public UIDraggablePanel m_DragPanel;
    public GameObject m_CenterObject;
    #endregion

    /// <summary>
    /// Start初始
    /// </summary>
    private void OnEnable() {
        // 大頭照
        var _User = GData.Instance.GetParam<UserParams>();
        // The lieutenant value is narrowed to a byte, so a value of 3 loads "Lieutenant_3".
        var _LIndex = (byte)_User.lieutenant;
        DownLoadManage.LoadUnit(Face, DownLoadManage.ResourceType.OtherResource, typeof(FrameCreateUser.CreateUser).Name, string.Format("Lieutenant_{0}", _LIndex.ToString()), "select", onLieutenantFaceLoadFinish);

        //========================================

        // 條件
        DownLoadManage.LoadUnit(m_Condition, DownLoadManage.ResourceType.OtherResource, "PictureFont", TargetFloder, "Word", onConditionLoadFinish);

        //========================================

        // 標題
        DownLoadManage.LoadUnit(m_TitleName, DownLoadManage.ResourceType.OtherResource, "PictureFont", TargetFloder, "Word", onTitleLoadFinish);
    }

    /// <summary>
    /// 執資料
    /// </summary>
    /// <param name="receivedActive">Received active.</param>
    private void onLieutenantFaceLoadFinish(GameObject receivedActive)
    {
        // Each loaded atlas object becomes the sprite's atlas before a sprite name is set, so the
        // name is looked up in the newly loaded atlas.
        Face.atlas = receivedActive.GetComponent<UIAtlas>();
        Face.spriteName = "0";
        Face.MakePixelPerfect();
    }

    /// <summary>
    /// 執任務描述
    /// </summary>
    /// <param name="receivedActive">Received active.</param>
    private void onConditionLoadFinish(GameObject receivedActive)
    {
        m_Condition.atlas = receivedActive.GetComponent<UIAtlas>();
        m_Condition.spriteName = "Title_Condition";
        m_Condition.MakePixelPerfect();
    }

    /// <summary>
    /// 執資料來源(匣頭 Sprite 資料來源)
    /// </summary>
    /// <param name="receivedActive">Received active.</param>
    private void onTitleLoadFinish(GameObject receivedActive)
    {
        m_TitleName.atlas = receivedActive.GetComponent<UIAtlas>();
        m_TitleName.spriteName = "Title_Name";
        m_TitleName.MakePixelPerfect();
    }

    #endregion

    #region 登入註冊監聽初始
    //===============================================

    #region 聲明 vriable
    public UIEventListener ExitBtn;
    #endregion

    /// <summary>
    /// This must be called before any quest list appears, because it loads the tab template that
    /// starts the whole chain.
    /// </summary>
    public void setupListener()
    {
        // 離開按鈕後觸發Btn事件
        ExitBtn.onClick = onExitButtonClick;

        DownLoadManage.LoadUI(m_DragPanel, true, GLoader.TargetLayer.UI_Background, "QuestPrefab", typeof(QuestTypeBtn).Name, onQuestTypeBtnLoadFinish);
    }

    /// <summary>
    /// 離開按鈕後觸發Btn事件
    /// </summary>
    /// <param name="receivedActive">Received active.</param>
    private void onExitButtonClick(GameObject receivedActive)
    {
        // The handler is cleared first, so a second click during the closing sound cannot start
        // another close.
        ExitBtn.onClick = null;
        StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, BaseFlow.BackToLastScenes));
    }
    #endregion

    #region 選單種類
    /// <summary>
    /// One tab per quest type, a single-choice group whose main-quest tab starts checked. The
    /// loaded tab is the template and is destroyed.
    /// </summary>
    private void onQuestTypeBtnLoadFinish(GameObject receivedActive)
    {
        // The template is deactivated before cloning, so every clone starts inactive and is fully
        // configured before it is switched on.
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        var _Grid = m_DragPanel.GetComponentInChildren<UIGrid>();
        // Falls back to the panel itself when it has no grid child, and then no repositioning
        // happens.
        var _Parent = _Grid == null ? m_DragPanel.transform : _Grid.transform;
        foreach (var _Type in new[] { ObleFen.GameData.SQLQuest.QuestType.Main, ObleFen.GameData.SQLQuest.QuestType.GrowUp,
                                      ObleFen.GameData.SQLQuest.QuestType.EveryDays, ObleFen.GameData.SQLQuest.QuestType.Mercenaries })
        {
            var _NewBtn = Instantiate(receivedActive) as GameObject;
            _NewBtn.name = "QuestTypeBtn_" + _Type;
            _NewBtn.transform.parent = _Parent;
            _NewBtn.transform.localPosition = Vector3.zero;
            _NewBtn.AddComponent<UIDragPanelContents>().draggablePanel = m_DragPanel;
            var _Chk = _NewBtn.GetComponent<UICheckbox>() ?? _NewBtn.AddComponent<UICheckbox>();
            // All tabs share one radio root and optionCanBeNone is false, so exactly one tab stays
            // checked, and only Main starts checked.
            _Chk.radioButtonRoot = _Parent;
            _Chk.optionCanBeNone = false;
            _Chk.startsChecked = _Type == ObleFen.GameData.SQLQuest.QuestType.Main;
            _Chk.onStateChange = onSelected;
            _NewBtn.GetComponent<QuestTypeBtn>().mainType = _Type;
            Unity3DTools.SetGameObjectActive(_NewBtn, true);
        }
        if (_Grid != null) _Grid.repositionNow = true;
        // Only the clones remain; the loaded template is destroyed.
        Unity3DTools.DestroyGameObject(receivedActive);
    }

    private void onSelected(bool bCheck)
    {
        // UICheckbox.current is the checkbox whose state just changed, so one handler serves all
        // four tabs.
        var _Chk     = UICheckbox.current;
        var _Options = _Chk.GetComponent<QuestTypeBtn>();
        // The checked tab's marker grows to twice its size and the one being unchecked shrinks
        // back to normal size.
        TweenScale.Begin(_Options.m_PointRoot, 0.5f, bCheck ? Vector3.one * 2 : Vector3.one);
        // Only the checked side of a radio switch reloads the list, so one tab change triggers one
        // rebuild, not two.
        if (!bCheck) return;

        m_MainType  = _Options.mainType;
        m_bNeedUpdate = true;
    }
    #endregion

    #endregion

    // 驗試單例
    [HideInInspector]
    private static QuestWND g_Self = null;
    public static QuestWND self { get { return g_Self; } }

    #region 監聽寫入區
    /// <summary>
    /// 初始
    /// </summary>
    private void Awake()
    {
        // 單例初始
        Unity3DTools.DestroyGameObject(g_Self);
        // Any earlier instance's object is destroyed first, so self always refers to the newest
        // window.
        g_Self = this;

    }

    #endregion

    #region 資料
    [HideInInspector]
    private ObleFen.GameData.SQLQuest.QuestType m_MainType;
    [HideInInspector]
    private UIDraggablePanel m_Contents;
    /// <summary>
    /// When set, the next update opens this quest's detail instead of rebuilding the list; it is
    /// cleared when used.
    /// </summary>
    private ObleFen.GameData.SQLQuest._QUESTDATA_ m_QuestFromSimpleWnd;

    #endregion

    private bool m_bNeedUpdate;
    public void needUpdate()
    {
        // Only raises the flag; the rebuild runs in the next Update, so several calls in one frame
        // give one rebuild.
        m_bNeedUpdate = true;
    }

    private void Update()
    {
        if (!m_bNeedUpdate) return;
        // The flag is cleared before the work starts, so one request is handled once even if the
        // loads below take several frames.
        m_bNeedUpdate = false;

        // 情況找到
        if (m_QuestFromSimpleWnd != null)
        {
            // 取得詳細資料
            var _questData = SQLQuest._QUESTDATA_.GetData(m_QuestFromSimpleWnd.uId);
            m_QuestFromSimpleWnd = null;

            // 開啟詳細
            if (_questData != null)
            {
                // Opening the detail returns early, so the list is not rebuilt for this request.
                // If the lookup finds nothing, the code falls through to the normal rebuild.
                DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, "QuestPrefab", "QuestContent",
                    (GameObject receivedUI) =>
                    {
                        QuestContentWND _contents = receivedUI.GetComponent<QuestContentWND>();
                        _contents.questData = _questData;
                        _contents.StartCode();
                    });

                return;
            }
        }

        // A rebuild is skipped while a loaded panel is still waiting for LateUpdate to fill it.
        if (!m_bLateNeedUpdate)
        {
            // The old panel and its buttons are destroyed before the new one is requested, so two
            // lists never show at once.
            Unity3DTools.DestroyGameObject(m_Contents);
            DownLoadManage.LoadUI(this, true, GLoader.TargetLayer.UI, "QuestPrefab", "QuestesDrags",onQuestesDragsLoadFinish);
        }
    }

    #region QuestesDrags
    /// <summary>
    /// 執行續寫入區。
    /// </summary>
    /// <param name="receivedActive">載入完成的物件。</param>
    private void onQuestesDragsLoadFinish(GameObject receivedActive)
    {
        m_Contents = receivedActive.GetComponent<UIDraggablePanel>();
        m_Contents.transform.localPosition = m_CenterObject.transform.localPosition;
        // The buttons are filled in a later LateUpdate rather than here, after the panel has been
        // placed at the center object.
        m_bLateNeedUpdate = true;
    }
    #endregion

    #region QuestBtn
    private bool m_bLateNeedUpdate;
    private void LateUpdate()
    {
        if (!m_bLateNeedUpdate) return;
        m_bLateNeedUpdate = false;

        // Removes any QuestButton already inside the new panel, so only buttons made from the
        // freshly loaded template remain.
        var _Btns = m_Contents.GetComponentsInChildren<QuestButton>();
        foreach (var _Btn in _Btns)
        {
            Unity3DTools.DestroyGameObject(_Btn);
        }

        DownLoadManage.LoadUI(this, true, GLoader.TargetLayer.UI, "QuestPrefab", "QuestBtn", onQuestBtnLoadFinish);
    }


    /// <summary>
    /// 執行續寫入區。
    /// </summary>
    /// <param name="receivedActive">載入完成的物件。</param>
    private void onQuestBtnLoadFinish(GameObject receivedActive)
    {
        var _Grid = m_Contents.GetComponentInChildren<UIGrid>();
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        var _User            = GData.Instance.GetParam<UserParams>();
        var _Questes         = GData.Instance.GetParam<QuestsParams>();
        // Quest timers are reset against the server time before filtering, so the acceptance check
        // sees the current state.
        if (_Questes != null) _Questes.questesTimeReset(ClientParams.NOWSERVERUTCTIME);
        var _CanAcceptQuestes = SQLQuest._QUESTDATA_.getDataWithType(m_MainType);
        var _CanFilterQuestes = new List<SQLQuest._QUESTDATA_>();
        if (_CanAcceptQuestes.Count > 0)
        {
            var _CannotAcceptQuestNumbers = new List<uint>();
            // The number of every quest the user already holds goes into the exclusion list passed
            // to acceptableCheck.
            if (_Questes != null) foreach (var _Questmember in _Questes.GetAll()) _CannotAcceptQuestNumbers.Add(_Questmember.uQuestNumber);
            foreach (var _Btn in _CanAcceptQuestes) if (SQLQuest._QUESTDATA_.acceptableCheck(_Btn, _User, null, _CannotAcceptQuestNumbers)) _CanFilterQuestes.Add(_Btn);
        }

        if (_CanFilterQuestes.Count > 0)
        {
            var _MercsList       = GData.Instance.GetParam<MercenariesParams>();
            var _TownList        = GData.Instance.GetParam<TownParams>();
            var _BuildingsList   = GData.Instance.GetParam<BuildParams>();
            var _BuildParams     = _BuildingsList.GetAll();
            var _lSimplifyMember = _Questes != null ? _Questes.getAllQuestWithType(m_MainType) : null;

            var _Index = 0;
            foreach (var _QuestBtn in _CanFilterQuestes)
            {
                var _Simplify = _QuestBtn; 
                // Each held quest of this type hides at most one matching button. The match is
                // removed from the list, so a second entry with the same number is not hidden by
                // it.
                var _SimplifyUnit = _lSimplifyMember == null ? null : _lSimplifyMember.Find((QuestUnit findTarget) =>
                { return findTarget.uQuestNumber == _Simplify.uId; });
                if (_SimplifyUnit != null) { _lSimplifyMember.Remove(_SimplifyUnit); continue; }

                var _NewBtn = (GameObject.Instantiate(receivedActive) as GameObject);
                // The index counts only buttons actually created, padded to four digits, so
                // "QuestBtn_0002" is the third visible button and the names sort in list order.
                _NewBtn.name = string.Format("QuestBtn_{0:0000}", _Index);
                _NewBtn.transform.parent = _Grid.transform;
                _NewBtn.transform.localPosition = Vector3.zero;

                var _DragPanel = _NewBtn.AddComponent<UIDragPanelContents>();
                _DragPanel.draggablePanel = m_Contents;
                var _BtnListener = _NewBtn.AddComponent<UIEventListener>();
                _BtnListener.onClick = onButtonClick;

                Unity3DTools.SetGameObjectActive(_NewBtn, true);
                var _QuestOption = _NewBtn.GetComponent<QuestButton>();
                _QuestOption.questData = _QuestBtn;
                QuestButton.setupLabel(_QuestOption, _User, _MercsList, _TownList, _BuildParams);

                _Index++;
            }

            // Positions are recalculated only when at least one button was added. The template is
            // destroyed in every case.
            _Grid.repositionNow = true;
            m_Contents.repositionClipping = true;
        }

        Unity3DTools.DestroyGameObject(receivedActive);
    }
    #endregion

    /// <summary>
    /// 執行續寫入區。
    /// </summary>
    /// <param name="receivedAcvite">點擊的任務按鈕。</param>
    private void onButtonClick(GameObject receivedAcvite)
    {
        // The quest data is read from the clicked button before the panel that holds the button is
        // destroyed.
        var _QuestBtn = receivedAcvite.GetComponent<QuestButton>();
        var _QuestData = _QuestBtn.questData;

        //========================================

        Unity3DTools.DestroyGameObject(m_Contents);

        DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, "QuestPrefab", "QuestContent",
            (GameObject receivedUI) =>
            {
                QuestContentWND _contents = receivedUI.GetComponent<QuestContentWND>();
                _contents.questData = _QuestData;
                _contents.StartCode();
            });
    }
}
