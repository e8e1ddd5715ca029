/*
 * Builds a scrollable radio list of rate-boost options and tracks which one is picked. startWith
 * stores the options, currency, current pick and base rate, clears the old buttons, and asks
 * DownLoadManage for the button prefab. When the prefab arrives it is cloned once per option into
 * the panel's UIGrid, and each clone gets drag support and a radio checkbox. onChecked records the
 * picked button and hides the confirm button when the pick would push the rate above 1. The caller
 * supplies the confirm and cancel actions through setListener.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu(null)]
public class CompoundRateAddList : MonoBehaviour
{
    public UIDraggablePanel m_DraggablePanel;
    public UIEventListener m_ConfirmListener;
    public UIEventListener m_CancelListener;
    public UILabel m_TitleLabel;

    [HideInInspector]
    private List<ObleFen.GameManager.MercenarySkills.SkillRateAddUnit> m_AbleRateAddUnits;
    [HideInInspector]
    private ObleFen.GameManager.MercenarySkills.SkillRateAddUnit m_CurrentSelectedAddUnit;
    [HideInInspector]
    private ObleFen.Utilities.Common.CurrencyType m_CurrentCurrencyType;

    [HideInInspector]
    private GameObject m_RecordCompoundRateAddButton;
    [HideInInspector]
    private CompoundRateAddButton m_SelectedCompoundRateAddButton;
    /// <summary>
    /// Success rate before any boost. onChecked adds an option's odds to it.
    /// </summary>
    private double m_CurrentNoAddRate;

    public void setListener(UIEventListener.VoidDelegate confirmListener, UIEventListener.VoidDelegate cancelListener)
    {
        m_ConfirmListener.onClick = confirmListener;
        m_CancelListener.onClick = cancelListener;
    }

    public void startWith(List<ObleFen.GameManager.MercenarySkills.SkillRateAddUnit> ableRateAddUnits, ObleFen.Utilities.Common.CurrencyType useCurrencyType, ObleFen.GameManager.MercenarySkills.SkillRateAddUnit currentSelected, double currentRate)
    {
        m_AbleRateAddUnits = ableRateAddUnits;
        m_CurrentSelectedAddUnit = currentSelected;
        m_CurrentCurrencyType = useCurrencyType;
        m_CurrentNoAddRate = currentRate;
        startLoadCompoundRateAddList();
    }

    public CompoundRateAddButton selectedCompoundRateAddButton
    {
        get { return m_SelectedCompoundRateAddButton; }
    }

    private void OnEnable()
    {
        ObleFen.GameData.SQLString._STRINGDATA_ title = ObleFen.GameData.SQLString._STRINGDATA_.GetData(4336);
        m_TitleLabel.text = (null == title) ? string.Empty : title.pString;
    }

    private void startLoadCompoundRateAddList()
    {
        // Old buttons are removed before the load, so a restart does not add a second set to the
        // grid.
        resetCompoundRateAddList();

        DownLoadManage.LoadUI(m_DraggablePanel, true, ObleFen.GameManager.GLoader.TargetLayer.LAYER_SUB_3D, "MercenaryPrefab", typeof(CompoundRateAddButton).Name, onCompoundRateAddButtonLoadFinish);
    }

    private void onCompoundRateAddButtonLoadFinish(GameObject receivedActive)
    {
        // The loaded object serves only as a hidden template. It replaces any earlier template and
        // is destroyed once the clones are made.
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_RecordCompoundRateAddButton);
        m_RecordCompoundRateAddButton = receivedActive;
        ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(m_RecordCompoundRateAddButton, false);

        UIGrid _grid = m_DraggablePanel.GetComponentInChildren<UIGrid>();
        string classSign = typeof(ObleFen.GameManager.MercenarySkills.SkillRateAddUnit).Name;
        
        for(int i = 0; i < m_AbleRateAddUnits.Count; ++i)
        {
            ObleFen.GameManager.MercenarySkills.SkillRateAddUnit _item = m_AbleRateAddUnits[i];
            GameObject _tpButton = Instantiate(m_RecordCompoundRateAddButton) as GameObject;
            // Each name carries the cost zero-padded to three digits, so a cost of 5 gives
            // SkillRateAddUnit_005.
            _tpButton.name = string.Format(classSign +"_{0:D3}", _item.uNeedCurrency);
            _tpButton.transform.parent = _grid.transform;
            _tpButton.transform.localPosition = Vector3.zero;

            UIDragPanelContents _contents = _tpButton.AddComponent<UIDragPanelContents>();
            _contents.draggablePanel = m_DraggablePanel;

            UICheckbox _checkbox = _tpButton.AddComponent<UICheckbox>();
            // All checkboxes share the grid as their radio root, so checking one unchecks the
            // others. optionCanBeNone set to false keeps one of them checked.
            _checkbox.radioButtonRoot = _grid.transform;
            _checkbox.onStateChange = onChecked;
            // With no current pick every clone starts checked. Otherwise only the clone whose unit
            // compares equal to the current pick with == starts checked.
            _checkbox.startsChecked = (null == m_CurrentSelectedAddUnit) ? true : (m_CurrentSelectedAddUnit == _item);
            _checkbox.optionCanBeNone = false;
            _checkbox.beOpen = false;

            ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(_tpButton, true);

            CompoundRateAddButton _tpAddButtonTools = _tpButton.GetComponent<CompoundRateAddButton>();
            // Assigning the unit fills the labels through the button's setter. The checkbox then
            // uses that button's selected mark as its check sprite.
            _tpAddButtonTools.ownSelectedAddUnits = _item;
            _tpAddButtonTools.currentCurrencyType = m_CurrentCurrencyType;
            _checkbox.checkSprite = _tpAddButtonTools.m_SelectedMark;
        }

        // Asks the grid to lay out the newly added children.
        _grid.repositionNow = true;
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(m_RecordCompoundRateAddButton);
    }
    
    private void onChecked(bool bStates)
    { 
        // Unchecks are ignored; only a checkbox turning on updates the pick.
        if(bStates)
        {
            UICheckbox _checkmark = UICheckbox.current;
            CompoundRateAddButton _tool = _checkmark.GetComponent<CompoundRateAddButton>();
            // Odds are fractions of 1. With a base of 0.8, an option of 0.25 gives 1.05, which
            // shows a message and hides confirm, while 0.2 gives exactly 1 and keeps confirm
            // shown.
            if (_tool.ownSelectedAddUnits.dAddOdds + m_CurrentNoAddRate > 1)
            {
                Message.StatusMessage(this, ObleFen.GameData.SQLString._STRINGDATA_.GetString(4358));
                ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(m_ConfirmListener, false);
            }
            else
            {
                ObleFen.Utilities.Common.Unity3DTools.SetGameObjectActive(m_ConfirmListener, true);
            }

            // The pick is recorded even when it exceeds the limit. Callers read it through
            // selectedCompoundRateAddButton.
            m_SelectedCompoundRateAddButton = _tool;
        }
    }
    
    /// <summary>
    /// Stops the panel's coroutines and releases every CompoundRateAddButton found under the grid.
    /// </summary>
    private void resetCompoundRateAddList()
    {
        m_DraggablePanel.StopAllCoroutines();

        UIGrid _grid = m_DraggablePanel.GetComponentInChildren<UIGrid>();

        CompoundRateAddButton[] _buttons = _grid.GetComponentsInChildren<CompoundRateAddButton>();
        foreach(CompoundRateAddButton _item in _buttons)
        {
            _item.releaseSelf();
            ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(_item);
        }
    }
}
