/*
 * Base behaviour for a single store entry: it holds the entry's widgets and provides helpers to
 * clear or fill them. Refreshing happens on two flags. Setting NeedSelfLateUpdate makes the next
 * LateUpdate clear the flag and run SelfLateUpdate once. While NeedSelfLateUpdateTime is true,
 * SelfLateUpdateTime runs every LateUpdate. SelfLateUpdateTimeWithPrice chooses between the
 * discounted and normal price layouts and sets NeedSelfLateUpdateTime itself, so the countdown
 * keeps refreshing only while a discount is active. Two static checks report whether both the post
 * box and an inventory are full.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameManager;
using ObleFen.GameData.SQLStore;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.Post;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.GameRecord;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;

public class StoreItemBase : MonoBehaviour
{
    public UISprite m_StoreItemIcon;
    
    public UISprite m_StoreItemSpriteLatest;
    
    public UISprite m_StoreItemSellTypeIcon;
    
    public UILabel m_StoreItemName;
    
    public UILabel m_StoreItemExplain;
    
    public UILabel m_StoreItemPrice;
    
    public UILabel m_StoreItemLevel;
    
    public UILabel m_StoreItemCommonPrice;
    
    public UILabel m_StoreItemSpecialPrice;
    
    public UILabel m_StoreItemSpecialLabel;
    
    public GameObject m_StoreItemSpecialObj;
    
    public GameObject m_StoreItemTimeObj;
    
    /// <summary>
    /// Remembers the requested sprite until the atlas load finishes and OnAtlasLoadFinish can apply
    /// it.
    /// </summary>
    private string m_StoreItemIconSpriteName = string.Empty;
    
    private bool m_NeedSelfLateUpdate;
    
    private bool m_NeedSelfLateUpdateTime;
    
    /// <summary>
    /// Discounts that may apply to this entry; null means the discount lookup is skipped and the
    /// normal price is shown.
    /// </summary>
    private List<PurchaseableDiscount> m_PurchaseableDiscount;

    public List<PurchaseableDiscount> purchaseableDiscount
    {
        get
        {
            return m_PurchaseableDiscount;
        }
        set
        {
            m_PurchaseableDiscount = value;
        }
    }

    public bool NeedSelfLateUpdate
    {
        get
        {
            return m_NeedSelfLateUpdate;
        }
        set
        {
            m_NeedSelfLateUpdate = value;
        }
    }

    public bool NeedSelfLateUpdateTime
    {
        get
        {
            return m_NeedSelfLateUpdateTime;
        }
        set
        {
            m_NeedSelfLateUpdateTime = value;
        }
    }

    protected virtual void SelfLateUpdate()
    {
    }

    /// <summary>
    /// Code before the first yield runs immediately when StartCoroutine is called, so
    /// SelfLateUpdate runs in the same LateUpdate.
    /// </summary>
    private IEnumerator SelfLateUpdateCoroutine()
    {
        SelfLateUpdate();
        yield break;
    }

    private void StartSelfLateUpdateCoroutine()
    {
        if (!m_NeedSelfLateUpdate)
        {
            return;
        }
        // Clearing the flag first makes each request produce exactly one refresh.
        m_NeedSelfLateUpdate = false;
        StartCoroutine(SelfLateUpdateCoroutine());
    }

    protected virtual void SelfLateUpdateTime()
    {
    }

    private void LateUpdate()
    {
        StartSelfLateUpdateCoroutine();
        if (!m_NeedSelfLateUpdateTime)
        {
            return;
        }
        SelfLateUpdateTime();
    }

    /// <summary>
    /// Blanks every assigned label and clears the NEW/HOT sprite; any widget left unassigned is
    /// skipped.
    /// </summary>
    protected void ClearAllSet()
    {
        if (m_StoreItemName != null)
        {
            m_StoreItemName.text = string.Empty;
        }
        if (m_StoreItemExplain != null)
        {
            m_StoreItemExplain.text = string.Empty;
        }
        if (m_StoreItemPrice != null)
        {
            m_StoreItemPrice.text = string.Empty;
        }
        if (m_StoreItemLevel != null)
        {
            m_StoreItemLevel.text = string.Empty;
        }
        if (m_StoreItemCommonPrice != null)
        {
            m_StoreItemCommonPrice.text = string.Empty;
        }
        if (m_StoreItemSpecialPrice != null)
        {
            m_StoreItemSpecialPrice.text = string.Empty;
        }
        if (m_StoreItemSpecialLabel != null)
        {
            m_StoreItemSpecialLabel.text = string.Empty;
        }
        if (m_StoreItemSpriteLatest != null)
        {
            m_StoreItemSpriteLatest.spriteName = string.Empty;
            m_StoreItemSpriteLatest.MakePixelPerfect();
        }
    }

    protected void SetUpStoreItemText(string pItemName, string pItemExplain, string pItemPrice)
    {
        if (m_StoreItemName != null)
        {
            m_StoreItemName.text = pItemName;
        }
        if (m_StoreItemExplain != null)
        {
            m_StoreItemExplain.text = pItemExplain;
        }
        if (m_StoreItemPrice != null)
        {
            m_StoreItemPrice.text = pItemPrice;
        }
    }

    /// <summary>
    /// The a_, b_ or c_ prefix makes names sort NEW before HOT before all other tags; for example,
    /// tag "HOT" with uSort 7 gives "b_7". pTag and m_StoreItemSpriteLatest must not be null here.
    /// </summary>
    public void SetUpStoreItemSpriteLatest(string pTag, uint uSort)
    {
        if (pTag.Equals("NEW"))
        {
            base.gameObject.name = string.Format("a_{0:D}", uSort.ToString());
            m_StoreItemSpriteLatest.spriteName = "store_new";
            m_StoreItemSpriteLatest.MakePixelPerfect();
            Unity3DTools.SetGameObjectActive(m_StoreItemSpriteLatest, true);
        }
        else if (pTag.Equals("HOT"))
        {
            base.gameObject.name = string.Format("b_{0:D}", uSort.ToString());
            m_StoreItemSpriteLatest.spriteName = "store_hot";
            m_StoreItemSpriteLatest.MakePixelPerfect();
            Unity3DTools.SetGameObjectActive(m_StoreItemSpriteLatest, true);
        }
        else
        {
            base.gameObject.name = string.Format("c_{0:D}", uSort.ToString());
            Unity3DTools.SetGameObjectActive(m_StoreItemSpriteLatest, false);
        }
    }

    protected void SetUpStoreItemSellTypeIcon(string pSellTypeIconSpriteName)
    {
        if (m_StoreItemSellTypeIcon != null)
        {
            m_StoreItemSellTypeIcon.spriteName = pSellTypeIconSpriteName;
            m_StoreItemSellTypeIcon.MakePixelPerfect();
        }
    }

    /// <summary>
    /// The atlas is loaded asynchronously from the bundle named by the first three arguments, and
    /// the sprite is applied when it arrives.
    /// </summary>
    protected void LoadStoreItemIcon(string pSourceName, string pFolderName, string pAtlasName, string pSpriteName)
    {
        m_StoreItemIconSpriteName = pSpriteName;
        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.BUNDLE_SPRITE, pSourceName, pFolderName, pAtlasName, new GLoader.voidListenerByGameObject(OnAtlasLoadFinish));
    }

    protected void OnAtlasLoadFinish(GameObject receivedActive)
    {
        if (m_StoreItemIcon == null)
        {
            return;
        }
        // The loaded object must carry a UIAtlas component for the icon to draw.
        m_StoreItemIcon.atlas = receivedActive.GetComponent<UIAtlas>();
        m_StoreItemIcon.spriteName = m_StoreItemIconSpriteName;
        m_StoreItemIcon.MakePixelPerfect();
    }

    /// <summary>
    /// Only the first discount whose window contains now (start inclusive, end exclusive) is
    /// considered. If that discount is daily and already used today, the normal price is shown even
    /// if a later discount would apply. All price and label widgets used here must be assigned.
    /// </summary>
    protected void SelfLateUpdateTimeWithPrice(int nPrice)
    {
        GameRecordsParams gameRecords = GData.Instance.GetParam<GameRecordsParams>();
        DateTime nowServerTime = ClientParams.NOWSERVERUTCTIME;
        PurchaseableDiscount theDis = null;
        if (purchaseableDiscount != null)
        {
            theDis = purchaseableDiscount.Find(x => x.startTime <= nowServerTime && x.endTime > nowServerTime);
            if (theDis != null)
            {
                GameRecordUnit usedDisCountRecord = gameRecords.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.GAMERECORDTYPEPARAMS_STOREDISCOUNTUSE, theDis.rowID);
                if (theDis.isDaily && GameRecordUnit.isDailyUsed(nowServerTime, usedDisCountRecord))
                {
                    theDis = null;
                }
            }
        }
        if (theDis != null)
        {
            // The discounted price goes in the special label and the original price in the common
            // label, and the time label shows how long the discount has left.
            m_StoreItemSpecialPrice.text = PurchaseableDiscount.GetDiscountPriceString(nPrice, theDis);
            m_StoreItemSpecialPrice.color = Color.red;
            TimeSpan resetTimeSpan = PurchaseableDiscount.GetLeftTime(theDis, nowServerTime);
            m_StoreItemSpecialLabel.text = PurchaseableDiscount.GetTimeDescription(resetTimeSpan);
            m_StoreItemCommonPrice.text = nPrice.ToString();
            Unity3DTools.SetGameObjectActive(m_StoreItemSpecialPrice, true);
            Unity3DTools.SetGameObjectActive(m_StoreItemCommonPrice, true);
            Unity3DTools.SetGameObjectActive(m_StoreItemSpecialObj, true);
            Unity3DTools.SetGameObjectActive(m_StoreItemPrice, false);
            Unity3DTools.SetGameObjectActive(m_StoreItemTimeObj, true);
            // Keeps this method running every frame so the remaining-time text stays current.
            NeedSelfLateUpdateTime = true;
        }
        else
        {
            m_StoreItemSpecialPrice.text = string.Empty;
            // With no discount, the time label shows the zero-length description in blue, and its
            // object is hidden anyway.
            m_StoreItemSpecialLabel.text = PurchaseableDiscount.GetTimeDescription(TimeSpan.Zero);
            m_StoreItemSpecialLabel.color = Color.blue;
            m_StoreItemCommonPrice.text = string.Empty;
            Unity3DTools.SetGameObjectActive(m_StoreItemSpecialPrice, false);
            Unity3DTools.SetGameObjectActive(m_StoreItemCommonPrice, false);
            Unity3DTools.SetGameObjectActive(m_StoreItemSpecialObj, false);
            Unity3DTools.SetGameObjectActive(m_StoreItemPrice, true);
            Unity3DTools.SetGameObjectActive(m_StoreItemTimeObj, false);
            NeedSelfLateUpdateTime = false;
        }
    }

    /// <summary>
    /// Returns true only when both limits are reached; for example, with a maximum of 50 normal
    /// posts and 100 item slots, 50 posts and 100 items gives true, while 49 posts gives false.
    /// </summary>
    public static bool CheckIfNeedGoToPostForItem()
    {
        PostParams postsparams = GData.Instance.GetParam<PostParams>();
        PostArrayParams postArrayParams = postsparams.allPosts;
        AllItemsParams allItems = GData.Instance.GetParam<AllItemsParams>();
        GameRecordsParams gameRecords = GData.Instance.GetParam<GameRecordsParams>();
        List<PostUnit> postList = postArrayParams.GetPostWithPostExistType(POSTTYPE.POSTTYPE_NORMAL);
        return postList.Count >= postsparams.uMaxNormalCount && allItems.Count >= gameRecords.maxItemPackageSlot;
    }

    /// <summary>
    /// Works the same way as the item check, but compares the mercenary count with the mercenary
    /// slot limit.
    /// </summary>
    public static bool CheckIfNeedGoToPostForMerc()
    {
        PostParams postsparams = GData.Instance.GetParam<PostParams>();
        PostArrayParams postArrayParams = postsparams.allPosts;
        MercenariesParams allMercenaries = GData.Instance.GetParam<MercenariesParams>();
        GameRecordsParams gameRecords = GData.Instance.GetParam<GameRecordsParams>();
        List<PostUnit> postList = postArrayParams.GetPostWithPostExistType(POSTTYPE.POSTTYPE_NORMAL);
        return postList.Count >= postsparams.uMaxNormalCount && allMercenaries.Count >= gameRecords.maxMercenariesSlot;
    }
}
