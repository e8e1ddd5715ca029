/*
 * Displays one quest's details and lets the player submit its completion to the server. A caller
 * assigns questData (and optionally questUnit) and then calls StartCode. StartCode fills the
 * labels, sizes the content collider and loads a reward row prefab to build extra reward rows.
 * Through setListener it also picks the button art, and it enables the complete button only when
 * the quest's conditions are met locally. Pressing it checks item space and posts the quest id;
 * completeSuccess then applies the returned resource, item, mercenary and quest changes, hands
 * over to a talk window or the lieutenant talk, and destroys this window, which asks an open
 * QuestWND to refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameManager;
using ObleFen.GameData.SQLQuest;
using ObleFen.GameData.SQLItem;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLMercenaryTalk;
using ObleFen.GameData.SQLLieutenantTalk;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Quest;
using ObleFen.Utilities.Common;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Item;
[AddComponentMenu("ObleFen/Quest/QuestContentWND")]
public class QuestContentWND : MonoBehaviour {

    public UILabel QuestName;
    public BoxCollider Contents;
    public UILabel QuestContent;
    public UILabel Condition;

    /// <summary>
    /// Resource reward amounts, filled by StartCode in the order food, water, wood, iron, crystal.
    /// </summary>
    public UILabel Rew1;
    public UILabel Rew2;
    public UILabel Rew3;
    public UILabel Rew4;
    public UILabel Rew5;

    public UIDraggablePanel m_Darg;
    public UIEventListener ExitButton;
    public UIEventListener QuestBtn;
	public UIGrid m_QuestRewardGrid;
	public UISprite QuestBtnBackground;
	public UISprite QuestBtnLabel;
    /// <summary>
    /// Quest definition shown by this window; StartCode does nothing while it is null, so it must
    /// be assigned first.
    /// </summary>
    [HideInInspector]
    private _QUESTDATA_ m_QuestData = null;
    [HideInInspector]
    private QuestUnit m_QuestUnit = null;

    /// <summary>
    /// Reward rows to destroy and clear each time loadQuestRewardLabelFinish rebuilds the rewards.
    /// </summary>
    private List<QuestRewardContent> m_QuestRewardList = new List<QuestRewardContent>();

    public _QUESTDATA_ questData {
        get { return m_QuestData; }
        set { m_QuestData = value; }
    }

    public QuestUnit questUnit {
        get { return m_QuestUnit; }
        set { m_QuestUnit = value; }
    }

    /// <summary>
    /// Chooses the button's look and behaviour from a local completion check against the current
    /// user, mercenary, town and building state. When the check passes, the background uses the
    /// "Activities" image, the label the "Complete" sprite, and clicks go to onCompleteButtonClick.
    /// Otherwise the background uses "ActivitiesMask", the label shows "Activating", and the click
    /// handler is cleared so the button does nothing.
    /// </summary>
    void setListener() {
        ExitButton.onClick = onBackButtonClick;
        MercenariesParams mercenariesParams = GData.Instance.GetParam<MercenariesParams>();
        UserParams userParams = GData.Instance.GetParam<UserParams>();
        TownParams townParams = GData.Instance.GetParam<TownParams>();
        BuildParams buildParams = GData.Instance.GetParam<BuildParams>();
        var buildList = buildParams.GetAll();
        if (QuestCheckPackage.allQuestAccomplishCheck(m_QuestData,
                                                    userParams,
                                                    mercenariesParams,
                                                    null,
                                                    townParams,
                                                    buildList)) {
            // Art arrives through the load callbacks. The label callback passed in decides the
            // label's sprite name, while the background callback sets "base" on whichever atlas
            // arrives.
            DownLoadManage.LoadUnit(QuestBtnBackground, true, DownLoadManage.ResourceType.image, "Mercenary_Details",
                                            "Activities", onQuestBackgroundAtlasLoadFinish);

            DownLoadManage.LoadUnit(QuestBtnLabel, true, DownLoadManage.ResourceType.otherAssets, "PictureFont",
                                             MercenaryDetails_Quest.TargetFloder, "Word", onQuestStatusCommpletAtlasLoadFinish);
            QuestBtn.onClick = onCompleteButtonClick;
        }
        else {
            DownLoadManage.LoadUnit(QuestBtnBackground, true, DownLoadManage.ResourceType.image, "Mercenary_Details",
                                            "ActivitiesMask", onQuestBackgroundAtlasLoadFinish);

            DownLoadManage.LoadUnit(QuestBtnLabel, true, DownLoadManage.ResourceType.otherAssets, "PictureFont",
                                             MercenaryDetails_Quest.TargetFloder, "Word", onQuestStatusAtlasLoadFinish);
            QuestBtn.onClick = null;
        }
    }

    void onQuestStatusAtlasLoadFinish(GameObject receivedActive) {
        UIAtlas receivedAtlas = receivedActive.GetComponent<UIAtlas>();
        QuestBtnLabel.atlas = receivedAtlas;
        QuestBtnLabel.spriteName = "Activating";
        QuestBtnLabel.MakePixelPerfect();
    }

    void onQuestBackgroundAtlasLoadFinish(GameObject receivedActive) {
        UIAtlas receivedAtlas = receivedActive.GetComponent<UIAtlas>();
        QuestBtnBackground.atlas = receivedAtlas;
        QuestBtnBackground.spriteName = "base";
        QuestBtnBackground.MakePixelPerfect();
    }

    void onQuestStatusCommpletAtlasLoadFinish(GameObject receivedActive) {
        UIAtlas receivedAtlas = receivedActive.GetComponent<UIAtlas>();
        QuestBtnLabel.atlas = receivedAtlas;
        QuestBtnLabel.spriteName = "Complete";
        QuestBtnLabel.MakePixelPerfect();
    }

    /// <summary>
    /// Clears both handlers before destroying so no further click reaches this window while it is
    /// being torn down.
    /// </summary>
    void onBackButtonClick(GameObject receivedActive) {
        ExitButton.onClick = null;
        QuestBtn.onClick = null;
        Unity3DTools.DestroyGameObject(this);
    }
    /// <summary>
    /// Lets the quest list refresh after this window closes by any path, including after a
    /// completion.
    /// </summary>
    void OnDestroy() {
        if (QuestWND.self != null) {
            QuestWND.self.needUpdate();
        }
    }

    /// <summary>
    /// Removes its own handler first so a double tap cannot post twice. The handler is put back
    /// only when the item bag is full, after the player dismisses the message. For a quest with an
    /// item reward, a bag with 50 slots already holding 50 items is blocked (50 &lt;= 50), while 49
    /// items passes.
    /// </summary>
    void onCompleteButtonClick(GameObject receivedActive) {
        QuestBtn.onClick = null;
        SoundManage.LoadSE(DownLoadManage.SoundEffect.btn_normal, receivedActive);
        GameRecordsParams gameRecords = GData.Instance.GetParam<GameRecordsParams>();
        AllItemsParams itemsData = GData.Instance.GetParam<AllItemsParams>();
        if (questData.uRewardItem > 0) {
            //道具欄沒空間
            if (gameRecords.maxItemPackageSlot <= itemsData.Count) {

                Message.StatusMessage(this, _STRINGDATA_.GetData(6012).pString, delegate {
                    QuestBtn.onClick = onCompleteButtonClick;
                });
                return;
            }
        }
        // Shows a processing message, which the talk and lieutenant paths later close with
        // Message.destroyCurrent. It then posts the quest id under "completenumber", with the map
        // passed through ClientParams.pushSID.
        Message.processMessage(this, GLoader.TargetLayer.TopLayer, _STRINGDATA_.GetString(259), null);
        var dic = new Dictionary<string, string>();
        dic.Add("completenumber", questData.uId.ToString());

        RequestFlowManager.postRequest("questcomplete_.php", ClientParams.pushSID(dic),  completeSuccess);
    }

    /// <summary>
    /// Runs on a successful completion response. Local state is updated from the response before
    /// any talk window is requested, so later steps read the new resources, items and quest list.
    /// </summary>
    void completeSuccess(ObleFen.GameManager.BaseParams receivedParams) {
        CompleteQuest completeQuestParams = new CompleteQuest(receivedParams.jsonObject);
        UpdateResources(completeQuestParams);
        UserParams userParams = GData.Instance.GetParam<UserParams>();
        GameRecordParams gameRecord= GData.Instance.GetParam<GameRecordParams>();

        // Only quest id 1 sends an extra tracking event with the user name.
        if (completeQuestParams.DataQuest.questData.uId == 1) {
            OblefenSDKTools.MetapsTraceEvent("Achievement", userParams.pName, (int)completeQuestParams.DataQuest.questData.uId);
        }

        
        // Game records are replaced in every branch.
        if (questData.bLieutenanTalk) {
            // Lieutenant-talk quests open the talk window directly in MainQuest mode, which uses
            // this quest's own id as the talk group.
            DownLoadManage.LoadUI(this, GLoader.TargetLayer.WNDLayer,
                                    "TalkPrefab",
                                    typeof(MercenaryTalkWND).Name,
                                    x => {
                                        loadMercenaryTalk(x, MercenaryTalkWND.MERCTALKTYPE.MainQuest);
                                    });
            GameRecordsParams gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
            gameRecordsParams.replace(completeQuestParams.effectGameRecords);
        }
        else if (questData.bAutoEventTalk && questData.questType != QuestType.EveryDays) {
            DownLoadManage.LoadUI(this, GLoader.TargetLayer.WNDLayer,
                                      "TalkPrefab",
                                      typeof(MercenaryTalkWND).Name,
                                      x => { loadMercenaryAtlas(x, MercenaryTalkWND.MERCTALKTYPE.Quest); });
            GameRecordsParams gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
            gameRecordsParams.replace(completeQuestParams.effectGameRecords);
        }
        else {
            // With no talk window, this window destroys itself at the end of this branch; in the
            // other two branches loadMercenaryTalk destroys it.
            Message.destroyCurrent();
            LieutenantTalkWND.startlieutenantTalk(LieutenantTalkType.QuestComplete,
                                                  userParams,
                                                  gameRecord,
                                                  ClientParams.NOWSERVERUTCTIME,
                                                  false,
                                                  null,
                                                  string.Empty);
            GameRecordsParams gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
            gameRecordsParams.replace(completeQuestParams.effectGameRecords);
            Unity3DTools.DestroyGameObject(this);
        }
    }

    /// <summary>
    /// Shows the interlude cover and preloads the mercenary image atlases needed by talk group
    /// uAutEventTalkId before the talk window is configured. Each talk line adds one key
    /// "Mercenaries,&lt;image folder&gt;,image" for its speaker, skipping unknown mercenaries and
    /// duplicates. A group of five lines spoken by two mercenaries yields two keys.
    /// </summary>
    void loadMercenaryAtlas(GameObject wnd, MercenaryTalkWND.MERCTALKTYPE mercTalkType) {
        Message.destroyCurrent();

        Unity3DTools.SetGameObjectActive(BaseFlow.interLudeObject, true);

        var listenerQuestTalkDataList = _MERCENARYTALKDATA_.GetDataList().FindAll(x => x.uTalkGroup == m_QuestData.uAutEventTalkId);

        var mercenaryAllAtlasNameList = new List<string>();
        foreach (var questTalkData in listenerQuestTalkDataList) {
            var mercenaryData = _MERCENARYDATA_.GetData(questTalkData.uMercNumber);
            if (mercenaryData == null) {continue;}
            string spriteData = string.Format("{0},{1},{2}", "Mercenaries", mercenaryData.MercenariesImageFloader, "image");
            if (!mercenaryAllAtlasNameList.Contains(spriteData)) {
                mercenaryAllAtlasNameList.Add(spriteData);
            }
        }

        AtlasPreLoader.LoadMercAtlasList(mercenaryAllAtlasNameList, this, () => {
            StartCoroutine(PreLoadAtlasCheck(wnd, mercTalkType));
        });
    }

    /// <summary>
    /// Polls once per second until the preloader reports finished or the counter passes 300. The
    /// talk therefore proceeds after about 301 seconds at most, even if loading never finishes, and
    /// the interlude is hidden in either case.
    /// </summary>
    IEnumerator PreLoadAtlasCheck(GameObject wnd, MercenaryTalkWND.MERCTALKTYPE mercTalkType) {
        float totalCost = 0f;
        while (!AtlasPreLoader.IsCheckAtlasLoadFinish && totalCost <= 300f) {
            yield return new WaitForSeconds(1f);
            totalCost++;
        }
        Unity3DTools.SetGameObjectActive(BaseFlow.interLudeObject, false);
        loadMercenaryTalk(wnd, mercTalkType);
    }

    /// <summary>
    /// Configures the loaded talk window and then destroys this window, so nothing here may be used
    /// after it returns. MainQuest mode takes the quest id as the talk group; any other mode takes
    /// uAutEventTalkId.
    /// </summary>
    void loadMercenaryTalk(GameObject WND, MercenaryTalkWND.MERCTALKTYPE mercTalkType) {
        Message.destroyCurrent();
        MercenaryTalkWND mercenaryTalkWND = WND.GetComponent<MercenaryTalkWND>();
        mercenaryTalkWND.transform.localPosition = new Vector3(0, 0, -40);
        mercenaryTalkWND.TalkGroupNumber = mercTalkType == MercenaryTalkWND.MERCTALKTYPE.MainQuest ? m_QuestData.uId : m_QuestData.uAutEventTalkId;
        mercenaryTalkWND.mercDetails_Quest = null;
        mercenaryTalkWND.mercTalkType = mercTalkType;
        Unity3DTools.DestroyGameObject(this);
    }

    /// <summary>
    /// Applies a completion response to shared game data: user values, the town at index 0, the
    /// returned item via Replace, and the mercenary and quest units.
    /// </summary>
    public void UpdateResources(CompleteQuest receivedParams) {
        UserParams Userparams = GData.Instance.GetParam<UserParams>();
        receivedParams.updateAboutUserParams(Userparams);
        TownParams Townparams = GData.Instance.GetParam<TownParams>();
        TownUnit targetTown = Townparams.GetArrayTown(0);
        receivedParams.updateAboutTownParams(targetTown);

        //道具更新
        ItemUnit itemUnit = receivedParams.DataItem;
        AllItemsParams allItemParams = GData.Instance.GetParam<AllItemsParams>();
        allItemParams.Replace(itemUnit);

        //佣兵更新
        MercenaryUnit mercenaryUnit = receivedParams.DataMerc;
        // Remove-then-add makes the returned mercenary either an insert or a replacement of the
        // entry with the same uId, keeping one entry per id. Quests below follow the same rule.
        if (mercenaryUnit!=null) {
            MercenariesParams mercenariesParams = GData.Instance.GetParam<MercenariesParams>();
            MercenaryUnit oldMrcenaryUnit = mercenariesParams.GetMercenary(mercenaryUnit.uId);
            if (oldMrcenaryUnit!=null) {
                mercenariesParams.Remove(oldMrcenaryUnit);
            }
            mercenariesParams.Add(mercenaryUnit);
        }

        //任務更新
        QuestUnit questUnit = receivedParams.DataQuest;
        if (questUnit !=null) {
            QuestsParams questsParams = GData.Instance.GetParam<QuestsParams>();
            QuestUnit oldQuestUnit = questsParams.GetQuest(questUnit.uId);
            if (oldQuestUnit != null) {
                questsParams.Remove(oldQuestUnit);
            }
            questsParams.Add(questUnit);
        }
        
    }

    /// <summary>
    /// Entry point once questData is set; returns without touching the UI if it is null.
    /// </summary>
    public void StartCode() {
        if (m_QuestData == null) {
            return;
        }

        QuestName.text = m_QuestData.pName;
        QuestContent.text = m_QuestData.pMissionContent;
        float scaleY = QuestContent.transform.localScale.y;
        // Sizes the touch box to the rendered text: width is lineWidth and height is the label's
        // relative height times its Y scale. The center is offset by half of each, so the box
        // extends right and down from the label's local origin. For lineWidth 400 and height 120,
        // the size is (400,120,1) and the center (200,-60,1).
        Contents.size = new Vector3(QuestContent.lineWidth, QuestContent.relativeSize.y * scaleY, 1);
        Contents.center = new Vector3(QuestContent.lineWidth / 2, -(Contents.size.y / 2), 1);
        Condition.text = m_QuestData.pExplain;

        Rew1.text = m_QuestData.uRewardFood.ToString();
        Rew2.text = m_QuestData.uRewardWater.ToString();
        Rew3.text = m_QuestData.uRewardWood.ToString();
        Rew4.text = m_QuestData.uRewardIron.ToString();
        Rew5.text = m_QuestData.uRewardCrystal.ToString();

        // The reward rows are built in the load callback; setListener runs right after this call
        // is issued.
        DownLoadManage.LoadUI(this,
                               GLoader.TargetLayer.NGUIResidentLayer,
                               "QuestPrefab",
                               typeof(QuestRewardContent).Name, loadQuestRewardLabelFinish);

        setListener();
    }

    /// <summary>
    /// Receives the reward row prefab as a template and builds one row per non-zero extra reward:
    /// user experience, prestige and the item name, each through its own format string. The
    /// template is hidden at once so it never shows, and destroyed after cloning.
    /// </summary>
    void loadQuestRewardLabelFinish(GameObject receivedActive) {
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        var rewardList = new List<string>();
        if (m_QuestData.uRewardUserExp != 0) {
            rewardList.Add(string.Format(_STRINGDATA_.GetData(15203).pString, m_QuestData.uRewardUserExp.ToString()));
        }
        if (m_QuestData.uRewardPrestige != 0) {
            rewardList.Add(string.Format(_STRINGDATA_.GetData(15204).pString, m_QuestData.uRewardPrestige.ToString()));
        }
        if (m_QuestData.uRewardItem != 0) {
            var itemData = _ITEMDATA_.GetData(m_QuestData.uRewardItem);
            rewardList.Add(string.Format(_STRINGDATA_.GetData(15207).pString, itemData.pName));
        }
        // Old rows are removed before new ones are made so a rebuild does not stack rows.
        foreach (QuestRewardContent content in m_QuestRewardList) {
            Unity3DTools.DestroyGameObject(content);
        }
        m_QuestRewardList.Clear();

        if (rewardList.Count != 0) {
            for (int i = 0; i < rewardList.Count; i++) {
                // A quest with 100 experience, no prestige and an item reward gives two clones,
                // Reward1 and Reward2, under the grid, each at the origin until the grid
                // repositions them.
                GameObject cloneObject = Object.Instantiate(receivedActive) as GameObject;
                if (cloneObject == null) { continue; }
                QuestRewardContent questRewardContent = cloneObject.GetComponent<QuestRewardContent>();
                questRewardContent.name = "Reward" + (i + 1);
                questRewardContent.transform.parent = m_QuestRewardGrid.transform;
                questRewardContent.transform.localPosition = Vector3.zero;
                questRewardContent.SetContext(rewardList[i]);
                Unity3DTools.SetGameObjectActive(questRewardContent.gameObject, true);
            }
        }
        Unity3DTools.DestroyGameObject(receivedActive);
        // Asks the grid to lay out the new rows.
        m_QuestRewardGrid.repositionNow = true;
    }
}
