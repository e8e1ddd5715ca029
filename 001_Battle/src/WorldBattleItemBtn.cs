/*
 * Represents one world battle store entry. Store_WorldBattle calls InitializeData with the entry
 * and reads CurrentWorldBattleItemUnit back when the button is clicked. SelfLateUpdate clears the
 * button when no entry is set. Otherwise it fills in the text and icon, sets the WorldBattle
 * currency icon, and passes the plain store price to the time and discount display.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Purchase;
using ObleFen.Utilities.Common;
using UOSC.ConstDefine;

public class WorldBattleItemBtn : StoreItemBase
{
    /// <summary>
    /// Stays null until InitializeData runs; a click handler that finds it null returns early.
    /// </summary>
    private WorldBattleItemUnit m_CurrentWorldBattleItemUnit = null;

    public WorldBattleItemUnit CurrentWorldBattleItemUnit
    {
        get
        {
            return this.m_CurrentWorldBattleItemUnit;
        }
    }

    protected override void SelfLateUpdate()
    {
        base.SelfLateUpdate();

        // Clearing for a null entry keeps a reused button from showing stale data.
        if (null == this.m_CurrentWorldBattleItemUnit)
        {
            this.ClearAllSet();
            return;
        }

        SetUpText();

        SetUpIcon();

        this.SetUpStoreItemSellTypeIcon(CurrencyType.WorldBattle.ToString());

        SetUpDataByGameRecordsParams();
    }

    private void SetUpText()
    {
        if (null == this.m_CurrentWorldBattleItemUnit) return;

        // E.g. "Potion" with nSellCount 3 gives "Potionx3". Relies on itemData and
        // worldBattleStoreData, which loadBtn checks before InitializeData is called.
        this.SetUpStoreItemText(
            string.Format("{0}x{1}",
            this.m_CurrentWorldBattleItemUnit.itemData.pName,
            this.m_CurrentWorldBattleItemUnit.worldBattleStoreData.nSellCount.ToString()),
            this.m_CurrentWorldBattleItemUnit.itemData.pExplain,
            this.m_CurrentWorldBattleItemUnit.worldBattleStoreData.uItemPrice.ToString());
    }

    private void SetUpIcon()
    {
        if (null == this.m_CurrentWorldBattleItemUnit) return;

        this.LoadStoreItemIcon(
            DownLoadResourceType.Item.ToString(),
            this.m_CurrentWorldBattleItemUnit.itemData.pAtlasName,
            ProduceType.icon.ToString(),
            this.m_CurrentWorldBattleItemUnit.itemData.pColor);
    }

    private void SetUpDataByGameRecordsParams()
    {
        if (null == this.m_CurrentWorldBattleItemUnit) return;

        SelfLateUpdateTime();
    }

    protected override void SelfLateUpdateTime()
    {
        base.SelfLateUpdateTime();

        // The undiscounted uItemPrice is what gets passed on.
        int nPrice = (int)this.m_CurrentWorldBattleItemUnit.worldBattleStoreData.uItemPrice;
        this.SelfLateUpdateTimeWithPrice(nPrice);
    }

    public void InitializeData(WorldBattleItemUnit worldBattleItemUnit)
    {
        this.m_CurrentWorldBattleItemUnit = worldBattleItemUnit;
        // Only flags the refresh; the text and icon are set later in SelfLateUpdate.
        this.NeedSelfLateUpdate = true;
    }
}
