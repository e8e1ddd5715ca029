/*
 * Lists pending guild join requests and lets the player accept or reject each one. Start shows a
 * waiting message that runs GetGuildRequestJoinMembers. The response stores the requesters in
 * m_receivedMembers and caches the guild and self member in GData. UpdateRank then clears old
 * buttons and loads the Guild_MemberBtn prefab, which is cloned once per requester into the
 * panel's grid. Tapping a button hides the panel and opens a confirm dialog; either choice posts
 * the decision, and on success that button is removed and the grid relaid.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Guild;
using ObleFen.Utilities.Common;

using Debug = UnityEngine.Debug;

[AddComponentMenu(null)]
public class Guild_Raise : MonoBehaviour
{
    /// <summary>
    /// Draggable panel that holds the UIGrid of member buttons. It is hidden while a confirm dialog
    /// is open.
    /// </summary>
    public UIDraggablePanel m_Darg;

    private void GetGuildRequestJoinMembers()
    {
        RequestFlowManager.postRequest("guildjoinrequestget_.php", ClientParams.pushSID(), onConnectServerFinish);
    }
    
    private void onConnectServerFinish(BaseParams receivedParams)
    {
        GuildUserMembersParams guildUserList = new GuildUserMembersParams(receivedParams.jsonObject);
        // Must be stored before UpdateRank, because the prefab load callback reads it.
        m_receivedMembers = guildUserList.responseMembers;

        GData.Instance.SetParam(guildUserList.guildUnit);
        GData.Instance.SetParam(guildUserList.selfMemberDetail);

        // Rebuilds the list first, then closes the waiting message shown by Start.
        UpdateRank();
        Message.destroyCurrent();
    }
    
    private void UpdateRank()
    {
        // Passing true includes inactive children, so hidden buttons from an earlier build are
        // destroyed as well.
        Guild_MemberBtn[] allChildren = m_Darg.GetComponentsInChildren<Guild_MemberBtn>(true);
        foreach (Guild_MemberBtn currentProcess in allChildren)
        {
            Unity3DTools.DestroyGameObject(currentProcess);
        }
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, "Guild", typeof(Guild_MemberBtn).Name, onGuild_MemberBtnLoadFinish);
    }
    
    private void onGuild_MemberBtnLoadFinish(GameObject receivedActive)
    {
        // Create an instance for each available item
        UIGrid currentGrid = m_Darg.GetComponentInChildren<UIGrid>();

        // The loaded prefab acts only as a template. It is hidden so it never shows, each clone is
        // activated on its own, and the template is destroyed at the end.
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        
        if (m_receivedMembers != null && m_receivedMembers.Count > 0)
        {
            // Iterates over an array copy of this list.
            List<GuildUserMemberUnit> displayContents = m_receivedMembers.GetAll();
            foreach (GuildUserMemberUnit i in displayContents.ToArray())
            {
                GameObject interItem = Instantiate(receivedActive) as GameObject;
                // Each clone is parented under the grid at local origin, and the grid reposition
                // below lays the clones out.
                interItem.transform.parent = currentGrid.transform;
                interItem.transform.localPosition = Vector3.zero;

                // Lets drags that start on a button scroll the panel instead of being swallowed by
                // it.
                UIDragPanelContents dragGestures = interItem.AddComponent<UIDragPanelContents>();
                dragGestures.draggablePanel = m_Darg;

                UIEventListener listener = interItem.AddComponent<UIEventListener>();
                listener.onClick = this.onRaiseButtonClick;

                Unity3DTools.SetGameObjectActive(interItem, true);

                Guild_MemberBtn memberButton = interItem.GetComponent<Guild_MemberBtn>();
                memberButton.bRaise = true;
                memberButton.guildUser = i;
            }
        }

        // Requests a layout pass even when no members arrived, so the grid is always refreshed
        // after a rebuild.
        currentGrid.repositionNow = true;
        Unity3DTools.DestroyGameObject(receivedActive);
    }

    private void onRaiseButtonClick(GameObject receivedActive)
    {
        Unity3DTools.SetGameObjectActive(m_Darg, false);
        Guild_MemberBtn membereButton = receivedActive.GetComponent<Guild_MemberBtn>();
        GuildUserMemberUnit theTarget = membereButton.guildUser;
        // The first delegate fills the dialog text from string entry 11036 with the requester's
        // name. Enter accepts and Cancel rejects. The last callback only restores the panel and
        // closes the dialog.
        Message.Instance(this, Message.WindowsType.GuildJoinMessage,
            delegate()
            {
                Message.currentExist.MessageLabel.text = String.Format(SQLString._STRINGDATA_.GetData(11036).pString, theTarget.pUesrName);
            },
            delegate(GameObject Enter)
            {
                onProcessJoinRequest(true, membereButton);
            },
            delegate(GameObject Cancel)
            {
                onProcessJoinRequest(false, membereButton);
            },
            onActiveFinishWithClick
        );
    }

    private void onProcessJoinRequest(bool bStates, Guild_MemberBtn pTargetButton)
    {
        GuildUserMemberUnit currentMember = pTargetButton.guildUser;
        
        Dictionary<String, String> requestData = new Dictionary<String, String>();
        // bool.ToString sends "True" or "False".
        requestData.Add("processstates", bStates.ToString());
        requestData.Add("processname", currentMember.pUesrName);

        // On success the button is removed and the grid relaid. The failure callback only restores
        // the panel and closes the dialog, leaving the button in place.
        RequestFlowManager.postRequest("guildjoinrequestprocess_.php", ClientParams.pushSID(requestData), delegate(BaseParams receivedParams)
        {
            onActiveFinish();
            UIDragPanelContents dragGestures = pTargetButton.GetComponent<UIDragPanelContents>();
            // The button is detached from the panel before it is destroyed.
            dragGestures.draggablePanel = null;

            Unity3DTools.DestroyGameObject(pTargetButton);
            UIGrid currentGrid = m_Darg.GetComponentInChildren<UIGrid>();
            currentGrid.repositionNow = true;
            
        }, onActiveFinish);
    }
    
    private void onActiveFinishWithClick(GameObject receivedActive)
    {
        onActiveFinish();
    }
    
    private void onActiveFinish()
    {
        Unity3DTools.SetGameObjectActive(m_Darg, true);
        Message.destroyCurrent();
    }
    
    // Use this for initialization
    private void Start()
    {
        SQLString._STRINGDATA_ waitingMessage = SQLString._STRINGDATA_.GetData(259);
        // Shows string entry 259 as a waiting text, falling back to empty, and runs the request
        // through processMessage.
        Message.processMessage(this, waitingMessage == null ? String.Empty : waitingMessage.pString, this.GetGuildRequestJoinMembers);
    }
    
    /// <summary>
    /// Null until the first server response arrives. UpdateRank's load callback treats null and
    /// empty the same.
    /// </summary>
    private ArrayParams<GuildUserMemberUnit> m_receivedMembers;
}
