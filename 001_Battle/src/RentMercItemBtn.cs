/*
 * Drives a store item button for a rentable mercenary, built on StoreItemBase. Assigning
 * RentMercUnit stores the record and caches its price. Every SelfLateUpdate then rewrites the
 * name, comment, price and level texts, the icon, the rank and unit sprites, the sell-type icon
 * and the price-based time display. When no unit is set, it clears everything through ClearAllSet
 * instead.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.Common;
using ObleFen.Common.PURCHASE_DEFINE;
using ObleFen.GameManager;
using ObleFen.GameManager.Purchase;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Client;

using ObleFen.Utilities.Common;

public class RentMercItemBtn : StoreItemBase {

    public UISprite BtnBackGround;


    public UISprite m_Rank;        // 稀有度
    public UISprite m_Unit;        // 陣營
   
   
    public bool isClick;

    public ItemBtnInfo BtnInfo;

    public BoxCollider BtnBoxCollider;


    private RentMercDataUnit m_RentMercUnit;

    public RentMercDataUnit RentMercUnit
    {
        get
        {
            return m_RentMercUnit; 
        }
        set
        {
            m_RentMercUnit = value;

            // The cached price is what SelfLateUpdateTime passes on, so it always matches the unit
            // that was assigned last.
            m_Price = m_RentMercUnit.uPrice;


        }
    }

    private uint m_Price = 0;

    protected override void SelfLateUpdate()
    {
        base.SelfLateUpdate();

        // Checked on every update, so a button whose unit was never assigned shows cleared
        // content.
        if (m_RentMercUnit == null)
        {
            ClearAllSet();
            return;
        }

        SetUpText();
        SetUpIcon();

		SetUpStoreItemSellTypeIcon( CurrencyType.RentMerc.ToString() );

        SetUpDataByGameRecordsParams();
    }

    private void SetUpText()
    {
        if (m_RentMercUnit == null || m_RentMercUnit.RentMercXmlData == null)
            return;

        SetUpStoreItemText(
            m_RentMercUnit.RentMercXmlData.pRentMercName,
            m_RentMercUnit.RentMercXmlData.pComment,
            m_RentMercUnit.uPrice.ToString() );


        if( m_StoreItemCommonPrice != null )        m_StoreItemCommonPrice.text  = m_RentMercUnit.uPrice.ToString();
        // The level text gets a prefix, so level 12 shows as Lv12.
        if( m_StoreItemLevel != null)               m_StoreItemLevel.text        = "Lv" + m_RentMercUnit.uLevel.ToString();
        

    }

    private void SetUpIcon()
    {
        if (m_RentMercUnit == null || m_RentMercUnit.RentMercXmlData == null)
            return;

        // Passes the folder Mercenaries, the mercenary's image folder, image and s to
        // LoadStoreItemIcon. The rarity and force values become sprite names through ToString.
        LoadStoreItemIcon("Mercenaries", m_RentMercUnit.RentMercXmlData.mercXmlData.MercenariesImageFloader, "image", "s");
        if (m_Rank != null)         m_Rank.spriteName = m_RentMercUnit.RentMercXmlData.mercXmlData.rarity.ToString();
        if (m_Unit != null)         m_Unit.spriteName = m_RentMercUnit.RentMercXmlData.mercXmlData.force.ToString();
    }

  

    #region Animation

    private void SetUpDataByGameRecordsParams()
    {
        if (m_RentMercUnit == null || m_RentMercUnit.RentMercXmlData == null)
            return;

        // Runs only when the XML data exists, so the time display is not updated for a unit that
        // lacks it.
        SelfLateUpdateTime();
    }

    protected override void SelfLateUpdateTime()
    {
        base.SelfLateUpdateTime();

        SelfLateUpdateTimeWithPrice((int)m_Price);
    }
    #endregion
}
