/*
 * Send and refresh controls for the chat window. Each button first shows a confirmation message
 * and then posts to the server. Both handlers stay cleared while a request runs and are set again
 * on success or failure. Replies are merged into the shared ChatParams store, and only the newly
 * added units go to chatWND for display. No request starts without a chat window and a channel
 * other than NULL.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Chat;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using STRINGDATA = ObleFen.GameData.SQLString._STRINGDATA_;

[AddComponentMenu(null)]
public class ChatTalking : MonoBehaviour{
    public UIEventListener SendTalkBtn;
    public UIEventListener UpdateBtn;
    public UIInput ChatInput;

    private Chat_Wnd m_RecordChatWND;

    public Chat_Wnd chatWND
    {
        get
        {
            return m_RecordChatWND;
        }

        set
        {
            m_RecordChatWND = value;
        }
    }

    void SetListener()
    {
        if (SendTalkBtn != null)
        {
            SendTalkBtn.onClick = SendChat;
        }
        if (UpdateBtn != null)
        {
            UpdateBtn.onClick = GetMessage;
        }
    }

    void Start()
    {
        SetListener();
    }

    public void SendChat(GameObject receivedActive)
    {
        // Requires non-empty input, an assigned window and a real channel. Otherwise the buttons
        // stay active and nothing is sent.
        if (string.IsNullOrEmpty(ChatInput.text) || m_RecordChatWND == null || m_RecordChatWND.sendChannelFlag == CHANNELFLAG.NULL)
        {
            return;
        }
        clearButton();
        STRINGDATA _data = STRINGDATA.GetData(259);
        Message.processMessage(SendTalkBtn, _data == null ? string.Empty : _data.pString, onProcessStart);
    }

    public void onProcessStart()
    {
        Dictionary<string, string> sendParams = ClientParams.pushSID();
        sendParams.Add("channel", ((int)chatWND.sendChannelFlag).ToString());

        // The label's processed text replaces the raw input only when it is not longer than the
        // raw text.
        if (ChatInput.label.processedText.Length <= ChatInput.text.Length) {
            ChatInput.text = ChatInput.label.processedText;
        }

        sendParams.Add("content", ChatInput.text);
        sendParams.Add("face", "0");
        // The input is cleared as soon as the request is posted, before any reply arrives.
        ChatInput.text = string.Empty;
        RequestFlowManager.postRequest(
            "chatsend_.php",
            ChatsSetParams.pushNewTime(sendParams),
            onConnectServerFinish,
            OnSendFailed
        );
    }

    public void clearButton()
    {
        SendTalkBtn.onClick = null;
        UpdateBtn.onClick = null;
    }

    private void OnSendFailed()
    {
        string tmpString = string.Empty;
        // Any error message other than the exact value "eternal" is formatted into entry 2007;
        // that exact value uses entry 2008 instead.
        if (!string.Equals(RequestFlow.pGLoaderErrorMessage, "eternal"))
        {
            tmpString = string.Format(STRINGDATA.GetString(2007), RequestFlow.pGLoaderErrorMessage);
        }
        else
        {
            tmpString = STRINGDATA.GetString(2008);
        }

        Message.StatusMessage(this, tmpString);

        resetButton();
    }

    public void resetButton()
    {
        SendTalkBtn.onClick = SendChat;
        UpdateBtn.onClick = GetMessage;
    }

    void onConnectServerFinish(BaseParams receivedParams)
    {
        Message.destroyCurrent();
        ChatsSetParams chatsGetParams = new ChatsSetParams(receivedParams.jsonObject);
        ChatParams tempParams = chatsGetParams.dataNewChats;
        ChatParams saveParams = GData.Instance.GetParam<ChatParams>();
        // Add returns the units actually stored, and only those reach CreateChat. The count check
        // uses the received set instead.
        List<ChatUnit> newOnes = saveParams.Add(tempParams);
        if (chatWND != null && tempParams.Count > 0)
        {
            chatWND.CreateChat(newOnes);
        }
        resetButton();
    }

    public void GetMessage(GameObject receivedActive)
    {
        if (m_RecordChatWND == null || m_RecordChatWND.sendChannelFlag == CHANNELFLAG.NULL)
        {
            return;
        }
        clearButton();
        STRINGDATA _data = STRINGDATA.GetData(259);
        Message.processMessage(
            UpdateBtn,
            _data == null ? string.Empty : _data.pString, 
            onUpdateProcessStart);
    }

    public void onUpdateProcessStart()
    {
        Dictionary<string, string> sendParams = ClientParams.pushSID();
        // The failure callback is resetButton, so a failed refresh only restores the buttons and
        // shows no status message.
        RequestFlowManager.postRequest("chatget_.php",
            ChatsSetParams.pushNewTime(sendParams), onConnectServerFinish, resetButton);
    }
}
