/*
 * Shows one daily login gift item. SetDailyItemData stores the item and starts loading the icon
 * atlas it names, and the load callback shows the item's sprite. StartMarkAnim shows the collected
 * mark, animated when the mark sprite has an animation component.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class LoginGiftItemBtn : MonoBehaviour
{
    #region // variables
    public UISprite m_Icon;
    public UISprite m_GetIcon;
    public UISprite m_PushIcon;
    public uint m_Index;
    private UISpriteAnimation m_AnimMark;
    private SQLItem._ITEMDATA_ m_Item;

    public SQLItem._ITEMDATA_ itemData
    {
        get { return m_Item; }
    }
    #endregion

    #region // public Function
    public void StartMarkAnim()
    {
        // The animation component is looked up once and cached for later calls.
        if (m_AnimMark == null)
        {
            m_AnimMark = m_GetIcon.GetComponent<UISpriteAnimation>();
        }
        // Without an animation component, the mark is simply shown.
        if (m_AnimMark == null)
        {
            Unity3DTools.SetGameObjectActive(m_GetIcon, true);
            return;
        }
        
        // Restarts the mark from its first frame at half-second steps before enabling the
        // animation.
        m_GetIcon.spriteName = "logingiftmark01";
        m_AnimMark.SpeedTime = 0.5f;
        Unity3DTools.SetMonoBehaviourActive(m_AnimMark, true);
        Unity3DTools.SetGameObjectActive(m_GetIcon, true);
    }

    private void updateData()
    {
        StopAllCoroutines();

        // Running coroutines are stopped first, then the atlas named by the item is loaded from
        // the "Item" folder.
        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.Atlas, "Item", m_Item.pAtlasName, "icon", OnDataLoadFinish);
    }

    #region // 設置物品資料
    public void SetDailyItemData(SQLItem._ITEMDATA_ itemData, uint i)
    {
        // A null item leaves the previous item and index in place.
        if (itemData == null)
        {
            return;
        }
        m_Item = itemData;
        m_Index = i;
        updateData();
    }
    #endregion
    #endregion

    #region // private Function

    #region // 讀取資料完成
    private void OnDataLoadFinish(GameObject receivedActive)
    {
        m_Icon.atlas = receivedActive.GetComponent<UIAtlas>();
        // The item's pColor value serves as the sprite name within the loaded atlas.
        m_Icon.spriteName = m_Item.pColor;
        m_Icon.MakePixelPerfect();
    }
    #endregion
    #endregion
}
