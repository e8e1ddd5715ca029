/*
 * Represents one VIP shop entry in the store list. SetData_VIPSHOPItem stores the shop row and
 * raises NeedSelfLateUpdate. SelfLateUpdate clears the button when the row or its ItemXmlData is
 * missing; otherwise it fills in the text and icon, sets the VipPoint currency icon, and passes
 * the price to the time and discount display through SelfLateUpdateTime.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Purchase;
using ObleFen.Utilities.Common;
using UnityEngine;
using UOSC.ConstDefine;


public class VIPItemBtn : StoreItemBase
{
    /// <summary>
    /// vip商店数据
    /// </summary>
    [HideInInspector]
    private SQLVIP._VIPSHOPDATA_ m_VIPShopItemData;
    /// <summary>
    /// vip商店数据
    /// </summary>
    public SQLVIP._VIPSHOPDATA_ VIPShopItemData
    {
        get
        {
            return this.m_VIPShopItemData;
        }
        set
        {
            this.m_VIPShopItemData = value;
        }
    }
    /// <summary>
    /// 点击判定，防止连点
    /// </summary>
    public bool isClick;
    /// <summary>
    /// 物品信息
    /// </summary>
    public ItemBtnInfo BtnInfo;
    public void SetData_VIPSHOPItem(SQLVIP._VIPSHOPDATA_ vipData)
    {
        this.m_VIPShopItemData = vipData;
        // Only flags the refresh; the labels change when SelfLateUpdate runs.
        this.NeedSelfLateUpdate = true;
    }
    /// <summary>
    /// 详细信息刷新，注意 本方法不可以单独调用
    /// </summary>
    protected override void SelfLateUpdate()
    {
        base.SelfLateUpdate();

        // A missing row or item record clears every setting, so a reused button shows nothing
        // stale.
        if (null == this.VIPShopItemData || null == this.VIPShopItemData.ItemXmlData)
        {
            this.ClearAllSet();
            return;
        }

        SetUpText();

        SetUpIcon();

        this.SetUpStoreItemSellTypeIcon(CurrencyType.VipPoint.ToString());

        SetUpDataByGameRecordsParams();
    }

    /// <summary>
    /// 根据数据设置文字
    /// </summary>
    private void SetUpText()
    {
        if (null == this.VIPShopItemData
            || null == this.VIPShopItemData.ItemXmlData)
            return;

        // E.g. pName "Potion" with nSellCount 3 gives "Potion(x3)".
        string _producename = this.VIPShopItemData.ItemXmlData.pName + "(x" + m_VIPShopItemData.nSellCount + ")";
        this.SetUpStoreItemText(
            _producename,
            this.VIPShopItemData.ItemXmlData.pExplain,
            m_VIPShopItemData.uItemPrice.ToString());

        // The separate common price label is filled only when it exists.
        if (null != this.m_StoreItemCommonPrice)
            this.m_StoreItemCommonPrice.text = m_VIPShopItemData.uItemPrice.ToString();
    }

    /// <summary>
    /// 根据数据设置图片
    /// </summary>
    private void SetUpIcon()
    {
        if (null == this.VIPShopItemData
            || null == this.VIPShopItemData.ItemXmlData)
            return;

        this.LoadStoreItemIcon(
            DownLoadResourceType.Item.ToString(),
            this.VIPShopItemData.ItemXmlData.pAtlasName,
            ProduceType.icon.ToString(),
            this.VIPShopItemData.ItemXmlData.pColor);
    }

    /// <summary>
    /// 根据数据设置使用次数
    /// </summary>
    private void SetUpDataByGameRecordsParams()
    {
        // Each helper repeats the null guard, so it can return quietly on its own.
        if (null == this.VIPShopItemData
            || null == this.VIPShopItemData.ItemXmlData)
            return;

        this.SelfLateUpdateTime();
    }


    /// <summary>
    /// 刷新Dicount Time
    /// </summary>
    protected override void SelfLateUpdateTime()
    {
        base.SelfLateUpdateTime();

        // Whenever the shop row is set, the price passed on is its uItemPrice cast to int.
        int nPrice = m_VIPShopItemData == null ? VIPShopItemData.ItemXmlData.nPrice : (int)m_VIPShopItemData.uItemPrice;
        this.SelfLateUpdateTimeWithPrice(nPrice);
    }
}
