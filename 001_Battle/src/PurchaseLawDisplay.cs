/*
 * On Start, sets the title label of the purchase law display from the string table, and leaves it
 * empty when that string is missing. This class does not touch the content label, the return
 * button or the drag panel.
 */
using System;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager.IabHalper;
using SQL_STRINGDATA_ = ObleFen.GameData.SQLString._STRINGDATA_;

/*==============================================================================
  Class   : PurchaseLawDisplay
 ------------------------------------------------------------------------------*/
//Function:Interview Purchased Law

[AddComponentMenu(null)]
public class PurchaseLawDisplay : MonoBehaviour
{
    #region Label Attribute

    public UILabel m_LabelPurchasedLawTitle = null;
    public UILabel m_LabelPurchasedLawContent = null;

    #endregion

    #region Button Attribute

    public UIEventListener m_ReturnButton = null;

    #endregion

    #region Drag Attribute

    public UIDraggablePanel m_PurchasedDrag = null;

    #endregion

    #region Method

    private void Start()
    {
        SQL_STRINGDATA_ stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_9055_PRIVATE_POLICY_AND_LAW_TITLE);

        m_LabelPurchasedLawTitle.text = (stringData == null) ? string.Empty : stringData.pString;
    }

    #endregion
}
