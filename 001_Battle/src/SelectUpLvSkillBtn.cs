/*
 * Shows one mercenary skill offered for level-up, with the chance that the level-up succeeds.
 * Assigning currentSkill fills the name and caption labels. If there is no skill or no skill data,
 * it clears them and destroys the object instead. Setting currencyType recomputes the percentage,
 * so the skill, source mercenary and rate-add record should be assigned before it. The base odds
 * come from the shared reinforce table in Mercenary.self, looked up by skill rank.
 */
using UnityEngine;

using ObleFen.Utilities.Common;
using ObleFen.GameData.SQLSkill;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;

[AddComponentMenu("ObleFen/Mercenary/SelectUpLvSkillBtn")]
public class SelectUpLvSkillBtn : MonoBehaviour
{
	public	UILabel		SkillName;
	public	UILabel		SkillCaption;
	public	UILabel		PercentLabel;

	/// <summary>
	/// Rate shown on the label, as a fraction where 1 means 100 percent; updateLabel caps it at 1.
	/// </summary>
	private double		m_CurrentRatePercent;
	/// <summary>
	/// Base odds, written only when the Gold case runs; a Crystal calculation leaves it unchanged.
	/// </summary>
	private double		m_OriginRatePercent;

	[HideInInspector]
	private MercenarySkill			m_CurrentSkill;
	[HideInInspector]
	private MercenaryUnit			m_OperateToMercenary;
	[HideInInspector]
	private MercenaryUnit			m_OperateFromMercenary;
	[HideInInspector]
	private SkillRateAddUnit		m_RecordRateAddUnit;
	[HideInInspector]
	private CurrencyType			m_CurrencyType;

	//---------------------------------------------------------------------------------------
	public double CurrentRatePercent
	{
		get
		{
			return m_CurrentRatePercent;
		}
	}

	//---------------------------------------------------------------------------------------
	public double OriginRatePercent
	{
		get
		{
			return m_OriginRatePercent;
		}
	}

	//---------------------------------------------------------------------------------------
	public MercenarySkill currentSkill
	{
		get
		{
			return m_CurrentSkill;
		}
		set
		{
			m_CurrentSkill = value;
			if (m_CurrentSkill == null || m_CurrentSkill.skillData == null)
			{
				SkillName.text	= string.Empty;
				SkillCaption.text	= string.Empty;
				Unity3DTools.DestroyGameObject(this);
			}
			else if (m_CurrentSkill.uSkillRank < 10)
			{
				var	skillData = m_CurrentSkill.skillData;
				gameObject.name	= m_CurrentSkill.uMsid.ToString();
				SkillName.text		= m_CurrentSkill.nextLevelUpdateName;
				SkillCaption.text	= skillData.description(m_CurrentSkill.uSkillRank);
			}
			else
			{
				var	skillData = m_CurrentSkill.skillData;
				gameObject.name	= m_CurrentSkill.uMsid.ToString();
				SkillName.text		= m_CurrentSkill.skillName;
				SkillCaption.text	= skillData.description(m_CurrentSkill.uSkillRank);
			}
		}
	}

	//---------------------------------------------------------------------------------------
	public MercenaryUnit operateToMercenary
	{
		get
		{
			return m_OperateToMercenary;
		}
		set
		{
			m_OperateToMercenary	= value;
		}
	}

	//---------------------------------------------------------------------------------------
	public MercenaryUnit operateFromMercenary
	{
		get
		{
			return m_OperateFromMercenary;
		}
		set
		{
			m_OperateFromMercenary	= value;
		}
	}

	//---------------------------------------------------------------------------------------
	public SkillRateAddUnit recordRateAddUnit
	{
		set
		{
			m_RecordRateAddUnit	= value;
		}
	}

	//---------------------------------------------------------------------------------------
	public SkillReinforceUnit recordSkillReinforceUnit
	{
		get
		{
			var	states	= Mercenary.self.recordSkillStates;
			// Reads the rank from m_CurrentSkill, so this getter fails if it is read before a
			// skill is assigned.
			return states.findReinforceUnit(m_CurrentSkill.uSkillRank);
		}
	}

	//---------------------------------------------------------------------------------------
	public CurrencyType currencyType
	{
		get
		{
			return m_CurrencyType;
		}
		set
		{
			m_CurrencyType	= value;
			updateLabel();
		}
	}

	//---------------------------------------------------------------------------------------
	void updateLabel()
	{
		// Stays 0 when the skill or source mercenary is missing or the rank is 10 or above, so the
		// label then shows zero percent.
		double	ratio	= 0;
		if (m_CurrentSkill != null &&
			m_OperateFromMercenary != null &&
			m_CurrentSkill.uSkillRank < 10)
		{
			var	reinforceUnit	= recordSkillReinforceUnit;

			switch (m_CurrencyType)
			{
			case CurrencyType.Gold :
				ratio	= reinforceUnit == null ? 0 : reinforceUnit.dSkillLevelUpOdds;
	
				if (m_OriginRatePercent != ratio)
				{
					m_OriginRatePercent	= ratio;
				}
				break;

			case CurrencyType.Crystal :
				ratio	= reinforceUnit == null ? 0 : reinforceUnit.dSkillLevelUpOdds;

				// Crystal adds the recorded bonus to the base odds, for example 0.7 + 0.4 gives
				// about 1.1, which the next step clamps to 1.
				ratio	+= m_RecordRateAddUnit == null ? 0 : m_RecordRateAddUnit.dAddOdds;
				break;
			}
			ratio	= ratio >= 1 ? 1 : ratio;
		}
		m_CurrentRatePercent	= ratio;
		// "P0" formats as a whole-number percent, so 0.755 is shown as 76.
		PercentLabel.text	= m_CurrentRatePercent.ToString("P0");
	}
}
