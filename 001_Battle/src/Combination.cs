/*
 * Drives a mercenary combination panel. A target mercenary (operateToMercenary) and an optional
 * source mercenary (operateFromMercenary) decide which of the add-skill, level-up and select
 * buttons appear and what the Face sprite shows. Assigning the target runs setListener, which
 * rebuilds the buttons and the portrait. Each button click first runs onButtonClick to hide and
 * unhook every button. It then either opens a window loaded through DownLoadManage or shows a
 * status message, and both are handed setListener as the way to bring the buttons back: the
 * windows get it by name through m_TargetMethod. The three opened windows are kept in fields so
 * that reopening one, or OnDestroy, can remove them.
 */
using System;
using UnityEngine;

[AddComponentMenu(null)]
public class Combination : MonoBehaviour
{
    public UIEventListener AddSkillBtn;
    public UIEventListener UpSkillLVBtn;
    public UIEventListener SelectBtn;
    public UIEventListener BackBtn;
    public UISprite Face;
    public UISprite Title;

    /// <summary>
    /// Handles to the windows opened by the three buttons. Each is destroyed before its window is
    /// loaded again, and again in OnDestroy.
    /// </summary>
    private SelectCompoundMerc m_RecordSelectCompound;
    private SelectAddSkill m_RecordAddSkill;
    private SelectUpLvSkill m_RecordSkillLevelUp;

    [HideInInspector]
    private ObleFen.GameManager.Mercenary.MercenaryUnit m_OperateFromMercenary;
    public ObleFen.GameManager.Mercenary.MercenaryUnit operateFromMercenary
    {
        get { return m_OperateFromMercenary; }
        set { m_OperateFromMercenary = value; }
    }

    [HideInInspector]
    private ObleFen.GameManager.Mercenary.MercenaryUnit m_OperateToMercenary;
    /// <summary>
    /// Setting the target rebuilds the buttons and portrait at once, but setting the source does
    /// not. Assign the source before the target if the panel should reflect it.
    /// </summary>
    public ObleFen.GameManager.Mercenary.MercenaryUnit operateToMercenary
    {
        get { return m_OperateToMercenary; }
        set 
        { 
            m_OperateToMercenary = value;
            setListener();
        }
    }

    private void OnEnable()
    { 
        // Drops the source if it is null or can no longer be found by uId in the mercenary store.
        // The target is left as it is.
        ObleFen.GameManager.Mercenary.MercenariesParams _mercenariesParams = ObleFen.GameManager.GData.Instance.GetParam<ObleFen.GameManager.Mercenary.MercenariesParams>();

        if (m_OperateFromMercenary == null || _mercenariesParams.GetMercenary(m_OperateFromMercenary.uId) == null)
        {
            operateFromMercenary = null;
        }
    }

    private void OnDestroy()
    {
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_RecordSelectCompound);
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_RecordAddSkill);
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_RecordSkillLevelUp);
    }

    /// <summary>
    /// Hides the MercenaryDetails exit button when one exists, then hides and unhooks all four
    /// buttons so none can be clicked while a window or message is pending. setListener reverses
    /// this.
    /// </summary>
    private void onButtonClick()
    { 
        if (MercenaryDetails.self != null)
        { 
            ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(MercenaryDetails.self.ExitBtn, false);
        }

        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(AddSkillBtn, false);
        AddSkillBtn.onClick = null;

        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(UpSkillLVBtn, false);
        UpSkillLVBtn.onClick = null;

        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(SelectBtn, false);
        SelectBtn.onClick = null;

        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(BackBtn, false);
        BackBtn.onClick = null;
    }

    private void onSelectButtonClick(GameObject receivedActive)
    { 
        onButtonClick();

        ObleFen.GameManager.Mercenary.MercenariesParams _mercenariesParams = ObleFen.GameManager.GData.Instance.GetParam<ObleFen.GameManager.Mercenary.MercenariesParams>();
        System.Collections.Generic.List<ObleFen.GameManager.Mercenary.MercenaryUnit> _mercenariesNotLock = _mercenariesParams.getMercenariesNotLock();
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_RecordSelectCompound);

        // Candidates are the unlocked mercenaries minus the target, the current source, rented
        // ones and any tied to an activity package. For example, five unlocked with one rented and
        // one being the target leave three, provided none has an activity package.
        System.Collections.Generic.List<ObleFen.GameManager.Mercenary.MercenaryUnit> _ableMerc = new System.Collections.Generic.List<ObleFen.GameManager.Mercenary.MercenaryUnit>();
        foreach (ObleFen.GameManager.Mercenary.MercenaryUnit _mercenarie in _mercenariesNotLock)
        { 
            if (null != m_OperateToMercenary && _mercenarie.uId == m_OperateToMercenary.uId)
            { 
                continue;
            }

            if (null != m_OperateFromMercenary && _mercenarie.uId == m_OperateFromMercenary.uId)
            { 
                continue;
            }

            if (_mercenarie.mercenaryData.bIsRent)
            { 
                continue;
            }

            ActivitiesManager.ActivitiesPackage activitiesPackage = ActivitiesManager.getActivityPackageWithMercenaryID(_mercenarie.uId);
            if (null == activitiesPackage)
            {
                _ableMerc.Add(_mercenarie);
            }
        }

        // With no candidates no window is opened. The status message is given setListener, the
        // method that restores the buttons hidden above.
        if(_ableMerc.Count > 0)
        {
            // The loaded window receives both mercenaries, this component and the name of the
            // method to call back. It is loaded into the window layer but told to use LAYER_SUB_3D
            // as its target layer.
            DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.LAYER_WINDOW, "MercenaryPrefab", typeof(SelectCompoundMerc).Name, (GameObject _receivedWnd) =>
            {
                m_RecordSelectCompound = _receivedWnd.GetComponent<SelectCompoundMerc>();
                m_RecordSelectCompound.targetLayer = ObleFen.GameManager.GLoader.TargetLayer.LAYER_SUB_3D;
                m_RecordSelectCompound.operateMercenary = m_OperateToMercenary;
                m_RecordSelectCompound.operateFromMercenary = m_OperateFromMercenary;
                m_RecordSelectCompound.combin = this;
                m_RecordSelectCompound.m_TargetObject = gameObject;
                m_RecordSelectCompound.m_TargetMethod = "setListener";
            });
        }
        else
        {
            ObleFen.GameData.SQLString._STRINGDATA_ _string = ObleFen.GameData.SQLString._STRINGDATA_.GetData(4334);
            Message.StatusMessage(this, (_string == null) ? string.Empty : _string.pString, setListener);
        }
    }

    private void onUpSkillLevelButtonClick(GameObject receivedActive)
    { 
        onButtonClick();

        // Level-up needs a source mercenary. Without one only a message is shown, again passed
        // setListener to restore the buttons.
        if (null != m_OperateFromMercenary)
        {
            ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_RecordSkillLevelUp);

            DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.LAYER_WINDOW, "MercenaryPrefab", typeof(SelectUpLvSkill).Name, onSelectUpLvSkillFinish);
        }
        else
        { 
            Message.StatusMessage(this, ObleFen.GameData.SQLString._STRINGDATA_.GetData(4317).pString, setListener);
        }
    }

    /// <summary>
    /// Every field is set before StartCode, so the window starts with both mercenaries and its
    /// callback already in place.
    /// </summary>
    private void onSelectUpLvSkillFinish(GameObject receivedActive)
    {
        m_RecordSkillLevelUp = receivedActive.GetComponent<SelectUpLvSkill>();
        m_RecordSkillLevelUp.m_TargetObject = gameObject;
        m_RecordSkillLevelUp.m_TargetMethod = "setListener";
        m_RecordSkillLevelUp.operateToMercenary = m_OperateToMercenary;
        m_RecordSkillLevelUp.operateFromMercenary = m_OperateFromMercenary;
        m_RecordSkillLevelUp.StartCode();
    }

    /// <summary>
    /// Same flow as the level-up button, but it opens SelectAddSkill and configures it in
    /// onSelectAddSkillFinish.
    /// </summary>
    private void onAddSkillButtonClick(GameObject receivedActive)
    { 
        onButtonClick();

        if (null != m_OperateFromMercenary)
        {
            ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_RecordAddSkill);
            DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.LAYER_WINDOW, "MercenaryPrefab", typeof(SelectAddSkill).Name, onSelectAddSkillFinish);
        }
        else
        {
            Message.StatusMessage(this, ObleFen.GameData.SQLString._STRINGDATA_.GetData(4317).pString, setListener);
        }
    }

    private void onSelectAddSkillFinish(GameObject receivedActive)
    {
        m_RecordAddSkill = receivedActive.GetComponent<SelectAddSkill>();
        m_RecordAddSkill.m_TargetObject = gameObject;
        m_RecordAddSkill.m_TargetMethod = "setListener";
        m_RecordAddSkill.operateToMercenary = m_OperateToMercenary;
        m_RecordAddSkill.operateFromMercenary = m_OperateFromMercenary;
        m_RecordAddSkill.StartCode();
    }

    /// <summary>
    /// Restores the panel after any window or message. It re-shows the exit, back and select
    /// buttons, refreshes the source from the mercenary store, and then rebuilds the portrait and
    /// skill buttons from that refreshed source.
    /// </summary>
    public void setListener()
    {
        if (MercenaryDetails.self != null)
        {
            ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(MercenaryDetails.self.ExitBtn, true);
        }

        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(BackBtn, true);
        // Back switches the details frame to its Activits page.
        BackBtn.onClick = (GameObject _back) => 
        {
            MercenaryDetails_Frame.setControllStatus(MercenaryDetails_Frame.MAINTYPE.Activits);
        };

        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(SelectBtn, true);
        SelectBtn.onClick = onSelectButtonClick;

        // Stops coroutines on Face before the portrait is reloaded or cleared below.
        Face.StopAllCoroutines();
        if (m_OperateFromMercenary != null)
        {
            // Re-fetching by uId picks up the stored entry and turns the source into null when it
            // no longer exists. A null source then clears the portrait and hides both skill
            // buttons below.
            ObleFen.GameManager.Mercenary.MercenariesParams _mercenariesParams = ObleFen.GameManager.GData.Instance.GetParam<ObleFen.GameManager.Mercenary.MercenariesParams>();
            m_OperateFromMercenary = _mercenariesParams.GetMercenary(m_OperateFromMercenary.uId);
        }
        
        if (m_OperateFromMercenary != null)
        {
            // The portrait is loaded from the source's image folder, and the sprite is set only
            // once the atlas arrives.
            DownLoadManage.LoadUnit(Face, DownLoadManage.ResourceType.MERCENARIS, "Mercenaries", m_OperateFromMercenary.mercenaryData.MercenariesImageFloader, "image", (GameObject receivedAtlas)=>
            {
                Face.atlas = receivedAtlas.GetComponent<UIAtlas>();
                Face.spriteName = "c";
                Face.MakePixelPerfect();
            });
        }
        else
        {
            // Without a source the portrait is emptied.
            Face.atlas = null;
            Face.spriteName = string.Empty;
            Face.MakePixelPerfect();
        }

        #region 添加按钮
        if (m_OperateFromMercenary != null)
        {
            ObleFen.GameManager.MercenarySkills.MercenarySkillsParams skillParam = ObleFen.GameManager.GData.Instance.GetParam<ObleFen.GameManager.MercenarySkills.MercenarySkillsParams>();
            //获取添加技能原料佣兵的总技能数
            var _totallist = skillParam.getTargetMercenarySkills(m_OperateFromMercenary.uId);
            //获取添加技能目标佣兵的总技能数
            var _currentList = skillParam.getTargetMercenarySkills(m_OperateToMercenary.uId);
            // Shown only when the target has fewer than 3 skills and the source's list exists with
            // at most 3. For example, a target with 2 and a source with 3 shows the button, a
            // target with 3 hides it, and a null list on either side hides it.
            if (_currentList != null && _currentList.Count < 3 && _totallist != null && _totallist.Count <= 3)
            {
                ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(AddSkillBtn, true);
            }
            else
            {
                ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(AddSkillBtn, false);
            }
            
            // The click handler is attached whenever a source exists, even when the button stays
            // hidden.
            AddSkillBtn.onClick = onAddSkillButtonClick;
        }
        else
        {
            ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(AddSkillBtn, false);
            AddSkillBtn.onClick = null;
        }
        #endregion 

        #region 升级按钮
        if (m_OperateFromMercenary != null)
        {
            // Level-up only requires a source; no skill counts are checked for it.
            ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(UpSkillLVBtn, true);
            UpSkillLVBtn.onClick = onUpSkillLevelButtonClick;
        }
        else
        {
            ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(UpSkillLVBtn, false);
            UpSkillLVBtn.onClick = null;
        }
        #endregion 

    }
}
