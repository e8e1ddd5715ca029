/*
 * Compose window for a guild chat message. setListener wires the exit, emotion and send buttons,
 * and each handler first unhooks all three through onButtonClick, so further taps do nothing until
 * setListener runs again. The emotion picker reports the chosen face back by method name to
 * resetEmotionSprite, which re-wires the buttons. Sending posts the text, face, optional reader
 * and a timestamp, then forwards the parsed response to m_MessageTarget.m_MessageTargetMethod and
 * destroys this window. Exit forwards an empty response instead.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Guild;
using ObleFen.GameData;
using ObleFen.GameManager.Client;

[AddComponentMenu(null)]
public class Guild_MessageEdit : MonoBehaviour
{
    public UIEventListener m_ExitButton;
    public UIEventListener m_EmotionButton;
    public UIEventListener m_SendButton;
    public UIInput m_MessageContextInput;
    public UILabel m_TargetReaderName;
    public UILabel m_TargetReaderTitle;
    public UISprite m_TargetReaderBackground;
    public UISprite m_EmotionSprite;
    public EmotScroll m_RecordEmotionScroll;

    /// <summary>
    /// Together with m_MessageTargetMethod, this is the receiver of the result. If either is
    /// missing, exit and send finish without notifying anyone.
    /// </summary>
    [HideInInspector]
    public GameObject m_MessageTarget;

    [HideInInspector]
    public String m_MessageTargetMethod;

    /// <summary>
    /// When process editor, save current process target reader.
    /// </summary>
    public GuildChatMessageUnit targetReader
    {
        get{ return m_TargetReaderUnit; }
        // Assigning also refreshes the reader widgets right away, so setting null hides them.
        set{ m_TargetReaderUnit = value; updateTargetReaderUnit(); }
    }
    /// <summary>
    /// When process editor, save current process record time of editor.
    /// </summary>
    public DateTime recordTime
    {
        get{ return m_RecordTime; }
        set{ m_RecordTime = value; }
    }

    private GuildChatMessageUnit m_TargetReaderUnit;
    /// <summary>
    /// DateTime.MinValue means no record time was given. In that case onSendClick sends the current
    /// timestamp.
    /// </summary>
    private DateTime m_RecordTime = DateTime.MinValue;

    /// <summary>
    /// The three reader widgets are shown only when a reader is set. Their text is filled only in
    /// that case, with the reader's name and string-table entry 11037 as the title.
    /// </summary>
    private void updateTargetReaderUnit()
    {
        Unity3DTools.SetGameObjectActive(m_TargetReaderName, m_TargetReaderUnit != null);
        Unity3DTools.SetGameObjectActive(m_TargetReaderTitle, m_TargetReaderUnit != null);
        Unity3DTools.SetGameObjectActive(m_TargetReaderBackground, m_TargetReaderUnit != null);

        if (m_TargetReaderUnit == null)
            return;

        SQLString._STRINGDATA_ currentStringData = SQLString._STRINGDATA_.GetData(11037);

        m_TargetReaderName.text = m_TargetReaderUnit.userName;
        m_TargetReaderTitle.text = currentStringData == null ? String.Empty : currentStringData.pString;
    }

    /// <summary>
    /// Unhooks all three buttons so repeated taps are ignored while a close, picker or request is
    /// under way.
    /// </summary>
    private void onButtonClick()
    {
        m_ExitButton.onClick = null;
        m_EmotionButton.onClick = null;
        m_SendButton.onClick = null;
    }
    
    /// <summary>
    /// Must be called by the owner once the window is set up, and again after the picker returns.
    /// It also refreshes the reader display and hides the emotion picker.
    /// </summary>
    public void setListener()
    {
        m_ExitButton.onClick = onExitButtonClick;
        m_EmotionButton.onClick = onEmotionButtonClick;
        m_SendButton.onClick = onSendClick;
        updateTargetReaderUnit();
        Unity3DTools.SetGameObjectActive(m_RecordEmotionScroll, false);
    }

    /// <summary>
    /// Both the input value and its label are cleared, because onSendClick reads the label text
    /// rather than the input value.
    /// </summary>
    public void setLabel()
    {
        m_MessageContextInput.text = String.Empty;
        m_MessageContextInput.label.text = String.Empty;
    }

    private void onExitButtonClick(GameObject receivedActive)
    {
        onButtonClick();
        // The response is forwarded only after the close sound coroutine finishes. The empty
        // GuildChatMessageResponse tells the receiver that nothing was sent.
        StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, delegate
        {
            if (m_MessageTarget != null && !String.IsNullOrEmpty(m_MessageTargetMethod))
            {
                m_MessageTarget.SendMessage(m_MessageTargetMethod, new GuildChatMessageResponse());
            }
        }));
    }
    
    private void onEmotionButtonClick(GameObject receivedActive)
    {
        onButtonClick();
        Unity3DTools.SetGameObjectActive(m_RecordEmotionScroll, true);
        m_RecordEmotionScroll.m_Target = gameObject;
        // The picker calls back by this name, so it must match resetEmotionSprite exactly.
        m_RecordEmotionScroll.m_TargetMethod = "resetEmotionSprite";
        m_RecordEmotionScroll.SetEmot();
    }
    
    /// <summary>
    /// Reached only by name from the emotion picker. It applies the chosen face and re-wires the
    /// buttons that onEmotionButtonClick unhooked.
    /// </summary>
    private void resetEmotionSprite(String pReceivedName)
    {
        m_EmotionSprite.spriteName = pReceivedName;
        m_EmotionSprite.MakePixelPerfect();
        setListener();
    }
    
    private void onSendClick(GameObject receivedActive)
    {
        // Empty text returns before the buttons are unhooked, so the window stays fully usable.
        String sendContent = m_MessageContextInput.label.text;
        if (String.IsNullOrEmpty(sendContent))
            return;

        onButtonClick();

        Dictionary<String, String> sendData = new Dictionary<String, String>();
        // Empty string when no reader is selected.
        sendData.Add("messagetarget", m_TargetReaderUnit == null ? String.Empty : m_TargetReaderUnit.userName);
        sendData.Add("messageface", m_EmotionSprite.spriteName);
        sendData.Add("messagecontent", sendContent);
        // Uses the current timestamp when recordTime was never set; otherwise it converts the
        // stored time with Localize.GenerateTimeStamp.
        sendData.Add("finalrequesttime", m_RecordTime == DateTime.MinValue ? ClientParams.NOWTIMESTAMP : Localize.GenerateTimeStamp(m_RecordTime));
        RequestFlowManager.postRequest("guildmessagesend_.php", ClientParams.pushSID(sendData), delegate(BaseParams receivedParams)
        {
            GuildChatMessageResponse mesResponse = new GuildChatMessageResponse(receivedParams.jsonObject);
            
            if (m_MessageTarget != null && !String.IsNullOrEmpty(m_MessageTargetMethod))
            {
                m_MessageTarget.SendMessage(m_MessageTargetMethod, mesResponse);
            }

            // Closes the current message dialog, then removes this window, so the window is gone
            // only after the receiver has had the response.
            Message.destroyCurrent();
            Unity3DTools.DestroyGameObject(gameObject);
        });
    }
}
