/*
 * Represents one row in a mail list. Setting mailUnit fills the labels, and Start binds the row's
 * two buttons. Opening a row clears its handlers, loads GetMailWND and hands it the mail and this
 * row. For an unread mail it also marks the mail read locally and posts the new state, with
 * setLabel as the reply callback so the row text refreshes. Delete asks for confirmation, posts
 * maildelete_.php and destroys the row on reply.
 */
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mail;
using ObleFen.Utilities.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

#region MailBtn
[AddComponentMenu(null)]
public class MailBtn : MonoBehaviour
{
    /// <summary>
    /// 發送者 Text
    /// </summary>
    public UILabel senderName;//寄件者
    /// <summary>
    /// 主題 Text
    /// </summary>
    public UILabel subjectLabel;//郵件主題
    /// <summary>
    /// 發送時間 Text
    /// </summary>
    public UILabel sendTime;//寄件時間
    /// <summary>
    /// 郵件狀態 Text
    /// </summary>
    public UILabel stateLabel;//郵件狀態

    /// <summary>
    /// 郵件 Button
    /// </summary>
    public UIEventListener mailBtn;

    /// <summary>
    /// 刪除 郵件 button
    /// </summary>
    public UIEventListener selectBtn;

    /// <summary>
    /// 刪除 郵件狀態 Tiger
    /// </summary>
    public UISprite selectStateSp;

    #region 使用參數		
    [HideInInspector]
    private MailUnit m_MailUnit;
    #endregion

    #region 輔助功能
    /// <summary>
    /// 單一郵件
    /// </summary>
    public MailUnit mailUnit
    {
        get
        {
            return m_MailUnit;
        }
        set
        {
            m_MailUnit = value;
            // setLabel takes the server reply only to fit the request callback; here it is called
            // with null and does not use it.
            setLabel(null);
        }
    }


    public void SetListener()
    {
        //刪除郵件
        selectBtn.onClick = onDeleteButtonClick;
        //進入郵件
        mailBtn.onClick = onMailButtonClick;
    }
    #endregion

    #region 內部功能
    /// <summary>
    /// 關閉按鈕 Listener
    /// </summary>
    public void onButtonClick()
    {
        // After this, SetListener must run again before the row reacts to clicks.
        selectBtn.onClick = null;
        mailBtn.onClick = null;
    }

    private void onDeleteButtonClick(GameObject receivedActive)
    {
        onButtonClick();
        _STRINGDATA_ data = _STRINGDATA_.GetData(15105U);
        // SetListener is passed as the second callback so the buttons can be bound again. If
        // string 15105 is missing, the prompt text is empty.
        Message.ChooseMessage(this,
                              data == null ? string.Empty :
                              String.Format(data.pString,
                                              m_MailUnit.pSenderName,
                                              SQLFilterString._FILTERSTRINGDATA_.getfilterString(m_MailUnit.pSubject)),
                              DelMail, SetListener);
    }

    private void onMailButtonClick(GameObject receivedActive)
    {
        onButtonClick();

        DownLoadManage.LoadUI(this, GLoader.TargetLayer.MessageLayerOne,
                               "Mail", typeof(GetMailWND).Name,
            onGetMailWNDLoadFinish);
    }

    private void onGetMailWNDLoadFinish(GameObject receivedActive)
    {
        GetMailWND tempGetMailWND = receivedActive.GetComponent<GetMailWND>();

            tempGetMailWND.mailUnit = m_MailUnit;

            tempGetMailWND.CurrentMailBtn = this;

            // The state is changed locally before UpMailState, so the request sends READ's integer
            // value instead of the old state.
            if (m_MailUnit.MailState == MAILSTATE.UNREAD)
            {
                m_MailUnit.MailState = MAILSTATE.READ;

                //更新已讀狀態
                UpMailState();
            }
        
            // The row's buttons are bound again as soon as the window is filled, so the row stays
            // clickable while the window is open.
            SetListener();
        // This runs after tempGetMailWND.mailUnit was set, so it overrides the Send visibility
        // that GetMailWND.setListener chose from the sender name.
        if (m_MailUnit.uSenderId == 0)
        {
            // 無發送者
            tempGetMailWND.SendBtn.gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        SetListener();
    }
    #endregion

    #region
    /// <summary>
    /// 更新郵件已讀狀態
    /// </summary>
    public void UpMailState()
    {
        //准备传给服务器的参数
        Dictionary<string, string> parameter = new Dictionary<string, string>();

        parameter.Add("mailid", m_MailUnit.uMailId.ToString());
        parameter.Add("state", ((int)m_MailUnit.MailState).ToString());

        RequestFlowManager.postRequest(
            "mailstateupdate_.php", ClientParams.pushSID(parameter),
            setLabel);
    }
    #endregion

    #region setLabel
    /// <summary>
    /// 根据邮件状态设置文字
    /// </summary>
    public void setLabel(BaseParams receivedParams)
    {
        senderName.text = m_MailUnit.pSenderName;
        subjectLabel.text = SQLFilterString._FILTERSTRINGDATA_.getfilterString(m_MailUnit.pSubject);
        sendTime.text = m_MailUnit.SendTime.ToString("yyyy/MM/dd HH:mm:ss");
        // Only a READ mail activates selectBtn. An UNREAD mail changes the label but leaves the
        // button's active state as it was.
        if (m_MailUnit.MailState == MAILSTATE.READ)
        {
            stateLabel.text = _STRINGDATA_.GetData(15108U).pString;

            Unity3DTools.SetGameObjectActive(selectBtn, true);
        }
        else if (m_MailUnit.MailState == MAILSTATE.UNREAD)
        {
            stateLabel.text = _STRINGDATA_.GetData(15109U).pString;
        }
    }
    #endregion

    #region DelMail
    private void DelMail()
    {
        Dictionary<string, string> tempDictionary = new Dictionary<string, string>(); ;

        tempDictionary.Add("mailid", m_MailUnit.uMailId.ToString());

        RequestFlowManager.postRequest(
            "maildelete_.php", ClientParams.pushSID(tempDictionary),
            onDelMailReceived);
    }

    private void onDelMailReceived(BaseParams receivedParams)
    {
        // The row must carry UIDragPanelContents to find its grid; the grid is flagged for layout
        // before the row is destroyed.
        UIDragPanelContents content = this.gameObject.GetComponent<UIDragPanelContents>();
        UIGrid grid = content.draggablePanel.GetComponentInChildren<UIGrid>();
        grid.repositionNow = true;
        Unity3DTools.DestroyGameObject(this.gameObject);
    }
    #endregion
}
#endregion
