/*
 * Shows one candidate skill as a button: its name, caption and success percentage. Setting
 * currentSkillData fills the labels from level 1, or clears them and destroys the button when the
 * value is null. Setting currencyType recomputes the percentage from the recorded fusion unit and,
 * for Crystal, the rate-add bonus. The skill data, mercenary and record units should be set before
 * currencyType, because updateLabel reads them.
 */
using UnityEngine;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameData.SQLSkill;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.MercenarySkills;

[AddComponentMenu(null)]
public class SelectAddSkillBtn : MonoBehaviour
{
	public UILabel SkillName;
	public UILabel SkillCaption;
	public UILabel PercentLabel;
	public int skillSort;
	[HideInInspector]
	private _SKILLDATA_ m_CurrentSkillData;
	[HideInInspector]
	private MercenaryUnit m_OperateFromMercenary;
	public _SKILLDATA_ currentSkillData
	{
		get{ return m_CurrentSkillData; }
		set{ 
			m_CurrentSkillData = value;
			if(m_CurrentSkillData == null)
			{
				SkillName.text = string.Empty;
				SkillCaption.text = string.Empty;
				PercentLabel.text = string.Empty;
				Unity3DTools.DestroyGameObject(this);

			}
			else
			{
				gameObject.name = skillSort.ToString();
				SkillName.text = m_CurrentSkillData.getSkillNameForLv(1);
				SkillCaption.text = m_CurrentSkillData.description (1);
				// Shows zero percent until currencyType is set and computes the real odds.
				PercentLabel.text = 0.0d.ToString("P0");
			}
		}
	}
	
	public MercenaryUnit operateFromMercenary
	{
		get{ return m_OperateFromMercenary;}
		set{ m_OperateFromMercenary = value; }
	}
	[HideInInspector]
	private SkillRateAddUnit m_RecordRateAddUnit;
	public SkillRateAddUnit recordRateAddUnit
	{ set{ m_RecordRateAddUnit = value; } }
	
	[HideInInspector]
	private SkillFusionUnit m_RecordSkillFusionUnit;
	public SkillFusionUnit recordSkillFusionUnit
	{ set{ m_RecordSkillFusionUnit = value; } }

	[HideInInspector]
	private CurrencyType m_CurrencyType;
	public CurrencyType currencyType
	{
		get{ return m_CurrencyType;}
		set { m_CurrencyType = value;  updateLabel();}
	}

	private void updateLabel()
	{
		// Without skill data or a mercenary the percentage label is left blank.
		if(m_CurrentSkillData == null || m_OperateFromMercenary == null) { PercentLabel.text = string.Empty; return; }

		double odds = 0;
		switch(m_CurrencyType)
		{
		case CurrencyType.Gold:
			{
				odds = SkillFusionUnit.getOddsWithSort( m_RecordSkillFusionUnit, skillSort);
				break;
			}
		case CurrencyType.Crystal: 
			{
				odds = SkillFusionUnit.getOddsWithSort( m_RecordSkillFusionUnit, skillSort);
				// Crystal adds the bonus to the base odds. For example, 0.3 plus 0.2 gives 0.5,
				// shown as 50 percent. Other currency types leave the odds at 0.
				odds += m_RecordRateAddUnit!=null?m_RecordRateAddUnit.dAddOdds:0;
				break;
			}
		}
		PercentLabel.text = odds.ToString("P0");
	}
	
}
