/*
 * Drives one row of the new-friend list: it shows a user's name, level and last login date, sends
 * a friend request by name after a confirmation dialog, and opens a mail window addressed to that
 * user. The row reaches its sibling rows and the grid through the draggable panel recorded by
 * currentDragablePanel. While a dialog is open, handlers are cleared on every row in that panel.
 * On success the row removes itself from the grid, and on failure or cancel every row's handlers
 * are restored.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu(null)]
public class SearchForNewButton : MonoBehaviour
{

    public UILabel         m_NameLabel                 ;
    public UILabel         m_LevelLabel                ;
    public UILabel         m_LastLoginLabel            ;
    public UIEventListener m_SendConfirmButton         ;
    public UISprite        m_TheSendConfirmFontLabel   ;
    public UIEventListener m_SendMailButton            ;


    [HideInInspector]
    private UIDragPanelContents m_RecordUIDragPanelContents;
    [HideInInspector]
    private FriendUserUnit      m_FriendUserUnit           ;
    [HideInInspector]
    private FriendPageType      m_FriendPageType           ;

    /// <summary>
    /// Reading returns null until a panel has been assigned. Setting adds a UIDragPanelContents the
    /// first time and reuses it after that; the handlers below use the recorded panel to reach
    /// sibling rows and the grid.
    /// </summary>
    public UIDraggablePanel currentDragablePanel
    {
        get  { return (m_RecordUIDragPanelContents == null) ? null : m_RecordUIDragPanelContents.draggablePanel; }
        set
        {
            if(m_RecordUIDragPanelContents == null)
            {
                m_RecordUIDragPanelContents = gameObject.AddComponent<UIDragPanelContents>();
            }
            m_RecordUIDragPanelContents.draggablePanel = value;
        }
    }

    public FriendUserUnit friendUserUnit
    {
        get  { return m_FriendUserUnit; }
        set  { m_FriendUserUnit = value; }
    }

    public FriendPageType friendPageType
    {
        get  { return m_FriendPageType; }
        set  { m_FriendPageType = value; }
    }

    /// <summary>
    /// Handlers are cleared first and return only after the button atlas loads, so a half-built row
    /// cannot be clicked. A null unit gives an empty row: labels blank, send button hidden and
    /// handlers left cleared.
    /// </summary>
    public void setListener()
    {
        onButtonClick();

        bool isSpace = (m_FriendUserUnit == null);
        Unity3DTools.SetGameObjectActive(m_SendConfirmButton, !isSpace);

        if(isSpace)
        {
            m_NameLabel      .text = string.Empty;
            m_LevelLabel     .text = string.Empty;
            m_LastLoginLabel .text = string.Empty;
        }
        else
        {
            m_NameLabel .text = m_FriendUserUnit.pName;
            m_LevelLabel.text = m_FriendUserUnit.nLevel.ToString();
            // Last login is shown as year, month and day separated by slashes.
            m_LastLoginLabel .text = m_FriendUserUnit.finalLoginTime.ToString("yyyy/MM/dd");

            DownLoadManage.LoadUnit(m_SendConfirmButton, true, DownLoadManage.ResourceType.UNITY_PACK, "PictureFont", FriendWND.TargetFloder, "Word", onSendConfirmFontAtlasLoadFinish);
        }
    }

    void onSendConfirmFontAtlasLoadFinish(GameObject receivedActive)
    {
        UIAtlas theAtlas          = receivedActive.GetComponent<UIAtlas>();
        m_TheSendConfirmFontLabel.atlas      = theAtlas;
        m_TheSendConfirmFontLabel.spriteName = "askForConfirm";
        m_TheSendConfirmFontLabel.type       = UISprite.Type.Simple;
        m_TheSendConfirmFontLabel.MakePixelPerfect();

        onButtonResetup();
    }

    public void onButtonClick()
    {
        m_SendConfirmButton.onClick = null;
        m_SendMailButton   .onClick = null;
    }

    public void onButtonResetup()
    {
        m_SendConfirmButton.onClick = onConfrimButton;
        m_SendMailButton   .onClick = onSendMailButtonClick;
    }

    /// <summary>
    /// Disables both handlers on every row in the same panel, this one included, so only one
    /// confirmation dialog can be open. The dialog text is the string-table entry formatted with
    /// the target's name.
    /// </summary>
    void onConfrimButton(GameObject receivedActive)
    {
        onButtonClick();
        foreach (SearchForNewButton theObj in m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<SearchForNewButton>(true))
        {
            theObj.onButtonClick();
        }
        SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11506);
        Message.ChooseMessage(this, (theData == null) ? string.Empty : string.Format(theData.pString, m_FriendUserUnit.pName), onConfirmButtonClick, onFinishMessage, false);
    }

    /// <summary>
    /// Sends the friend request by this row's name. Success and failure each show a status message,
    /// and closing that message decides what happens to the row.
    /// </summary>
    void onConfirmButtonClick()
    {
        Dictionary<string, string> theSendData = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
        RequestFlowManager.postRequest("userfriendrequest_.php"          , FriendUserUnit.pushTargetName(m_FriendUserUnit.pName, theSendData)          ,
                                       onConnectServerFinish, onConnectServerFinishFailure);
    }

    void onConnectServerFinish(BaseParams receivedParams)
    {
        FriendDataResponseParams theResponseParams = new FriendDataResponseParams(receivedParams.jsonObject);
        FriendDataResponseParams.updateAllResponse(theResponseParams);
        SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11507);
        Message.StatusMessage(this, (theData == null) ? string.Empty : string.Format(theData.pString, m_FriendUserUnit.pName), onSuccessFinishMessage);
    }

    void onConnectServerFinishFailure()
    {
        SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11509);
        Message.StatusMessage(this, (theData == null) ? string.Empty : string.Format(theData.pString, m_FriendUserUnit.pName), onFinishMessage);
    }

    /// <summary>
    /// Failure and cancel path: re-enables the handlers on every row and closes the message,
    /// leaving this row in the list.
    /// </summary>
    void onFinishMessage()
    {
        onButtonResetup();
        foreach (SearchForNewButton theObj in m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<SearchForNewButton>(true))
        {
            theObj.onButtonResetup();
        }
        Message.destroyCurrent();
    }

    /// <summary>
    /// Detaching first keeps this row out of both the grid layout and the loop below. The panel
    /// reference is read before it is cleared, and the row is then destroyed so the user no longer
    /// appears.
    /// </summary>
    void onSuccessFinishMessage()
    {
        this.transform.parent = null;

        UIGrid theGrid = m_RecordUIDragPanelContents.draggablePanel.GetComponentInChildren<UIGrid>();
        theGrid.repositionNow = true;

        foreach (SearchForNewButton theObj in m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<SearchForNewButton>(true))
        {
            theObj.onButtonResetup();
        }
        m_RecordUIDragPanelContents.draggablePanel = null;
        Unity3DTools.DestroyGameObject(this.gameObject);

        Message.destroyCurrent();
    }

    /// <summary>
    /// Does nothing without an open friend window. Any mail window recorded there is destroyed
    /// before a new one loads, so at most one stays recorded.
    /// </summary>
    void onSendMailButtonClick(GameObject receivedActive)
    {
        if(FriendWND.self == null) return;

        Unity3DTools.DestroyGameObject(FriendWND.self.m_RecordOpenMailWnd);
        DownLoadManage.LoadUI(FriendWND.self, true, GLoader.TargetLayer.MAIL_WND, "Mail", typeof(SendMailWND).Name, onSendMailWNDLoadFinish);
    }

    /// <summary>
    /// Records the new window on the friend window so the next open replaces it, and fills the
    /// receiver field with this row's name.
    /// </summary>
    void onSendMailWNDLoadFinish(GameObject receivedActive)
    {
        SendMailWND theNewMailWND = receivedActive.GetComponent<SendMailWND>();
        theNewMailWND.setOpenListButton(false);

        FriendWND.self.m_RecordOpenMailWnd = theNewMailWND;
        theNewMailWND.ReceiverInput.text   = m_FriendUserUnit.pName;

    }

}
