/*
 * Runs the "search for new friends" page: it fetches candidate users, shows one SearchForNewButton
 * row per user in a draggable grid, and sends friend requests to all listed users or to one typed
 * name. Each action follows the same path: onClick disables the three page buttons, a message or
 * dialog opens, a request posts, and the reply either rebuilds the rows through reSetup and
 * onSearchForNewButtonBtnLoadFinish or ends in onCancel. The fetched users are kept in GData as
 * FriendUserUnitsParams, so the rebuild and request-all steps read them from there rather than
 * from a field. The buttons have no handlers until the first rebuild finishes or a cancel path
 * calls onCancel.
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
public class Friend_searchForNew : MonoBehaviour
{
    public UIDraggablePanel  m_DragPanel             ;
    public UIEventListener   m_ReFlashButton          ;
    public UISprite          m_ReFlashBackground      ;
    public UISprite          m_ReFlashFontSprite      ;
    public UIEventListener   m_RequestAllButton       ;
    public UISprite          m_RequestAllBackground   ;
    public UISprite          m_RequestAllFontSprite   ;
    public UIEventListener   m_SearchTargetButton     ;
    public UISprite          m_SearchTargetBackground ;
    public UISprite          m_SearchTargetFontSprite ;

    public UILabel           m_RequestTargetNameTitle     ;
    public UILabel           m_RequestTargetLevelTitle    ;
    public UILabel           m_RequestTargetLastLoginTitle;

    /// <summary>
    /// Fills the three column headers each time the component is enabled; a missing string-table
    /// entry leaves a header empty instead of throwing.
    /// </summary>
    void OnEnable()
    {
        SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11501);
        m_RequestTargetNameTitle.text = (theData == null) ? string.Empty : theData.pString;
        theData = SQLString._STRINGDATA_.GetData(11502);
        m_RequestTargetLevelTitle.text = (theData == null) ? string.Empty : theData.pString;
        theData = SQLString._STRINGDATA_.GetData(11525);
        m_RequestTargetLastLoginTitle.text = (theData == null) ? string.Empty : theData.pString;
    }

    /// <summary>
    /// Only starts the atlas load; the button sprites get their images in onAllFontAtlasLoadFinish,
    /// and the button handlers are attached separately by onCancel.
    /// </summary>
    public void setListener()
    {
        DownLoadManage.LoadUnit(m_RequestAllFontSprite, true, DownLoadManage.ResourceType.UNITY_PACK, "PictureFont", FriendWND.TargetFloder, "Word", onAllFontAtlasLoadFinish);
    }

    /// <summary>
    /// One loaded atlas serves all three button sprites; MakePixelPerfect runs after spriteName is
    /// set so each sprite is sized to its new image.
    /// </summary>
    void onAllFontAtlasLoadFinish(GameObject receivedActive)
    {
        UIAtlas   theAtlas          = receivedActive.GetComponent<UIAtlas>();
        m_RequestAllFontSprite.atlas      = theAtlas;
        m_RequestAllFontSprite.spriteName = "AllRequest";
        m_RequestAllFontSprite.type       = UISprite.Type.Simple;
        m_RequestAllFontSprite.MakePixelPerfect();
        m_ReFlashFontSprite.atlas      = theAtlas;
        m_ReFlashFontSprite.spriteName = "Reflash";
        m_ReFlashFontSprite.type       = UISprite.Type.Simple;
        m_ReFlashFontSprite.MakePixelPerfect();
        m_SearchTargetFontSprite.atlas      = theAtlas;
        m_SearchTargetFontSprite.spriteName = "SearchTarget";
        m_SearchTargetFontSprite.type       = UISprite.Type.Simple;
        m_SearchTargetFontSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Starts a refresh: handlers are cleared first so no second button action can begin while the
    /// message and the request run, and they return only through onCancel at the end of the
    /// rebuild.
    /// </summary>
    public void reFlash()
    {
        onClick();
        SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11505);
        Message.processMessage(m_ReFlashButton, (theData == null) ? string.Empty : theData.pString, onProcessMessageCallFinish);
    }

    /// <summary>
    /// Posts the session id with the time data, stores the returned user list in GData so later
    /// steps can read it, and then rebuilds the rows.
    /// </summary>
    void onProcessMessageCallFinish()
    {
        Dictionary<string, string> theSendData = ClientParams.pushSID();
        RequestFlowManager.postRequest("userfrienddatasearch_.php", FriendUserDataSetParams.pushNewTime(theSendData),
            delegate(BaseParams receivedParams)
            {
                FriendUserDataSetParams theDataParam = new FriendUserDataSetParams(receivedParams.jsonObject);
                GData.Instance.SetParam<FriendUserUnitsParams>(theDataParam.dataAllFriendUsers);
                reSetup();
            }
        );
    }

    /// <summary>
    /// Each old row is detached before it is destroyed, which takes it out of the panel's hierarchy
    /// at once, so the grid and the load callback see only the new rows.
    /// </summary>
    void reSetup()
    {
        Unity3DTools.SetGameObjectActive(m_DragPanel, true);
        foreach (SearchForNewButton theObj in m_DragPanel.GetComponentsInChildren<SearchForNewButton>(true))
        {
            theObj.currentDragablePanel = null;
            theObj.transform.parent     = null;
            Unity3DTools.DestroyGameObject(theObj);
        }

        DownLoadManage.LoadUI(m_DragPanel, true, GLoader.TargetLayer.WND, "Friend", typeof(SearchForNewButton).Name, onSearchForNewButtonBtnLoadFinish);
    }

    void onSearchForNewButtonBtnLoadFinish(GameObject receivedActive)
    {
        // The loaded object is only a template: deactivating it makes the clones start inactive so
        // they are set up before activation, and the template is destroyed after the loop.
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        FriendUserUnitsParams theDataParams = GData.Instance.GetParam<FriendUserUnitsParams>();
        UIGrid      theGrid   = m_DragPanel.GetComponentInChildren<UIGrid>();
        int         nIndex    = 0;
        string      pPrefabName = typeof(FriendUserUnit).Name;
        foreach (FriendUserUnit theData in theDataParams.GetAll())
        {
            GameObject theClone = (GameObject)GameObject.Instantiate(receivedActive);
            // Names rows by zero-padded index: index 7 gives FriendUserUnit_007, index 12 gives
            // FriendUserUnit_012, and from 1000 on the number grows to four digits.
            theClone.name = string.Format(pPrefabName + "_{0:000}", nIndex);
            theClone.transform.parent = theGrid.transform;
            theClone.transform.localPosition = Vector3.zero;

            // The drag component lets the row scroll the panel; the row's own panel reference is
            // set through currentDragablePanel below, and setListener then fills its labels.
            UIDragPanelContents theContents = theClone.AddComponent<UIDragPanelContents>();
            theContents.draggablePanel = m_DragPanel;
            Unity3DTools.SetGameObjectActive(theClone, true);
            SearchForNewButton theNewButton = theClone.GetComponent<SearchForNewButton>();
            theNewButton.currentDragablePanel = m_DragPanel;
            theNewButton.friendUserUnit       = theData;
            theNewButton.friendPageType       = FriendPageType.searchForNew;
            theNewButton.setListener();
            ++nIndex;
        }
        Unity3DTools.DestroyGameObject(receivedActive);

        // Asks the grid to lay out all the new children on its next update.
        theGrid.repositionNow = true;

        // Re-attaching the handlers here ends the disabled state begun by onClick.
        onCancel();
    }

    void onReFlashButtonClick(GameObject receivedActive)
    {
        reFlash();
    }

    /// <summary>
    /// The list panel is hidden while the dialog is open and shown again by onCancel. With no
    /// stored users, confirming starts a refresh instead of a request; otherwise confirming
    /// requests every listed user.
    /// </summary>
    void onRequestAllButtonClick(GameObject receivedActive)
    {
        onClick();
        Unity3DTools.SetGameObjectActive(m_DragPanel, false);

        FriendUserUnitsParams theDataParams = GData.Instance.GetParam<FriendUserUnitsParams>();
        if (theDataParams.Count <= 0)
        {
            SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11514);
            Message.ChooseMessage(m_RequestAllButton, (theData == null) ? string.Empty : theData.pString,
                                  reFlash, onCancel, false);
        }
        else
        {
            SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11513);
            Message.ChooseMessage(m_RequestAllButton, (theData == null) ? string.Empty : theData.pString,
                                  onRequestAllConfirmClick, onCancel, false);
        }
    }

    void onRequestAllConfirmClick()
    {
        FriendUserUnitsParams theDataParams = GData.Instance.GetParam<FriendUserUnitsParams>();

        // One request carries the names of all stored users; on failure onCancel restores the
        // buttons, and on success the list is rebuilt.
        Dictionary<string, string> theSendData = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
        RequestFlowManager.postRequest("userfriendrequest_.php"           , FriendUserUnitsParams.pushTargetName(theDataParams, theSendData)           ,
                                       onConnectServerFinish, onCancel);
    }

    void onSearchTargetButtonClick(GameObject receivedActive)
    {
        onClick();
        SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11527);
        Message.MessageInviteCode(m_SearchTargetButton, (theData == null) ? string.Empty : theData.pString, GLoader.TargetLayer.WND,
                                  onSearchTargetConfirmClick, onCancel, false);
    }

    /// <summary>
    /// Reads the typed name from the open invite-code dialog. Empty input and the player's own name
    /// are rejected locally with an error whose close restores the buttons; the comparison ignores
    /// case, so ABC and abc both match a player named Abc.
    /// </summary>
    void onSearchTargetConfirmClick()
    {
        Message          theExistMessage = Message.currentExist;
        UIInput          theNameInput    = theExistMessage.FilledText;
        UserParams       theDataParams   = GData.Instance.GetParam<UserParams>();

        string           searchName = theNameInput.text;
        if (string.IsNullOrEmpty(searchName))
        {
            SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11510);
            Message.ErrorMessage(m_SearchTargetButton, (theData == null) ? string.Empty : theData.pString, onCancel);
        }
        else if (searchName.ToLower().Equals(theDataParams.pName.ToLower()))
        {
            SQLString._STRINGDATA_ theData = SQLString._STRINGDATA_.GetData(11511);
            Message.ErrorMessage(m_SearchTargetButton, (theData == null) ? string.Empty : theData.pString, onCancel);
        }
        else
        {
            Dictionary<string, string> theSendData = FriendDataSetParams.pushNewTime(ClientParams.pushSID());
            RequestFlowManager.postRequest("userfriendrequest_.php"              , FriendUserUnit.pushTargetName(searchName, theSendData)              ,
                                          onConnectServerFinish, onCancel);
        }
    }

    /// <summary>
    /// Shared by both request paths: it applies the response through FriendDataResponseParams, then
    /// rebuilds the rows from whatever FriendUserUnitsParams GData holds, which this callback does
    /// not fetch again.
    /// </summary>
    void onConnectServerFinish(BaseParams receivedParams)
    {
        FriendDataResponseParams theResponseParams = new FriendDataResponseParams(receivedParams.jsonObject);
        FriendDataResponseParams.updateAllResponse(theResponseParams);
        reSetup();
    }

    /// <summary>
    /// Clearing all three handlers at once blocks overlapping dialogs or requests; every path that
    /// calls this must end in onCancel, or the buttons stay dead.
    /// </summary>
    void onClick()
    {
        m_ReFlashButton.onClick      = null;
        m_RequestAllButton.onClick   = null;
        m_SearchTargetButton.onClick = null;
    }

    /// <summary>
    /// Restores the three handlers, shows the list again and closes the current message; it is the
    /// shared end of the cancel, error and rebuild paths.
    /// </summary>
    void onCancel()
    {
        m_ReFlashButton.onClick      = onReFlashButtonClick;
        m_RequestAllButton.onClick   = onRequestAllButtonClick;
        m_SearchTargetButton.onClick = onSearchTargetButtonClick;
        Unity3DTools.SetGameObjectActive(m_DragPanel, true);
        Message.destroyCurrent();
    }
}
