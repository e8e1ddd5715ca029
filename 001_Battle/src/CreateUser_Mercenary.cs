/*
 * Runs the character-creation step where the player picks a starting mercenary, then creates the
 * account. Start loads a title sprite and a card template. The card callback clones one
 * radio-style card per MercenaryType, and checking a card stores the choice in a static field and
 * fills in the portrait, word art and dialogue. The Go button checks that choice, makes sure the
 * interlude object exists, and posts the collected creation fields. The response fills the shared
 * GData params, then offers a tutorial asset download or skips it, and finishCall loads the main
 * town. The Back button returns the flow to the Lieutenant step and removes only this component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using ObleFen.GameManager;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Convenience;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Quest;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.GameActivityRecord;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Chat;
using ObleFen.GameManager.UserBattle;
using ObleFen.GameData;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;


/// <summary>
/// Unity adds a FrameCreateUser when this component is added, although the code below reaches the
/// frame through the static FrameCreateUser.self.
/// </summary>
[RequireComponent(typeof(FrameCreateUser))]
public class CreateUser_Mercenary : MonoBehaviour
{
    /// <summary>
    /// Each name must match a MercenaryID name, because MercenaryIDTransform maps between the two
    /// enums by name. The values 1 to 4 serve as card codes, sprite suffixes and x positions.
    /// </summary>
    public enum MercenaryType
    {
        None,

        Dora,
        AnnBeiya,
        Gerald,
        CzechHouston,
    }

    /// <summary>
    /// These are the IDs sent to the server as "merc" and used as the key for the talk-data lookup.
    /// </summary>
    public enum MercenaryID
    {
        Dora = 4031,
        AnnBeiya = 4024,
        Gerald = 4014,
        CzechHouston = 4010,
    }

    /// <summary>
    /// Used both as the resource group for the title sprite and for binding the Back and Go
    /// buttons.
    /// </summary>
    const string URL = "CreateUser_Common";

    const string TITLE = "Mercenary_Select";

    /// <summary>
    /// Being static, the choice outlives this component, so coming back to this step re-checks the
    /// card chosen earlier.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    static MercenaryType g_CurrentSelect = MercenaryType.None;
    static public MercenaryType currentSelect { get { return g_CurrentSelect; } }
    /// <summary>
    /// Maps the choice by name, for example Gerald gives "Gerald", then MercenaryID.Gerald, then
    /// 4014. Enum.Parse throws for None because MercenaryID has no such name, so callers read this
    /// only after a real choice is set.
    /// </summary>
    static public uint MercenaryIDTransform
    {
        get
        {
            string id = Enum.GetName(typeof(MercenaryType), g_CurrentSelect);
            MercenaryID source = (MercenaryID)Enum.Parse(typeof(MercenaryID), id);
            return (uint)source;
        }
    }


    /// <summary>
    /// Set when the create request is sent; the response handler checks it before tracing the
    /// castle event.
    /// </summary>
    bool bCreate = false;
    /// <summary>
    /// Hides the activity content and both navigation buttons while this step's resources load.
    /// </summary>
    void Awake()
    {
        CreateUser_Activity activity = FrameCreateUser.theActivity;
        if (activity != null)
        {
            NGUITools.SetActive(activity.detailRoot, false);
            NGUITools.SetActiveChildren(activity.gameObject, false);
        }

        FrameCreateUser frame = FrameCreateUser.self;
        if (frame != null)
        {
            NGUITools.SetActive(frame.previousListener.gameObject, false);
            NGUITools.SetActive(frame.nextListener.gameObject, false);
        }
    }

    /// <summary>
    /// Shows the step title using the TITLE sprite from the downloaded atlas.
    /// </summary>
    void onActivitySubTitleLoadFinish(GameObject receivedActive)
    {
        CreateUser_Activity activity = FrameCreateUser.theActivity;
        if (activity != null)
        {
            activity.activityTitle.atlas = receivedActive.GetComponent<UIAtlas>();
            activity.activityTitle.spriteName = TITLE;
            activity.activityTitle.MakePixelPerfect();
            NGUITools.SetActive(activity.activityTitle.gameObject, true);
        }
    }

    /// <summary>
    /// The loaded template is hidden, cloned once per type and destroyed at the end, so only the
    /// clones stay under the grid.
    /// </summary>
    void onCardLoadFinish(GameObject receivedActive)
    {
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        Vector3 offset = new Vector3(150, 0, 0);

        CreateUser_Activity activity = FrameCreateUser.theActivity;

        NGUITools.SetActive(activity.activityDragPanel.gameObject, true);

        foreach (MercenaryType each in Enum.GetValues(typeof(MercenaryType)))
        {
            if (each == MercenaryType.None)
                continue;

            MercenaryType currentType = each;
            int value = Convert.ToInt32(currentType);
            GameObject targetObj = Instantiate(receivedActive) as GameObject;

            targetObj.name = typeof(CreateUser_Card).Name + "_" + value.ToString();
            targetObj.transform.parent = activity.activityGrid.transform;
            // Places cards 150 units apart by code: Dora (1) at x 0 and Gerald (3) at x 300,
            // before the grid is asked to reposition.
            targetObj.transform.localPosition = offset * (value - 1);

            UIDragPanelContents drager = targetObj.AddComponent<UIDragPanelContents>();
            drager.draggablePanel = activity.activityDragPanel;
            Unity3DTools.SetGameObjectActive(targetObj, true);

            CreateUser_Card control = targetObj.GetComponent<CreateUser_Card>();
            control.currentCode = value;
            control.cardSpriteName = "Mercenary_" + Convert.ToString(value);

            UICheckbox check = targetObj.GetComponent<UICheckbox>();

            check.radioButtonRoot = activity.activityGrid.transform;
            // Enum.GetValues yields values in ascending order. With no earlier choice, the first
            // card parented (childCount is 1 at that point, which is Dora) starts checked;
            // otherwise the earlier choice does.
            check.startsChecked = (g_CurrentSelect == MercenaryType.None) ?
                (check.radioButtonRoot.childCount == 1) : (g_CurrentSelect == currentType);
            check.onStateChange = onSwitchCard;
        }

        activity.activityGrid.repositionNow = true;
        Unity3DTools.DestroyGameObject(receivedActive);
    }

    /// <summary>
    /// Fires for both checking and unchecking. The unselect overlay fades to 0 on the chosen card
    /// and back to 1 on the others over 0.5 seconds, and only the checked path changes state.
    /// </summary>
    void onSwitchCard(bool bReceived)
    {
        CreateUser_Activity activity = FrameCreateUser.theActivity;
        if (activity == null)
            return;

        CreateUser_Card each = UICheckbox.current.GetComponent<CreateUser_Card>();
        TweenAlpha.Begin(each.m_UnselectSprite.gameObject, 0.5f, bReceived ? 0.0f : 1.0f);

        if(bReceived)
        {
            // currentCode holds the enum value, so the cast restores the type.
            g_CurrentSelect = (MercenaryType)each.currentCode;

            NGUITools.SetActive(activity.activitySelectRoot.gameObject, true);
            activity.activityOwnerSpriteName = "Mercenary_" + Convert.ToString(each.currentCode);

			// The word art is loaded from a resource named after the SQLite path version type.
			string strUrl = "Mercenary_";

			strUrl += SQLiteManager.self.m_PathVerisonType.ToString();
				
            activity.setActivityOwnerWord(strUrl, "Word_" + Convert.ToString(each.currentCode));

            NGUITools.SetActive(activity.dialogueRoot, true);

            // Talk data is keyed by the MercenaryID (for example 4014), not the card code; with no
            // data the label is cleared.
            SQLNiceTalk._NICETALKDATA_ theData = SQLNiceTalk._NICETALKDATA_.GetData(MercenaryIDTransform);
            if (theData == null)
                activity.dialogueLabel.text = string.Empty;
            else
                activity.dialogueLabel.text = theData.friendlyTalk(0);
        }
    }

    void Start()
    {
        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.Flow, URL, TITLE, onActivitySubTitleLoadFinish);
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.LayerUI, typeof(FrameCreateUser.CreateUser).Name, typeof(CreateUser_Card).Name, onCardLoadFinish);

        FrameCreateUser frame = FrameCreateUser.self;
        if (frame != null)
        {
            // Back is bound to previousButtonActive and Go to nextButtonActive.
            frame.setupPreviousNextListener(URL, "ActiveButtons", "ButtonBack", previousButtonActive);
            frame.setupNextListener(URL, "ActiveButtons", "ButtonGo", nextButtonActive);
        }
    }

    /// <summary>
    /// Clears the shared activity's objects when this step goes away, whether through Back or after
    /// finishing.
    /// </summary>
    void OnDestroy()
    {
        CreateUser_Activity activity = FrameCreateUser.theActivity;
        if (activity != null)
        {
            activity.clearObjects();
        }
    }

    /// <summary>
    /// With no valid choice, or no successful ClientParams, nothing is sent and both buttons are
    /// shown again.
    /// </summary>
    protected void nextButtonActive(GameObject caller)
    {
        FrameCreateUser frame = FrameCreateUser.self;
        ClientParams param = GData.Instance.GetParam<ClientParams>();
        if (g_CurrentSelect == MercenaryType.None || !Enum.IsDefined(typeof(MercenaryType), g_CurrentSelect) || param == null || !param.SUCCESS)
        {
            if (frame != null)
            {
                NGUITools.SetActive(frame.nextListener.gameObject, true);
                NGUITools.SetActive(frame.previousListener.gameObject, true);
            }
        }
        else
        {
            if (frame != null)
            {
                // Hides both buttons so they can't be pressed again while the request is pending;
                // the failure callback shows them again.
                NGUITools.SetActive(frame.nextListener.gameObject, false);
                NGUITools.SetActive(frame.previousListener.gameObject, false);
            }

            Dictionary<string, string> postParam = new Dictionary<string, string>();

            postParam.Add("username", CreateUser_Detail.currentName);
            postParam.Add("townname", CreateUser_Detail.currentTerritory);
            // Race, lieutenant and mercenary are added only when their values are defined in the
            // matching enums.
            if (Enum.IsDefined(typeof(SQLMercenary.RACETYPE), CreateUser_Detail.currentSelect))
            {
                postParam.Add("race", Convert.ToString(Convert.ToInt32(CreateUser_Detail.currentSelect)));
            }

            if (Enum.IsDefined(typeof(SQLLieutenantTalk.Lieutenants), CreateUser_Lieutenant.currentSelect))
            {
                postParam.Add("lientenant", Convert.ToString(Convert.ToInt32(CreateUser_Lieutenant.currentSelect)));
            }
            if (Enum.IsDefined(typeof(MercenaryType), currentSelect))
            {
                postParam.Add("merc", MercenaryIDTransform.ToString());
            }
            postParam.Add("mon", Convert.ToString(CreateUser_Detail.currentMonth));
            postParam.Add("day", Convert.ToString(CreateUser_Detail.currentDate));

            // The interlude object is loaded once and kept in BaseFlow. The request is sent only
            // after it exists, either at once or from the load callback.
            if (BaseFlow.interLudeObject == null)
                DownLoadManage.LoadUI(this, GLoader.TargetLayer.LayerDTL, "Interlude", "Loading",
                (GameObject received) =>
                {
                    BaseFlow.interLudeObject = received;
                    startAskForCreate(caller, ClientParams.pushSID(postParam));
                });
            else
                startAskForCreate(caller, ClientParams.pushSID(postParam));
        }

    }

    protected void previousButtonActive(GameObject caller)
    {
        FrameCreateUser frame = FrameCreateUser.self;
        if (frame != null)
        {
            NGUITools.SetActive(frame.nextListener.gameObject, false);
            NGUITools.SetActive(frame.previousListener.gameObject, false);
            frame.currentFlow = FrameCreateUser.CreateUser.Lieutenant;
        }
        Unity3DTools.DestroyMonoBehaviour(this);
    }

    /// <summary>
    /// Sets bCreate before posting. Success goes to onReceivedBaseParams.
    /// </summary>
    protected void startAskForCreate(GameObject receivedCaller, Dictionary<string, string> postParams)
    {
        bCreate = true;
        // On failure the interlude is removed and both buttons are shown again so the player can retry.
        RequestFlowManager.postRequest("createuser_.php", postParams, onReceivedBaseParams, () =>
        {
            Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
            FrameCreateUser frame = FrameCreateUser.self;
            if (frame != null)
            {
                NGUITools.SetActive(frame.nextListener.gameObject, true);
                NGUITools.SetActive(frame.previousListener.gameObject, true);
            }
        });
    }

    void onReceivedBaseParams(BaseParams receivedParams)
    {
        SystemSetting.setTownBuildBgStates(true);
        SystemSetting.setTownBuildLvStates(SystemSetting.TurnLv.LowLv);

        // The core params are chained with &&, so the first SetParam that returns false skips the
        // rest and falls to the else branch, which only removes the interlude.
        bool result = GData.Instance.SetParam<ClientParams>(new ClientParams(receivedParams.jsonObject));
        var param = GData.Instance.GetParam<ClientParams>();
        ClientParams.IsGM = param.account.ISGM;

        //notify all param
        if (result
            && GData.Instance.SetParam<AccountParams>(param.account)
            && GData.Instance.SetParam<UserParams>(param.user)
            && GData.Instance.SetParam<GameRecordParams>(param.gameRecord) 
            && GData.Instance.SetParam<GameRecordsParams>(param.userGameRecord) 
            && GData.Instance.SetParam<TownParams>(param.townUnits)
            && GData.Instance.SetParam<BuildParams>(param.buildUnits)
            && GData.Instance.SetParam<MercenariesParams>(param.mercenaries)
            && GData.Instance.SetParam<MercenarySkillsParams>(param.mercenariesSkills)
            && GData.Instance.SetParam<ConvenienceParams>(param.convenienceParams))
        {
            GData.Instance.SetParam<MercenariesActivitiesParams>(param.mercenariesActivities);
            GData.Instance.SetParam<AllItemsParams>(param.allItemUnits);
            GData.Instance.SetParam<QuestsParams>(new QuestsParams());
            GData.Instance.SetParam<FriendUnitsParams>(new FriendUnitsParams());
            GData.Instance.SetParam<WorldParams>(new WorldParams());
            GData.Instance.SetParam<TechnologyForBuild.TechnologyForBuildParams>(new TechnologyForBuild.TechnologyForBuildParams());
            GData.Instance.SetParam<AllNewRequestParams>(param.newRequest.dataAllNewRequest);
            GData.Instance.SetParam<PostParams>(param.newPosts.receivedPosts);
            GData.Instance.SetParam<GuildUnit>(param.guildUnit);
            GData.Instance.SetParam<GuildMemberUnit>(param.selfMemberDetail);
            GData.Instance.SetParam<PostParams>(param.newPosts.receivedPosts);
            // Starts the chat update time one hour before the server base time.
            ChatsSetParams.lastUpdateTime = ClientParams.receivedSystemBase.AddHours(-1);
            GData.Instance.SetParam<CampaignEventUnitsParams>(param.campaignEvents);

            GameActivityRecordResponseParams gameActivityRecordReceived = new GameActivityRecordResponseParams(receivedParams.jsonObject);
            GData.Instance.SetParam<GameActivityRecordParams>(gameActivityRecordReceived.gameActivityParam);

            // Unless the server is in the closed state, message 335 asks whether to download; when
            // closed, the download is skipped as if rejected.
            if (InternetManager.currentPatchManage.connectType != InternetManager.SERVERTYPE.SYSTEMCLOSED)
            {
                SQLString._STRINGDATA_ messageData = SQLString._STRINGDATA_.GetData(335);
                Message.ChooseMessage
                (this, messageData.pString, GLoader.TargetLayer.LayerDTL, acceptDownload, rejectDownload);
            }
            else
            {
                rejectDownload();
            }
        }
        else
        {
            Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
        }

        //準備進入遊戲
        if (bCreate)
        {
            var townUnit = param.townUnits.GetDefaultTown();
            if (townUnit != null)
            {
                var buildunit = param.buildUnits.FindCastle(townUnit);
                if (buildunit != null)
                {
                    OblefenSDKTools.MetapsTraceEvent("CastleBuild", param.user.pName, buildunit.QLevel);
                }
            }
        }
    }

    /// <summary>
    /// Public because InternetManager calls it by name through sendTargetMethod, so renaming it
    /// breaks the download callback. It loads the main town and then destroys this object.
    /// </summary>
    public void finishCall()
    {
        GLoader.startBeforeLoadLevel(LevelFlows.MainTown, destroySelf);
    }

    /// <summary>
    /// Stores the lieutenant state as true, then reads it back. It gathers the tutorial preload
    /// names for the user's lieutenant and finishes at once when no bundles match. Otherwise it
    /// hands the list to InternetManager with this object as the callback target.
    /// </summary>
    void acceptDownload()
    {
        SystemSetting.setLIEUTENANTStates(true);
        if (SystemSetting.getLIEUTENANTStates())
        {
            UserParams userInfo = GData.Instance.GetParam<UserParams>();
            List<string> names = SQLLieutenantTalk._LIEUTENANTTALKDATA_.getAllTutorialsPreLoadNameWithLieutenants(userInfo.lieutenant);
            List<AssetBundleInfo> list = AssetsBundlesLoader.searchAllAssetBundleInfo(names);
            if (list.Count <= 0)
            {
                finishCall();
            }
            else
            {
                InternetManager manager = InternetManager.currentPatchManage;
                manager.sendTarget = this.gameObject;
                manager.sendTargetMethod = "finishCall";
                manager.requestForDownload(list);
            }
        }
        else
        {
            finishCall();
        }
    }

    /// <summary>
    /// Stores the lieutenant state as false and goes straight on to the main town.
    /// </summary>
    void rejectDownload()
    {
        SystemSetting.setLIEUTENANTStates(false);
        finishCall();
    }

    /// <summary>
    /// Destroys the whole GameObject, unlike the Back button, which removes only this component.
    /// </summary>
    void destroySelf()
    {
        Unity3DTools.DestroyGameObject(gameObject);
    }
}
