/*
 * Shows one guild's details and lets the player send or cancel a join request. Setting
 * opeartorGuildUnit stops this component's coroutines and calls StartCode, which shows a wait
 * message and hands getRankingGuildDatasAndSetup to Message.processMessage. That method unhooks
 * the buttons and posts guildsearchdetailwithname_.php with the guild name. The reply fills the
 * labels and the player's own membership record. SetListener then closes the wait message,
 * re-shows the window, rewires the buttons and shows Join or Cancel from that record. Both buttons
 * lead to onRequestProcessStart, which hides the window and posts
 * guilduserjoinrequestprocess_.php; success returns to SetListener with the updated record, and
 * failure closes the window through onExitWindows.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameManager;
using ObleFen.GameManager.Rank;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]

public class Ranking_GuildDetail : MonoBehaviour
{
    public UIEventListener ExitBtn;
    public UIEventListener JoinGuildBtn;
	public UIEventListener CancelBtn;
	public GameObject Cancel;
	public UILabel StatusLabel;
    
    [HideInInspector]
    GuildRankUnit m_OpeartorGuildUnit = null;

	public GuildRankUnit opeartorGuildUnit 
    {
        get { return m_OpeartorGuildUnit; }
        set 
        {
            m_OpeartorGuildUnit = value;
            // Each new guild restarts the lookup, so work started for the previous one is stopped
            // first.
            StopAllCoroutines();
            StartCode();
        }
    }

	public UILabel GuildName;
    public UILabel Level;
    public UILabel Prestige;
    public UILabel Rank;
    public UILabel Membercount;
    public UILabel President;
	public UILabel VicePresident;
    
    public UILabel Announce;
    
    /// <summary>
    /// Null when the detail reply held no guild; setLabel then blanks every label.
    /// </summary>
    GuildUnit               m_ReceivedGuildUnit = null;
    /// <summary>
    /// Decides which of Join and Cancel SetListener shows; replaced by both the detail reply and
    /// the join/cancel reply.
    /// </summary>
    GuildMemberUnit         m_ReceivedGuildMembersSelfRequest = null;

    void onExitButtonClick(GameObject receivedActive)
    {
        onExitWindows();
    }

    // 돌아간다. Update를 건다.
    void onExitWindows()
    {
        RankWND _RankIns = RankWND.self;
        // Hands the view back to the guild ranking before this window destroys itself.
        _RankIns.mainType = Ranking_Frame.MAINTYPE.Guild;

        Unity3DTools.DestroyGameObject(gameObject);
    }

    void SetListener()
    {
        Message.destroyCurrent();
        // Re-shows the window that onRequestProcessStart hid.
        Unity3DTools.SetGameObjectActive(this, true);
        

        if (ExitBtn != null)
        {
            ExitBtn.onClick = onExitButtonClick;
        }

        // Join shows when there is no record or its rank is REQUESTUSER; Cancel shows only for a
        // record with rank NOTMEMBERJOIN; any other rank hides both.
        Unity3DTools.SetGameObjectActive(JoinGuildBtn, m_ReceivedGuildMembersSelfRequest == null || (m_ReceivedGuildMembersSelfRequest.currentRanK == GuildDefine.REQUESTUSER));
        Unity3DTools.SetGameObjectActive(Cancel, m_ReceivedGuildMembersSelfRequest != null && (m_ReceivedGuildMembersSelfRequest.currentRanK == GuildDefine.NOTMEMBERJOIN));

        // The handlers are set again after every request, because onButtonClick clears them while
        // one is pending.
        JoinGuildBtn.onClick = onConfirmSendJoinRequestClick;
        CancelBtn.onClick = onConfirmSendCancelRequestClick;
    }

    void onConfirmSendJoinRequestClick(GameObject receivedActive)
    {
        onButtonClick();
        SQLString._STRINGDATA_ _Wait = SQLString._STRINGDATA_.GetData((uint)STRING258.WAITSENDDATA);
        Message.processMessage(this, (_Wait == null) ? string.Empty : _Wait.pString, onJoinRequestProcessStart);
    }
	
	void onConfirmSendCancelRequestClick(GameObject receivedActive)
	{
        onButtonClick();
        SQLString._STRINGDATA_ _Wait = SQLString._STRINGDATA_.GetData((uint)STRING258.WAITSENDDATA);
        Message.processMessage(this, (_Wait == null) ? string.Empty : _Wait.pString, onCancelRequestProcessStart);
	}
	

    void onJoinRequestProcessStart() { onRequestProcessStart(true); }

    void onCancelRequestProcessStart() { onRequestProcessStart(false); }
    
    void onRequestProcessStart(bool bProcessStates)
    {
        Unity3DTools.SetGameObjectActive(this, false);

        Dictionary<string, string> send_data = new Dictionary<string, string>();

        // bool.ToString sends "True" for a join request and "False" for a cancel.
        send_data.Add("processstates", bProcessStates.ToString());
        // Uses the name from the detail reply, or the name that was searched when the reply had no
        // guild.
        send_data.Add("guildname", m_ReceivedGuildUnit != null ? m_ReceivedGuildUnit.pName : m_OpeartorGuildUnit.pName);



        RequestFlowManager.postRequest("guilduserjoinrequestprocess_.php",
                                       ClientParams.pushSID(send_data),
                                       onConnectToServerForProcessFinish,
                                       onExitWindows);
    }

    void onConnectToServerForProcessFinish(BaseParams receivedParams)
    {
        // The reply's own membership record replaces the old one, so the next SetListener shows
        // the button that fits the new state.
        GuildUserRequestProcessResponse _RequestProcess = new GuildUserRequestProcessResponse(receivedParams.jsonObject);

        m_ReceivedGuildMembersSelfRequest = _RequestProcess.memberSelfDetail;

        SetListener();
    }

    /// <summary>
    /// Clearing all three handlers keeps a second request or an exit from starting while one is
    /// pending.
    /// </summary>
    void onButtonClick()
    {
        JoinGuildBtn.onClick = null;
        CancelBtn.onClick = null;
        ExitBtn.onClick = null;
    }

    /// <summary>
    /// On failure SetListener restores the handlers and closes the wait message.
    /// </summary>
    void getRankingGuildDatasAndSetup()
    {
        onButtonClick();


        Dictionary<string, string> send_data = new Dictionary<string, string>();
        send_data.Add("guildname", m_OpeartorGuildUnit.pName);


        RequestFlowManager.postRequest("guildsearchdetailwithname_.php", 
                                       ClientParams.pushSID(send_data),
                                       onConnectSuccessFullyGetGuildRankingDatasAndSetup,
                                       SetListener);
    }

    void onConnectSuccessFullyGetGuildRankingDatasAndSetup(BaseParams receivedParams)
    {
        // currentSearchGuildMembersSelf 가 널이면 비가입 상태.
        // 아닐 경우에 값을 셋업해서 가입상태를 체크해준다.

        GuildDetailViewUnit _DetailRead = new GuildDetailViewUnit(receivedParams.jsonObject);
        m_ReceivedGuildUnit = _DetailRead.guildSearchUnit;
        // The record is stored before SetListener, which reads it to pick the visible button.
        m_ReceivedGuildMembersSelfRequest = _DetailRead.currentSearchGuildMembersSelf;

        // 레이블을 셋업한다.
        setLabel();
        SetListener();

    }

    void setLabel()
    {
        if (m_ReceivedGuildUnit == null)
        {
            GuildName.text = string.Empty;
            Level.text = string.Empty;
            Prestige.text = string.Empty;
            Rank.text = string.Empty;
            Membercount.text = string.Empty;
            President.text = string.Empty;
			VicePresident.text = string.Empty;
            Announce.text = string.Empty;
        }
        else
        {
            GuildName.text = m_ReceivedGuildUnit.pName;
            Level.text = m_ReceivedGuildUnit.nLevel.ToString();
            Prestige.text = m_ReceivedGuildUnit.Prestige.ToString();
            Rank.text = m_ReceivedGuildUnit.nRank.ToString();
            // Shown as current over maximum, e.g. 12 members of 30 gives "12/30".
            Membercount.text = string.Format("{0}/{1}", m_ReceivedGuildUnit.nMembercount, m_ReceivedGuildUnit.nMaxmember);
            President.text = m_ReceivedGuildUnit.pPresident;
			VicePresident.text = m_ReceivedGuildUnit.pVicepresident;
            Announce.text = m_ReceivedGuildUnit.pAnnounce;
        }
    }

	public void StartCode()
	{
        // Falls back to an empty wait text when the string lookup returns null.
        SQLString._STRINGDATA_ _Wait = SQLString._STRINGDATA_.GetData((uint)STRING258.WAITSENDDATA);
        Message.processMessage(this, (_Wait == null) ? string.Empty : _Wait.pString, getRankingGuildDatasAndSetup);
	}
}
