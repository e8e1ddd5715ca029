/*
 * Drives a Unity window for recruiting soldiers into one mercenary unit, paid either in town
 * resources (food, water, wood, iron) or in the user's reward balance. Setting operateMercenary
 * builds a working copy of the unit, fills the labels for the current payment mode and wires the
 * buttons, tabs and slider. Moving the slider or typing a count sets the copy's soldier count to
 * the original's count plus a chosen amount, capped by the town's calculator, and shows the cost.
 * Confirm posts that difference to the server, and the response replaces the cached mercenary,
 * activity, record, town and user data before the window destroys itself. Most handlers first
 * detach every listener with onClearButton and reattach them with setListener when done, so UI
 * writes made inside a handler do not start other handlers partway through an update.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;

using ObleFen.GameData;
using ObleFen.GameData.SQLUnit;

using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class ConscriptionDetail : MonoBehaviour
{
    #region UI widgets
    /// <summary>
    /// Payment mode for the recruit. Only Reward is sent to the server, as the integer text "1"
    /// under "conscripttype" on confirm; Resource adds no parameter.
    /// </summary>
    public enum ConscriptType
    {
        Resource = 0,
        Reward = 1
    }

    public UIEventListener EnterBtn;
    public UIEventListener EscBtn;
    public UIEventListener MaxBtn;

    public UISprite m_BG;

    public GameObject m_ConscriptResourceBtn;
    public GameObject m_ConscriptReward;

    public GameObject m_LabelResourceList;
    public GameObject m_LabelRewardList;
    
    public UISlider Slider;
    public UILabel Resources_Food;
    public UILabel Resources_Water;
    public UILabel Resources_Wood;
    public UILabel Resources_Iron;
    public UILabel Resource_Reward;

    public UILabel needResources_Food;
    public UILabel needResources_Water;
    public UILabel needResources_Wood;
    public UILabel needResources_Iron;
    public UILabel needResource_Reward;

    public UILabel ArmyPeople;
    public UILabel AllPeople;
    public UIInput NowPeople;

    public UILabel m_ResText;
    public UILabel m_RewardText;

    /// <summary>
    /// Left at its default, Resource (0), until a tab is clicked. It decides which branch runs in
    /// updateResources, the slider handler, OnSubmit and the confirm request.
    /// </summary>
    private ConscriptionDetail.ConscriptType m_CurrentConscriptType;
    #endregion

    /// <summary>
    /// 应于招募的兵团对象，可获得该对象及设定该对象;
    /// </summary>
    [HideInInspector]
    private MercenaryUnit m_OperateMercenary;

    /// <summary>
    /// Filled from the clone's ForceData through the unitData setter. The slider and submit
    /// handlers read ForceData from the original unit, not from this field.
    /// </summary>
    private _UNITDATA_ m_UnitData;

    /// <summary>
    /// 招募操作兵团对象;
    /// </summary>
    [HideInInspector]
    private MercenaryUnit m_OperateCloneMercenary;

    #region 招募信息
    /// <summary>
    /// Operate the mercenary, get it or replace it with mercenary;
    /// </summary>
    public MercenaryUnit operateMercenary
    {
        get
        {
            return m_OperateMercenary;
        }
        set
        {
            // The rest of the window reads this unit as the unchanged baseline. The clone holds
            // the previewed count, and the difference between the two is what gets recruited.
            m_OperateMercenary = value;
            if (null != m_OperateMercenary)
            {
                // The clone is a new object rebuilt from the original's text form. Preview writes
                // to its uMilitaryCount therefore go to the clone rather than to
                // m_OperateMercenary, which changes only when the server response replaces it.
                m_OperateCloneMercenary = new MercenaryUnit();
                string jsonData = m_OperateMercenary.ToString();
                m_OperateCloneMercenary.JSONReload(jsonData);
                // Going through the unitData setter also refreshes the rank and name labels and
                // starts loading the attack animation.
                unitData = m_OperateCloneMercenary.ForceData;
            }
            else
            {
                m_OperateCloneMercenary = null;
            }
            // Labels and the slider are reset for the current mode first, and only then are the
            // handlers attached.
            updateResources();
            setListener();
        }
    }
    #endregion

    public _UNITDATA_ unitData
    {
        get
        {
            return m_UnitData;
        }
        set
        {
            m_UnitData = value;

            // Both labels show the unit data's text fields exactly as stored.
            unitRank.text = m_UnitData.pUnitRank;
            unitName.text = m_UnitData.pName;

            // Only the attack animation is loaded for the preview sprite.
            LoadAnim(m_UnitData.pPicPath, SQLMercenary.AnimationType.ATK);
        }

    }

    /// <summary>
    /// 获得操作的兵团克隆兵团;
    /// </summary>
    public MercenaryUnit operateClneMercenary
    {
        get
        {
            return m_OperateCloneMercenary;
        }
    }
    #region custom callbacks
    /// <summary>
    /// Switches to resource payment: shows the resource list, hides the reward list and changes the
    /// background sprite. It then rebuilds the labels from a zero count.
    /// </summary>
    private void OnConscriptResourceBtnClick(GameObject receivedActive)
    {
        onClearButton();
        this.m_CurrentConscriptType = ConscriptType.Resource;
        Unity3DTools.SetGameObjectActive(m_LabelResourceList, true);
        Unity3DTools.SetGameObjectActive(m_LabelRewardList, false);
        m_BG.spriteName = "rc_dialog_2";

        if (null != Slider)
        {
            // The slider is zeroed here and again inside updateResources, so a count chosen in the
            // other mode never carries over.
            Slider.sliderValue = 0;
        }
        updateResources();
        setListener();
    }
    /// <summary>
    /// Mirror of the resource tab handler for reward payment, with its own list and background
    /// sprite.
    /// </summary>
    private void OnConscriptRewardBtnClick(GameObject receivedActive)
    {
        onClearButton();
        this.m_CurrentConscriptType = ConscriptType.Reward;
        Unity3DTools.SetGameObjectActive(m_LabelResourceList, false);
        Unity3DTools.SetGameObjectActive(m_LabelRewardList, true);
        m_BG.spriteName = "rc_small_bg";

        if (null != Slider)
        {
            Slider.sliderValue = 0;
        }

        updateResources();
        setListener();
    }
    /// <summary>
    /// Only pushes the slider to its end. The recount, costs and button states are left to the
    /// slider's change handler, so this method neither clears nor reattaches listeners.
    /// </summary>
    private void onMaxButtonClick(GameObject receivedActive)
    {
        if (null != Slider)
        {
            Slider.sliderValue = 1;
        }
    }
    /// <summary>
    /// The listeners stay cleared on purpose, because this window is destroyed as soon as the rank
    /// window finishes loading.
    /// </summary>
    private void onRandUpButtonClick(GameObject receivedActive)
    {
        onClearButton();
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.Second,
        "MercenaryPrefab", typeof(UnitRankWND).Name,
        onLoadUnitRankWNDFinish, null);
    }
    /// <summary>
    /// The rank window gets the original unit, not the preview clone. The details view is hidden
    /// rather than restored here, unlike in finishSelf.
    /// </summary>
    private void onLoadUnitRankWNDFinish(GameObject receivedObject)
    {
        Unity3DTools.DestroyGameObject(this.gameObject);
        Unity3DTools.SetGameObjectActive(MercenaryDetails.self, false);

        UnitRankWND rankWND = receivedObject.GetComponent<UnitRankWND>();

        rankWND.mercUnit = m_OperateMercenary;
    }
    /// <summary>
    /// Recomputes the preview from a slider fraction between 0 and 1. The soldiers already counted
    /// are the records' military count (0 without records) plus uParam1 summed over every activity
    /// in RESTING state. The town calculator caps the amount using that total and the unit's free
    /// room (max minus current). Example: maxCount 37 and a slider value of 0.5 give 18.5, which
    /// the uint cast truncates to 18. Each cost is then the per-soldier price times 18, and the
    /// army label shows current+18 over the unit maximum.
    /// </summary>
    private void onSliderValueChage(float receivedValue)
    {
        onClearButton();
        _UNITDATA_ data = m_OperateMercenary.ForceData;
        TownParams theTownParams = GData.Instance.GetParam<TownParams>();
        TownUnit defaultTown = theTownParams.GetDefaultTown();

        GameRecordsParams theRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        uint militaryCount = (uint)(theRecordsParams == null ? 0 : theRecordsParams.getMilitaryCount());
        MercenariesActivitiesParams theMActsParams = GData.Instance.GetParam<MercenariesActivitiesParams>();
        uint musterActiveMilitaryCount = 0;
        if (theMActsParams != null)
        {
            foreach (var item in theMActsParams.GetAll())
            {
                if (item.type == MERCENARYSTATE.RESTING)
                {
                    musterActiveMilitaryCount += item.uParam1;
                }
            }
        }
        if (null != defaultTown && null != data && m_CurrentConscriptType == ConscriptType.Resource)
        {
            // The input receiver and the slider callback are detached while labels are written, so
            // writing NowPeople.text or updating the slider does not call back into OnSubmit or
            // this handler.
            NowPeople.eventReceiver = null;
            Slider.onValueChange = null;

            uint maxCount = defaultTown.MaxConscriptCalculate(data,
                                                        militaryCount + musterActiveMilitaryCount,
                                                        m_OperateMercenary.uMaxMilitaryCount - m_OperateMercenary.uMilitaryCount);

            uint nowValue = (uint)(maxCount * receivedValue);
            ResoucePackage resource = data.resource;
            needResources_Food.text = (resource.foods * nowValue).ToString();
            needResources_Water.text = (resource.waters * nowValue).ToString();
            needResources_Wood.text = (resource.woods * nowValue).ToString();
            needResources_Iron.text = (resource.materials * nowValue).ToString();

            m_OperateCloneMercenary.uMilitaryCount = m_OperateMercenary.uMilitaryCount + nowValue;
            ArmyPeople.text = string.Format("{0}/{1}", m_OperateCloneMercenary.uMilitaryCount,
                                                                       m_OperateCloneMercenary.uMaxMilitaryCount);
            // The town total adds the town's people, the new recruits, the recorded military and
            // the resting soldiers, shown against the town maximum.
            AllPeople.text = string.Format("{0}/{1}", defaultTown.uAllPeople + nowValue + militaryCount + musterActiveMilitaryCount,
                                                                       defaultTown.uMaxPeople);
            NowPeople.text = nowValue.ToString();
            // Enter appears only when at least one soldier is added, that is when nowValue is
            // greater than 0.
            Unity3DTools.SetGameObjectActive(EnterBtn, (m_OperateCloneMercenary.uMilitaryCount > m_OperateMercenary.uMilitaryCount));

            GameRecordParams theRecordParams = GData.Instance.GetParam<GameRecordParams>();
            // Below tutorial step 59 the Enter button is forced visible even at zero. setListener
            // then binds it to finishSelf instead of confirm while nothing is added.
            if (theRecordParams.theTutorialsSteps < 59)
            {
                Unity3DTools.SetGameObjectActive(EnterBtn, true);
            }
            // Max stays visible only while the chosen amount is below the cap, so at slider value
            // 1 it hides.
            Unity3DTools.SetGameObjectActive(MaxBtn, (maxCount > nowValue));

            Slider.onValueChange = this.onSliderValueChage;
            NowPeople.eventReceiver = this.gameObject;
        }
        else if (null != defaultTown && null != data && m_CurrentConscriptType == ConscriptType.Reward)
        {
            NowPeople.eventReceiver = null;
            Slider.onValueChange = null;

            // The reward branch uses the reward calculator and a single price, rewards times the
            // amount. It otherwise repeats the resource branch step by step.
            uint maxCount = defaultTown.MaxConscriptRewardCaculate(data,
                                                        militaryCount + musterActiveMilitaryCount,
                                                        m_OperateMercenary.uMaxMilitaryCount - m_OperateMercenary.uMilitaryCount);

            uint nowValue = (uint)(maxCount * receivedValue);
            RewardPackage reward = data.reward;
            needResource_Reward.text = (reward.rewards * nowValue).ToString();

            m_OperateCloneMercenary.uMilitaryCount = m_OperateMercenary.uMilitaryCount + nowValue;
            ArmyPeople.text = string.Format("{0}/{1}", m_OperateCloneMercenary.uMilitaryCount,
                                                                       m_OperateCloneMercenary.uMaxMilitaryCount);
            AllPeople.text = string.Format("{0}/{1}", defaultTown.uAllPeople + nowValue + militaryCount + musterActiveMilitaryCount,
                                                                       defaultTown.uMaxPeople);
            NowPeople.text = nowValue.ToString();
            Unity3DTools.SetGameObjectActive(EnterBtn, (m_OperateCloneMercenary.uMilitaryCount > m_OperateMercenary.uMilitaryCount));

            GameRecordParams theRecordParams = GData.Instance.GetParam<GameRecordParams>();
            if (theRecordParams.theTutorialsSteps < 59)
            {
                Unity3DTools.SetGameObjectActive(EnterBtn, true);
            }
            Unity3DTools.SetGameObjectActive(MaxBtn, (maxCount > nowValue));

            Slider.onValueChange = this.onSliderValueChage;
            NowPeople.eventReceiver = this.gameObject;
        }
        else
        {
            // Without a town or unit data, the cost labels and the typed count are blanked. The
            // input receiver is reattached so typing still works.
            NowPeople.eventReceiver = null;
            needResources_Food.text = string.Empty;
            needResources_Water.text = string.Empty;
            needResources_Wood.text = string.Empty;
            needResources_Iron.text = string.Empty;
            NowPeople.text = string.Empty;
            NowPeople.eventReceiver = this.gameObject;
        }
        // Reattaches the handlers removed by onClearButton at the top.
        setListener();
    }
    private void onConfirmButtonClick( GameObject receivedActive )
    {
        // Handlers are cleared and the component disabled so the request cannot be sent twice
        // while it is pending.
        onClearButton();

        Unity3DTools.SetMonoBehaviourActive(this, false);
        // The server is sent only the amount added: the clone's count minus the original's count.
        Dictionary<string, string> dictioanry = m_OperateMercenary.getConstriptionParams(m_OperateCloneMercenary.uMilitaryCount - m_OperateMercenary.uMilitaryCount);
       
        if (m_CurrentConscriptType == ConscriptType.Reward)
        {
            dictioanry.Add("conscripttype", ((int)(m_CurrentConscriptType)).ToString());
        }

        // The session id is added to the parameters. The response goes to
        // connectToServerForConscriptionFinish, and setListener is handed to the request flow as
        // its second callback.
        RequestFlowManager.postRequest(
            "mercconscript_.php",
            ClientParams.pushSID(dictioanry),
            this.connectToServerForConscriptionFinish,
            setListener);

    }

    #endregion

    /// <summary>
    /// Receives the text typed into NowPeople through its eventReceiver. If parsing fails (empty
    /// text, non-digits, a negative number or overflow), the empty catch leaves the value at 0. The
    /// finally block then still rebuilds the whole preview from that value.
    /// </summary>
    private void OnSubmit(string receivedString)
    {
        uint nowValue = 0;
        try
        {
            nowValue = System.Convert.ToUInt32(receivedString);
        }
        catch
        {
        }
        finally
        {
            onClearButton();
            _UNITDATA_ data = m_OperateMercenary.ForceData;
            TownParams theTownParams = GData.Instance.GetParam<TownParams>();
            TownUnit defaultTown = theTownParams.GetDefaultTown();

            GameRecordsParams theRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
            uint militaryCount = (uint)(theRecordsParams == null ? 0 : theRecordsParams.getMilitaryCount());
            MercenariesActivitiesParams theMActsParams = GData.Instance.GetParam<MercenariesActivitiesParams>();
            uint musterActiveMilitaryCount = 0;
            if (theMActsParams != null)
            {
                foreach (var item in theMActsParams.GetAll())
                {
                    if (item.type == MERCENARYSTATE.RESTING)
                    {
                        musterActiveMilitaryCount += item.uParam1;
                    }
                }
            }
            // Unlike the slider handler, this branch also requires a Slider, because it writes the
            // slider position back.
            if (null != defaultTown && null != data && null != Slider && m_CurrentConscriptType == ConscriptType.Resource)
            {
                NowPeople.eventReceiver = null;
                Slider.onValueChange = null;

                uint maxCount = defaultTown.MaxConscriptCalculate(data,
                                                            militaryCount + musterActiveMilitaryCount,
                                                            m_OperateMercenary.uMaxMilitaryCount - m_OperateMercenary.uMilitaryCount);

                // The typed amount is clamped to the cap. With maxCount 20, typing 35 gives 20 and
                // a slider value of 1.0, while typing 5 gives 5 and 0.25.
                uint newValue = (nowValue >= maxCount) ? maxCount : nowValue;
                // The slider is moved to match the typed count while its handler is detached; with
                // maxCount 0 the slider is set to 0.
                float newScale = (maxCount == 0) ? 0 : (float)newValue / maxCount;
                Slider.sliderValue = (newScale >= 1) ? 1 : newScale;

                ResoucePackage resource = data.resource;
                needResources_Food.text = (resource.foods * newValue).ToString();
                needResources_Water.text = (resource.waters * newValue).ToString();
                needResources_Wood.text = (resource.woods * newValue).ToString();
                needResources_Iron.text = (resource.materials * newValue).ToString();

                m_OperateCloneMercenary.uMilitaryCount = m_OperateMercenary.uMilitaryCount + newValue;
                ArmyPeople.text = string.Format("{0}/{1}", m_OperateCloneMercenary.uMilitaryCount,
                                                                           m_OperateCloneMercenary.uMaxMilitaryCount);
                AllPeople.text = string.Format("{0}/{1}", defaultTown.uAllPeople + newValue + militaryCount + musterActiveMilitaryCount,
                                                                           defaultTown.uMaxPeople);
                NowPeople.text = newValue.ToString();
                Unity3DTools.SetGameObjectActive(EnterBtn, (m_OperateCloneMercenary.uMilitaryCount > m_OperateMercenary.uMilitaryCount));
                // There is no tutorial override here, so typing 0 hides Enter at any tutorial
                // step.
                Unity3DTools.SetGameObjectActive(MaxBtn, (maxCount > newValue));

                Slider.onValueChange = this.onSliderValueChage;
                NowPeople.eventReceiver = this.gameObject;
            }
            else if (null != defaultTown && null != data && m_CurrentConscriptType == ConscriptType.Reward)
            {
                NowPeople.eventReceiver = null;
                Slider.onValueChange = null;

                uint maxCount = defaultTown.MaxConscriptRewardCaculate(data,
                                                            militaryCount + musterActiveMilitaryCount,
                                                            m_OperateMercenary.uMaxMilitaryCount - m_OperateMercenary.uMilitaryCount);

                // Same clamp and slider mapping as the resource branch, but using the reward
                // calculator's cap.
                uint newValue = (nowValue >= maxCount) ? maxCount : nowValue;
                float newScale = (maxCount == 0) ? 0 : (float)newValue / maxCount;
                Slider.sliderValue = (newScale >= 1) ? 1 : newScale;

                // The reward package's per-soldier price times the clamped amount gives the single
                // reward cost.
                RewardPackage resource = data.reward;
                needResource_Reward.text = (resource.rewards * newValue).ToString();

                m_OperateCloneMercenary.uMilitaryCount = m_OperateMercenary.uMilitaryCount + newValue;
                ArmyPeople.text = string.Format("{0}/{1}", m_OperateCloneMercenary.uMilitaryCount,
                                                                           m_OperateCloneMercenary.uMaxMilitaryCount);
                AllPeople.text = string.Format("{0}/{1}", defaultTown.uAllPeople + newValue + militaryCount + musterActiveMilitaryCount,
                                                                           defaultTown.uMaxPeople);
                NowPeople.text = newValue.ToString();
                Unity3DTools.SetGameObjectActive(EnterBtn, (m_OperateCloneMercenary.uMilitaryCount > m_OperateMercenary.uMilitaryCount));
                Unity3DTools.SetGameObjectActive(MaxBtn, (maxCount > newValue));

                Slider.onValueChange = this.onSliderValueChage;
                NowPeople.eventReceiver = this.gameObject;
            }
            else
            {
                // Fallback when the preview cannot be computed: the cost labels and the typed
                // count are cleared, and the input receiver is reattached.
                NowPeople.eventReceiver = null;
                needResources_Food.text = string.Empty;
                needResources_Water.text = string.Empty;
                needResources_Wood.text = string.Empty;
                needResources_Iron.text = string.Empty;
                NowPeople.text = string.Empty;
                NowPeople.eventReceiver = this.gameObject;
            }
            setListener();
        }
    }
    /// <summary>
    /// Attaches every UI handler, and is called again after each update so the Enter binding
    /// follows the current preview count.
    /// </summary>
    private void setListener()
    {
        // The rank-up button is handled only when allowed, and then shown only if the unit reports
        // isUnitRank.
        if (bAllowedRandkUp)
        {
            Unity3DTools.SetGameObjectActive(rankUpBtn, m_OperateMercenary.isUnitRank);
            rankUpBtn.onClick = onRandUpButtonClick;
        }

        EscBtn.onClick = finishSelf;
        MaxBtn.onClick = onMaxButtonClick;
        Slider.onValueChange = this.onSliderValueChage;

        GameRecordParams theRecordParams = GData.Instance.GetParam<GameRecordParams>();
        // At or past tutorial step 59 Enter always confirms. Below it, Enter confirms only when
        // the clone's count exceeds the original's; otherwise it just closes the window.
        if (theRecordParams.theTutorialsSteps >= 59 || ((theRecordParams.theTutorialsSteps < 59) && (m_OperateCloneMercenary.uMilitaryCount > m_OperateMercenary.uMilitaryCount)))
        {
            EnterBtn.onClick = onConfirmButtonClick;
        }
        else
        {
            EnterBtn.onClick = finishSelf;
        }

        // The tab objects are given listeners through UIEventListener.Get, which works on plain
        // GameObjects.
        UIEventListener.Get(m_ConscriptResourceBtn).onClick = OnConscriptResourceBtnClick;
        UIEventListener.Get(m_ConscriptReward).onClick = OnConscriptRewardBtnClick;

    }
    /// <summary>
    /// Detaches every handler that setListener can attach, including rankUpBtn even when rank-up is
    /// not allowed. The NowPeople receiver is not touched here; the update branches handle it
    /// themselves.
    /// </summary>
    private void onClearButton()
    {
        EscBtn.onClick = null;
        MaxBtn.onClick = null;
        Slider.onValueChange = null;
        EnterBtn.onClick = null;

        rankUpBtn.onClick = null;

        UIEventListener.Get(m_ConscriptResourceBtn).onClick = null;
        UIEventListener.Get(m_ConscriptReward).onClick = null;
    }
    /// <summary>
    /// Resets the window to a zero recruit for the current mode. It gathers the same soldier totals
    /// as the slider handler, blanks every label, then fills only the current mode's labels.
    /// </summary>
    private void updateResources()
    {
        TownParams theTownParams = GData.Instance.GetParam<TownParams>();
        TownUnit defaultTown = theTownParams.GetDefaultTown();
        GameRecordsParams theRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        uint militaryCount = (uint)(theRecordsParams == null ? 0 : theRecordsParams.getMilitaryCount());
        MercenariesActivitiesParams theMActsParams = GData.Instance.GetParam<MercenariesActivitiesParams>();
        uint musterActiveMilitaryCount = 0;
        if (theMActsParams != null)
        {
            foreach (var item in theMActsParams.GetAll())
            {
                if (item.type == MERCENARYSTATE.RESTING)
                {
                    musterActiveMilitaryCount += item.uParam1;
                }
            }
        }

        // The slider goes back to 0, which matches the "0" written into the count and cost labels
        // below.
        Slider.sliderValue = 0;
        ArmyPeople.text = string.Empty;
        AllPeople.text = string.Empty;
        NowPeople.text = string.Empty;
        Resources_Food.text = string.Empty;
        Resources_Water.text = string.Empty;
        Resources_Wood.text = string.Empty;
        Resources_Iron.text = string.Empty;
        Resource_Reward.text = string.Empty;
        needResources_Food.text = string.Empty;
        needResources_Water.text = string.Empty;
        needResources_Wood.text = string.Empty;
        needResources_Iron.text = string.Empty;
        needResource_Reward.text = string.Empty;

        if (m_CurrentConscriptType == ConscriptType.Resource)
        {
            ArmyPeople.text = m_OperateMercenary.uMilitaryCount.ToString() + "/" + m_OperateMercenary.uMaxMilitaryCount.ToString();
            AllPeople.text = (defaultTown.uAllPeople + militaryCount + musterActiveMilitaryCount).ToString() + "/" + defaultTown.uMaxPeople.ToString();
            NowPeople.text = "0";

            // Resource mode turns on button-driven updates for the four resource records before
            // the town's current amounts are read into the labels.
            GameRecordUnit.SetUpdateFoodByBtn(true);
            GameRecordUnit.SetUpdateWaterByBtn(true);
            GameRecordUnit.SetUpdateWoodByBtn(true);
            GameRecordUnit.SetUpdateMaterialByBtn(true);

            Resources_Food.text = defaultTown.labelfoodCurrent();
            Resources_Water.text = defaultTown.labelwaterCurrent();
            Resources_Wood.text = defaultTown.labelwoodCurrent();
            Resources_Iron.text = defaultTown.labelmaterialCurrent();
            needResources_Food.text = "0";
            needResources_Water.text = "0";
            needResources_Wood.text = "0";
            needResources_Iron.text = "0";

            // The active tab's caption is shown in yellow and the other in white.
            m_ResText.color = Color.yellow;
            m_RewardText.color = Color.white;
        }
        else if (m_CurrentConscriptType == ConscriptType.Reward)
        {
            ArmyPeople.text = m_OperateMercenary.uMilitaryCount.ToString() + "/" + m_OperateMercenary.uMaxMilitaryCount.ToString();
            AllPeople.text = (defaultTown.uAllPeople + militaryCount + musterActiveMilitaryCount).ToString() + "/" + defaultTown.uMaxPeople.ToString();
            NowPeople.text = "0";

            UserParams theUserParam = GData.Instance.GetParam<UserParams>();

            // Reward mode shows the user's nReward balance as what is available.
            Resource_Reward.text = theUserParam.nReward.ToString();
            needResource_Reward.text = "0";

            m_ResText.color = Color.white;
            m_RewardText.color = Color.yellow;
        }
        // With nothing chosen yet Enter is hidden and Max shown, whatever the mode.
        Unity3DTools.SetGameObjectActive(EnterBtn, false);
        Unity3DTools.SetGameObjectActive(MaxBtn, true);
    }
    /// <summary>
    /// Closing path for Esc, and for Enter when nothing is added. The details view is re-shown only
    /// if it still exists.
    /// </summary>
    private void finishSelf(GameObject commandTarget)
    {
        onClearButton();
        Unity3DTools.DestroyGameObject(this.gameObject);
		if(MercenaryDetails.self !=null)
		{
			Unity3DTools.SetGameObjectActive(MercenaryDetails.self, true);	
		}
        
    }
    /// <summary>
    /// Applies the server's result to the cached game data, then closes the window.
    /// </summary>
    private void connectToServerForConscriptionFinish(BaseParams receivedParams)
    {
        var response = new MercenaryConscriptionResponse(receivedParams.jsonObject);

        MercenariesParams mercenariesParams = GData.Instance.GetParam<MercenariesParams>();
        // The cached unit is replaced, and the stored unit that replace returns becomes the new
        // baseline.
        m_OperateMercenary = mercenariesParams.replace(response.effectMercenary);
        if (response.effectMercenaryActivity != null)
        {
            MercenariesActivitiesParams mercenariesActivitiesParams = GData.Instance.GetParam<MercenariesActivitiesParams>();
            //修改军队活动列表
            MercenaryActivityParams _tmpParams = mercenariesActivitiesParams.getMercenaryActivitysWithID(response.effectMercenaryActivity.uMid);
            // The returned activity replaces an existing one only when an activity with the same
            // uMid is already cached. Either way the collection is written back and the activity
            // manager is reset.
            if (_tmpParams != null)
            {
                mercenariesActivitiesParams.Remove(_tmpParams);
                mercenariesActivitiesParams.Add(response.effectMercenaryActivity);
            }

            GData.Instance.SetParam<MercenariesActivitiesParams>(mercenariesActivitiesParams);
            ActivitiesManager.self.CleanUpAndResetActivities();
            ActivitiesManager.self.setNeedLateUpdate();
        }

        GameRecordsParams theGameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        // Game records are replaced so that later military counts include the new soldiers.
        theGameRecordsParams.replace(response.effectGameRecords);


        TownParams townsParams = GData.Instance.GetParam<TownParams>();
        TownUnit defaultTown = townsParams.GetDefaultTown();

        // The default town and the user data are updated from the response, covering the spent
        // resources or reward balance.
        response.updateAboutTownParams(defaultTown);

        UserParams userParams = GData.Instance.GetParam<UserParams>();
        response.updateAboutUserParams(userParams);

        // The current Message is destroyed before this window goes and the details view comes
        // back.
        Message.destroyCurrent();

        Unity3DTools.DestroyGameObject(this.gameObject);
        Unity3DTools.SetGameObjectActive(MercenaryDetails.self, true);
    }

    /// <summary>
    /// Loads the unit's animation atlas by picture path. Enum.GetName turns the type into its
    /// member name, so ATK loads "ATK".
    /// </summary>
    public void LoadAnim(string Path,SQLMercenary.AnimationType type)
    {
        string name = Enum.GetName(typeof(SQLMercenary.AnimationType), type);
        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.BattleAnimas, "BattleAnimas", Path, name, delegate(GameObject receivedAtlasObject)
        {
           
            // The callback puts the loaded atlas on the preview sprite, starting at frame
            // "ACT_01". It then animates frames with the "ACT" prefix in Pinpon mode.
            UIAtlas atlasContainer = receivedAtlasObject.GetComponent<UIAtlas>();
            UISprite picPlaceholder = unitSpriteAmin.GetComponent<UISprite>();

            picPlaceholder.atlas = atlasContainer;
            picPlaceholder.spriteName = "ACT_01";
            picPlaceholder.MakePixelPerfect();

            unitSpriteAmin.namePrefix = "ACT";
            unitSpriteAmin.anmationType = UIControllSpriteAnimation.AnimationType.Pinpon;
            
        });
       
    }

    /// <summary>
    /// 是否允许进行升阶操作;
    /// </summary>
    public bool bAllowedRandkUp = true;

    /// <summary>
    /// Preview sprite animator; LoadAnim sets its atlas, frame prefix and animation type.
    /// </summary>
    public UIControllSpriteAnimation unitSpriteAmin;
    /// <summary>
    /// Shown by setListener only when rank-up is allowed and the unit is rankable; onClearButton
    /// always detaches it.
    /// </summary>
    public UIEventListener rankUpBtn;
    public UILabel unitRank;
    public UILabel unitName;

    /// <summary>
    /// Runs on every way out: finishSelf, the rank-up path and the server response path. If the
    /// main frame was hidden, it is shown again.
    /// </summary>
    private void OnDestroy()
    {
        if (MainControll_Frame.currentStatus == MainControll_Frame.STATUS.HIDE)
        {
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
        }
    } 
}
