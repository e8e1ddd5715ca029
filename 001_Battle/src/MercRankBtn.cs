/*
 * Fills one row of a mercenary ranking list from a Rank.MercRankUnit. Assigning mercUnit stores
 * the unit and calls setLabel. setLabel writes the rank, name, rarity, contract, level,
 * leadership, attack and defense into the labels, then sets the unit-type and country sprites. A
 * null unit clears every label and hides both sprites. Setting opeartorDragPanel attaches a
 * drag-contents component so this row can drag a list panel.
 */
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;

// 排行榜 傭兵按鈕
[AddComponentMenu("")]
public class MercRankBtn : MonoBehaviour {
	
	#region 面板值

    public UILabel labelPlain;
    public UILabel labelMercName;
    public UILabel labelRarity;
    public UILabel labelContract;
    public UILabel labelLv;
    public UILabel labelLeaderShip;
    public UILabel labelAttack;
    public UILabel labelDefense;
    public UISprite m_Unit;
    public UISprite m_Country;

	#endregion

	#region 資料

    /// <summary>
    /// The unit currently shown. setLabel reads only this field, and null is treated as an empty
    /// row.
    /// </summary>
    private Rank.MercRankUnit m_MercUnit;

    #endregion

    #region 面板值設定

    /// <summary>
    /// Gets or sets the opeartor drag panel.
    /// </summary>
    /// <value>The opeartor drag panel.</value>
    public UIDraggablePanel opeartorDragPanel
    {
        // Returns null until the setter has run once, because the drag component is only created
        // there.
        get { return m_OpeartorDragContents == null ? null : m_OpeartorDragContents.draggablePanel; }
        set
        {
            if (m_OpeartorDragContents == null)
            {
                // Created on the first assignment and reused afterwards, so repeated sets never
                // add a second component.
                m_OpeartorDragContents = gameObject.AddComponent<UIDragPanelContents>();
            }

            m_OpeartorDragContents.draggablePanel = value;
        }
    }
    #endregion

    #region 傭兵 Linker 面板值設定
    private UIDragPanelContents m_OpeartorDragContents;

    /// <summary>
    /// Gets or sets the merc unit.
    /// </summary>
    /// <value>The merc unit.</value>
    public Rank.MercRankUnit mercUnit
    {
        get { return m_MercUnit; }
        set
        {
            // The field must be stored before setLabel runs, since setLabel reads the field rather
            // than the value.
            m_MercUnit = value;
            setLabel();
        }
    }
    #endregion
	
	#region 初始
	//===================
	
	/// <summary>
	/// 初始
	/// </summary>
	private void OnEnabel() 
	{
		setLabel();
	}

	#endregion

	#region 寫入

	/// <summary>
	/// 寫入
	/// </summary>
	private void setLabel()
	{
        // Empty row: every label is blanked and both sprites are hidden.
        if(m_MercUnit == null)
        {
            labelPlain.text = string.Empty;
            labelMercName.text  = string.Empty;
            labelRarity.text    = string.Empty;
            labelContract.text     = string.Empty;
            labelLv.text       = string.Empty;
            labelLeaderShip.text   = string.Empty;
            labelAttack.text    = string.Empty;
            labelDefense.text   = string.Empty;
            Unity3DTools.SetGameObjectActive(m_Country.gameObject , false);
            Unity3DTools.SetGameObjectActive(m_Unit.gameObject, false);
        }
        else{
		
            labelPlain.text   = m_MercUnit.uRankID.ToString();
            labelMercName.text    = m_MercUnit.mercData == null ? string.Empty : m_MercUnit.mercData.pName;
            // When the label reports isHideLast, a tooltip carrying the full name is attached at
            // the label's own box size and position.
            if (labelMercName.isHideLast)
            {
                var labelBoxSize = CommonTooltip.GetLabelTipBoxSize(labelMercName);
                var labelBoxPos = CommonTooltip.GetLabelTipBoxPos(labelMercName);
                CommonTooltip.CreateTipWithBoxPosSize(labelMercName.gameObject, m_MercUnit.mercData.pName, false, labelBoxSize, labelBoxPos);
            }
            labelRarity.text  = m_MercUnit.mercData == null ? string.Empty : m_MercUnit.mercData.rarity.ToString();
            // The contract text is shown as is and gets the same tooltip treatment as the name.
            labelContract.text   = m_MercUnit.pContract;
            if (labelContract.isHideLast)
            {
                var labelBoxSize = CommonTooltip.GetLabelTipBoxSize(labelContract);
                var labelBoxPos = CommonTooltip.GetLabelTipBoxPos(labelContract);
                CommonTooltip.CreateTipWithBoxPosSize(labelContract.gameObject, m_MercUnit.pContract, false, labelBoxSize, labelBoxPos);
            }
            labelLv.text     = m_MercUnit.uMercLv.ToString();
            labelLeaderShip.text = m_MercUnit.uMilitaryCount.ToString();
            // Attack and defense come from the unit itself, but they still go blank when mercData
            // is missing, matching name and rarity.
            labelAttack.text  = m_MercUnit.mercData == null ? string.Empty : m_MercUnit.nAttack.ToString();
            labelDefense.text = m_MercUnit.mercData == null ? string.Empty : m_MercUnit.nDefense.ToString();
            Unity3DTools.SetGameObjectActive(m_Unit.gameObject, true);
            // The sprite is looked up by the text name of the UnitType value, then resized to that
            // sprite's native pixel size.
            m_Unit.spriteName = m_MercUnit.unitData.UnitType.ToString();
            m_Unit.MakePixelPerfect();
            // The race is narrowed to a byte before the country icon lookup, and an empty result
            // leaves the country sprite untouched.
            var _Country = m_MercUnit.mercData == null ? string.Empty : ObleFen.GameManager.Mercenary.MercenaryUnit.GetIconCountry((byte)m_MercUnit.mercData.race);
            if(!string.IsNullOrEmpty(_Country))
            {
                Unity3DTools.SetGameObjectActive(m_Country.gameObject , true);
                m_Country.spriteName = _Country;
                m_Country.MakePixelPerfect();
            }
        }
	}

	#endregion
}
