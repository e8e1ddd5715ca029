/*
 * Fills one row of the item purchase history. Assigning recordItemPurchase stores the record and
 * at once writes its purchase date, price and item name into the three labels. A null record
 * leaves the labels as they are.
 */
using System;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager.IabHalper;

/*==============================================================================
  Class   : ItemPurchasedLogButton
 ------------------------------------------------------------------------------*/
//Function:Store Item Purchased Log

[AddComponentMenu(null)]
public class ItemPurchasedLogButton : MonoBehaviour
{
    #region Label Attribute

    public UILabel m_LabelItemPurchasedTime = null;
    public UILabel m_LabelItemPurchasedCostPoints = null;
    public UILabel m_LabelItemPurchasedName = null;

    #endregion

    #region Reference Attribute

    private ItemPurchasedUnit m_RecordItemPurchase = null;

    #endregion

    #region Method

    public ItemPurchasedUnit recordItemPurchase
    {
        get
        {
            return m_RecordItemPurchase;
        }
        set
        {
            m_RecordItemPurchase = value;

            InitalizeSelf(this);
        }
    }

    private static void InitalizeSelf(ItemPurchasedLogButton processTarget)
    {
        if (processTarget == null)
        {
            return;
        }

        ItemPurchasedUnit currentRecord = processTarget.recordItemPurchase;

        if (currentRecord == null)
        {
            return;
        }

        // In a custom format, / is replaced by the current culture's date separator, so the output
        // is slash-separated only where that culture uses slashes.
        processTarget.m_LabelItemPurchasedTime.text = currentRecord.purchasedTime.ToString("yyyy/MM/dd");

        processTarget.m_LabelItemPurchasedCostPoints.text = currentRecord.uPrice.ToString();
        
        processTarget.m_LabelItemPurchasedName.text = currentRecord.itemName;
    }

    #endregion
}
