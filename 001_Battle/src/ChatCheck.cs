/*
 * Polls the server for new chat about every 300 seconds and shows or hides m_NewChat from the
 * reply. FixedUpdate acts as a one-shot trigger: it clears m_NeedFixedUpdate before starting the
 * coroutine, and the coroutine sets the flag again after the wait, so one poll cycle runs at a
 * time. SetNewCheckClose uses the static instance to hide the indicator from other code.
 */
using ObleFen.GameManager;
using ObleFen.GameManager.Chat;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


public class ChatCheck : MonoBehaviour {

    public GameObject m_NewChat;
    private bool m_NeedFixedUpdate;

    /// <summary>
    /// Set in Awake, so it holds the most recently awakened instance; SetNewCheckClose does nothing
    /// while it is null.
    /// </summary>
    private static ChatCheck m_Self = null;
    void Awake()
    {
        m_Self = this;
    }

    private void Start()
    {
        m_NeedFixedUpdate = true;
    }

    void FixedUpdate()
    {
        if (!m_NeedFixedUpdate)
        {
            return;
        }
        // Cleared before the coroutine starts so later fixed steps do not start a second poll
        // during the 300 second wait.
        m_NeedFixedUpdate = false;
        StartCoroutine(CheckUpdate());
    }

    IEnumerator CheckUpdate()
    {
        StartCheckChatUpdate();
        yield return new WaitForSeconds(300f);
        m_NeedFixedUpdate = true;
        yield break;
    }

    private void StartCheckChatUpdate()
    {
        Dictionary<string, string> sendParams = ClientParams.pushSID();
        RequestFlowManager.postRequest("chatcheck_.php",
            ChatsSetParams.pushNewTime(sendParams),
            delegate (BaseParams x)
            {
                ChatsSetParams reponseParams = new ChatsSetParams(x.jsonObject);
                Unity3DTools.SetGameObjectActive(m_NewChat, reponseParams.needupdate);
            }
        );
    }

    void OnDestroy()
    {
        Unity3DTools.DestroyGameObject(m_Self);
    }

    public static void SetNewCheckClose()
    {
        if (m_Self == null)
        {
            return;
        }
        Unity3DTools.SetGameObjectActive(m_Self.m_NewChat, false);
    }
}
