/*
 * Fills one gold-purchase button from an in-app purchase item. Assigning iabItemData stores the
 * item and at once runs detailSetup, which renames the GameObject, fills the name and gold labels,
 * clears the price label and requests the icon atlas, applying the sprite in the load callback.
 */
using UnityEngine;

using ObleFen.GameManager;

[AddComponentMenu("")]
public class BuyGoldBtn : MonoBehaviour 
{
    #region Monobehavior

    public UISprite BtnBack;
    public UILabel Name;
    public UILabel Price;
    public UILabel Gold;
    public UISprite Icon;

    #endregion
      


    #region Local args

    ObleFen.GameManager.IabHalper.IabHalperUnit m_IabItemData;

    #endregion



    #region Get/Set methods

    public ObleFen.GameManager.IabHalper.IabHalperUnit iabItemData
    {
        // The refresh runs on every assignment. Assigning null leaves the previous labels and icon
        // untouched, because detailSetup returns early.
        set { m_IabItemData = value; detailSetup(this); }
        get { return m_IabItemData; }
    }
    #endregion



    #region Other local methods

    private static void detailSetup(BuyGoldBtn target)
    {
        if (null == target)
        {
            return;
        }

        if (null == target.m_IabItemData)
        {
            return;
        }

        ObleFen.GameManager.IabHalper.IabHalperUnit thebuyGoldData = target.m_IabItemData;

        // A uId of 7 gives the object name BuyGoldBtn_07. The 00 format pads to at least two
        // digits, so 123 gives BuyGoldBtn_123.
        target.name = string.Format("{0}_{1:00}", typeof(BuyGoldBtn).Name, thebuyGoldData.uId);
        target.Name.text = thebuyGoldData.pName;
        target.Price.text = string.Empty;
  
        target.Gold.text = string.Format("{0}{1}", thebuyGoldData.uPrice.ToString(), ObleFen.GameData.SQLString._STRINGDATA_.GetString(5253));
        // The sprite is set only inside this callback, after the atlas GameObject is delivered.
        // MakePixelPerfect then sizes the sprite to its source dimensions.
        DownLoadManage.LoadUnit(target, DownLoadManage.ResourceType.Item, "Item", thebuyGoldData.pFloderName, "icon", delegate(GameObject receivedActive)
        {
            target.Icon.atlas = receivedActive.GetComponent<UIAtlas>();
            target.Icon.spriteName = thebuyGoldData.pIconName;
            target.Icon.MakePixelPerfect();
        });

    }
    #endregion
}
