/*
 * Drives the activity panel of a mercenary's details screen: it shows the activity timer,
 * description and status, and binds the action button to conscription, rank-up, the current
 * activity, or a refusal message for rented mercenaries. Assigning operateMercenary or enabling
 * the component sets m_bNeedLateUpdate, and LateUpdate then rebuilds the whole panel from
 * ActivitiesManager and the town, record and activity params, and clears the flag. Update
 * refreshes the timer label every frame, and when a running conscription for this mercenary
 * finishes it asks LateUpdate for another rebuild. That rebuild stores the finished count once,
 * guarded by m_bFinishChange. Button handlers hide the panel through gameObjectsActive before
 * opening another window, and the activity path shows it again when its callback fires.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Town;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using UnityEngine;

/// <summary>
/// 動態戰士出征畫面
/// </summary>
[AddComponentMenu("")]
public class MercenaryConscription : MonoBehaviour
{
    public UILabel ActivityTimeLabels;
    public UILabel ActivityDescriptionLabels;
    public UILabel ActivityStatusLabels;
    public UILabel ActivityEventListenerTitle;
    public UISprite ActivityDescriptionBackground;
    /// <summary>
    /// Its onClick is replaced on every rebuild; a null handler leaves the button without an
    /// action.
    /// </summary>
    public UIEventListener AcitvityEventListener;

    /// <summary>
    /// Shown and hidden together with this panel by gameObjectsActive.
    /// </summary>
    [HideInInspector] private MercenaryDetails_Activits m_OperateMercenaryDetails;
    [HideInInspector] private MercenaryUnit m_OperateMercenary;

    /// <summary>
    /// Package that ActivitiesManager last returned for the mercenary, or null if there is none;
    /// Update reads it every frame.
    /// </summary>
    private ActivitiesManager.ActivitiesPackage m_OperateActivityPackage = null;
    private bool m_bNeedLateUpdate = false;
    /// <summary>
    /// Once set from a finished activity package, Update stops refreshing the timer until the next rebuild.
    /// </summary>
    private bool m_bFinish = false;
    /// <summary>
    /// Becomes true once LateUpdate has written a finished conscription's count to the mercenary,
    /// so Update does not request the same rebuild again. Update clears it when the time is not
    /// finished or the count is zero.
    /// </summary>
    private bool m_bFinishChange = false;

    public MercenaryDetails_Activits operateMercenaryDetails { get { return m_OperateMercenaryDetails; } set { m_OperateMercenaryDetails = value; } }
    /// <summary>
    /// Any assignment, even of the same mercenary, triggers a full rebuild in the next LateUpdate.
    /// </summary>
    public MercenaryUnit             operateMercenary { get { return m_OperateMercenary; } set { m_OperateMercenary = value; m_bNeedLateUpdate = true; } }

    void OnEnable()
    {
        // Rebuilds on re-enable so the panel matches the current activity instead of the state it
        // had when it was hidden.
        m_bNeedLateUpdate = true;
    }

    void Update()
    {
        // A non-null package implies a non-null mercenary, because LateUpdate clears the package
        // whenever the mercenary is null.
        if (m_bFinish || m_OperateActivityPackage == null)
            return;

        if (m_OperateActivityPackage.type == MercenariesActivities.MERCENARYSTATE.ADDITIONSAID || m_OperateActivityPackage.type == MercenariesActivities.MERCENARYSTATE.STYDING)
        {
            uint aConscriptMercenaryCount = m_OperateActivityPackage.GetParam1ByMercenaryUID( m_OperateMercenary.uId );
            ActivityTimeLabels.text = m_OperateActivityPackage.GetFinishTimeInListByID(m_OperateMercenary.uId);
            bool isTimeFinish = m_OperateActivityPackage.CheckFinishTimeByID(m_OperateMercenary.uId);
            // Example: time finished, count 5, no change applied yet and no rebuild pending, so a
            // rebuild is requested and LateUpdate then sets m_bFinishChange. On later frames this
            // test fails and the flag is kept. It is cleared only once the time is unfinished
            // again or the count drops to zero.
            if (isTimeFinish && !m_bFinishChange && aConscriptMercenaryCount > 0 && !m_bNeedLateUpdate)
            {
                m_bNeedLateUpdate = true;
            }
            else
                if (!isTimeFinish || aConscriptMercenaryCount <= 0 || (isTimeFinish && aConscriptMercenaryCount == 0))
                {
                    m_bFinishChange = false;
                }
        }
        else if (m_OperateActivityPackage.type != MercenariesActivities.MERCENARYSTATE.VMAXCOUNT)
            ActivityTimeLabels.text = "--:--:--";
        else
            ActivityTimeLabels.text = m_OperateActivityPackage.formatTimeMaxHour;
    }

    void LateUpdate()
    {
        if (!m_bNeedLateUpdate)
        {
            return;
        }

        // With no mercenary everything is cleared, including the button handler and the stored
        // package.
        if (m_OperateMercenary == null)
        {
            ActivityTimeLabels.text = string.Empty;
            ActivityStatusLabels.text = string.Empty;
            ActivityDescriptionLabels.text = string.Empty;
            AcitvityEventListener.onClick = null;
            m_OperateActivityPackage = null;
        }
        else
        {
            ActivitiesManager.ActivitiesPackage activityPackage = ActivitiesManager.getActivityPackageWithMercenaryID(m_OperateMercenary.uId);
            // The early return above means the flag is true here, so this branch runs on every
            // rebuild whatever the package comparison gives.
            if (m_OperateActivityPackage != activityPackage || m_bNeedLateUpdate)
            {
                m_OperateActivityPackage = activityPackage;
                // Lets Update refresh the timer again; only the busy-elsewhere branch below can
                // set it back to true.
                m_bFinish = false;
                string atlasName = string.Empty;

                // No package or a conscription-type package means the panel is decided by town and
                // mercenary capacity; any other package type means the mercenary is busy, which
                // the final else handles.
                if (m_OperateActivityPackage == null || m_OperateActivityPackage.type == MercenariesActivities.MERCENARYSTATE.ADDITIONSAID || m_OperateActivityPackage.type == MercenariesActivities.MERCENARYSTATE.STYDING)
                {

                    TownParams townParamsClass = GData.Instance.GetParam<TownParams>();
                    TownUnit theTownUnit = townParamsClass.GetDefaultTown();
                    GameRecordsParams gameRecordsParamClass = GData.Instance.GetParam<GameRecordsParams>();
                    GameRecordParams gameRecordParamsClass = GData.Instance.GetParam<GameRecordParams>();
                    MercenariesActivitiesParams mercenaryActivitesParamsClass = GData.Instance.GetParam<MercenariesActivitiesParams>();

                    // Military count summed over the game records, or 0 when those params are
                    // missing.
                    uint uMercenaryMilitaryCountSUM = (uint)(gameRecordsParamClass != null ? gameRecordsParamClass.getMilitaryCount( SQLUnit.ARMYTYPE.None, (uint)0 ) : 0);
                    uint uActivityMercenaryMilitaryCount = 0;
                    if( mercenaryActivitesParamsClass != null )
                    {
                        // Soldiers in every ADDITIONSAID activity, across all mercenaries, count
                        // toward the town total.
                        foreach (var data in mercenaryActivitesParamsClass.GetAll())
                        {
                            if (data.type == MercenariesActivities.MERCENARYSTATE.ADDITIONSAID)
                            {
                                uActivityMercenaryMilitaryCount += data.uParam1;
                            }
                        }
                    }

                    // Example: 800 townspeople, 150 in records and 60 being conscripted give 1010;
                    // with uMaxPeople 1000 the first branch applies and the town is shown as full.
                    uint uAllPeople = theTownUnit.uAllPeople + uMercenaryMilitaryCountSUM + uActivityMercenaryMilitaryCount;

                    if (uAllPeople >= theTownUnit.uMaxPeople)
                    {
                        //兵力爆表
                        ActivityTimeLabels.text = string.Empty;
                        ActivityDescriptionLabels.text = string.Empty;
                        SQLString._STRINGDATA_ dataStatus = SQLString._STRINGDATA_.GetData(4109);    // 兵力満了
                        ActivityStatusLabels.text = dataStatus.pString;
                        // A full town still offers rank-up when the mercenary can rank up; rented
                        // mercenaries get the refusal handler instead.
                        if (m_OperateMercenary.isUnitRank)
                        {
                            //尚可進化
                            ActivityEventListenerTitle.text = SQLString._STRINGDATA_.GetData(4010).pString;     // 進化強化
                            if (m_OperateMercenary.mercenaryData.bIsRent)
                            {
                                AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                            }
                            else
                            {
                                AcitvityEventListener.onClick = unitRankUp;
                            }
                            // "Activities" is loaded when the button is usable and
                            // "ActivitiesMask" otherwise; onAtlasLoadFinish takes the same sprite
                            // name from either atlas.
                            atlasName = m_OperateMercenary.mercenaryData.bIsRent ? "ActivitiesMask" : "Activities";
                        }
                        else
                        {
                            ActivityEventListenerTitle.text = string.Empty;
                            if (m_OperateMercenary.mercenaryData.bIsRent)
                            {
                                AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                            }
                            else
                            {
                                AcitvityEventListener.onClick = null;
                            }
                            atlasName = "ActivitiesMask";
                        }
                    }
                    else if (m_OperateMercenary.uMaxMilitaryCount > m_OperateMercenary.uMilitaryCount &&
                            theTownUnit.uMaxPeople > theTownUnit.uAllPeople || gameRecordParamsClass.theTutorialsSteps < 59)
                    {
                        //兵力有多並且戦士有空間 或是教學在最重要的主戦大廳之前
                        ActivityTimeLabels.text = "0:0:0";
                        // With no package, Update returns early and this timer text stays; with an
                        // ADDITIONSAID package, Update overwrites it every frame.
                        ActivityDescriptionLabels.text = string.Empty;
                        ActivityStatusLabels.text = string.Empty;

                        if (m_OperateMercenary.mercenaryData.bIsRent)
                        {
                            AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                        }
                        else
                        {
                            AcitvityEventListener.onClick = tapForActives;
                        }

                        ActivityEventListenerTitle.text = SQLString._STRINGDATA_.GetData(4009).pString;     // 出征
                        atlasName = m_OperateMercenary.mercenaryData.bIsRent ? "ActivitiesMask" : "Activities";
                        if (m_OperateActivityPackage != null)
                        {
                            if (m_OperateActivityPackage.type == MercenariesActivities.MERCENARYSTATE.ADDITIONSAID)
                            {
                                string sDescription = string.Format(SQLString._STRINGDATA_.GetString(8516), m_OperateActivityPackage.activityDescription);
                                ActivityDescriptionLabels.text = string.Format("{0}\n{1}", sDescription, SQLString._STRINGDATA_.GetString(4205));
                                ActivityStatusLabels.text = m_OperateActivityPackage.activityDescription;

                                uint aConscriptMercenaryCount = m_OperateActivityPackage.GetParam1ByMercenaryUID( m_OperateMercenary.uId );
                                bool isTimeFinish = m_OperateActivityPackage.CheckFinishTimeByID(m_OperateMercenary.uId);
                                // Applies a finished conscription only once: the count goes to
                                // uAddConscriptCount and m_bFinishChange blocks a repeat. If the
                                // mercenary is already full, the panel switches to the full text
                                // and a masked button with no action.
                                if (isTimeFinish && aConscriptMercenaryCount > 0 && !m_bFinishChange)
                                {
                                    m_OperateMercenary.uAddConscriptCount = aConscriptMercenaryCount;
                                    m_bFinishChange = true;
                                    if (m_OperateMercenary.uMilitaryCount >= m_OperateMercenary.uMaxMilitaryCount)
                                    {
                                        sDescription = string.Format(SQLString._STRINGDATA_.GetString(8516), m_OperateActivityPackage.activityDescription);
                                        ActivityDescriptionLabels.text = string.Format("{0}\n{1}", sDescription, SQLString._STRINGDATA_.GetString(4108));
                                        ActivityStatusLabels.text = m_OperateActivityPackage.activityDescription;
                                        ActivityEventListenerTitle.text = SQLString._STRINGDATA_.GetString(4009);
                                        if (m_OperateMercenary.mercenaryData.bIsRent)
                                        {
                                            AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                                        }
                                        else
                                        {
                                            AcitvityEventListener.onClick = null;
                                        }
                                        atlasName = "ActivitiesMask";
                                    }
                                }
                            }
                            else
                            {
                                if (m_OperateActivityPackage.type == MercenariesActivities.MERCENARYSTATE.STYDING)
                                {
                                    ActivityDescriptionLabels.text = SQLString._STRINGDATA_.GetString(5135);    // 正在等待領主回應
                                    ActivityStatusLabels.text = SQLString._STRINGDATA_.GetString(5148);         // 回應中
                                }
                            }
                        }
                    }
                    else if (m_OperateMercenary.uMilitaryCount >= m_OperateMercenary.uMaxMilitaryCount &&
                             gameRecordParamsClass.theTutorialsSteps >= 59)
                    {
                        //戦士人數已滿和兵力已溢出
                        ActivityTimeLabels.text = string.Empty;
                        ActivityDescriptionLabels.text = string.Empty;
                        SQLString._STRINGDATA_ dataStatus = SQLString._STRINGDATA_.GetData(4108);    //兵數已滿
                        ActivityStatusLabels.text = dataStatus.pString;
                        // With no activity running, the choice between rank-up and a disabled
                        // button follows the same rules as the full-town branch.
                        if (m_OperateActivityPackage == null)
                        {
                            //尚可進化
                            if (m_OperateMercenary.isUnitRank)
                            {
                                ActivityEventListenerTitle.text = SQLString._STRINGDATA_.GetData(4010).pString;     // 進化強化
                                if (m_OperateMercenary.mercenaryData.bIsRent)
                                {
                                    AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                                }
                                else
                                {
                                    AcitvityEventListener.onClick = unitRankUp;
                                }
                                atlasName = m_OperateMercenary.mercenaryData.bIsRent ? "ActivitiesMask" : "Activities";
                            }
                            else
                            {
                                ActivityEventListenerTitle.text = string.Empty;
                                if (m_OperateMercenary.mercenaryData.bIsRent)
                                {
                                    AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                                }
                                else
                                {
                                    AcitvityEventListener.onClick = null;
                                }
                                atlasName = "ActivitiesMask";
                            }
                        }
                        else
                        {
                            // A running conscription on a full mercenary keeps its description,
                            // adds the full text and disables the button, except for the rental
                            // refusal.
                            if (m_OperateActivityPackage.type == MercenariesActivities.MERCENARYSTATE.ADDITIONSAID)
                            {
                                string sDescription = string.Format(SQLString._STRINGDATA_.GetString(8516), m_OperateActivityPackage.activityDescription);
                                ActivityDescriptionLabels.text = string.Format("{0}\n{1}", sDescription, SQLString._STRINGDATA_.GetString(4108));
                                ActivityStatusLabels.text = m_OperateActivityPackage.activityDescription;
                                ActivityEventListenerTitle.text = SQLString._STRINGDATA_.GetString(4009);
                                if (m_OperateMercenary.mercenaryData.bIsRent)
                                {
                                    AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                                }
                                else
                                {
                                    AcitvityEventListener.onClick = null;
                                }
                                atlasName = "ActivitiesMask";
                            }
                            else
                            {
                                if (m_OperateActivityPackage.type == MercenariesActivities.MERCENARYSTATE.STYDING)
                                {
                                    ActivityDescriptionLabels.text = SQLString._STRINGDATA_.GetString(5135);    // 正在等待領主回應
                                    ActivityStatusLabels.text = SQLString._STRINGDATA_.GetString(5148);     // 回應中
                                    ActivityEventListenerTitle.text = SQLString._STRINGDATA_.GetString(4009);   // 出征
                                    if (m_OperateMercenary.mercenaryData.bIsRent)
                                    {
                                        AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                                    }
                                    else
                                    {
                                        AcitvityEventListener.onClick = null;
                                    }
                                    atlasName = "ActivitiesMask";
                                }
                            }
                        }
                    }
                    else
                    {
                        //其他例外（扣在別處等等）
                        ActivityStatusLabels.text = string.Empty;
                        ActivityTimeLabels.text = string.Empty;
                        ActivityDescriptionLabels.text = string.Empty;
                        if (m_OperateMercenary.mercenaryData.bIsRent)
                        {
                            AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                        }
                        else
                        {
                            AcitvityEventListener.onClick = null;
                        }
                        ActivityEventListenerTitle.text = string.Empty;
                        atlasName = "ActivitiesMask";
                    }
                }
                else
                {
                    //不能進行出征（在別的地方）
                    SQLString._STRINGDATA_ dataStatus = SQLString._STRINGDATA_.GetData(29);     // 出撃なし（部隊に編成されているため）
                    ActivityDescriptionLabels.text = dataStatus == null ? string.Empty : dataStatus.pString;
                    ActivityStatusLabels.text = m_OperateActivityPackage == null ? string.Empty : m_OperateActivityPackage.activityDescription;
                    if (m_OperateMercenary.mercenaryData.bIsRent)
                    {
                        AcitvityEventListener.onClick = OnRentMercenaryActionFailed;
                    }
                    else
                    {
                        AcitvityEventListener.onClick = callForActivityPackageActivite;
                    }
                    // Both outcomes load the masked atlas.
                    atlasName = m_OperateMercenary.mercenaryData.bIsRent ? "ActivitiesMask" : "ActivitiesMask";

                    // In this branch the package is not null, and a finished package stops
                    // Update's timer refresh until the next rebuild.
                    m_bFinish = activityPackage.finished;
                }
                // The atlas chosen above is loaded from the Mercenary_Details resources, and
                // onAtlasLoadFinish applies the conscription sprite.
                DownLoadManage.LoadUnit(ActivityDescriptionBackground, true, DownLoadManage.ResourceType.ResourcesType_Default, "Mercenary_Details", atlasName, onAtlasLoadFinish);
            }
        }
        // Cleared on every path, including the no-mercenary path, so the rebuild runs once for
        // each request.
        m_bNeedLateUpdate = false;
    }

    /// <summary>
    /// 招募圖片加載完成
    /// </summary>
    private void onAtlasLoadFinish(GameObject receivedActive)
    {
        ActivityDescriptionBackground.atlas = receivedActive.GetComponent<UIAtlas>();
        ActivityDescriptionBackground.spriteName = "conscription";
        ActivityDescriptionBackground.MakePixelPerfect();
    }

    /// <summary>
    /// 尋求出征.
    /// </summary>
    private void tapForActives(GameObject receivedAskActive)
    {
        // While this mercenary's conscription is still running with a positive count, only a
        // status message is shown and the panel stays visible.
        if( m_OperateActivityPackage != null )
        {//X某個出征活動

            uint aConscriptMercenaryCount = m_OperateActivityPackage.GetParam1ByMercenaryUID(m_OperateMercenary.uId);
            bool isTimeFinish = m_OperateActivityPackage.CheckFinishTimeByID(m_OperateMercenary.uId);
            if (!isTimeFinish && m_OperateActivityPackage.type == MercenariesActivities.MERCENARYSTATE.ADDITIONSAID &&
                aConscriptMercenaryCount > 0)
            {
                Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(5149), null);
                return;
            }
        }
        
        // Hides the panel, the details view and the button before loading ConscriptionDetail;
        // nothing here shows them again.
        gameObjectsActive( this, false );

        RequestFlowManager receiveRequestFlow = RequestFlowManager.currentPatchManage;

        //開啟一個新的介面出來
        DownLoadManage.LoadUI( receiveRequestFlow, true, GLoader.TargetLayer.LoadToUILayer_Current, "MercenaryPrefab", typeof( ConscriptionDetail ).Name, delegate( GameObject receivedOpen )
            {
                Unity3DTools.SetGameObjectActive( MercenaryDetails.self, false );
                ConscriptionDetail theDetailsManager = receivedOpen.GetComponent<ConscriptionDetail>();
                theDetailsManager.operateMercenary = m_OperateMercenary;
            } );
    }

    /// <summary>
    /// 租借不能招募
    /// </summary>
    private void OnRentMercenaryActionFailed(GameObject receivedActive)
    {
        Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(5189), null);
    }

    /// <summary>
    /// 尋求升級.
    /// </summary>
    private void unitRankUp(GameObject receivedAskActive)
    {
        // Hides the panel like tapForActives, then opens UnitRankWND; onLoadUnitRankWNDFinish
        // hands it the mercenary.
        gameObjectsActive(this, false);

        RequestFlowManager receiveRequestFlow = RequestFlowManager.currentPatchManage;

        DownLoadManage.LoadUI(receiveRequestFlow, GLoader.TargetLayer.LoadToUILayer_Current, "MercenaryPrefab", typeof(UnitRankWND).Name,
        onLoadUnitRankWNDFinish);
    }

    private void onLoadUnitRankWNDFinish(GameObject receivedActive)
    {
        Unity3DTools.SetGameObjectActive(MercenaryDetails.self, false);
        UnitRankWND unitRankWND = receivedActive.GetComponent<UnitRankWND>();
        unitRankWND.mercUnit = m_OperateMercenary;
    }

    /// <summary>
    /// GameObject顯示或隱藏.
    /// </summary>
    public static void gameObjectsActive(MercenaryConscription target, bool bValue)
    {
        // A null target is ignored; otherwise the details view, the button and this panel's object
        // are switched together.
        if (target == null)
        {
            return;
        }
        
        Unity3DTools.SetGameObjectActive(target.operateMercenaryDetails, bValue);
        Unity3DTools.SetGameObjectActive(target.AcitvityEventListener, bValue);
        Unity3DTools.SetGameObjectActive(target, bValue);
    }

    /// <summary>
    /// 出征.
    /// </summary>
    private void callForActivityPackageActivite(GameObject receivedActive)
    {
        // Without a package there is no activity to open, so the panel stays as it is.
        if (m_OperateActivityPackage == null)
            return;

        gameObjectsActive(this, false);
        RequestFlowManager receiveRequestFlow = RequestFlowManager.currentPatchManage;
        // finishActive is given as the completion callback and shows the panel again when the
        // activity flow ends.
        m_OperateActivityPackage.selfMessageActive(receiveRequestFlow, finishActive);
    }

    private void finishActive()
    {
        gameObjectsActive(this, true);
    }

    /// <summary>
    /// Overload for callers that pass a GameObject; it ignores the argument and shows the panel
    /// again.
    /// </summary>
    private void finishActive(GameObject receivedActive)
    {
        finishActive();
    }

    /// <summary>
    /// Unlike gameObjectsActive, this also sets whether the component itself is enabled, and it
    /// switches this object before the button and the details view.
    /// </summary>
    private static void monobehaviourActive(MercenaryConscription target, bool bValue)
    {
        if (target == null)
        {
            return;
        }
        Unity3DTools.SetGameObjectActive(target, bValue);
        target.SetMonoBehaviourActive(bValue);
        Unity3DTools.SetGameObjectActive(target.AcitvityEventListener, bValue);
        Unity3DTools.SetGameObjectActive(target.operateMercenaryDetails, bValue);
    }
}
