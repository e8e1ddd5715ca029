/*
 * Picks one side quest to suggest and shows it as a small tip whose button opens the main quest
 * scene. StartCallData is a coroutine that refreshes quest timers, collects the quest numbers the
 * player already holds, and scans the non-mercenary quest definitions for one to show, spreading
 * the work over frames. It stores the choice in the static CurrentQuestDataID and calls finishFun
 * when done. LateUpdate moves the tip to a fixed spot once loading has finished and the tutorial
 * step count reaches 59.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ObleFen.GameManager;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Quest;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;
using ObleFen.GameData.SQLQuest;
using ObleFen.Utilities.Common;

public class QuestSimpleTipWnd : UIBase<QuestSimpleTipWnd>
{
    public GameObject m_CurrentTip;
    public GameObject m_QuestWndBtn;

    public UILabel m_QuestName;

    public UISprite m_QuestBtnPic;

    public UISpriteAnimation m_QuestBtnAnim;

    private UserParams m_CurrentUserData = null;
    private QuestsParams m_AllQuestData = null;
    private MercenariesParams m_MercenariesData = null;
    private TownParams m_TownsData = null;
    private BuildParams m_BuildsData = null;

    private List<BuildUnit> m_BuildList = new List<BuildUnit>();
    private List<QuestUnit> m_QuestList = new List<QuestUnit>();

    private bool m_LoadFinish = false;
    /// <summary>
    /// Static, so the chosen quest id is shared across instances; it is reset to 0 at the start of
    /// each scan and stays 0 when nothing is chosen.
    /// </summary>
    private static uint m_CurrentQuestDataID = 0;
    public bool LoadFinish {
        get { return m_LoadFinish; }
    }
    public static uint CurrentQuestDataID {
        get { return m_CurrentQuestDataID; }
        set { m_CurrentQuestDataID = value; }
    }
    /// <summary>
    /// Sprite and tip stay hidden until StartCallData has picked a quest.
    /// </summary>
    void Awake() {
        Unity3DTools.SetGameObjectActive(m_QuestBtnPic,false);
        Unity3DTools.SetGameObjectActive(m_CurrentTip, false);
    }

    void LateUpdate() {
        // An x of exactly -125 marks the tip as already moved, so the check stops once the move
        // has happened.
        if (gameObject.transform.localPosition.x== -125) {
            return;
        }
        if (MainControll_Frame.currentStatus != MainControll_Frame.STATUS.SHOW) { return; }
        var gameRecordParams = GData.Instance.GetParam<GameRecordParams>();
        if (gameRecordParams.theTutorialsSteps >= 59 && m_LoadFinish) {
            gameObject.transform.localPosition = new Vector3(-125f,-150,0);
        }
    }
    /// <summary>
    /// Skips Main and daily quests, quests already held, and ones that fail acceptableCheck. The
    /// first candidate whose conditions are already met wins at once and is shown as reportable.
    /// Otherwise the first acceptable candidate is kept, except that GrowUp and Mercenaries
    /// candidates replace a held GrowUp or Mercenaries choice, so among those types the last one
    /// scanned wins. For A GrowUp, B Mercenaries, C GrowUp, the choice moves from A to B to C.
    /// </summary>
    public IEnumerator StartCallData(System.Action finishFun) {

        m_CurrentQuestDataID = 0;
        m_AllQuestData = GData.Instance.GetParam<QuestsParams>();
        if (m_AllQuestData != null) {
            m_AllQuestData.questesTimeReset(ClientParams.NOWSERVERUTCTIME);
            m_QuestList = m_AllQuestData.GetAll();
        }

        m_CurrentUserData = GData.Instance.GetParam<UserParams>();

        m_MercenariesData = GData.Instance.GetParam<MercenariesParams>();

        m_TownsData = GData.Instance.GetParam<TownParams>();

        m_BuildsData = GData.Instance.GetParam<BuildParams>();

        m_BuildList = m_BuildsData.GetAll();
        var allCaseIDList = new List<uint>();
        // Yields one frame per held quest.
        foreach (QuestUnit target in m_QuestList) {
            allCaseIDList.Add(target.uQuestNumber);
            yield return new WaitForEndOfFrame();
        }

        var questList = _QUESTDATA_.GetAllNotMercenaryData();

        bool bFinish = false;

        _QUESTDATA_ accept = null;

        foreach (_QUESTDATA_ target in questList) {
            if (target.questType == QuestType.Main || target.questType == QuestType.EveryDays ) {
                continue;
            }
            if (allCaseIDList.Contains(target.uId)) { continue; }


            if (!_QUESTDATA_.acceptableCheck(target, m_CurrentUserData, null, allCaseIDList)) { continue; }
            if (accept == null) {
                accept = target;
            }

            if (QuestCheckPackage.allQuestAccomplishCheck(target,
                                                          m_CurrentUserData,
                                                          m_MercenariesData,
                                                          null,
                                                          m_TownsData,
                                                          m_BuildList)) {
                accept = target;
                m_QuestBtnPic.spriteName = "quest_can_report01";
                m_QuestName.text = target.pName;
                Unity3DTools.SetMonoBehaviourActive(m_QuestBtnAnim, true);
                Unity3DTools.SetGameObjectActive(m_QuestBtnPic, true);
                bFinish = true;
                yield return new WaitForEndOfFrame();
            }
            if (bFinish) {
                break;
            }
            if (target.questType == QuestType.GrowUp) {
                if (accept.questType == QuestType.Mercenaries || accept.questType == QuestType.GrowUp) {
                    accept = target;
                }
            }
            if (target.questType == QuestType.Mercenaries && accept.questType == QuestType.GrowUp) {
                accept = target;
            }
            
            yield return new WaitForEndOfFrame();
        }


        if (!bFinish && accept != null) {
            m_QuestBtnPic.spriteName = "quest_accept";
            m_QuestName.text = accept.pName;
            Unity3DTools.SetGameObjectActive(m_QuestBtnPic, true);
        }
        else if (accept == null) {
            if (finishFun != null) {
                finishFun();
            }
            Unity3DTools.DestroyGameObject(gameObject);
            yield break;
        }
        m_CurrentQuestDataID = accept.uId;
        // Clicks are ignored while already on the main quest level. Otherwise the close sound
        // plays before the level load starts and the main frame is set to disappear.
        UIEventListener.Get(m_QuestWndBtn).onClick = go => {
            if (GLoader.g_CurrentSceneLevel == LevelFlows.MainQuest) { return; }
            StartCoroutine(DownLoadManage.CloseUISoundEffect(DownLoadManage.SoundEffect.btn_normal, gameObject, () => {
                GLoader.startBeforeLoadLevel(LevelFlows.MainQuest.ToString());
                MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
            }));
        };
        Unity3DTools.SetGameObjectActive(m_CurrentTip, true);
        // LoadFinish gates the move in LateUpdate.
        m_LoadFinish = true;
        if (finishFun != null) {
            finishFun();
        }
        yield break;

    }
}
