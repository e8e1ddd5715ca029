/*
 * Shows the in-app purchase history in a scrolling grid, combining two record lists from one
 * response. Assigning currentIABStore disables the return button and posts a purchased-log request
 * with the session id. The success callback parses the JSON into IabPruchasedLogResponse and loads
 * a PurchasedLogButton template. Rows for single purchases are added first, then rows for monthly
 * records, each one a clone of the template. Leaving, by the return button or after the network
 * error message, reactivates the store, calls processFinishProcess and destroys this component.
 */
using System;
using UnityEngine;
using ObleFen.Common.PURCHASE_DEFINE;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.IabHalper;
using ObleFen.Utilities.Common;
using SQL_STRINGDATA_ = ObleFen.GameData.SQLString._STRINGDATA_;

/*==============================================================================
  Class   : PurchasedLog
 ------------------------------------------------------------------------------*/
//Function:Store Interview

[AddComponentMenu(null)]
public class PurchasedLog : MonoBehaviour
{
    #region Label Attribute

    public UILabel m_LabelPurchasedTimeTitle = null;
    public UILabel m_LabelPurchasedCashsTitle = null;
    public UILabel m_LabelPurchasedPointsTitle = null;

    #endregion

    #region Button Attribute

    public UIEventListener m_ReturnButton = null;

    #endregion

    #region Drag Attribute

    public UIDraggablePanel m_PurchasedDrag = null;

    #endregion

    #region Reference Attribute

    /// <summary>
    /// Store that opened this log. finishLogInterview reactivates it and calls its
    /// processFinishProcess, so it must be set before the log can close.
    /// </summary>
    private IABStore m_CurrentIABStore = null;

    #endregion

    #region Response Attribute

    /// <summary>
    /// Kept from the request callback until onPurchasedLogButtonLoadFinish reads both of its lists.
    /// </summary>
    private IabPruchasedLogResponse m_ReceivedResponse = null;

    #endregion

    #region Method

    private void Start()
    {
        SQL_STRINGDATA_ stringData = SQL_STRINGDATA_.GetData(279u);

        m_LabelPurchasedTimeTitle.text = (stringData == null) ? string.Empty : stringData.pString;

        SQL_STRINGDATA_ stringDataCashs = SQL_STRINGDATA_.GetData(281u);

        m_LabelPurchasedCashsTitle.text = (stringDataCashs == null) ? string.Empty : stringDataCashs.pString;

        SQL_STRINGDATA_ stringDataPoints = SQL_STRINGDATA_.GetData(282u);

        m_LabelPurchasedPointsTitle.text = (stringDataPoints == null) ? string.Empty : stringDataPoints.pString;
    }

    public IABStore currentIABStore
    {
        get
        {
            return this.m_CurrentIABStore;
        }
        set
        {
            this.m_CurrentIABStore = value;

            // Assigning null only clears the reference. Any non-null store posts a new request,
            // even if it is the same store again.
            if (this.m_CurrentIABStore != null)
            {
                startConnectToServer();
            }
        }
    }

    private void startConnectToServer()
    {
        // The return button is cleared until both row lists are built, so the view cannot close
        // while a request or load is pending.
        clearActiveButton();

        RequestFlowManager.postRequest(PurchasePostDomain.PURCHASEDLOG_REQUEST, ClientParams.pushSID(), new voidListenerByBaseParams(onProcessInAppPurchaseDataReceived), new voidListener(netError));
    }

    private void clearActiveButton()
    {
        m_ReturnButton.onClick = null;
    }

    private void resetActiveButton()
    {
        m_ReturnButton.onClick = finishLogInterviewWithObject;
    }

    private void onProcessInAppPurchaseDataReceived(BaseParams receivedParams)
    { 
        m_ReceivedResponse = new IabPruchasedLogResponse(receivedParams.jsonObject);
        
        DownLoadManage.LoadUI(this, TargetLayer.Top, "Store", typeof(PurchasedLogButton).Name, new voidListenerByGameObject(onPurchasedLogButtonLoadFinish), null);
    }

    private void onPurchasedLogButtonLoadFinish(GameObject receivedActive)
    {
        // The template is hidden so that only its clones show in the grid.
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        UIGrid targetGrid = m_PurchasedDrag.GetComponentInChildren<UIGrid>();

        
        // Each list is checked on its own, so a response that carries only one list still builds
        // rows. If both lists are null, the grid gets no rows.
        if (m_ReceivedResponse.responseIabPurchaseLog != null)
        {
           foreach (IabPurchasedUnit activeRecord in m_ReceivedResponse.responseIabPurchaseLog.GetAll())
            {
                GameObject activeLogButton = GameObject.Instantiate(receivedActive) as GameObject;

                activeLogButton.transform.parent = targetGrid.transform;
                activeLogButton.transform.localPosition = Vector3.zero;

                UIDragPanelContents contents = activeLogButton.AddComponent<UIDragPanelContents>();

                contents.draggablePanel = m_PurchasedDrag;

                Unity3DTools.SetGameObjectActive(activeLogButton, true);

                PurchasedLogButton buttonLog = activeLogButton.GetComponent<PurchasedLogButton>();

                // Setting recordPurchase fills the labels at once, so each row is complete before
                // the grid repositions.
                buttonLog.recordPurchase = activeRecord;

                activeLogButton.name = "log_" + activeRecord.processDateTime.Ticks; //防止出現同名
            }
        }

        if (m_ReceivedResponse.responseIabPurchaseMonthLog != null)
        {
            foreach (IabPurchaseMonthUnit activeRecord in m_ReceivedResponse.responseIabPurchaseMonthLog.GetAll())
            {
                GameObject activeLogButton = GameObject.Instantiate(receivedActive) as GameObject;

                activeLogButton.transform.parent = targetGrid.transform;
                activeLogButton.transform.localPosition = Vector3.zero;

                UIDragPanelContents contents = activeLogButton.AddComponent<UIDragPanelContents>();

                contents.draggablePanel = m_PurchasedDrag;

                Unity3DTools.SetGameObjectActive(activeLogButton, true);

                PurchasedLogButton buttonLog = activeLogButton.GetComponent<PurchasedLogButton>();

                // Monthly rows go through MonthPurchaseUnit, which fills the same three labels
                // from the record's price, product and purchase time.
                buttonLog.MonthPurchaseUnit = activeRecord;

                activeLogButton.name = "log_" + activeRecord.PurchaseTime.Ticks;
            }
        }

        // A single reposition after both loops lays out the rows from both lists under the same
        // grid.
        targetGrid.repositionNow = true;

        // The template is destroyed only after all clones exist, because each Instantiate call
        // copies it.
        Unity3DTools.DestroyGameObject(receivedActive);

        resetActiveButton();

        Message.destroyCurrent();
    }

    private void netError()
    {
        SQL_STRINGDATA_ stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_258_CANT_CONNECT_NET);

        // When the error message is closed, finishLogInterview runs, which returns to the store
        // with an empty list.
        Message.StatusMessage(this, stringData.pString, finishLogInterview);
    }

    private void finishLogInterviewWithObject(GameObject receivedActive)
    {
        finishLogInterview();
    }

    private void finishLogInterview()
    {
        Unity3DTools.SetGameObjectActive(m_CurrentIABStore, true);

        m_CurrentIABStore.processFinishProcess();

        Unity3DTools.DestroyGameObject(this);

        Message.destroyCurrent();
    }

    #endregion
}
