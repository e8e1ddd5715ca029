/*
 * Builds the received-mail list. Start asks the server for the mail list with the session
 * parameters and parses the DATAMAIL part into MailParams. It then loads one MailBtn template and
 * clones it once per mail under the drag panel's grid. Only after the clones exist does it bind
 * the delete toggle, which then shows or hides each clone's select button. The loading interlude
 * object is destroyed at the end of that path.
 */
using System.Collections.Generic;
using ObleFen.GameManager;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mail;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/Mail/GetMail")]
public class Mail_GetMail : MonoBehaviour
{
    public UICheckbox delMailTrunBtn;           // 按鈕：刪除信件
    public UIDraggablePanel dragPanel;

    public UILabel m_SenderTitleLabel;
    public UILabel m_ContentTitleLabel;

    [HideInInspector]
    private MailParams m_GetMailData;          // 寄送的信件
   
    private void setListener()
    {
        delMailTrunBtn.onStateChange = onDelMailButtonClick;
    }

    // 刪除信件
    private void onDelMailButtonClick(bool bCheck)
    {
        // 選擇顯示與否
        UIGrid tContentlayer = dragPanel.GetComponentInChildren<UIGrid>();
        List<MailBtn> tBtns = new List<MailBtn>(tContentlayer.GetComponentsInChildren<MailBtn>());
        foreach (MailBtn tBtn in tBtns)
        {
            // Select buttons show when the toggle is on, and claimed mail shows them either way;
            // with the toggle off, a claimed mail keeps its button and an unclaimed one hides it.
            Unity3DTools.SetGameObjectActive(tBtn.selectBtn, bCheck || tBtn.mailUnit.MailState == MAILSTATE.Claimed);
        }
    }

    void Start()
    {
        GetLetter();
    }

    // 取得信件
    void GetLetter()
    {
        // 解除刪除按鈕監聽
        delMailTrunBtn.onStateChange = null;

        // 寄件者
        SQLString._STRINGDATA_ tFrom = SQLString._STRINGDATA_.GetData(15101);
        m_SenderTitleLabel.text = (tFrom == null) ? string.Empty : tFrom.pString;

        // 信件內容
        SQLString._STRINGDATA_ tContent = SQLString._STRINGDATA_.GetData(15112);
        m_ContentTitleLabel.text = (tContent == null) ? string.Empty : tContent.pString;

        //信件目錄
        RequestFlowManager.postRequest("mailget_.php"
            , ClientParams.pushSID(), delegate(BaseParams receivedParams)
                {
                    GetMailParams tGetMailData = new GetMailParams(receivedParams.jsonObject);
                    // With no DATAMAIL, no buttons are built, the toggle stays unbound and the
                    // interlude is not destroyed here.
                    if (tGetMailData.DATAMAIL != null)
                    {
                        m_GetMailData = new MailParams(tGetMailData.DATAMAIL.ToString());
                        SetMailBtn();
                    }
                }
            );
    }

    // 読取該系列的圖檔
    public void SetMailBtn()
    {
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.Augur, "Mail", typeof(MailBtn).Name, onMailBtnLoadFinish);
    }

    private void onMailBtnLoadFinish(GameObject receivedActive)
    {
        // Clones copy this inactive state, so each one is parented, given its drag component and
        // mail before it is activated.
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        UIGrid tContentlayer = dragPanel.GetComponentInChildren<UIGrid>();
        // GetLetter assigns m_GetMailData before calling SetMailBtn, and this callback reads it.
        foreach (MailUnit tMailDataAtter in m_GetMailData.GetAll()) 
        {														
            GameObject MailItem = Instantiate(receivedActive) as GameObject;
			
			// 設定名稱
			MailItem.name = tMailDataAtter.SendTime.ToString("yyyy/MM/dd HH:mm:ss");
			
            // 設定坐標
            MailItem.transform.parent = tContentlayer.transform;
            MailItem.transform.localPosition = Vector3.zero;

            // 綁定裝置
            UIDragPanelContents tRoleDragContents = MailItem.AddComponent<UIDragPanelContents>();
            tRoleDragContents.draggablePanel = dragPanel;

            Unity3DTools.SetGameObjectActive(MailItem, true);
            MailBtn tMailButton = MailItem.GetComponent<MailBtn>();

            // 存儲MailUnit
            tMailButton.mailUnit = tMailDataAtter;
        }

        // The template is removed once every clone exists, so it never shows as an extra entry.
        Unity3DTools.DestroyGameObject(receivedActive);

        // 重新排列
        tContentlayer.repositionNow = true;
        
        // 建立監聽
        setListener();

        // 刪除彈跳視窗
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);        
    }
}
