/*
 * Base component for store windows. Init caches the purchase data from GData, and CheckStoreOpen
 * then decides whether a store type may be shown. The component fills optional title labels and
 * manages a loading window. The load callback for that window calls LoadStoreItemBtn, which is a
 * hook for subclasses to build their item buttons. Subclasses must call Init before
 * CheckStoreOpen, because otherwise every check fails with an error message.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Purchase;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;

public class StoreBase : MonoBehaviour
{
    public UIDraggablePanel m_Drag;

    public UIGrid m_Grid;

    public UILabel m_StoreNameLabel;

    public UILabel m_StoreContentLabel;

    public UILabel m_StorePriceLabel;

    private GameObject m_LoadWnd;

    private PurchaseableResponse m_CurrentPurchaseableResponse;

    protected GameObject LoadWnd
    {
        get
        {
            return m_LoadWnd;
        }
    }

    protected PurchaseableResponse CurrentPurchaseableResponse
    {
        get
        {
            return m_CurrentPurchaseableResponse;
        }
    }

    protected virtual void Init()
    {
        m_CurrentPurchaseableResponse = GData.Instance.GetParam<PurchaseableResponse>();
    }

    private void OnDestroy()
    {
        CleanUpLoadWnd();
    }

    /// <summary>
    /// Each failing check shows the same error and returns false. The failing cases are: no
    /// purchase data; a rent-mercenary store when the world map is not allowed or the store has no
    /// items; or a world-battle store with no items. Finally the type's value is tested as a bit in
    /// storeOpened, and GMs bypass that test; for example, with storeOpened 5 a type value of 4
    /// passes (5 &amp; 4 = 4) and 2 fails (5 &amp; 2 = 0).
    /// </summary>
    protected bool CheckStoreOpen(StoreType type)
    {
        if (m_CurrentPurchaseableResponse == null)
        {
            Message.ErrorMessage(this, _STRINGDATA_.GetString(STRING_COMMON.STRINGCOMMON_SERVER_404), (GLoader.voidListener)null);
            return false;
        }
        if (type == StoreType.TYPE_RENTMERCENARY)
        {
            if (!RequestFlowManager.bAllowedOpenWorldMap)
            {
                Message.ErrorMessage(this, _STRINGDATA_.GetString(STRING_COMMON.STRINGCOMMON_SERVER_404), (GLoader.voidListener)null);
                return false;
            }
            if (type == StoreType.TYPE_RENTMERCENARY && m_CurrentPurchaseableResponse.rentMercItemList.Count <= 0)
            {
                Message.ErrorMessage(this, _STRINGDATA_.GetString(STRING_COMMON.STRINGCOMMON_SERVER_404), (GLoader.voidListener)null);
                return false;
            }
        }
        else if (type == StoreType.TYPE_WORLDBATTLE && m_CurrentPurchaseableResponse.worldBattlePointStoreItemList.Count <= 0)
        {
            Message.ErrorMessage(this, _STRINGDATA_.GetString(STRING_COMMON.STRINGCOMMON_SERVER_404), (GLoader.voidListener)null);
            return false;
        }
        int storesOpened = m_CurrentPurchaseableResponse.storeOpened;
        if ((storesOpened & ((int)type)) == 0 && !ClientParams.IsGM)
        {
            Message.ErrorMessage(this, _STRINGDATA_.GetString(STRING_COMMON.STRINGCOMMON_SERVER_404), (GLoader.voidListener)null);
            return false;
        }
        return true;
    }

    protected void SetTitleLabel(string pName, string pContent, string pPrice)
    {
        if (m_StoreNameLabel != null)
        {
            m_StoreNameLabel.text = pName;
        }
        if (m_StoreContentLabel != null)
        {
            m_StoreContentLabel.text = pContent;
        }
        if (m_StorePriceLabel != null)
        {
            m_StorePriceLabel.text = pPrice;
        }
    }

    protected void OpenLoadWnd()
    {
        CleanUpLoadWnd();
        if (m_LoadWnd == null)
        {
            // The callback stores the window before calling LoadStoreItemBtn, so the item buttons
            // are built only after the loading window exists.
            DownLoadManage.LoadUI(this, TargetLayer.TargetLayer_BattleHUD, "Loading", x =>
            {
                m_LoadWnd = x;
                LoadStoreItemBtn();
            }, null);
        }
    }

    protected void CleanUpLoadWnd()
    {
        if (m_LoadWnd == null)
        {
            return;
        }
        Unity3DTools.DestroyGameObject(m_LoadWnd);
    }

    /// <summary>
    /// Empty hook; subclasses override it to create their item entries once the loading window has
    /// loaded.
    /// </summary>
    protected virtual void LoadStoreItemBtn()
    {
    }
}
