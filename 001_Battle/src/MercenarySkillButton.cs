/*
 * Drives one row in a mercenary's skill list, bound to a node of a LinkedList of MercenarySkill.
 * Assigning the node shows or hides the row and wires its delete and detail buttons. Delete is
 * refused while the mercenary is in an activity. Otherwise it asks for confirmation with the
 * DeleteSkillJudge price and posts the request. On success it removes the skill, updates user and
 * game-record data and has the details caller rebuild its listeners. The detail button opens a
 * skill window with the description at the skill's rank.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using ObleFen.GameData;

using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Convenience;
using ObleFen.GameManager.Client;

using ObleFen.Utilities.Common;



[AddComponentMenu("ObleFen/Skill/MercenarySkillButton")]
public class MercenarySkillButton : MonoBehaviour
{




    #region MonoBehavior
    /// <summary>
    /// 刪除功能
    /// </summary>
    public UIEventListener m_DeleteActiveListener;
    /// <summary>
    /// 查看详细功能
    /// </summary>
    public UIEventListener m_DetailActiveListener;
    public UILabel m_DetailLabel;
    #endregion




    #region HideInInspector
    [HideInInspector]
    private LinkedListNode<MercenarySkill> m_RecordSkillDataLinkedNode;
    [HideInInspector]
    private MercenaryDetails_Activits m_MercenaryDetailsCaller;
    #endregion



    #region Setter Getter 
    public LinkedListNode<MercenarySkill> recordSkillDataLinkedNode
    {
        set
        {
            this.m_RecordSkillDataLinkedNode = value;
            this.displayDetials();
        }
    }
    public MercenaryDetails_Activits mercenaryDetailsCaller
    {
        set { this.m_MercenaryDetailsCaller = value; }
    }

    #endregion




    #region Simple Function
    private void displayDetials()
    {
        // An empty node hides the row and removes both click handlers, so the hidden row holds no
        // handler tied to the old skill.
        if (null == this.m_RecordSkillDataLinkedNode || null == this.m_RecordSkillDataLinkedNode.Value)
        {
            Unity3DTools.SetGameObjectActive(this.gameObject, false);
            this.m_DeleteActiveListener.onClick = null;
            this.m_DetailActiveListener.onClick = null;
            this.m_DetailLabel.text = string.Empty;
            return;
        }
        else
        {
            Unity3DTools.SetGameObjectActive(this.gameObject, true);
            // The delete button is shown for every skill except the one at the head of the list.
            Unity3DTools.SetGameObjectActive(this.m_DeleteActiveListener, this.m_RecordSkillDataLinkedNode.List.First != this.m_RecordSkillDataLinkedNode);
            this.m_DeleteActiveListener.onClick = this.deleteSelf;
            this.m_DetailActiveListener.onClick = this.checkDetails;
            MercenarySkill thirMercsSkillData = this.m_RecordSkillDataLinkedNode.Value;
            this.m_DetailLabel.text = thirMercsSkillData.skillName;

        }
    }
    #endregion

    #region Process With Request

    /// <summary>
    /// 檢查是否有在戰鬥中
    /// </summary>
    /// <param name="receivedOpen"></param>
    private void deleteSelf(GameObject receivedOpen)
    {
        if (null == this.m_RecordSkillDataLinkedNode || null == this.m_RecordSkillDataLinkedNode.Value)
            return;

        // A non-null package means the mercenary is in an activity. String 4016 is then formatted
        // with the mercenary name and that activity's status text, and no deletion is offered.
        ActivitiesManager.ActivitiesPackage checkSkillDelActivitiesPackage = ActivitiesManager.getActivityPackageWithMercenaryID(this.m_RecordSkillDataLinkedNode.Value.uMid);
        if (null != checkSkillDelActivitiesPackage)
        {
            Message.StatusMessage(this, string.Format(SQLString._STRINGDATA_.GetString(4016), this.m_MercenaryDetailsCaller.operateMercenary.mercenaryData.pName, ActivitiesManager.GetActivityStatusStringByActivityType(checkSkillDelActivitiesPackage)));
            return;
        }

        ConvenienceParams tarConvenienceData = GData.Instance.GetParam<ConvenienceParams>();

        // The DeleteSkillJudge price from the current convenience settings is inserted into
        // confirmation string 4314.
        int showDeleteShowJudge = ConvenienceParams.GetPrice(ConvenienceType.DeleteSkillJudge, tarConvenienceData.currentConvenienceParams);

        Message.ChooseMessage(this,
            string.Format(SQLString._STRINGDATA_.GetData(4314).pString, showDeleteShowJudge),
            new GLoader.voidListener(confirmProcess));


    }
    /// <summary>
    /// Runs when the player confirms. It relabels the open message window with string 4310 and
    /// posts the node's delete parameters with the session id, leaving the window for
    /// successProcess or failureProcess to close.
    /// </summary>
    private void confirmProcess()
    {
        MercenarySkill thirMercSkillData = this.m_RecordSkillDataLinkedNode.Value;
        Message.currentExist.MessageLabel.text = SQLString._STRINGDATA_.GetData(4310).pString;
        var tarDeleteSkillParams = thirMercSkillData.getDeleteSelfParams();
        RequestFlowManager.postRequest("merccompoundskilldel_.php",
            ClientParams.pushSID(tarDeleteSkillParams),

            new GLoader.voidListenerByBaseParams(successProcess),
            new GLoader.voidListener(failureProcess));
    }


    private void successProcess(BaseParams receivedPArams)
    {
        // The server result names the removed skill ID and carries the changed user fields and
        // game records. These are applied to the shared params before the caller refreshes.
        DeleteSkillResult recordDeleteSkillResult = new DeleteSkillResult(receivedPArams.jsonObject);
        MercenarySkillsParams tarMercenarySkillsParams = GData.Instance.GetParam<MercenarySkillsParams>();
        tarMercenarySkillsParams.Remove(recordDeleteSkillResult.deleteSkillID);

        UserParams tarUserparams = GData.Instance.GetParam<UserParams>();
        recordDeleteSkillResult.updateAboutUserParams(tarUserparams);

        GameRecordsParams tarGameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        tarGameRecordsParams.replace(recordDeleteSkillResult.effectGameRecords);

        if (null != this.m_MercenaryDetailsCaller)
        {
            this.m_MercenaryDetailsCaller.setupListener();
        }
        Message.destroyCurrent();
    }
    private void failureProcess()
    {
        Message.destroyCurrent();
    }

    #endregion

    #region RecordSkillInformation
    private void checkDetails(GameObject receivedTap)
    {
        if (null == this.m_RecordSkillDataLinkedNode || null == this.m_RecordSkillDataLinkedNode.Value)
            return;

        // The first callback fills the opened window's label, and the second closes the window on
        // any button.
        Message.Instance(this, Message.WindowsType.SkillMessage,
            new GLoader.voidListener(() =>
            {
                MercenarySkill thirMercenarySkill = this.m_RecordSkillDataLinkedNode.Value;
                SQLSkill._SKILLDATA_ thirSkillData = thirMercenarySkill.skillData;
                Message.currentExist.MessageLabel.text = thirSkillData.description(thirMercenarySkill.uSkillRank);
            }),
            (receivedButton) =>
            {
                Message.destroyCurrent();
            }, null, null);

    }
    #endregion
}
