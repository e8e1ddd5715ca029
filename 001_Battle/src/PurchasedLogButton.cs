/*
 * Fills one row of the purchase history from either a single purchase record or a monthly record.
 * Either property setter stores its value and then re-runs InitalizeSelf, which writes the time,
 * cash and points labels. When both records are set, the single purchase record is the one shown.
 */
using System;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager.IabHalper;

/*==============================================================================
  Class   : PurchasedLogButton
 ------------------------------------------------------------------------------*/
//Function:Store Interview

[AddComponentMenu(null)]
public class PurchasedLogButton : MonoBehaviour
{
    #region Label Attribute

    public UILabel m_LabelPurchasedTime = null;
    public UILabel m_LabelPurchasedCashs = null;
    public UILabel m_LabelPurchasedPoints = null;

    #endregion

    #region Reference Attribute

    private IabPurchasedUnit m_RecordPurchase = null;
    private IabPurchaseMonthUnit m_MonthPurchaseUnit = null;


    #endregion

    #region Method

    public IabPurchasedUnit recordPurchase
    {
        get
        {
            return m_RecordPurchase;
        }
        set
        {
            m_RecordPurchase = value;

            InitalizeSelf(this);
        }
    }

    public IabPurchaseMonthUnit MonthPurchaseUnit
    {
        get
        {
            return m_MonthPurchaseUnit;
        }
        set
        {
            m_MonthPurchaseUnit = value;

            InitalizeSelf(this);
        }
    }
    /// <summary>
    /// Returns without touching the labels when both records are null, so setting a property to
    /// null leaves the old text visible.
    /// </summary>
    private static void InitalizeSelf(PurchasedLogButton processTarget)
    {
        if (processTarget == null)
        {
            return;
        }

        IabPurchasedUnit currentRecord = processTarget.recordPurchase;

       IabPurchaseMonthUnit currentMonthRecord = processTarget.MonthPurchaseUnit;

       if (currentRecord == null && currentMonthRecord == null)
        {
            return;
        }

       // Checked first, so assigning MonthPurchaseUnit after recordPurchase has been set changes
       // no label.
       if (currentRecord != null)
        {
        processTarget.m_LabelPurchasedCashs.text = currentRecord.uCostCashs.ToString();

        processTarget.m_LabelPurchasedPoints.text = currentRecord.uAddPoints.ToString();
        
        processTarget.m_LabelPurchasedTime.text = currentRecord.processDateTime.ToString("yyyy/MM/dd");
       }
       else if (currentMonthRecord != null)
       {

           // For a monthly record, the cash label shows its price and the points label shows its
           // product text instead of a number.
           processTarget.m_LabelPurchasedCashs.text = currentMonthRecord.uPrice.ToString();

           processTarget.m_LabelPurchasedPoints.text = currentMonthRecord.pProduct;

           processTarget.m_LabelPurchasedTime.text = currentMonthRecord.PurchaseTime.ToString("yyyy/MM/dd");
       }

       else
       {

           processTarget.m_LabelPurchasedCashs.text = processTarget.m_LabelPurchasedPoints.text = processTarget.m_LabelPurchasedTime.text = String.Empty;

       }
    }

    #endregion
}
