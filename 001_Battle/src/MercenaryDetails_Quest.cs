/*
 * Shows the first quest a mercenary can currently take and lets the player complete it. Setting
 * operateMercenary picks the quest, fills the labels and loads a reward row template. Through
 * setListener it then checks whether the quest's conditions are met, which decides the artwork
 * shown and whether the quest button is armed. Completing posts a request; the reply updates the
 * locally held user, town, item, mercenary, quest and game record data, then opens a talk window.
 * Destroying this component sends MercenaryDetails_Frame back to the Activits panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameData.SQLItem;
using ObleFen.GameData.SQLQuest;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Quest;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Item;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;

using GObject = UnityEngine.Object;

[AddComponentMenu("ObleFen/Mercenary/MercenaryDetails_Quest")]
public class MercenaryDetails_Quest : MonoBehaviour 
{
    public UIEventListener BackBtn;
    public UIEventListener QuestBtn;

    public UISprite QuestStatus;
    public UISprite QuestBackground;

    public UILabel QuestNameLabel;
    public UILabel ConditionLabel;
    public UILabel ContentLabel;
    public UILabel FoodLabel;
    public UILabel WaterLabel;
    public UILabel WoodLabel;
    public UILabel MaterialLabel;
    public UILabel CyrstalLabel;

    public BoxCollider Contents;

    public UIDraggablePanel m_Darg;

    public const string TALKFOLDER = "TalkPrefab";
    public const string ACTIVATING = "Activating";
    public const string COMPLETE = "Complete";

    private const string g_Floder = "MercenaryQuest_";
    /// <summary>
    /// Folder for the picture-font atlas: the prefix followed by the name of the current path
    /// version type.
    /// </summary>
    public static string TargetFloder
    {
        get
        {
            return g_Floder + SQLiteManager.self.m_PathVerisonType.ToString();
        }
    }

    [HideInInspector]
    private MercenaryUnit m_OperateMercenary;
    [HideInInspector]
    private _QUESTDATA_ m_QuestData;
    public MercenaryUnit operateMercenary
    {
        get
        {
            return m_OperateMercenary;
        }
        set
        {
            m_OperateMercenary = value;
            // Assigning null clears the mercenary without changing the displayed quest.
            if (m_OperateMercenary != null)
            {
                StartCodeUniqeMercenary();
            }
        }
    }

    void StartCodeUniqeMercenary()
    {
        UserParams theUserParams = GData.Instance.GetParam<UserParams>();
        QuestsParams theQuestsParams = GData.Instance.GetParam<QuestsParams>();
        // Completed quests are keyed by the mercenary's unit ID, while candidate quests come from
        // its data ID (uDid).
        List<uint> theCompleteQuestIDList = theQuestsParams.GetDataIDWithMercenaryUID(m_OperateMercenary.uId);
        List<_QUESTDATA_> theQuestCanComplete = new List<_QUESTDATA_>();

        // The first pass keeps the quests whose acceptance check passes for this user and
        // mercenary, in definition order.
        foreach (_QUESTDATA_ theTop in _QUESTDATA_.GetDataWithMercenaryID(m_OperateMercenary.uDid))
        {
            if (_QUESTDATA_.acceptableCheck(theTop, theUserParams, m_OperateMercenary, theCompleteQuestIDList) == true)
            {
                theQuestCanComplete.Add(theTop);
            }
        }

        m_QuestData = null;
        // The second pass takes the first acceptable quest that is not yet completed. If none is
        // acceptable, or all acceptable ones are completed, m_QuestData stays null.
        foreach (_QUESTDATA_ theTop in theQuestCanComplete)
        {
            if (theCompleteQuestIDList.Contains(theTop.uId))
                continue;

            m_QuestData = theTop;
            break;
        }

        UpdateQuestWnd();
    }

    void UpdateQuestWnd()
    {
        if (m_QuestData == null)
        {
            // With no quest, only the back button is wired; the labels and the quest button keep
            // their prefab state.
            BackBtn.onClick = onBackButtonClick;
            return;
        }

        QuestNameLabel.text = m_QuestData.pName;
        ConditionLabel.text = m_QuestData.pExplain;
        ContentLabel.text = m_QuestData.pMissionContent;

        float theScaleWithY = ContentLabel.transform.localScale.y;

        // The collider follows the mission text. For example, lineWidth 280, relative height 5 and
        // scale y 18 give size (280, 90, 1) and center (140, -45, 1).
        Contents.size = new Vector3(ContentLabel.lineWidth, ContentLabel.relativeSize.y * theScaleWithY, 1.0f);
        Contents.center = new Vector3(ContentLabel.lineWidth / 2, ((Contents.size.y / 2) * -1), 1.0f);

        FoodLabel.text = m_QuestData.uRewardFood.ToString();
        WaterLabel.text = m_QuestData.uRewardWater.ToString();
        WoodLabel.text = m_QuestData.uRewardWood.ToString();
        MaterialLabel.text = m_QuestData.uRewardIron.ToString();
        CyrstalLabel.text = m_QuestData.uRewardCrystal.ToString();

        // The reward rows are built only when the template arrives, and setListener runs without
        // waiting for them.
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.E_START_DOWNLOAD, "QuestPrefab", "QuestRewardLabel",
            loadQuestRewardLabelFinish);

        setListener();
    }

    void loadQuestRewardLabelFinish(GameObject receivedActive)
    {
        List<string> Rewards = new List<string>();

        // Each non-zero extra reward gets one row formatted from its string table entry; the item
        // reward shows the item's name. Resource rewards already appear in the fixed labels.
        if (m_QuestData.uRewardUserExp != 0)
        {
            Rewards.Add(string.Format(SQLString._STRINGDATA_.GetData(15203).pString, m_QuestData.uRewardUserExp.ToString()));
        }

        if (m_QuestData.uRewardPrestige != 0)
        {
            Rewards.Add(string.Format(SQLString._STRINGDATA_.GetData(15204).pString, m_QuestData.uRewardPrestige.ToString()));
        }

        if(m_QuestData.uRewardItem != 0)
        {
            _ITEMDATA_ pItemData = _ITEMDATA_.GetData(m_QuestData.uRewardItem);
            Rewards.Add(string.Format(SQLString._STRINGDATA_.GetData(15207).pString, pItemData.pName));
        }

        // Removes every label under the drag panel, inactive ones included, so a rebuild does not
        // stack rows from an earlier call.
        foreach (UILabel x in m_Darg.GetComponentsInChildren<UILabel>(true))
        {
            Unity3DTools.DestroyGameObject(x);
        }

        // The template stays inactive while it is cloned. Each clone is switched on only after it
        // is parented and given its drag component.
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        UIGrid theGridReference = m_Darg.GetComponentInChildren<UIGrid>();

        // Creates one clone per reward, named Reward1, Reward2 and so on. For example, 50 exp, no
        // prestige and an item give two rows: the exp line, then the item line.
        if (Rewards.Count != 0)
        {
            for (int i = 0; i < Rewards.Count; i++)
            {
                GameObject TopReference = UnityEngine.Object.Instantiate(receivedActive) as GameObject;
                TopReference.name = "Reward" + (i + 1).ToString();
                TopReference.transform.parent = theGridReference.transform;
                TopReference.transform.localPosition = Vector3.zero;
                // UIDragPanelContents lets a drag on a row scroll m_Darg.
                UIDragPanelContents theDragP = TopReference.AddComponent<UIDragPanelContents>();
                theDragP.draggablePanel = this.m_Darg;
                Unity3DTools.SetGameObjectActive(TopReference, true);
                UILabel theReferenceUILabel = TopReference.GetComponent<UILabel>();
                theReferenceUILabel.text = Rewards[i];
            }
        }

        // The template itself is discarded, and the grid is told to lay out the new rows.
        Unity3DTools.DestroyGameObject(receivedActive);
        theGridReference.repositionNow = true;
    }

    void setListener()
    {
        BackBtn.onClick = onBackButtonClick;

        MercenariesParams theMercenaryParams = GData.Instance.GetParam<MercenariesParams>();
        UserParams theUserParams = GData.Instance.GetParam<UserParams>();
        TownParams theTownParams = GData.Instance.GetParam<TownParams>();
        BuildParams theBuildParams = GData.Instance.GetParam<BuildParams>();
        List<BuildUnit> theBuildUnitList = theBuildParams.GetAll();

        // When the conditions are met, the window shows the Activities background and the COMPLETE
        // word and arms the button. Otherwise it shows the ActivitiesMask background and the
        // ACTIVATING word, and the button does nothing.
        if (QuestCheckPackage.allQuestAccomplishCheck(m_QuestData, theUserParams, theMercenaryParams, m_OperateMercenary, theTownParams, theBuildUnitList))
        {
            DownLoadManage.LoadUnit(QuestBackground, true, DownLoadManage.ResourceType.E_FROM_UI, "Mercenary_Details", "Activities",
                onQuestBackgroundAtlasLoadFinish);

            DownLoadManage.LoadUnit(QuestStatus, true, DownLoadManage.ResourceType.E_FROM_PICTUREFONT_ATLAS,
                "PictureFont", TargetFloder, "Word", 
                onQuestStatusCommpletAtlasLoadFinish);

            QuestBtn.onClick = delegate(GameObject x)
            {
                // Clearing the handler first makes the button fire only once, so a second tap
                // cannot post the completion again.
                QuestBtn.onClick = null;

                SoundManage.LoadSE(DownLoadManage.SoundEffect.E_Added, QuestBtn.gameObject);

                onCompleteButtonClick(x);
            };
        }
        else
        {
            DownLoadManage.LoadUnit(QuestBackground, true, DownLoadManage.ResourceType.E_FROM_UI, "Mercenary_Details", "ActivitiesMask",
                onQuestBackgroundAtlasLoadFinish);

            DownLoadManage.LoadUnit(QuestStatus, true, DownLoadManage.ResourceType.E_FROM_PICTUREFONT_ATLAS,
                "PictureFont", TargetFloder, "Word",
                onQuestStatusAtlasLoadFinish);

            QuestBtn.onClick = null;
        }
    }

    void onQuestStatusAtlasLoadFinish(GameObject receivedActive)
    {
        UIAtlas theAtlas = receivedActive.GetComponent<UIAtlas>();
        QuestStatus.atlas = theAtlas;
        QuestStatus.spriteName = ACTIVATING;
        QuestStatus.MakePixelPerfect();
    }

    void onQuestStatusCommpletAtlasLoadFinish(GameObject receivedActive)
    {
        UIAtlas theAtlas = receivedActive.GetComponent<UIAtlas>();
        QuestStatus.atlas = theAtlas;
        QuestStatus.spriteName = COMPLETE;
        QuestStatus.MakePixelPerfect();
    }

    void onQuestBackgroundAtlasLoadFinish(GameObject receivedActive)
    {
        UIAtlas theAtlas = receivedActive.GetComponent<UIAtlas>();
        QuestBackground.atlas = theAtlas;
        QuestBackground.spriteName = "base";
        QuestBackground.MakePixelPerfect();
    }

    void onCompleteButtonClick(GameObject receivedActive)
    {
        GameRecordsParams gameRecordParams = GData.Instance.GetParam<GameRecordsParams>();
        AllItemsParams allItemParams = GData.Instance.GetParam<AllItemsParams>();

        // If the quest rewards an item and the bag already holds at least its slot limit, only a
        // message is shown and no request is sent. For example, 40 slots with 40 items blocks
        // completion, while a quest without an item reward always passes this check.
        if (m_QuestData.uRewardItem > 0 && gameRecordParams.maxItemPackageSlot <= allItemParams.Count)
        {
            Message.StatusMessage(this, SQLString._STRINGDATA_.GetData(6012).pString);
        }
        else
        {
            // This processing message stays up until loadMercenaryTalk removes it with
            // Message.destroyCurrent.
            Message.processMessage(this, SQLString._STRINGDATA_.GetString(259), null);

            Dictionary<string, string> theParams = new Dictionary<string, string>();
            // The request carries the quest ID and the mercenary's unit ID; ClientParams.pushSID
            // adds the session ID.
            theParams.Add("completenumber", m_QuestData.uId.ToString());
            theParams.Add("questmercuid", m_OperateMercenary.uId.ToString());
            
            RequestFlowManager.postRequest("questcomplete_.php", ClientParams.pushSID(theParams),
                completeSuccess);
        }
    }

    void completeSuccess(BaseParams receivedParams)
    {
        CompleteQuest theCompleteQuest = new CompleteQuest(receivedParams.jsonObject);
        // Local data is updated from the reply before the talk window opens, so the window sees
        // the completed quest.
        UpdateResources(theCompleteQuest);

        GameRecordsParams gameRecordParams = GData.Instance.GetParam<GameRecordsParams>();
        gameRecordParams.replace(theCompleteQuest.effectGameRecords);

        // Only completing quest ID 1 sends an Achievement tracking event, tagged with the player's
        // name.
        if (theCompleteQuest.DataQuest.questData.uId == 1)
        {
            UserParams theCurrentUserParams = GData.Instance.GetParam<UserParams>();
            OblefenSDKTools.MetapsTraceEvent("Achievement", theCurrentUserParams.pName, (int)theCompleteQuest.DataQuest.questData.uId);
        }

        DownLoadManage.LoadUI(this, GLoader.TargetLayer.E_DIALOG, TALKFOLDER, typeof(MercenaryTalkWND).Name, loadMercenaryTalk);
    }

    void loadMercenaryTalk(GameObject WND)
    {
        Message.destroyCurrent();
        MercenaryTalkWND pMercenaryTalkWND = WND.GetComponent<MercenaryTalkWND>();
        // Placed at z -40, further out than the -20 the frame gives its panels.
        pMercenaryTalkWND.transform.localPosition = new Vector3(0, 0, -40);
        pMercenaryTalkWND.TalkGroupNumber = m_QuestData.uAutEventTalkId;
        pMercenaryTalkWND.mercDetails_Quest = this;
        pMercenaryTalkWND.mercTalkType = MercenaryTalkWND.MERCTALKTYPE.Quest;
    }

    void onBackButtonClick(GameObject receivedActive)
    {
        // Clears the quest handler before this component is passed to DestroyGameObject; OnDestroy
        // then sends the frame back to Activits.
        QuestBtn.onClick = null;

        Unity3DTools.DestroyGameObject(this);
    }

    public void UpdateResources(CompleteQuest receivedParams)
    {
        UserParams pUserParam = GData.Instance.GetParam<UserParams>();

        // User changes go to the user data, and town changes always go to the town at index 0.
        receivedParams.updateAboutUserParams(pUserParam);

        TownParams pTownParam = GData.Instance.GetParam<TownParams>();
        TownUnit pTown = pTownParam.GetArrayTown(0);

        receivedParams.updateAboutTownParams(pTown);

        ItemUnit rItem = receivedParams.DataItem;
        if (rItem != null)
        {
            AllItemsParams pItemParam = GData.Instance.GetParam<AllItemsParams>();

            pItemParam.Replace(rItem);
        }

        MercenaryUnit rMerc = receivedParams.DataMerc;
        if (rMerc != null)
        {
            MercenariesParams pMercParam = GData.Instance.GetParam<MercenariesParams>();
            // The mercenary here, and the quest below, are replaced rather than merged: any entry
            // with the same uId is removed before the server's copy is added.
            MercenaryUnit pMerc = pMercParam.GetMercenary(rMerc.uId);

            if (pMerc != null)
            {
                pMercParam.Remove(pMerc);
            }

            pMercParam.Add(rMerc);
        }

        QuestUnit rQuest = receivedParams.DataQuest;
        if (rQuest != null)
        {
            QuestsParams QuestParams = GData.Instance.GetParam<QuestsParams>();
            QuestUnit dQuest = QuestParams.GetQuest(rQuest.uId);

            if (dQuest != null)
            {
                QuestParams.Remove(dQuest);
            }

            QuestParams.Add(rQuest);
        }
    }

    void OnDestroy()
    {
        // Switching the frame back to Activits makes it reload that panel, unless Activits is
        // already selected and its panel still exists.
        MercenaryDetails_Frame.setControllStatus(MercenaryDetails_Frame.MAINTYPE.Activits);
    }
}
