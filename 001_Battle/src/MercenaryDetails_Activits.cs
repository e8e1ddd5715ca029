/*
 * Fills the activities panel for one mercenary. Assigning operateMercenary runs setupListener,
 * which binds the skill buttons, sizes the story text's touch area, wires the quest and
 * combination buttons, and passes this panel and the mercenary to the adventure and conscription
 * components. For rented mercenaries the quest and combination buttons are hidden instead of
 * wired. Both buttons change the view through MercenaryDetails_Frame.setControllStatus, which
 * makes the frame load a different prefab in place of this one.
 */
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameManager;
using ObleFen.GameManager.Quest;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.Utilities.Common;

using EventListener = UIEventListener;
using ObleFen.GameData.SQLQuest;

[AddComponentMenu("")]
public class MercenaryDetails_Activits : MonoBehaviour
{
    public UILabel StoryLabel;
    public BoxCollider Contents;
    public bool bTroop = false;
    public UIEventListener QuestBtn;
    public UILabel m_QuestTitle;
    public UIEventListener CombinBtn;
    public UILabel m_CombinTitle;
    public MercenaryAdventure m_MercenaryAdventure;
    public MercenaryConscription m_MercenaryConscription;
    public List<MercenarySkillButton> m_MercenarySkillButtons = new List<MercenarySkillButton>();

    [HideInInspector]
    private MercenaryUnit m_OperateMercenary;
    public MercenaryUnit operateMercenary
    {
        get
        {
            return m_OperateMercenary;
        }
        set
        {
            m_OperateMercenary = value;
            // Every assignment rebuilds the whole panel, even when the same mercenary is assigned
            // again. Assigning null leaves the panel as it was, because setupListener returns
            // early.
            setupListener();
        }
    }

    private void updateConstription()
    {
        if (m_MercenaryConscription != null)
        {
            m_MercenaryConscription.operateMercenaryDetails = this;
            m_MercenaryConscription.operateMercenary = m_OperateMercenary;
        }
    }

    private void updateSkills()
    {
        MercenarySkillsParams theParams = GData.Instance.GetParam<MercenarySkillsParams>();
        // Skill nodes go to the buttons in list order, one per button. With 3 skills and 5
        // buttons, buttons 1-3 are shown and each gets a node, while buttons 4 and 5 are hidden
        // and get a null node. Skills beyond the button count are not shown, and a null list hides
        // every button.
        LinkedList<MercenarySkill> theTargetLink = theParams.getTargetMercenarySkills(m_OperateMercenary.uId);
        LinkedListNode<MercenarySkill> target = (theTargetLink == null ? null : theTargetLink.First);

        foreach (MercenarySkillButton skill in m_MercenarySkillButtons)
        {
            Unity3DTools.SetGameObjectActive(skill.gameObject, (target != null ? true : false));
            skill.recordSkillDataLinkedNode = target;
            skill.mercenaryDetailsCaller = this;

            if (target != null)
            {
                target = target.Next;
            }
        }
    }

    private void updateContents()
    {
        _MERCENARYDATA_ theData = m_OperateMercenary.mercenaryData;
        float theScaleWithY = StoryLabel.transform.localScale.y;
        string theContentText = theData.pDescription;

        StoryLabel.text = theContentText;

        // With no description the collider is collapsed to zero size.
        if (string.IsNullOrEmpty(theContentText))
        {
            Contents.size = Vector3.zero;
            Contents.center = Vector3.zero;
        }
        else
        {
            // Sizes the collider to the rendered text. For example, lineWidth 300, relative height
            // 4 and label scale y 20 give size (300, 80, 1) and center (150, -40, 1). That puts
            // the center half the width to the right of the label's position and half the height
            // below it.
            Contents.size = new Vector3(StoryLabel.lineWidth, StoryLabel.relativeSize.y * theScaleWithY, 1.0f);
            Contents.center = new Vector3(StoryLabel.lineWidth / 2, -(Contents.size.y / 2), 1.0f);
        }
    }

    private void updateQuest()
    {
        var theMercenaryDID = m_OperateMercenary.uDid;
        // Quests are looked up by the mercenary's data ID (uDid), not its unit ID. The button and
        // title are shown only when at least one quest exists for it.
        List<_QUESTDATA_> theList = _QUESTDATA_.GetDataWithMercenaryID(theMercenaryDID);
        Unity3DTools.SetGameObjectActive(QuestBtn, (theList != null && theList.Count > 0));
        Unity3DTools.SetGameObjectActive(m_QuestTitle, (theList != null && theList.Count > 0));

        if (QuestBtn != null)
        {
            m_QuestTitle.text = SQLString._STRINGDATA_.GetData(4011).pString;
            QuestBtn.onClick = delegate(GameObject Open)
            {
                MercenaryDetails_Frame.setControllStatus(MercenaryDetails_Frame.MAINTYPE.Quest);
            };
        }
    }

    private void updateAdventure()
    {
        if (m_MercenaryAdventure != null)
        {
            m_MercenaryAdventure.operateMercenaryDetails = this;
            m_MercenaryAdventure.operateMercenary = m_OperateMercenary;
        }
    }

    public void updateCombinBtn()
    {
        if (CombinBtn != null)
        {
            // If an activity package exists for this mercenary's unit ID, the button only reports
            // that activity's status instead of opening the combination view. The lookup runs
            // here, so a click reflects the state at the last call, not at click time.
            ActivitiesManager.ActivitiesPackage theTarget = ActivitiesManager.getActivityPackageWithMercenaryID(m_OperateMercenary.uId);

            m_CombinTitle.text = SQLString._STRINGDATA_.GetData(4012).pString;

            if (theTarget == null)
            {
                CombinBtn.onClick = delegate(GameObject Open)
                {
                    MercenaryDetails_Frame.setControllStatus(MercenaryDetails_Frame.MAINTYPE.Combination);
                };
            }
            else
            {
                CombinBtn.onClick = delegate(GameObject x)
                {
                    Message.StatusMessage(this, string.Format(
                            SQLString._STRINGDATA_.GetString(4016),
                            m_OperateMercenary.mercenaryData.pName,
                            ActivitiesManager.GetActivityStatusStringByActivityType(theTarget)
                            ));
                };
            }
        }
    }

    public void setupListener()
    {
        if (m_OperateMercenary == null)
        {
            return;
        }

        updateSkills();
        updateContents();

        // Rented mercenaries get their quest and combination buttons and titles hidden rather than
        // wired.
        if (m_OperateMercenary.mercenaryData.bIsRent)            
        {
            Unity3DTools.SetGameObjectActive(QuestBtn.gameObject,false);
            Unity3DTools.SetGameObjectActive(m_QuestTitle.gameObject,false);
        }
        else
        {
            updateQuest();
        }

        updateAdventure();

        if (m_OperateMercenary.mercenaryData.bIsRent)            
        {
            Unity3DTools.SetGameObjectActive(CombinBtn.gameObject,false);
            Unity3DTools.SetGameObjectActive(m_CombinTitle.gameObject,false);
        }
        else
        {
            updateCombinBtn();
        }

        updateConstription();

        return;
    }
}
