/*
 * Shows the player's item purchase history in a scrolling grid. Assigning currentIABStore starts
 * the flow: the return button is disabled, and a purchased-item-log request is posted with the
 * session id. On success the response is parsed and a row template is loaded. Each record gets its
 * own clone of that template, after which the template is discarded and the return button is
 * enabled again. Leaving, either by the button or after the network error message, reactivates the
 * store object, calls its processFinishProcess and destroys this component.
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
  Class   : ItemPurchasedLog
 ------------------------------------------------------------------------------*/
//Function:Store Item Purchased Log

[AddComponentMenu(null)]
public class ItemPurchasedLog : MonoBehaviour
{
    #region Label Attribute

    public UILabel m_LabelItemPurchasedTimeTitle = null;
    public UILabel m_LabelItemPurchasedCostPointsTitle = null;
    public UILabel m_LabelItemPurchasedNameTitle = null;

    #endregion

    #region Button Attribute

    public UIEventListener m_ReturnButton = null;

    #endregion

    #region Drag Attribute

    public UIDraggablePanel m_ItemPurchasedDrag = null;

    #endregion

    #region Reference Attribute

    /// <summary>
    /// Store that opened this log. It is reactivated and told to finish when the log closes, so it
    /// must be set before finishLogInterview can run.
    /// </summary>
    private IABStore m_CurrentIABStore = null;

    #endregion

    #region Response Attribute

    /// <summary>
    /// Held between the request callback and the template load callback, which reads it to build
    /// the rows.
    /// </summary>
    private ItemPruchasedLogResponse m_ReceivedResponse = null;

    #endregion

    #region Method

    private void Start()
    {
        SQL_STRINGDATA_ stringData = SQL_STRINGDATA_.GetData(279u);

        m_LabelItemPurchasedTimeTitle.text = (stringData == null) ? string.Empty : stringData.pString;

        SQL_STRINGDATA_ stringDataCostPoints = SQL_STRINGDATA_.GetData(284u);

        m_LabelItemPurchasedCostPointsTitle.text = (stringDataCostPoints == null) ? string.Empty : stringDataCostPoints.pString;

        SQL_STRINGDATA_ stringDataName = SQL_STRINGDATA_.GetData(283u);

        m_LabelItemPurchasedNameTitle.text = (stringDataName == null) ? string.Empty : stringDataName.pString;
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

            // Assigning null only clears the reference. Any non-null store, even the same one
            // again, posts a new request.
            if (this.m_CurrentIABStore != null)
            {
                startConnectToServer();
            }
        }
    }

    private void startConnectToServer()
    {
        // The return button stays inert until the rows are built, so the log cannot be closed
        // while the request or the template load is pending.
        clearActiveButton();

        RequestFlowManager.postRequest(PurchasePostDomain.PURCHASEDITEMLOG_REQUEST, ClientParams.pushSID(), new voidListenerByBaseParams(onProcessInAppPurchaseDataReceived), new voidListener(netError));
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

        m_ReceivedResponse = new ItemPruchasedLogResponse(receivedParams.jsonObject);

        DownLoadManage.LoadUI(this, TargetLayer.Top, "Store", typeof(ItemPurchasedLogButton).Name, new voidListenerByGameObject(onItemPurchasedLogButtonLoadFinish), null);
    }

    private void onItemPurchasedLogButtonLoadFinish(GameObject receivedActive)
    {
        // The loaded template is hidden so that only its clones appear. Each clone is activated
        // only after it has been parented under the grid and linked to the drag panel.
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        UIGrid targetGrid = m_ItemPurchasedDrag.GetComponentInChildren<UIGrid>();

        foreach (ItemPurchasedUnit activeRecord in m_ReceivedResponse.responseItemPurchaseLog.GetAll())
        {
            GameObject activeLogButton = GameObject.Instantiate(receivedActive) as GameObject;

            activeLogButton.transform.parent = targetGrid.transform;
            activeLogButton.transform.localPosition = Vector3.zero;

            // Adding UIDragPanelContents with the panel set lets a drag that starts on a row
            // scroll the whole list.
            UIDragPanelContents contents = activeLogButton.AddComponent<UIDragPanelContents>();

            contents.draggablePanel = m_ItemPurchasedDrag;

            Unity3DTools.SetGameObjectActive(activeLogButton, true);

            ItemPurchasedLogButton buttonLog = activeLogButton.GetComponent<ItemPurchasedLogButton>();

            buttonLog.recordItemPurchase = activeRecord;

            activeLogButton.name = "log_" + activeRecord.purchasedTime.Ticks; //防止出現同名
        }

        // Asks the grid to lay out all the new rows in one pass. An empty log leaves the grid with
        // no rows.
        targetGrid.repositionNow = true;

        Unity3DTools.DestroyGameObject(receivedActive);

        resetActiveButton();

        Message.destroyCurrent();
    }

    private void netError()
    {
        SQL_STRINGDATA_ stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_258_CANT_CONNECT_NET);

        // When the error message is closed, finishLogInterview runs, which returns to the store
        // without building a list.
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
