/*
 * Shows one mail and handles its actions: reply, claim the attached item and delete. Setting
 * mailUnit fills the labels and binds the buttons, so it must happen once the window has loaded.
 * MailBtn sets it together with CurrentMailBtn. Each action first unbinds Exit, Send and Claim
 * through onAnyButtonClick, so repeated clicks do nothing while a request or load is pending. A
 * successful delete also removes the list row held in CurrentMailBtn.
 */
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Mail;
using ObleFen.Utilities.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ObleFen/Mail/GetMailWND")]
public class GetMailWND : MonoBehaviour
{
    #region 使用物件
    public UIEventListener ExitBtn;
    public UIEventListener SendBtn;
    public UIEventListener ReceivingItemBtn;
    public UILabel m_SenderTitleLabel;
    public UILabel m_SubjectTitleLabel;
    public UILabel SenderLabel;//寄件人
    public UILabel SubjectLabel;//郵件主題
    public UILabel ContentLabel;//郵件內容
    public UISprite EmotIcon;//表情
    public UISprite itemIcon;//附件icon
    public GameObject Bool;//選擇箭頭

    public GameObject EmotScroll;
    public GameObject ItemObject;//附件欄

    public GameObject m_DeleteBtn;
    #endregion

    #region 使用參數		
    [HideInInspector]
    private MailUnit m_MailUnit;

    private MailBtn m_CurrentMailBtn;
    #endregion

    #region 輔助功能
    public MailUnit mailUnit
    {
        get
        {
            return m_MailUnit;
        }
        set
        {
            // The field is stored first because setLabel and setListener both read m_MailUnit.
            m_MailUnit = value;
            setLabel();
            setListener();
        }
    }

    public MailBtn CurrentMailBtn
    {
        get { return m_CurrentMailBtn; }
        set { m_CurrentMailBtn = value; }
    }
    #endregion

    #region 內部功能

    #region setLabel
    private void setLabel()
    {
        SenderLabel.text = m_MailUnit.pSenderName;
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(15101U);
            m_SenderTitleLabel.text = data == null ? string.Empty : data.pString;
        }
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(15112U);
            m_SubjectTitleLabel.text = data == null ? string.Empty : data.pString;
        }
        SubjectLabel.text = SQLFilterString._FILTERSTRINGDATA_.getfilterString(m_MailUnit.pSubject);

        // A mail whose subject equals string 11049 has its raw content inserted into template
        // 2009. Every other mail shows the filtered content.
        if (String.Equals(m_MailUnit.pSubject, _STRINGDATA_.GetString(11049U)))
        {
            ContentLabel.text = string.Format(
                _STRINGDATA_.GetString(2009U),
                m_MailUnit.pContent);
        }
        else
        {
            ContentLabel.text = SQLFilterString._FILTERSTRINGDATA_.getfilterString(m_MailUnit.pContent);
        }

        EmotIcon.spriteName = m_MailUnit.pFace;
    }
    #endregion
    #region setListener
    private void setListener()
    {
        ExitBtn.onClick = onExitButtonClick;
        // Send is shown only when there is a sender name, and the attachment area only when
        // uItemNumber is non-zero; the handlers are bound either way.
        Unity3DTools.SetGameObjectActive(SendBtn.gameObject, !String.IsNullOrEmpty(m_MailUnit.pSenderName));
        SendBtn.onClick = onSendMailButtonClick;
        Unity3DTools.SetGameObjectActive(ItemObject, m_MailUnit.uItemNumber != 0);
        ReceivingItemBtn.onClick = onReceiveItemButtonClick;
        // The delete button is reached through UIEventListener.Get and is not cleared by
        // onAnyButtonClick.
        UIEventListener.Get(m_DeleteBtn).onClick = OnDeleteBtnClick;
    }

    private void OnDeleteBtnClick(GameObject receivedActive)
    {
        // The confirmation text fills template 15105 with the sender name and the unfiltered
        // subject; DeleteMail is passed as the callback that sends the delete request.
        Message.ChooseMessage(
            this,
            string.Format(_STRINGDATA_.GetString(15105U),
                            m_MailUnit.pSenderName,
                            m_MailUnit.pSubject),
            DeleteMail, null, false);
    }


    /// <summary>
    /// 刪除郵件
    /// </summary>
    private void DeleteMail()
    {
        Dictionary<string, string> tempDictionary = new Dictionary<string, string>(); ;

        tempDictionary.Add("mailid", m_MailUnit.uMailId.ToString());

        RequestFlowManager.postRequest(
            "maildelete_.php", ClientParams.pushSID(tempDictionary),
            OnDeleteMailReceived);
    }

    private void OnDeleteMailReceived(BaseParams receivedParams)
    {
        Message.destroyCurrent();
        // Without a row to remove, the window stays open after the reply. Otherwise the row's grid
        // is flagged for layout, and both the row and this window are destroyed.
        if (m_CurrentMailBtn == null)
        {
            return;
        }
        var content = m_CurrentMailBtn.GetComponent<UIDragPanelContents>();
        var grid = content.draggablePanel.GetComponentInChildren<UIGrid>();
        grid.repositionNow = true;

        onAnyButtonClick();
        Unity3DTools.DestroyGameObject(m_CurrentMailBtn);
        Unity3DTools.DestroyGameObject(this.gameObject);
    }
    #endregion

    private void onAnyButtonClick()
    {
        ExitBtn.onClick = null;
        SendBtn.onClick = null;
        ReceivingItemBtn.onClick = null;
    }

    private void onExitButtonClick(GameObject receivedActive)
    {
        onAnyButtonClick();
        StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, null));
    }

    /// <summary>
    /// 掉出發送郵件畫面
    /// </summary>
    private void onSendMailButtonClick(GameObject receivedActive)
    {
        onAnyButtonClick();
        // The reply window is prefilled with the sender as receiver and "Re:" plus the filtered
        // subject. This window is destroyed only after the new one has loaded.
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.MessageLayerOne,
                               "Mail", typeof(SendMailWND).Name,
            (Obj) =>
            {
                var SetInput = Obj.GetComponent<SendMailWND>();

                SetInput.ReceiverInput.text = m_MailUnit.pSenderName;
                SetInput.SubjectInput.text = "Re:" + SQLFilterString._FILTERSTRINGDATA_.getfilterString(m_MailUnit.pSubject);
                Unity3DTools.DestroyGameObject(this.gameObject);
            });
    }

    /// <summary>
    /// 領取郵件的道具
    /// </summary>
    private void onReceiveItemButtonClick(GameObject recieved)
    {
        onAnyButtonClick();
        Dictionary<string, string> parameter = ClientParams.pushSID();

        // The claim is identified by the Mailbox item-type code and the mail id. setListener is
        // passed as a second callback so the buttons can be bound again.
        parameter.Add(
            "getitemtype",
            ((int)ObleFen.Common.ITEM_DEFINE.getItemType.Mailbox).ToString());

        parameter.Add(
            "parameter",
            m_MailUnit.uMailId.ToString());

        RequestFlowManager.postRequest(
            "getitem_.php",
            parameter, onReceivedItemConnectServerFinish, setListener);
    }

    private void onReceivedItemConnectServerFinish(BaseParams receivedParams)
    {
        AllItemsParams tempAllItemsParams = GData.Instance.GetParam<AllItemsParams>();

        Newtonsoft.Json.Linq.JToken tempNJA = null;
        // Only a reply that has "dataitem" and a loaded AllItemsParams updates the inventory and
        // closes the window. Otherwise the buttons are bound again and the window stays open.
        if (receivedParams.tryGetValue("dataitem", out tempNJA) == true &&
            tempAllItemsParams != null)
        {
            // The reply's item data is parsed into a new AllItemsParams and handed to Replace on
            // the shared instance.
            AllItemsParams receivedAllItemsParams = new AllItemsParams(tempNJA);

            tempAllItemsParams.Replace(receivedAllItemsParams);

            Unity3DTools.DestroyGameObject(this.gameObject);
        }
        else
        {
            setListener();
        }
    }
    #endregion
}
