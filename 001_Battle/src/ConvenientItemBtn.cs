/*
 * Shows one convenience store entry described by a store record. Setting storeData only stores it,
 * and a refresh is requested through SetNeedLateUpdate. SelfLateUpdate then does one of two
 * things. With no record, it clears the button and disables its click listener. With a record, it
 * fills the text, icon and sell-type icon, then decides from the player's game records and the
 * server UTC time whether the item can be bought now, and finally feeds the price to the timed
 * update.
 */
using UnityEngine;

using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;

using ObleFen.GameData;

using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Client;
[AddComponentMenu("")]
public class ConvenientItemBtn : StoreItemBase
{

    #region HideInInspector
    [HideInInspector]
    SQLStore._STOREDATA_ m_StoreData;
    #endregion




    #region Public Variable
    public UISprite BtnBackGround;
    public UISprite DisableBackGround;

    #endregion

    #region Setter-Getter

    public SQLStore._STOREDATA_ storeData { set { this.m_StoreData = value; } get { return m_StoreData; } }
    /// <summary>
    /// Call this after assigning storeData, since the setter triggers no redraw.
    /// </summary>
    public void SetNeedLateUpdate()
    {
        this.NeedSelfLateUpdate = true;
    }
    #endregion







    #region Monobehavior Relate


    protected override void SelfLateUpdate()
    {
        base.SelfLateUpdate();
        UIEventListener tarUIEventListener = UIEventListener.Get(this.gameObject);

        if (null == this.m_StoreData)
        {
            Unity3DTools.SetMonoBehaviourActive(tarUIEventListener, false);
            ClearAllSet();
        }
        else
        {

            SetUpText();
            SetUpIcon();
            SetUpStoreItemSellTypeIcon(this.m_StoreData.sellTypeName);
            SetUpByGameRecordsParams();
        }

    }

    /// <summary>
    /// 設定文字
    /// </summary>
    private void SetUpText()
    {
        if (null == m_StoreData)
        {
            return;
        }

        string name = m_StoreData.pName;
        string describe = m_StoreData.pDescribe;
        int price = m_StoreData.nPrice;

        SetUpStoreItemText(name, describe, price.ToString());
    }

    /// <summary>
    /// 設定iconsprite相關參數
    /// </summary>
    private void SetUpIcon()
    {
        if (null == m_StoreData)
        {
            return;
        }

        LoadStoreItemIcon("item", m_StoreData.pAtlasFloderName, "icon", m_StoreData.pSpriteName);
    }

    /// <summary>
    /// 其它裝飾相關處理
    /// </summary>
    private void SetUpByGameRecordsParams()
    {

        if (null == m_StoreData)
        {
            return;
        }
        GameRecordsParams tarGameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();

        // When purchaseCheck passes, the entry shows its type string and a black description, and
        // the disabled overlay is hidden. Otherwise the type label is emptied, the description is
        // replaced in red by the reason from disableString, and the overlay is shown.
        if (SQLStore._STOREDATA_.purchaseCheck(this.m_StoreData, tarGameRecordsParams, ClientParams.NOWSERVERUTCTIME))
        {   

            m_StoreItemSpecialLabel.text = SQLStore._STOREDATA_.typeToString(this.m_StoreData);
            m_StoreItemExplain.text =  m_StoreData.pDescribe;
            m_StoreItemExplain.color = Color.black;
            Unity3DTools.SetGameObjectActive(DisableBackGround, false);
        }
        else
        {
            m_StoreItemSpecialLabel.text =string.Empty;
            m_StoreItemExplain.text = SQLStore._STOREDATA_.disableString(m_StoreData, tarGameRecordsParams);
            m_StoreItemExplain.color = Color.red;
            Unity3DTools.SetGameObjectActive(DisableBackGround, true);
        }

        this.SelfLateUpdateTime();
    }

    /// <summary>
    /// Within this class it is reached only from SetUpByGameRecordsParams after that method's null
    /// check on m_StoreData; this method does not repeat the check.
    /// </summary>
    protected override void SelfLateUpdateTime()
    {
        base.SelfLateUpdateTime();
        this.SelfLateUpdateTimeWithPrice(m_StoreData.nPrice);

    }
    #endregion


}
