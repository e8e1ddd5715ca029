/*
 * Store entry for a single item. When SelfLateUpdate runs, it clears the widgets if no item data
 * is set. Otherwise it fills the price or discount display, the name, explanation, price text and
 * icon, and marks the entry as sold for crystals. SelfLateUpdateTime evaluates the discount again
 * against the item's price, and it runs every frame while a discount is active.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager.User;
using ObleFen.GameManager;
using ObleFen.GameData.SQLItem;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Item;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameData.SQLString;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.Post;

[AddComponentMenu(null)]
public class StoreItemBtn : StoreItemBase
{
    public UISprite BtnBackGround;
    
    public bool isClick;
    
    public ItemBtnInfo BtnInfo;
    
    public BoxCollider BtnBoxCollider;
    
    [HideInInspector]
    private _ITEMDATA_ m_ItemData;

    public _ITEMDATA_ itemData
    {
        get
        {
            return m_ItemData;
        }
        set
        {
            m_ItemData = value;
        }
    }

    protected override void SelfLateUpdate()
    {
        base.SelfLateUpdate();
        if (m_ItemData == null)
        {
            ClearAllSet();
            return;
        }
        SetUpDataByGameRecordsParams();
        SetUpText();
        SetUpIcon();
        // The sell-type sprite name is the enum member's name as a string.
        SetUpStoreItemSellTypeIcon(CurrencyType.Crystal.ToString());
    }

    private void SetUpDataByGameRecordsParams()
    {
        if (m_ItemData == null)
        {
            return;
        }
        SelfLateUpdateTime();
    }

    protected override void SelfLateUpdateTime()
    {
        base.SelfLateUpdateTime();
        // No null check here, so item data must stay set while the per-frame time refresh is
        // enabled.
        SelfLateUpdateTimeWithPrice(m_ItemData.nPrice);
    }

    private void SetUpText()
    {
        if (m_ItemData == null)
        {
            return;
        }
        string pItemName =m_ItemData.pName;
        string pItemExplain = m_ItemData.pExplain;
        int pItemPrice = m_ItemData.nPrice;
        SetUpStoreItemText(pItemName, pItemExplain, pItemPrice.ToString());
    }

    private void SetUpIcon()
    {
        if (m_ItemData == null)
        {
            return;
        }
        // The atlas name is passed as the folder, "icon" as the atlas, and pColor as the sprite
        // name.
        LoadStoreItemIcon("Item", m_ItemData.pAtlasName, "icon", m_ItemData.pColor);
    }
}
