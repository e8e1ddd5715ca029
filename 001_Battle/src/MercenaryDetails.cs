/*
 * Shows one mercenary's detail panel: it fills labels and sprites from a MercenaryUnit and its
 * cached data record, loads the portrait atlas, and wires the exit, talk, equip, lock, dismiss and
 * point buttons. One live instance is held in a static field; Awake destroys any earlier one, and
 * awakeSelf reactivates it and redraws. mercUpDate fills the display and then calls setListener,
 * and both read the unit and the record cached by the mercenaryUnit setter. Lock and dismiss post
 * server requests whose replies update local stores. The portrait tweens between a detail
 * transform and an enlarged display transform, and the rest of the panel is hidden while it is
 * enlarged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.GameRecord;
using static ObleFen.GameManager.GData;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.RentMercenaries;
using ObleFen.GameManager.User;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameData.SQLNiceTalk;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLItem;
using ObleFen.GameData.SQLString;

using Object = UnityEngine.Object;

/// <summary>
/// RequireComponent makes sure the frame component sits on this object, which onChangeDetailsSize
/// relies on when it fetches it with GetComponent.
/// </summary>
[RequireComponent(typeof(MercenaryDetails_Frame))]
[AddComponentMenu(null)]
/// <summary> 雇佣兵详细属性面板 </summary> 
public class MercenaryDetails : MonoBehaviour
{
    /// <summary>
    /// Holds the lock state most recently requested, not a confirmed one; Lock sends it and copies
    /// it into the unit only when the reply arrives.
    /// </summary>
    private LOCKSTATE m_LockState = LOCKSTATE.off;

    #region 组件
    public UIEventListener ExitBtn;
    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel AttackLabel;
    public UILabel DefenseLabel;
    public UILabel DominateLabel;
    public UILabel m_ForceCountLabel;
    public UISprite Face;
    public Transform m_DisplayTransform;
    public Transform m_DetailsTransform;
    public Transform m_DisplayTransformFix;
    public Transform m_DetailTransformFix;
    public GameObject m_ButtonRoot;
    public GameObject m_DetialRoot;
    public GameObject m_LabelRoot;
    public GameObject m_ExpBar;
    public UIEventListener m_NarrowBtn;
    public UIEventListener m_EnlargeBtn;

    public UISlider BarExp;
    public UILabel BarExpPercentLabel;
    public UISprite Rarity;
    public UISprite Army_mark;
    public UISprite LockState;
    public UISprite EquipIcon;
    public UISprite ForceRank;
    public UISprite m_NiceValuePic;

    public UIEventListener LockBtn;
    public UIEventListener TalkBtn;
    public UIEventListener EquipBtn;
    public UIEventListener FireBtn;
    public UIEventListener PointBtn;
    public UILabel NiceLabel;
    public UILabel PointLabel;
    public GameObject m_NiceBG;
    #endregion

    /// <summary>
    /// Multiplier from the portrait's pixel-perfect scale to its enlarged scale. mercUpDate lowers
    /// it to 0.8 for full-body pictures.
    /// </summary>
    public float m_fScaleRate = 1.7f;
    /// <summary>
    /// Used as the tween duration in both directions, enlarging and resetting.
    /// </summary>
    public float m_fScaleSpeed = 0.5f;

    /// <summary>
    /// The single live panel. Awake destroys the previous holder before it stores the new one.
    /// </summary>
    [HideInInspector]
    static MercenaryDetails g_Self = null;
    /// <summary>
    /// Re-fetches the unit from MercenariesParams by its uId so the panel shows the stored copy;
    /// assigning through the property also refreshes the cached data record. It does nothing when
    /// there is no target or no unit.
    /// </summary>
    public static void updateMercenaryUnit(MercenaryDetails theTarget)
    {
        if (theTarget == null || theTarget.mercenaryUnit == null)
            return;

        MercenariesParams mercenaryParams = GData.Instance.GetParam<MercenariesParams>();
        theTarget.mercenaryUnit = mercenaryParams.GetMercenary(theTarget.mercenaryUnit.uId);
    }

    [HideInInspector]
    MercenaryUnit m_recordMercenaryUnit;
    /// <summary>
    /// The setter keeps m_recordMercenaryData in step with the unit, and is set to null when the
    /// unit is null; most methods here check both fields before using them.
    /// </summary>
    public MercenaryUnit mercenaryUnit
    {
        get { return m_recordMercenaryUnit; }
        set
        {
            m_recordMercenaryUnit = value;
            if (m_recordMercenaryUnit != null)
            {
                m_recordMercenaryData = m_recordMercenaryUnit.mercenaryData;
            }
            else
            {
                m_recordMercenaryData = null;
            }
        }
    }
    [HideInInspector]
    _MERCENARYDATA_ m_recordMercenaryData;

    #region 生命管理
    /// <summary>
    /// 让具体沉睡的己方对象苏醒.
    /// </summary>
    public static void awakeSelf()
    {
        // Does nothing when no panel has been created.
        if (g_Self == null)
            return;

        // Reactivates the panel, then redraws it from the current unit.
        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(g_Self, true);
        g_Self.mercUpDate();
    }

    /// <summary>
    /// 自身对象的外部获取
    /// </summary>
    public static MercenaryDetails self
    {
        get { return g_Self; }
    }

    private void Awake()
    {
        // Removes the earlier panel first, so only one detail panel exists at a time.
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;

        // Tooltip for the nice-value background, built once for the panel's lifetime.
        CommonTooltip.Create(m_NiceBG, _STRINGDATA_.GetString(5252), false);
    }

    /// <summary>
    /// 点击关闭的用户.
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onExitButtonClick(GameObject receivedActive)
    {
        // Closing also removes the frame's mainControll object; destroying this object then
        // triggers OnDestroy, which notifies Mercenary.self.
        if (MercenaryDetails_Frame.self != null)
        {
            Unity3DTools.DestroyGameObject(MercenaryDetails_Frame.self.mainControll);
        }
        Unity3DTools.DestroyGameObject(gameObject);
    }

    /// <summary>
    /// 点击对话的响应
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onTalkButtonClick(GameObject receivedActive)
    {
        // Ignored unless the frame is in Activits mode; onChangeFullSize switches it to None, so
        // the talk button does nothing while the portrait is enlarged.
        if (MercenaryDetails_Frame.self == null || MercenaryDetails_Frame.self.currentSelect != MercenaryDetails_Frame.MAINTYPE.Activits)
            return;

        // The talk window loads asynchronously and receives the unit in onTalkWndLoadFinish.
        DownLoadManage.LoadUI(TalkBtn, true, TargetLayer.Map, "TalkPrefab", (typeof(TalkWND)).Name, onTalkWndLoadFinish);
    }

    /// <summary>
    /// 载入对话界面完成.
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onTalkWndLoadFinish(GameObject receivedActive)
    {
        TalkWND receivedTalk = receivedActive.GetComponent<TalkWND>();

        // Hands the talk window the unit this panel shows.
        receivedTalk.talkMercenaryUnit = m_recordMercenaryUnit;
    }

    /// <summary>
    /// 点击装备的响应
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onEquipButtonClick(GameObject receivedActive)
    {
        // Uses the same Activits guard as the talk button.
        if (MercenaryDetails_Frame.self == null || MercenaryDetails_Frame.self.currentSelect != MercenaryDetails_Frame.MAINTYPE.Activits)
            return;

        DownLoadManage.LoadUI(EquipBtn, TargetLayer.Map, "Bag", (typeof(EquipmentWND)).Name, onEquipmentWNDLoadFinish);
    }

    private void onEquipmentWNDLoadFinish(GameObject receivedActive)
    {
        // Hides this panel while the equipment window is open and gives the window a reference
        // back to it; that reference is set before StartCode is called.
        Unity3DTools.SetGameObjectActive(this, false);
        EquipmentWND tempCEWND = receivedActive.GetComponent<EquipmentWND>();
        tempCEWND.operateMercenaryDetails = this;
        tempCEWND.StartCode();
    }

    private void OnEnable()
    {
        // Picks up whatever MercenariesParams now holds for this uId and redraws it.
        updateMercenaryUnit(this);
        mercUpDate();

        if (MercenaryDetails_Frame.self != null)
        {
            // mercUpDate forces Activits, so the frame's own current selection is applied again
            // afterwards.
            MercenaryDetails_Frame.setControllStatus(MercenaryDetails_Frame.self.currentSelect);
        }
    }

    private void OnDisable()
    {
        // Disabling, including the hide done for the equipment window, also removes the frame's
        // mainControll object.
        Unity3DTools.DestroyGameObject(MercenaryDetails_Frame.self.mainControll);
    }
    #endregion

    /// <summary>
    /// 设置响应事件.
    /// </summary>
    public void setListener()
    {
        // With no unit or record there is nothing to show, so the panel closes itself.
        if (m_recordMercenaryUnit == null || m_recordMercenaryData == null)
        {
            onExitButtonClick(null);
            return;
        }

        ExitBtn.onClick = onExitButtonClick;

        // 如果是租赁雇佣兵进来不能解雇相关信息
        if (m_recordMercenaryUnit.mercenaryData.bIsRent == true)
        {
            // A rented mercenary has no experience, nice value or dismiss controls on this panel.
            Unity3DTools.SetGameObjectActive(m_ExpBar.gameObject, false);
            Unity3DTools.SetGameObjectActive(BarExpPercentLabel, false);
            Unity3DTools.SetGameObjectActive(NiceLabel.gameObject, false);
            Unity3DTools.SetGameObjectActive(FireBtn.gameObject, false);
        }

        // 建立是否显示对话按钮.
        if (TalkBtn != null)
        {
            // The talk button shows only when the talk record for uDid yields non-empty text for
            // the current nice value; without a record theTalk stays empty and the button is
            // hidden.
            string theTalk = string.Empty;
            _NICETALKDATA_ nTData = _NICETALKDATA_.GetData(m_recordMercenaryUnit.uDid);
            if (nTData != null)
            {
                theTalk = nTData.friendlyTalk(m_recordMercenaryUnit.uNiceValue);
            }

            NGUITools.SetActive(TalkBtn.gameObject, string.IsNullOrEmpty(theTalk) == false);
            TalkBtn.onClick = onTalkButtonClick;
        }

        // 建立是否显示装备数据
        if (EquipBtn != null)
        {
            // Rented mercenaries get no equip button. Otherwise the item icon atlas loads
            // asynchronously, and its callback sets the sprite to the item's pColor name.
            if (m_recordMercenaryUnit.mercenaryData.bIsRent == true)
            {
                Unity3DTools.SetGameObjectActive(EquipBtn, false);
            }
            else
            {
                ItemUnit mercenaryEquip = m_recordMercenaryUnit.EquipItemUnit;
                if (mercenaryEquip != null)
                {
                    _ITEMDATA_ itemData = mercenaryEquip.ItemData;

                    DownLoadManage.LoadUnit(EquipBtn, DownLoadManage.ResourceType.Dynamic, "Item", itemData.pAtlasName, "icon", atlas =>
                    {
                        EquipIcon.atlas = atlas.GetComponent<UIAtlas>();
                        EquipIcon.spriteName = itemData.pColor;
                        EquipIcon.MakePixelPerfect();
                    });
                }
                else
                {
                    // Clears the icon when nothing is equipped so an earlier icon does not remain.
                    EquipIcon.atlas = null;
                    EquipIcon.spriteName = string.Empty;
                }

                EquipBtn.onClick = onEquipButtonClick;
            }
        }

        // 建立是否显示锁定事件
        if (LockBtn != null)
        {
            if (m_recordMercenaryUnit.mercenaryData.bIsRent == true)
            {
                Unity3DTools.SetGameObjectActive(LockBtn.gameObject, false);
            }
            else
            {
                // The sprite name is the enum name: bIsLock true casts 1 to "on", false casts 0 to
                // "off".
                LockState.spriteName = (LOCKSTATE)(m_recordMercenaryUnit.bIsLock ? 1 : 0) + "";
                LockBtn.onClick = lockTipMessage;
            }
        }

        // The handler is assigned only for unlocked, unrented records; whether the button is
        // visible is decided every frame in Update.
        if (FireBtn != null && m_recordMercenaryData.isLock != true && m_recordMercenaryData.bIsRent != true)
        {
            FireBtn.onClick = Fire =>
            {
                // Asks for confirmation with string 4013 formatted with the shown name, and
                // dismisses only on confirm.
                Message.ChooseMessage(this, string.Format(_STRINGDATA_.GetData(4013).pString, NameLabel.text), fireCurrentMerc, false);
            };
        }

        if (PointBtn != null)
        {
            PointBtn.onClick = x =>
            {
                // The callback passes the unit to the point window once it has been created.
                PointWND.Create(PointBtn, true, delegate ()
                {
                    UIBase<PointWND>.Self.operateMercenary = m_recordMercenaryUnit;
                });
            };
        }
    }

    #region 功能实现.
    /// <summary>
    /// 解雇本单位的具体实现.
    /// </summary>
    private void fireCurrentMerc()
    {
        // Builds the dismiss parameters from the unit, adds the session through pushSID and posts
        // them; the reply is handled in onDismissMercenaryResponse.
        Dictionary<string, string> requestParams = m_recordMercenaryUnit.getDismissParams();
        RequestFlowManager.postRequest("mercdismiss_.php"
                                        , ClientParams.pushSID(requestParams)
                                        , onDismissMercenaryResponse);
    }

    /// <summary>
    /// 解雇雇佣兵请求回复.
    /// </summary>
    /// <param name="receivedParams"></param>
    private void onDismissMercenaryResponse(BaseParams receivedParams)
    {
        // One JSON reply updates several stores: the rent list is replaced, the user parameters
        // are updated, and the mercenary, its skills and the affected game records are changed.
        MercenaryDismissResponse dismissResponse = new MercenaryDismissResponse(receivedParams.jsonObject);

        RentMercenariesParams tempRLWND = new RentMercenariesParams(receivedParams.jsonObject);
        GData.Instance.SetParam<RentMercenariesParams>(tempRLWND);

        // 6.keep_of_user相关.
        ComplexUserResponseParams tempUserResponseParams = new ComplexUserResponseParams(receivedParams.jsonObject);
        UserParams tempUserParams = GData.Instance.GetParam<UserParams>();
        tempUserResponseParams.updateAboutUserParams(tempUserParams);

        // Removal uses the uId of the mercenary named in the reply, not the one this panel shows.
        MercenaryUnit theMercenaryUnit = dismissResponse.deleteMercenary;
        MercenariesParams mercenaryParams = GData.Instance.GetParam<MercenariesParams>();
        mercenaryParams.Remove(theMercenaryUnit.uId);
        MercenarySkillsParams msParams = GData.Instance.GetParam<MercenarySkillsParams>();
        msParams.removeWithMercenaryID(theMercenaryUnit.uId);

        GameRecordsParams gameRecordParams = GData.Instance.GetParam<GameRecordsParams>();
        gameRecordParams.replace(dismissResponse.effectGameRecords);

        // The panel and the open confirmation message close only after every store has been
        // updated.
        Unity3DTools.DestroyGameObject(gameObject);
        Message.destroyCurrent();
    }
    #endregion

    /// <summary>
    /// 刷帧显示.
    /// </summary>
    private void Update()
    {
        // Runs every frame, so dismiss availability follows lock and activity changes made
        // elsewhere.
        if (m_recordMercenaryUnit == null)
        {
            Unity3DTools.SetGameObjectActive(FireBtn, false);
            Unity3DTools.SetGameObjectActive(LockBtn, false);
        }
        else
        {
            // 检擦解雇按钮.
            ActivitiesManager.ActivitiesPackage tempActiviesPackage = ActivitiesManager.getActivityPackageWithMercenaryID(m_recordMercenaryUnit.uId);
            // With no activity the button needs the unit unlocked, not system-locked and not
            // rented; with an activity its type must also be neither Rescue nor SearchItem. For
            // example, an unlocked mercenary on a Rescue activity gets no dismiss button.
            bool bIsEnabledDismiss = tempActiviesPackage == null ? !m_recordMercenaryUnit.bIsLock && !m_recordMercenaryUnit.bSystemLock && !m_recordMercenaryData.bIsRent : 
                                                                    tempActiviesPackage.type != MercenariesActivities.MERCENARYSTATE.Rescue && tempActiviesPackage.type != MercenariesActivities.MERCENARYSTATE.SearchItem &&
                                                                    !m_recordMercenaryUnit.bIsLock && !m_recordMercenaryUnit.bSystemLock && !m_recordMercenaryData.bIsRent;

            Unity3DTools.SetGameObjectActive(FireBtn, bIsEnabledDismiss);
            // The lock button is toggled only for owned mercenaries and is hidden while a system
            // lock applies.
            if (!m_recordMercenaryData.bIsRent)
            {
                Unity3DTools.SetGameObjectActive(LockBtn, !m_recordMercenaryUnit.bSystemLock);
            }
        }
    }

    #region 界面刷新.
    /// <summary> 更新和显示雇佣兵信息 </summary>
    public void mercUpDate()
    {
        // Nothing is drawn without both a unit and its record.
        if (m_recordMercenaryUnit == null || m_recordMercenaryData == null)
            return;

        MercenaryDetails_Frame.setControllStatus(MercenaryDetails_Frame.MAINTYPE.Activits);

        setDetialDisplay();

        // Full-body pictures come from the "image_max" atlas with sprite "max"; the others use
        // "image" with sprite "m".
        string pAtlas = "image";
        if (m_recordMercenaryData.bAllBodyPic) { pAtlas = "image" + "_max"; }

        // The portrait loads asynchronously, so the scale and position setup below runs in the
        // callback, after setListener has already run.
        DownLoadManage.LoadUnit(Face, DownLoadManage.ResourceType.Dynamic, "Mercenaries", m_recordMercenaryData.MercenariesImageFloader, pAtlas, receivedAtlas =>
        {
            Face.atlas = receivedAtlas.GetComponent<UIAtlas>();
            Face.spriteName = pAtlas == "image" ? "m" : "max";
            if (m_recordMercenaryData.bAllBodyPic)
            {
                m_fScaleRate = 0.8f;
            }

            // After MakePixelPerfect the portrait's scale becomes the detail transform's scale,
            // the reset target, and the display scale is that times m_fScaleRate; a scale of 1
            // with the default 1.7 gives 1.7.
            Face.MakePixelPerfect();

            // Full-body pictures sit at the detail position shifted by the Origin offsets.
            Face.transform.localPosition = m_recordMercenaryData.bAllBodyPic ? m_DetailsTransform.localPosition + new Vector3(m_recordMercenaryData.fAllBodyPicOriginPADX,
                                                                                                               m_recordMercenaryData.fALLBodyPicOriginPADY,
                                                                                                               0f) : m_DetailsTransform.localPosition;
            m_DetailsTransform.localScale = Face.transform.localScale;

            m_DisplayTransform.localScale = Face.transform.localScale * m_fScaleRate;
            // Starts in the detail size, with only the enlarge button active.
            Unity3DTools.SetGameObjectActive(m_EnlargeBtn, true);
            m_EnlargeBtn.onClick = onChangeFullSize;

            Unity3DTools.SetGameObjectActive(m_NarrowBtn, false);
            m_NarrowBtn.onClick = null;
        });

        // Button wiring runs right away and does not wait for the portrait load.
        setListener();
    }

    /// <summary>
    /// 放大.
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onChangeFullSize(GameObject receivedActive)
    {
        // Enlarging is allowed only in Activits mode, which also stops repeated clicks from
        // starting a second tween.
        if (MercenaryDetails_Frame.self == null || MercenaryDetails_Frame.self.currentSelect != MercenaryDetails_Frame.MAINTYPE.Activits)
            return;

        Unity3DTools.SetGameObjectActive(m_EnlargeBtn, false);
        m_EnlargeBtn.onClick = null;
        // Removes the portrait's own click listener and collider and clears both button handlers.
        endActiveBehaviour();

        // Hides the panel's other roots and the parent interface, then sets the frame to None so
        // talk, equip and enlarge are ignored while enlarged.
        setGameObjectActive(false);
        if (Mercenary.self != null)
        {
            Mercenary.self.setInterfaceScence(false);
        }

        MercenaryDetails_Frame.setControllStatus(MercenaryDetails_Frame.MAINTYPE.None);

        // 修正位移.
        m_DisplayTransformFix.localPosition = m_DisplayTransform.localPosition;
        // The enlarged offset adds fAllBodyPicPADX to x and fAllBodyPicPADY to y. The reset path
        // adds the Origin offsets to x and y in their named order.
        Vector3 transformPosition = m_recordMercenaryData.bAllBodyPic ? m_DisplayTransform.transform.localPosition + new Vector3(m_recordMercenaryData.fAllBodyPicPADX, m_recordMercenaryData.fAllBodyPicPADY, 0) : m_DisplayTransform.localPosition;
        // With a display position of (0,0,0) and PAD offsets of (10,-20), the tween target lands
        // at (10,-20,0).
        m_DisplayTransformFix.localPosition = transformPosition;
        m_DisplayTransformFix.localScale = m_DisplayTransform.localScale;
        m_DisplayTransformFix.localRotation = m_DisplayTransform.localRotation;

        // The tween runs from the detail transform to the copy built in m_DisplayTransformFix.
        TweenTransform tTween = TweenTransform.Begin(Face.gameObject, m_fScaleSpeed, m_DetailsTransform, m_DisplayTransformFix);

        // setDetailsFullActive runs once now and again when the tween ends, so the narrow button
        // is usable at once.
        tTween.onFinished = setDetailsFullActive;

        setDetailsFullActive(null);
    }

    /// <summary>
    /// 设置放大效果之后.
    /// </summary>
    /// <param name="tween"></param>
    private void setDetailsFullActive(UITweener tween)
    {
        // The narrow button is the only way back to the detail size.
        Unity3DTools.SetGameObjectActive(m_NarrowBtn, true);
        m_NarrowBtn.onClick = onChangeDetailsSize;

        if (m_recordMercenaryData.bAllBodyPic)
        {
            // Full-body pictures get an ImageSizeController while enlarged; onChangeDetailsSize
            // removes it.
            ImageSizeController.Get(Face.transform.parent.gameObject, Face);
        }
    }

    /// <summary>
    /// 复位.
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onChangeDetailsSize(GameObject receivedActive)
    {
        // Reverses onChangeFullSize: the tween runs from the display transform to the detail
        // position, shifted by the Origin offsets for full-body pictures.
        Unity3DTools.SetGameObjectActive(m_NarrowBtn, false);
        m_NarrowBtn.onClick = null;
        endActiveBehaviour();

        //设置复位
        m_DetailTransformFix.localPosition = m_DetailsTransform.localPosition;
        Vector3 transformPosition = m_recordMercenaryData.bAllBodyPic ? m_DetailsTransform.localPosition + new Vector3(m_recordMercenaryData.fAllBodyPicOriginPADX, m_recordMercenaryData.fALLBodyPicOriginPADY, 0f) : m_DetailsTransform.localPosition;
        m_DetailTransformFix.localPosition = transformPosition;
        m_DetailTransformFix.localScale = m_DetailsTransform.localScale;
        m_DetailTransformFix.localRotation = m_DetailsTransform.localRotation;

        TweenTransform tTween = TweenTransform.Begin(Face.gameObject, m_fScaleSpeed, m_DisplayTransform, m_DetailTransformFix);

        // The panel's roots, the parent interface, the Activits mode and the enlarge button are
        // restored only once the tween has finished.
        tTween.onFinished = delegate (UITweener tween)
        {
            setGameObjectActive(true);

            if (Mercenary.self != null)
            {
                Mercenary.self.setInterfaceScence(true);
            }

            // The RequireComponent attribute means this lookup finds the frame component on the
            // same object.
            MercenaryDetails_Frame theController = gameObject.GetComponent<MercenaryDetails_Frame>();
            if (theController != null)
            {
                theController.currentSelect = MercenaryDetails_Frame.MAINTYPE.Activits;
            }

            Unity3DTools.SetGameObjectActive(m_EnlargeBtn, true);
            m_EnlargeBtn.onClick = onChangeFullSize;

            // The main control frame is shown again only when its selection is Command.
            if (MainControll_Frame.self.currentSelect == MainControll_Frame.MAINTYPE.Command)
            {
                Unity3DTools.SetGameObjectActive(MainControll_Frame.self, true);
            }

            if (m_recordMercenaryData.bAllBodyPic)
            {
                ImageSizeController.DestroyImageSizeController(Face.transform.parent.gameObject);
            }
        };
    }

    /// <summary>
    /// Sends the unit's id and the requested state as an integer (off 0, on 1). The reply callback
    /// copies that state into bIsLock and the lock sprite without reading the reply, then closes
    /// the open message.
    /// </summary>
    public void Lock()
    {
        Dictionary<string, string> requestParams = new Dictionary<string, string>();
        requestParams.Add("tomercid", m_recordMercenaryUnit.uId.ToString());
        requestParams.Add("merclock", ((int)m_LockState).ToString());

        RequestFlowManager.postRequest("mercchangelock_.php",
            ClientParams.pushSID(requestParams), receivedParams =>
            {
        m_recordMercenaryUnit.bIsLock = m_LockState == LOCKSTATE.on;
                LockState.spriteName = m_LockState.ToString();
            Message.destroyCurrent();
            });
    }
    /// <summary>
    /// Uses string 4014 when the unit is locked and 4015 otherwise. On confirm it requests the
    /// opposite state: a locked unit gets off, so Lock sends merclock "0".
    /// </summary>
    public void lockTipMessage(GameObject receivedOpen)
    {
        bool isLock = m_recordMercenaryUnit.bIsLock;
        uint tipType = (uint)(isLock ? 4014 : 4015);
        Message.ChooseMessage(this, string.Format(_STRINGDATA_.GetData(tipType).pString, NameLabel.text), () =>
        {
            lockState = (LOCKSTATE)(isLock ? 0 : 1);
        }, false);
    }

    /// <summary>
    /// The order matters: the casts in setListener and lockTipMessage and the integer sent by Lock
    /// assume off is 0 and on is 1.
    /// </summary>
    public enum LOCKSTATE:int
    { off , on}

    /// <summary>
    /// Each assignment sends a lock request, even when the value does not change.
    /// </summary>
    public LOCKSTATE lockState
    {
        get { return m_LockState; }
        set
        {
            m_LockState = value;
            Lock();
        }
    }

    /// <summary> 刷新和显示雇佣兵详细属性面板 </summary> 
    void setDetialDisplay()
    {
        // With no unit the labels are blanked, the point button is hidden and the slider is set to
        // NaN.
        if (m_recordMercenaryUnit == null || m_recordMercenaryData == null)
        {
            NameLabel.text = string.Empty;
            LevelLabel.text = string.Empty;
            AttackLabel.text = string.Empty;
            DefenseLabel.text = string.Empty;
            DominateLabel.text = string.Empty;
            NiceLabel.text = string.Empty;
            Army_mark.spriteName = string.Empty;
            Rarity.spriteName = string.Empty;
            Unity3DTools.SetGameObjectActive(PointBtn, false);
            BarExp.sliderValue = float.NaN;
            BarExp.GetComponentInChildren<UILabel>().text = string.Empty;
        }
        else
        {
            NameLabel.text = m_recordMercenaryData.pName;
            LevelLabel.text = m_recordMercenaryUnit.uLevel.ToString();
            AttackLabel.text = m_recordMercenaryUnit.uAttack.ToString();
            DefenseLabel.text = m_recordMercenaryUnit.uDefence.ToString();
            DominateLabel.text = m_recordMercenaryUnit.uMaxMilitaryCount.ToString();

            // A rented mercenary shows neither a nice value nor its icon.
            if (m_recordMercenaryData.bIsRent) { NiceLabel.text = string.Empty; Unity3DTools.SetGameObjectActive(m_NiceValuePic.gameObject, false); }
            else { NiceLabel.text = m_recordMercenaryUnit.uNiceValue.ToString(); }

            // The force and rarity values, written as strings, are used directly as sprite names.
            Army_mark.spriteName = m_recordMercenaryData.force + "";
            Army_mark.MakePixelPerfect();
            Rarity.spriteName = m_recordMercenaryData.rarity + "";
            Rarity.MakePixelPerfect();

            //--特别提醒，此处开始实现属于分配点数信息的放置
            uint leftValue = m_recordMercenaryUnit.uLeftPoints;
            // The point button shows only while unspent points remain, and the label is blank at
            // zero.
            Unity3DTools.SetGameObjectActive(PointBtn, m_recordMercenaryUnit != null && leftValue != 0);
            Unity3DTools.SetGameObjectActive(PointBtn, leftValue != 0);
            //--所有雇佣兵属性点结束
            PointLabel.text = leftValue > 0 ? leftValue.ToString() : string.Empty;

            UIAtlas.Sprite componetnWithSprite = ForceRank.GetAtlasSprite();
            // The force bar's width is the sprite's outer width times nForceRank; for example,
            // width 20 at rank 3 gives 60.
            ForceRank.transform.localScale = new Vector3(componetnWithSprite.outer.width * m_recordMercenaryUnit.nForceRank, componetnWithSprite.outer.height, ForceRank.transform.localScale.z);
            ForceRank.MakePixelPerfect();
            BoxCollider tempForceGC = ForceRank.transform.parent.gameObject.GetComponent<BoxCollider>();
            // After MakePixelPerfect the parent's collider is sized to the bar's x scale and
            // centred at minus half of it, for example size 60 and centre -30.
            tempForceGC.center = new Vector3(-(ForceRank.transform.localScale.x / 2), tempForceGC.center.y, tempForceGC.center.z);
            tempForceGC.size = new Vector3(ForceRank.transform.localScale.x, tempForceGC.size.y, tempForceGC.size.z);

            CommonTooltip.Create(tempForceGC.gameObject, string.Format(_STRINGDATA_.GetString(11015), m_recordMercenaryUnit.ForceData.pName), false);

            if (m_ForceCountLabel != null)
            {
                // Owned mercenaries show their current troop count; rented ones show the maximum.
                m_ForceCountLabel.text = !m_recordMercenaryData.bIsRent ? m_recordMercenaryUnit.uMilitaryCount.ToString() : m_recordMercenaryUnit.uMaxMilitaryCount.ToString();
            }

            BarExp.sliderValue = m_recordMercenaryUnit.fExpProportion;
            BarExpPercentLabel.text = m_recordMercenaryUnit.pExpFormat;

            // At maximum experience the bar gets tooltip 4017.
            if (m_recordMercenaryUnit.pExpFormat.Equals("MAX"))
            {
                CommonTooltip.Create(m_ExpBar, _STRINGDATA_.GetString(4017), false);
            }
        }
    }

    /// <summary> 设置对象失活 </summary> 
    /// <param name="bValue">控制用参数</param>
    void setGameObjectActive(bool bValue)
    {
        // Hides or shows the button, detail, label and experience roots together; the enlarge and
        // reset paths use it.
        Unity3DTools.SetGameObjectActive(m_ButtonRoot, bValue);
        Unity3DTools.SetGameObjectActive(m_DetialRoot, bValue);
        Unity3DTools.SetGameObjectActive(m_LabelRoot, bValue);
        Unity3DTools.SetGameObjectActive(m_ExpBar, bValue);
    }

    /// <summary>
    /// 关闭按钮的株连关闭事件.
    /// </summary>
    void OnDestroy()
    {
        // Notifies the parent interface on any destruction, whether from the exit button or from a
        // dismissal.
        if (Mercenary.self != null)
        {
            Mercenary.self.subWndDestoryActive();
        }
    }

    /// <summary>
    /// 让目标停止相关控制事件.
    /// </summary>
    void endActiveBehaviour()
    {
        // Both buttons lose their handlers; each transition then sets up only the one button it
        // needs.
        m_EnlargeBtn.onClick = null;
        m_NarrowBtn.onClick = null;
        Unity3DTools.DestroyMonoBehaviour(Face.GetComponent<UIEventListener>());
        Unity3DTools.DestroyMonoBehaviour(Face.GetComponent<BoxCollider>());
    }
    #endregion
}
