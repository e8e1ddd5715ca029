/*
 * Guild info tab. It shows the cached GuildUnit in labels and wires buttons by the player's rank.
 * Presidents get one dismiss sprite and confirmation text, and everyone else gets another;
 * confirming posts guilddelete_.php, clears the cached guild and member, and leaves the scene. For
 * the listed ranks, the info button opens a GuildInfo_Input editor to change the announcement, and
 * mail opens a SendMailWND. Each action unhooks the buttons and sets GuildDetailDisplay.self to
 * none, and control returns through setTypeAsTap or onSetActive(Guild_Frame.MAINTYPE.Tap).
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class Guild_Tap : MonoBehaviour
{
    public UILabel GuildName;
    public UILabel Level;
    public UILabel Prestige;
    public UILabel Rank;
    public UILabel Membercount;
    public UILabel President;
    public UILabel VicePresident;
    public UILabel Announce;

    public UISprite DisBtnSprite;

    public UIEventListener DismissBtn;
    public UIEventListener GuildInfoBtn;
    public UIEventListener MailBtn;
    public UIEventListener KickOutBtn;

    /// <summary>
    /// The open announcement editor. It is destroyed on mask tap, on an unchanged send, after a
    /// successful update, and when this tab is destroyed.
    /// </summary>
    private GuildInfo_Input m_CurrentProcessInput;
    
    /// <summary>
    /// The atlas comes from the loaded object, and the sprite is then sized to its native pixels.
    /// </summary>
    private void onPresidentDisBtnLoadFinish(GameObject receivedActive)
    {
        DisBtnSprite.atlas = receivedActive.GetComponent<UIAtlas>();
        DisBtnSprite.spriteName = "Dynamite";
        DisBtnSprite.MakePixelPerfect();
    }

    private void onNotPresidentDisBtnLoadFinish(GameObject receivedActive)
    {
        DisBtnSprite.atlas = receivedActive.GetComponent<UIAtlas>();
        DisBtnSprite.spriteName = "guild_Bye";
        DisBtnSprite.MakePixelPerfect();
    }

    private void onPresidentDismissBtnClick(GameObject receivedActive)
    {
        onLeaveMessageAndConfirm(11005);
    }

    private void onNotPresidentDismissBtnClick(GameObject receivedActive)
    {
        onLeaveMessageAndConfirm(11007);
    }

    /// <summary>
    /// Does nothing unless GuildDetailDisplay.self exists. Confirm runs onConfirmForLeft, and
    /// cancel hands control back through setTypeAsTap.
    /// </summary>
    private void onLeaveMessageAndConfirm(UInt32 uMessageID)
    {
        GuildDetailDisplay flowProcess = GuildDetailDisplay.self;
        if (flowProcess != null)
        {
            onButtonClick();
            flowProcess.setTypeAsNone();
            Message.ChooseMessage(flowProcess, SQLString._STRINGDATA_.GetData(uMessageID).pString, this.onConfirmForLeft, flowProcess.setTypeAsTap, false);
        }
    }

    /// <summary>
    /// The dialog buttons are disabled so the request cannot be sent twice. Both success and
    /// failure return to the previous scene, but only success clears the cached guild and member.
    /// </summary>
    private void onConfirmForLeft()
    {
        Message.setAllButtonActive(false);
        RequestFlowManager.postRequest("guilddelete_.php", ClientParams.pushSID(), delegate(BaseParams receivedParams)
        {
            GData.Instance.removeParam<GuildUnit>();
            GData.Instance.removeParam<GuildMemberUnit>();
            Message.destroyCurrent();
            BaseFlow.BackToLastScenes();
        }, BaseFlow.BackToLastScenes);
    }

    private void onGuildInfoBtnClick(GameObject receivedActive)
    {
        GuildDetailDisplay flowProcess = GuildDetailDisplay.self;
        if (flowProcess != null)
        {
            onButtonClick();
            flowProcess.setTypeAsNone();
            // Any editor still open is destroyed before a new one is loaded.
            Unity3DTools.DestroyGameObject(m_CurrentProcessInput);
            DownLoadManage.LoadUI(flowProcess, GLoader.TargetLayer.UI, "Guild", typeof(GuildInfo_Input).Name, onProcessInputLoadFinish);
        }
    }
    
    private void onProcessInputLoadFinish(GameObject receivedActive)
    {
        // Shifts the editor 40 units toward negative z relative to its loaded position.
        receivedActive.transform.position += Vector3.back*40;
        m_CurrentProcessInput = receivedActive.GetComponent<GuildInfo_Input>();
        GuildUnit currentGuild = GData.Instance.GetParam<GuildUnit>();
        // The editor starts with the raw cached announcement, or empty when no guild is cached.
        m_CurrentProcessInput.InFo_Input.text = currentGuild == null ? String.Empty : currentGuild.pAnnounce;
        // Label wrap width for the announcement text.
        m_CurrentProcessInput.InFo_Input.label.lineWidth = 750;
        m_CurrentProcessInput.SendBtn.onClick = onFinishSendButtonClick;
        // Tapping the mask closes the editor without sending and returns to the tab.
        UIEventListener.Get(m_CurrentProcessInput.m_Mask.gameObject).onClick = OnMaskClick;
    }
    
    private void OnMaskClick(GameObject receivedActive)
    {
        Unity3DTools.DestroyGameObject(m_CurrentProcessInput);
        GuildDetailDisplay flowProcess = GuildDetailDisplay.self;
        flowProcess.onSetActive(Guild_Frame.MAINTYPE.Tap);
    }

    private void onFinishSendButtonClick(GameObject receivedActive)
    {
        // Compares the edited text with the displayed, filtered announcement. When they are equal,
        // no request is sent and the editor just closes.
        if (String.Equals(m_CurrentProcessInput.InFo_Input.text, Announce.text))
        {
            Unity3DTools.DestroyGameObject(m_CurrentProcessInput);
            GuildDetailDisplay flowProcess = GuildDetailDisplay.self;
            flowProcess.onSetActive(Guild_Frame.MAINTYPE.Tap);
        }else 
        {
            // The send button's behaviour is turned off while the request is pending, so it cannot
            // fire twice.
            Unity3DTools.SetMonoBehaviourActive(m_CurrentProcessInput.SendBtn, false);
            Dictionary<String, String> sendData = new Dictionary<String, String>();
            sendData.Add("announce", m_CurrentProcessInput.InFo_Input.text);
            RequestFlowManager.postRequest("guildannounce_.php", ClientParams.pushSID(sendData), this.onConnectServerFinish);
        }
    }
    
    private void OnDestroy()
    {
        Unity3DTools.DestroyGameObject(m_CurrentProcessInput);
    }
    
    /// <summary>
    /// Writes the server's new announcement into the cached GuildUnit in place, then closes the
    /// editor and returns to the tab.
    /// </summary>
    private void onConnectServerFinish(BaseParams receivedParams)
    {
        GuildAnnounceChangeResponse announceResponse = new GuildAnnounceChangeResponse(receivedParams.jsonObject);
        
        GuildUnit currentGuild = GData.Instance.GetParam<GuildUnit>();
        currentGuild.pAnnounce = announceResponse.newAnnounce;

        Unity3DTools.DestroyGameObject(m_CurrentProcessInput);
        GuildDetailDisplay flowProcess = GuildDetailDisplay.self;
        flowProcess.onSetActive(Guild_Frame.MAINTYPE.Tap);
    }

    private void onMailBtnClick(GameObject receivedActive)
    {
        GuildDetailDisplay flowProcess = GuildDetailDisplay.self;
        if (flowProcess != null)
        {
            onButtonClick();
            flowProcess.setTypeAsNone();
            DownLoadManage.LoadUI(flowProcess, GLoader.TargetLayer.UI, "Mail", typeof(SendMailWND).Name, onSendMailWNDLoadFinish);
        }
    }
    
    /// <summary>
    /// The SendMailWND reports back to the flow object by the name setTypeAsTap, which returns the
    /// view to this tab.
    /// </summary>
    private static void onSendMailWNDLoadFinish(GameObject recievedActive)
    {
        GuildDetailDisplay currentFlow = GuildDetailDisplay.self;
        if (currentFlow != null)
        {
            SendMailWND currentInstance = recievedActive.GetComponent<SendMailWND>();
            currentInstance.m_TargetGameObject = currentFlow.gameObject;
            currentInstance.m_TargetMethod = "setTypeAsTap";
        }
    }

    /// <summary>
    /// Each button is optional and null-checked. setListener restores the handlers.
    /// </summary>
    private void onButtonClick()
    {
        if (DismissBtn != null)
        {
            DismissBtn.onClick = null;
        }
        if (GuildInfoBtn != null)
        {
            GuildInfoBtn.onClick = null;
        }
        if (MailBtn != null)
        {
            MailBtn.onClick = null;
        }
    }

    /// <summary>
    /// Requires a GuildMemberUnit in GData, since its rank is read without a null check.
    /// </summary>
    private void setListener()
    {
        GuildMemberUnit selfMember = GData.Instance.GetParam<GuildMemberUnit>();
        GuildMemberRank currentRank = selfMember.currentRanK;

        if (DismissBtn != null)
        {
            if (currentRank == GuildMemberRank.President)
            {
                DownLoadManage.LoadUnit(DisBtnSprite, DownLoadManage.ResourceType.UnFormatUnit, "Common", "Button", onPresidentDisBtnLoadFinish);
                DismissBtn.onClick = this.onPresidentDismissBtnClick;
            }else 
            {
                DownLoadManage.LoadUnit(DisBtnSprite, DownLoadManage.ResourceType.UnFormatUnit, "GuildGUI", "guild_button", onNotPresidentDisBtnLoadFinish);
                DismissBtn.onClick = this.onNotPresidentDismissBtnClick;
            }
        }

        // Only these three ranks see the info button; for any other rank it is hidden and
        // unhooked.
        Boolean bActive = (currentRank == GuildMemberRank.President || currentRank == GuildMemberRank.VicePresident || currentRank == GuildMemberRank.Member);
        Unity3DTools.SetGameObjectActive(GuildInfoBtn, bActive);
        if (GuildInfoBtn != null && bActive)
        {
            GuildInfoBtn.onClick = this.onGuildInfoBtnClick;
        }else if (GuildInfoBtn != null)
        {
            GuildInfoBtn.onClick = null;
        }

        if (MailBtn != null)
        {
            MailBtn.onClick = this.onMailBtnClick;
        }
    }

    /// <summary>
    /// Requires a cached GuildUnit. Member count shows as current/max, for example 12/30, and the
    /// announcement is filtered for display.
    /// </summary>
    private void SetGuild()
    {
        GuildUnit currentGuild = GData.Instance.GetParam<GuildUnit>();

        GuildName.text = currentGuild.pName;
        Level.text = currentGuild.nLevel.ToString();
        Prestige.text = currentGuild.Prestige.ToString();
        Rank.text = currentGuild.nRank.ToString();
        Membercount.text = currentGuild.nMembercount.ToString() + "/" + currentGuild.nMaxmember.ToString();
        President.text = currentGuild.pPresident;
        VicePresident.text = currentGuild.pVicepresident;
        Announce.text = SQLFilterString._FILTERSTRINGDATA_.getfilterString(currentGuild.pAnnounce);

        // Wired after the labels are filled, so handlers run only on a populated tab.
        setListener();
    }
    
    // Use this for initialization
    void Start()
    {
        // Populates the tab once when it starts.
        SetGuild();
    }
}
