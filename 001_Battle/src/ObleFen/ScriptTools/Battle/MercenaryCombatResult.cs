/*
 * Scores one exchange between two battle units: the skill damage the attacker deals and the
 * counter damage the defender returns. Both properties fetch the current technology upgrade list
 * and subtract defence from attack. They then scale the result by an extra-ability factor and the
 * target's life and pass it through the restraint rule. Neither ever returns less than uMiniHurt.
 * The BattleUnit constructor stores clones of both units rather than the units passed in.
 */
using System.Collections.Generic;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.TechnologyForBuild;
using UnityEngine;
using ObleFen.Common.BATTLE_DEFINE;

namespace ObleFen.ScriptTools.Battle
{
	public class MercenaryCombatResult
	{
		public const int BATTLEMAXOBJECT = 5;
		/// <summary>
		/// Floor for both damage values: any computed damage of 10 or less comes out as exactly 10.
		/// </summary>
		const uint uMiniHurt = 10;
		
		[HideInInspector] BattleUnit m_CurrentAttacker;

		[HideInInspector] BattleUnit m_CurrentDefender;

		public MercenaryCombatResult(BattleType attackerType, MercenaryUnitBox attacker, BattleType defenderType, MercenaryUnitBox defender)
		{
			m_CurrentAttacker = new BattleUnit(attackerType, attacker);

			m_CurrentDefender = new BattleUnit(defenderType, defender);
		}

		public MercenaryCombatResult(BattleUnit attacker, BattleUnit defender)
		{
			m_CurrentAttacker = attacker.Clone() as BattleUnit;
			m_CurrentDefender = defender.Clone() as BattleUnit;
		}

		public BattleUnit currentAttacker {
			get {
				return m_CurrentAttacker;
			}
		}

        public SQLSkill._SKILLDATA_ attackUseSkill {
			get {
				return m_CurrentAttacker.useSkill;
			}

		}

		public BattleUnit currentDefender {
			get {
				return m_CurrentDefender;
			}
		}

        public SQLSkill._SKILLDATA_ defenderUseSkill {
			get {
				return m_CurrentDefender.useSkill;
			}

		}
		
		/// <summary>
		/// True when the attacker's map position lies inside the defender's attack area, as judged
		/// by the defender's unitAbility.
		/// </summary>
		public bool canDefenderSquelch {
			get {
				return m_CurrentDefender.unitAbility.isInAttackArea( m_CurrentAttacker.battleObject.currentMapUnit.battleMapUnit , m_CurrentDefender.battleObject.currentMapUnit.battleMapUnit );
			}
		}

        public uint uSkillDamage
        {
            get
            {

                var warehouseUpTotal = GData.Instance.GetParam<TechnologyForBuildParams>();
                var warehouseUpgrades = new List<TechnologyForBuildUnit>();
                // Without technology params, the calculation runs with an empty upgrade list.
                if (warehouseUpTotal != null)
                {
                    warehouseUpgrades = warehouseUpTotal.GetAll();
                }

                uint damage = m_CurrentAttacker.getAttackWithSkill(m_CurrentDefender, warehouseUpgrades);

                uint defenderUseSkillDefence = m_CurrentDefender.getSkillDefence(m_CurrentAttacker, warehouseUpgrades);


                uint hurt = 0;
                // Guards the unsigned subtraction, so defence at or above attack gives 0 instead
                // of wrapping around.
                if (damage > defenderUseSkillDefence)
                {
                    hurt = damage - defenderUseSkillDefence;
                }

                float extraAdd = SQLUnit.ExtraAbilityPackage.extraAdd(m_CurrentAttacker.extraUnitAbility, m_CurrentDefender.extraUnitAbility);

                // With damage 500 and defence 200, hurt is 300. An extraAdd of 1.5 and defender
                // life of 10 give 300 * 1.5 / 10 = 45, truncated to uint before
                // getSkillHurtRestraint adjusts it.
                uint restraintHurt = (uint)(m_CurrentAttacker.getSkillHurtRestraint(m_CurrentDefender,
                                                                                    warehouseUpgrades,
                                                                                    (uint)(hurt * extraAdd / m_CurrentDefender.unitAbility.life)));
                //限定最小伤害
                if (restraintHurt > uMiniHurt)
                {
                    return restraintHurt;
                }
                else
                {
                    return uMiniHurt;

                }
            }
		}
		
		public uint uSkillSquelchDamage {
			get {

                var warehouseUpTotal = GData.Instance.GetParam<TechnologyForBuildParams>();
                var warehouseUpgrades = new List<TechnologyForBuildUnit>();
                if (warehouseUpTotal != null)
                {
                    warehouseUpgrades = warehouseUpTotal.GetAll();
                }
                
				// Uses the same formula as uSkillDamage with the roles reversed: the defender's
				// attack against the attacker's defence, scaled by the attacker's life.
				uint damage = m_CurrentDefender.getAttackWithSkill(m_CurrentAttacker, warehouseUpgrades);
				uint defenderUseSkillDefence = m_CurrentAttacker.getSkillDefence(m_CurrentDefender, warehouseUpgrades);
				uint hurt = 0;
				if(damage > defenderUseSkillDefence)
				{
					hurt = damage - defenderUseSkillDefence;
				}
				
				SQLUnit.ExtraAbilityPackage extraUnitAbilityCarrier = m_CurrentDefender.extraUnitAbility;
				
				// The defender's extra ability comes first here, mirroring the attacker-first
				// order in uSkillDamage.
				float extraAdd = SQLUnit.ExtraAbilityPackage.extraAdd(extraUnitAbilityCarrier, m_CurrentAttacker.extraUnitAbility);
				
				uint restraintHurt = (uint)(m_CurrentDefender.getSkillHurtRestraint(m_CurrentAttacker,
				                                                                    warehouseUpgrades,
				                                                                    (uint)(hurt * extraAdd / m_CurrentAttacker.unitAbility.life)));
				//限定最小伤害
				if(restraintHurt > uMiniHurt)
				{
					return restraintHurt;
				}else{
					return uMiniHurt;
					
				}

			}
		}

	}
}
