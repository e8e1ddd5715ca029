/*
 * Shows the player's friends in a scroll panel so one can be picked, and reports the pick to a
 * caller-supplied target and method. GetFriendList opens a processing message, and its callback
 * requests the friend data. The reply replaces the shared FriendUnitsParams, and setListener then
 * removes old FriendPageButton children and loads the FriendUnitButton prefab. The load callback
 * clones one row per friend, lays out the grid and closes the message. A row click sends that
 * friend's name to m_MessageTarget's m_MessageMethod and destroys the list; Exit sends an empty
 * string and plays the closing effect.
 */
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

#region AllConfrimFriendList
[AddComponentMenu(null)]
public class AllConfrimFriendList : MonoBehaviour
{
    public UIDraggablePanel m_Darg;

    [HideInInspector]
    public GameObject m_MessageTarget = null;

    [HideInInspector]
    public string m_MessageMethod = null;
    public UILabel m_FriendNameTitle;
    public UILabel m_FriendLevelTitle;
    public UILabel m_FriendLastLoginTitle;

    public UIEventListener m_ExitButton;

    /// <summary>
    /// Each column title comes from the string table; a missing entry leaves the label empty
    /// instead of throwing.
    /// </summary>
    private void OnEnable()
    {
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(11501U);
            m_FriendNameTitle.text = data == null ? string.Empty : data.pString;
        }
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(11502U);
            m_FriendLevelTitle.text = data == null ? string.Empty : data.pString;
        }
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(11525U);
            m_FriendLastLoginTitle.text = data == null ? string.Empty : data.pString;
        }
    }

    /// <summary>
    /// The friend request is started only from the processing message's callback, so the list is
    /// never fetched without that message having been opened.
    /// </summary>
    public void GetFriendList()
    {
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(11505U);
            Message.processMessage(this, data == null ? string.Empty : data.pString,
                onProcessMessageCallFinish);
        }
    }

    private void onProcessMessageCallFinish()
    {
        Dictionary<string, string> parameter = ClientParams.pushSID();

        // The request carries the session parameters plus the new-time entry. The reply's full
        // friend set replaces the shared FriendUnitsParams before the rows are rebuilt, so the
        // rows read the fresh data.
        RequestFlowManager.postRequest(
            "usersfrienddataget_.php",
            FriendDataSetParams.pushNewTime(parameter),
            (receivedParams) =>
            {
                FriendDataSetParams friendDataSetParams = new FriendDataSetParams(receivedParams.jsonObject);
                FriendUnitsParams friendUnitsParams = GData.Instance.GetParam<FriendUnitsParams>();
                {
                    friendUnitsParams.replace(friendDataSetParams.dataAllFriendes);
        
                    setListener();
                }
            });
    }

    private void setListener()
    {
        // Setting the parent to null takes each old entry out of the panel's hierarchy at once,
        // before the destroy call.
        foreach (FriendPageButton tempFriendPageButton in m_Darg.GetComponentsInChildren<FriendPageButton>())
        {
            tempFriendPageButton.transform.parent = null;
            Unity3DTools.DestroyGameObject(tempFriendPageButton);
        }

        m_ExitButton.onClick = onExitButtonClick;

        // Only the prefab is loaded here; the rows are built in onFriendUnitButtonLoadFinish once
        // it arrives.
        DownLoadManage.LoadUI(
            m_Darg, true,
            GLoader.TargetLayer.MessageLayerOne, "Friend",
            typeof(FriendUnitButton).Name,
            onFriendUnitButtonLoadFinish);
    }

    private void onExitButtonClick(GameObject receivedActive)
    {
        // Clearing the handler first stops a second click from sending the message twice while the
        // close coroutine runs.
        UIEventListener.Get(receivedActive).onClick = null;

        Unity3DTools.SetGameObjectActive(m_MessageTarget);

        if (m_MessageTarget != null && !String.IsNullOrEmpty(m_MessageMethod))
        {
            // Closing without a pick sends an empty string. RequireReceiver makes Unity log an
            // error if the target has no such method, while row clicks use DontRequireReceiver.
            m_MessageTarget.SendMessage(
                m_MessageMethod, string.Empty,
                SendMessageOptions.RequireReceiver);
        }

        StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, null));
    }

    private void onFriendUnitButtonLoadFinish(GameObject receivedActive)
    {
        // The loaded object is only a template: it is hidden, cloned once per friend and destroyed
        // after the loop.
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        UserParams userParams = GData.Instance.GetParam<UserParams>();

        FriendUnitsParams friendUnitsParams = GData.Instance.GetParam<FriendUnitsParams>();


        UIGrid grid = m_Darg.GetComponentInChildren<UIGrid>();

        // findFriends is given the player's own name, and each unit it returns becomes one grid
        // row.
        foreach (FriendUnit tempFriendUnit in friendUnitsParams.findFriends(userParams.pName))
        {
            GameObject tempGObj = Instantiate(receivedActive) as GameObject;
            {
                tempGObj.transform.parent = grid.transform;
                tempGObj.transform.localPosition = Vector3.zero;

                UIDragPanelContents tempUIDragPanelContent = tempGObj.AddComponent<UIDragPanelContents>();
                tempUIDragPanelContent.draggablePanel = m_Darg;

                UIEventListener tempUIEventListener = tempGObj.AddComponent<UIEventListener>();
                tempUIEventListener.onClick = onFriendUnitButtonClick;
                Unity3DTools.SetGameObjectActive(tempGObj);

                FriendUnitButton tempFriendUnitButton = tempGObj.GetComponent<FriendUnitButton>();
                tempFriendUnitButton.friendUnit = tempFriendUnit;
                // The friend list's page type (the row shows the friend) with setListener(false), because
                // the row's click goes to onFriendUnitButtonClick and not to the button's own friend actions.
                tempFriendUnitButton.friendPageType = FriendPageType.asConfirm;
                tempFriendUnitButton.setListener(false);
            }
        }
        Unity3DTools.DestroyGameObject(receivedActive);

        // Flagging the grid lays out the new rows; destroyCurrent then closes the processing
        // message opened in GetFriendList.
        grid.repositionNow = true;

        Message.destroyCurrent();
    }

    private void onFriendUnitButtonClick(GameObject receivedActive)
    {
        // The target is reactivated before it receives the chosen name. The list then destroys
        // itself, so each instance serves one pick.
        Unity3DTools.SetGameObjectActive(m_MessageTarget);

        if (m_MessageTarget != null && !String.IsNullOrEmpty(m_MessageMethod))
        {
            FriendUnitButton tempFriendUnitButton = receivedActive.GetComponent<FriendUnitButton>();

            m_MessageTarget.SendMessage(
                m_MessageMethod, tempFriendUnitButton.friendUnit.friendName,
                SendMessageOptions.DontRequireReceiver);
        }

        Unity3DTools.DestroyGameObject(this.gameObject);
    }
}
#endregion
