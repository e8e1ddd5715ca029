/*
 * Extends the recruit panel with a skill caption, filled after the base class sets the skill name.
 */
using UnityEngine;

[AddComponentMenu(null)]
public class RecruitDetailWithSkill : RecruitDetail {
    public UILabel m_SkillCaptionLabel;

    protected override void setupMercenarySkill()
    {
        base.setupMercenarySkill();
        if (currentSkill!=null) {
            // The caption uses the level-1 description, matching the level-1 name.
            m_SkillCaptionLabel.text = currentSkill.description(1);
        } else {        
            m_SkillCaptionLabel.text = string.Empty;
        }
    }



}
