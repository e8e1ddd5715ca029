/*
 * Shows one gold-priced store entry built from a GoldStoreItemUnit. Initialize stores the unit and
 * sets NeedSelfLateUpdate. SelfLateUpdate then either clears the button when no unit is set, or
 * fills the name, description, price, icon and the Gold sell-type icon, and passes the price to
 * the time-based update.
 */
using UnityEngine;

using ObleFen.GameManager.Purchase;
using ObleFen.GameManager;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Client;

using ObleFen.GameData;

using ObleFen.Utilities;
using ObleFen.Utilities.Common;


public class GoldStoreItemBtn : StoreItemBase
{
    GoldStoreItemUnit m_CurrentGoldStoreItemUnit;
    public GoldStoreItemUnit CurrentGoldStoreItemUnit { get { return m_CurrentGoldStoreItemUnit; } }

    protected override void SelfLateUpdate()
    {
        base.SelfLateUpdate();

        if (null == m_CurrentGoldStoreItemUnit)
        {
            ClearAllSet();
            return;
        }

        SetUpText();
        SetUpIcon();
        SetUpStoreItemSellTypeIcon(CurrencyType.Gold.ToString());
        SetUpDataByGameRecordsParams();
    }
    void SetUpText()
    {
        if (null == m_CurrentGoldStoreItemUnit)
        {
            return;
        }

        // The name joins pName and uSellCount with an x, so a name A with a count of 5 shows as
        // Ax5.
        string name = string.Format("{0}x{1}", m_CurrentGoldStoreItemUnit.GoldStoreData.pName, m_CurrentGoldStoreItemUnit.GoldStoreData.uSellCount.ToString());
        string describe = m_CurrentGoldStoreItemUnit.GoldStoreData.pComment;
        uint price = CurrentGoldStoreItemUnit.GoldStoreData.uItemPrice;

        SetUpStoreItemText(name, describe, price.ToString());

    }
    /// <summary>
    /// 設定iconsprite相關參數
    /// </summary>
    private void SetUpIcon()
    {
        if (null == m_CurrentGoldStoreItemUnit)
            return;

        // The icon sprite name is taken from itemData.pColor, while the atlas folder comes from
        // itemData.pAtlasName.
        LoadStoreItemIcon("Item", m_CurrentGoldStoreItemUnit.itemData.pAtlasName, "icon", m_CurrentGoldStoreItemUnit.itemData.pColor);

    }
    void SetUpDataByGameRecordsParams()
    {
        if (null == m_CurrentGoldStoreItemUnit)
        {
            return;
        }

        this.SelfLateUpdateTime();
    }
    protected override void SelfLateUpdateTime()
    {
        base.SelfLateUpdateTime();
        // The unsigned price is cast to int. A uItemPrice above int.MaxValue would turn negative
        // in C#'s default unchecked context.
        int nPrice = (int)m_CurrentGoldStoreItemUnit.GoldStoreData.uItemPrice;
        this.SelfLateUpdateTimeWithPrice(nPrice);
    }


    public void Initialize(GoldStoreItemUnit goldStoreItemUnit)
    {
        m_CurrentGoldStoreItemUnit = goldStoreItemUnit;
        NeedSelfLateUpdate = true;
    }
}
