/*
 * Wraps one combatant, either a player mercenary (Assault) or an enemy (Enemy), for a battle. The
 * constructors copy data, troop counts and ability packages from the matching source object.
 * useSkill picks a skill the first time it is read and caches it. The attack, defence and hurt
 * methods combine the remaining troop count, ability values and skill rates, and add technology
 * rates only for Assault units. Damage builds up through uTotalDamage, and updateDamage writes the
 * remaining count back to the box and the source unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BattleType = ObleFen.Common.BATTLE_DEFINE.BattleType;
using ObleFen.Communication;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.TechnologyForBuild;
using ObleFen.GameData;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLSkill;
using ObleFen.GameData.SQLUnit;
using ObleFen.Utilities.Common;
using ObleFen.Common;

using ObleFen.GameManager.Quest;

namespace ObleFen.ScriptTools.Battle
{
    public class BattleUnit : ICloneable
    {
        //////////////////////////////////////////////////////////////////////////////攻防计算/////////////////////////////////////////////////////////////////////////////
        private const float fAttackBaseRate = 200;
        /// <summary>
        /// Divisor for the defence stat in getSkillDefence, just as fAttackBaseRate is for the
        /// attack stat. A stat equal to the divisor doubles the factor: with a rate of 1, uDefence
        /// 350 gives 1 + 350/350 = 2.
        /// </summary>
        private const float fDefenceBaseRate = 350;

        [HideInInspector]
        private BattleType m_Type;
        [HideInInspector]
        private MercenaryUnitBox m_ActiveBox;
        [HideInInspector]
        private MercenaryUnit m_ActiveMercenary;
        [HideInInspector]
        private EnemyMercenaryUnit m_EnemyMercenary;
        [HideInInspector]
        private _MERCENARYDATA_ m_ActiveMercenaryData;
        [HideInInspector]
        private _UNITDATA_ m_ActiveMercenaryUnitData;
        /// <summary>
        /// Set after the first skill search, so the search is not repeated even when it found no
        /// skill.
        /// </summary>
        [HideInInspector]
        private bool bUsed = false;
        [HideInInspector]
        private _SKILLDATA_ m_UseSkill;
        /// <summary>
        /// Stays 0 until useSkill finds a skill. Enemy skills always record level 1.
        /// </summary>
        [HideInInspector]
        private uint m_UseSkillLevel;

        [HideInInspector]
        private AbilityPackage m_UnitAbility;
        [HideInInspector]
        private ExtraAbilityPackage m_ExtraUnitAbility;
        /// <summary>
        /// Running total subtracted from m_uCurrentMilitaryCount. m_uLastDamage holds the total
        /// from before the latest assignment.
        /// </summary>
        [HideInInspector]
        private uint m_uTotalDamage;
        [HideInInspector]
        private uint m_uLastDamage;

        /// <summary>
        /// Captured once by the constructor. updateDamage writes to the sources and never to this
        /// field, so all remaining counts are measured against the starting count.
        /// </summary>
        [HideInInspector]
        private uint m_uCurrentMilitaryCount;
        [HideInInspector]
        private uint m_uRecordMaxMilitaryCount;

        /// <summary>
        /// Only this constructor sets m_ActiveBox, so battleObject depends on it. For a type other
        /// than Assault or Enemy, every data field keeps its default value.
        /// </summary>
        public BattleUnit(BattleType mercenaryType, MercenaryUnitBox inputMercenaryBox)
        {
            m_Type = mercenaryType;
            m_ActiveBox = inputMercenaryBox;

            switch(m_Type)
            {
                case BattleType.Assault:
                    {
                        m_ActiveMercenary = m_ActiveBox.mercenaryUnit;
                        m_ActiveMercenaryData = m_ActiveMercenary.mercenaryData;
                        m_ActiveMercenaryUnitData = m_ActiveMercenary.ForceData;
                        m_uCurrentMilitaryCount = m_ActiveMercenary.uMilitaryCount;
                        m_uRecordMaxMilitaryCount = m_ActiveMercenary.uMaxMilitaryCount;
                        m_UnitAbility = m_ActiveMercenaryUnitData.abilityPackage;
                        m_ExtraUnitAbility = m_ActiveMercenaryUnitData.extraAbilityPackage;
                    }
                    break;
                case BattleType.Enemy:
                    {
                        m_EnemyMercenary = m_ActiveBox.enemyMercenaryData;
                        m_ActiveMercenaryData = m_EnemyMercenary.Enemy;
                        m_ActiveMercenaryUnitData = m_EnemyMercenary.EnemyUnit;
                        m_uCurrentMilitaryCount = m_EnemyMercenary.UnitCount;
                        m_uRecordMaxMilitaryCount = m_EnemyMercenary.MaxUnitCount;
                        m_UnitAbility = m_ActiveMercenaryUnitData.abilityPackage;
                        m_ExtraUnitAbility = m_ActiveMercenaryUnitData.extraAbilityPackage;
                    }
                    break;
                default:
                    { }
                    break;
            }

            return;
        }

        /// <summary>
        /// Builds an Assault unit with no box. updateDamage then skips the box and writes only to
        /// the mercenary.
        /// </summary>
        public BattleUnit(MercenaryUnit inputMercenary)
        {
            m_Type = BattleType.Assault;
            m_ActiveMercenary = inputMercenary;
            m_ActiveMercenaryData = m_ActiveMercenary.mercenaryData;
            m_ActiveMercenaryUnitData = m_ActiveMercenary.ForceData;
            m_uCurrentMilitaryCount = m_ActiveMercenary.uMilitaryCount;
            m_uRecordMaxMilitaryCount = m_ActiveMercenary.uMaxMilitaryCount;
            m_UnitAbility = m_ActiveMercenaryUnitData.abilityPackage;
            m_ExtraUnitAbility = m_ActiveMercenaryUnitData.extraAbilityPackage;

            return;
        }

        /// <summary>
        /// Builds an Enemy unit with no box, so updateDamage writes only to the enemy unit.
        /// </summary>
        public BattleUnit(EnemyMercenaryUnit inputEnemyMercenary)
        {
            m_Type = BattleType.Enemy;
            m_EnemyMercenary = inputEnemyMercenary;
            m_ActiveMercenaryData = inputEnemyMercenary.Enemy;
            m_ActiveMercenaryUnitData = inputEnemyMercenary.EnemyUnit;
            m_uCurrentMilitaryCount = inputEnemyMercenary.UnitCount;
            m_uRecordMaxMilitaryCount = inputEnemyMercenary.MaxUnitCount;
            m_UnitAbility = m_ActiveMercenaryUnitData.abilityPackage;
            m_ExtraUnitAbility = m_ActiveMercenaryUnitData.extraAbilityPackage;
            return;
        }

        /// <summary>
        /// Shallow copy. Damage totals and the cached skill are copied as values, but the box, the
        /// units and the data are shared, so updateDamage on a clone writes to the same sources.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }


        public BattleType type
        {
            get { return m_Type; }
        }

        public MercenaryBattleObject battleObject
        {
            get { return m_ActiveBox.mercenaryBattleObject; }
        }

        public MercenaryUnitBox activeBox
        {
            get { return m_ActiveBox; }
        }

        public MercenaryUnit mercenaryUnit
        {
            get { return m_ActiveMercenary; }
        }

        public EnemyMercenaryUnit enemyMercenaryUnit
        {
            get { return m_EnemyMercenary; }
        }

        public _MERCENARYDATA_ activeMercenaryData
        {
            get { return m_ActiveMercenaryData; }
        }

        public _UNITDATA_ activeMercenaryUnitData
        {
            get { return m_ActiveMercenaryUnitData; }
        }

        /// <summary>
        /// Searches once, then returns the cached result. Assault units take the first skill in the
        /// mercenary's list for which bUsed(rank) is true and record that rank. Enemy units walk
        /// skillsList in key order, skip ids that GetData cannot find, and test bUsed with the
        /// stored value. If nothing matches, the result stays null for the rest of this instance's
        /// life.
        /// </summary>
        public _SKILLDATA_ useSkill
        {
            get
            {
                if (true == bUsed || m_UseSkill != null)
                    return m_UseSkill;

                switch (m_Type)
                {
                    case BattleType.Assault:
                        MercenarySkillsParams cCurrentSkills = GData.Instance.GetParam<MercenarySkillsParams>() as MercenarySkillsParams;
                        LinkedList<MercenarySkill> cAllSkills = cCurrentSkills.getTargetMercenarySkills(m_ActiveMercenary.uId);
                        foreach(MercenarySkill sSkill in cAllSkills)
                        {
                            _SKILLDATA_ sUseSkill = sSkill.skillData;
                            if (true == sUseSkill.bUsed(sSkill.uSkillRank))
                            {
                                m_UseSkill = sUseSkill;
                                m_UseSkillLevel = sSkill.uSkillRank;
                                break;
                            }
                        }
                        break;
                    case BattleType.Enemy:
                        SortedList<uint, uint> cEnemySkills = m_ActiveMercenaryData.skillsList;
                        foreach(KeyValuePair<uint, uint> pSkill in cEnemySkills)
                        {
                            _SKILLDATA_ sUseSkill = _SKILLDATA_.GetData(pSkill.Key);
                            if(null != sUseSkill && true == sUseSkill.bUsed(pSkill.Value))
                            {
                                m_UseSkill = sUseSkill;
                                m_UseSkillLevel = 1;
                                break;
                            }
                        }
                        break;
                    default:
                        m_UseSkill = null;
                        m_UseSkillLevel = 0;
                        break;
                }

                bUsed = true;
                return m_UseSkill;
            }
        }

        /// <summary>
        /// Reads the cache without starting a search, so it is null until useSkill has been read.
        /// </summary>
        public _SKILLDATA_ currentskill
        {
            get { return m_UseSkill; }
        }

        public uint useSkillLevel
        {
            get { return m_UseSkillLevel; }
        }

        /// <summary>
        /// C# evaluates arguments left to right, so useSkill runs before m_UseSkillLevel is read
        /// and the level is current. The result is count × attack × attack rate × (1 + stat ×
        /// defence rate / 200), truncated to uint. For example, 100 troops, attack 2, both rates 1
        /// and uAttack 100 give 100 × 2 × 1 × 1.5 = 300.
        /// </summary>
        public uint getAttackWithSkill(BattleUnit defender, List<TechnologyForBuildUnit> checkTargetList)
        {
            float fMilitaryRateAttk = 1;                        //兵种系技能攻击倍率（getAttackRate）
            float fMilitaryRateDef = 1;                         //兵种系技能防御倍率（getAttackRate）
            _SKILLDATA_.getAttackRate(useSkill, m_ActiveMercenaryUnitData.UnitType, defender.activeMercenaryUnitData.UnitType, m_UseSkillLevel, ref fMilitaryRateAttk, ref fMilitaryRateDef);

            if (type == BattleType.Assault)
            {
                TechnologyForBuildParams.getAttackEffectRate(m_ActiveMercenaryUnitData.UnitType, defender.activeMercenaryUnitData.UnitType, checkTargetList, ref fMilitaryRateAttk, ref fMilitaryRateDef); //获得杀兵种试验红利技能加成（getAttackEffect）
                return (uint)(aftertMilitaryCount * m_UnitAbility.attack * fMilitaryRateAttk * (1 + m_ActiveMercenary.uAttack * fMilitaryRateDef / fAttackBaseRate));
            }
            else
            {
                return (uint)(aftertMilitaryCount * m_UnitAbility.attack * fMilitaryRateAttk * (1 + m_EnemyMercenary.uTargetAtk * fMilitaryRateDef / fAttackBaseRate));
            }
        }

        /// <summary>
        /// Same shape as getAttackWithSkill, but with the defence ability, the defence stat and a
        /// divisor of 350. For example, 50 troops, defense 3, rates 1 and uDefence 175 give 50 × 3
        /// × 1.5 = 225.
        /// </summary>
        public uint getSkillDefence(BattleUnit attacker, List<TechnologyForBuildUnit> checkTargetList)
        {
            float fMilitaryRateAttk = 1;                        //兵种系技能攻击倍率（getDefencekRate）
            float fMilitaryRateDef = 1;                         //兵种系技能防御倍率（getDefencekRate）
            _SKILLDATA_.getDefencekRate(useSkill, attacker.activeMercenaryUnitData.UnitType, m_ActiveMercenaryUnitData.UnitType, m_UseSkillLevel, ref fMilitaryRateAttk, ref fMilitaryRateDef);

            if (type == BattleType.Assault)
            {
                TechnologyForBuildParams.getDefenceEffectRate(attacker.activeMercenaryUnitData.UnitType, m_ActiveMercenaryUnitData.UnitType, checkTargetList, ref fMilitaryRateAttk, ref fMilitaryRateDef); //获得杀兵种试验红利技能加成（getDefenceEffectRate）
                return (uint)(aftertMilitaryCount * m_UnitAbility.defense * fMilitaryRateAttk * (1 + m_ActiveMercenary.uDefence * fMilitaryRateDef / fDefenceBaseRate));
            }
            else
            {
                return (uint)(aftertMilitaryCount * m_UnitAbility.defense * fMilitaryRateAttk * (1 + m_EnemyMercenary.uTargetDef * fMilitaryRateDef / fDefenceBaseRate));
            }
        }

        /// <summary>
        /// Called on the attacker and scales an already computed hurt value. Reading
        /// defender.useSkill first makes the defender pick its skill before its level is read.
        /// </summary>
        public uint getSkillHurtRestraint(BattleUnit defender, List<TechnologyForBuildUnit> checkTargetList, uint theHurtValue)
        {
            float fMilitaryRateDef = 1;

            // The rate comes from the defender's skill at the defender's skill level.
            fMilitaryRateDef = _SKILLDATA_.getFinalHurtRate(defender.useSkill, m_ActiveMercenaryUnitData.UnitType, defender.activeMercenaryUnitData.UnitType, defender.useSkillLevel);

            // Only an Assault attacker gets the technology multiplier. Enemy attackers use the
            // skill rate alone.
            if (type == BattleType.Assault)
            {
                fMilitaryRateDef *= TechnologyForBuildParams.getHurtEffectRate(m_ActiveMercenaryUnitData.UnitType, defender.activeMercenaryUnitData.UnitType, checkTargetList); //获得杀兵种试验红利技能加成（getHurtEffectRate）
            }
            // Truncates toward zero. For example, a hurt value of 300 with a rate of 0.8 gives
            // 240.
            return (uint)(theHurtValue * fMilitaryRateDef);
        }

        public AbilityPackage unitAbility
        {
            get { return m_UnitAbility; }
        }
        public ExtraAbilityPackage extraUnitAbility
        {
            get { return m_ExtraUnitAbility; }
        }
        public uint uLastDamage
        {
            get { return m_uLastDamage; }
        }
        public uint uTotalDamage
        {
            get { return m_uTotalDamage; }
            // Each assignment moves the old total into m_uLastDamage. With 100 troops, setting 30
            // and then 70 leaves before = 70 and after = 30.
            set
            {
                m_uLastDamage = m_uTotalDamage;
                m_uTotalDamage = value;
            }
        }
        public uint beforeMilitaryCount                                 //目前兵数HP
        {
            get
            {
                // Returns 0 instead of letting the unsigned subtraction wrap around when damage
                // reaches or passes the count.
                if (m_uLastDamage >= m_uCurrentMilitaryCount)
                    return 0;

                return m_uCurrentMilitaryCount - m_uLastDamage;
            }
        }
        public uint aftertMilitaryCount                                 //目前兵数HP
        {
            get 
            {
                // The same clamp against the full total keeps the value at or above 0.
                if (m_uTotalDamage >= m_uCurrentMilitaryCount)
                    return 0;

                return m_uCurrentMilitaryCount - m_uTotalDamage;
            }
        }
        public uint recordMaxMilitaryCount
        {
            get { return m_uRecordMaxMilitaryCount; }
        }

        /// <summary>
        /// Copies the remaining count to every source that is not null. Call it after uTotalDamage
        /// is updated, or the sources keep the old count.
        /// </summary>
        public void updateDamage()
        {
            if(null != m_ActiveBox)
                m_ActiveBox.leaderCount = aftertMilitaryCount;

            if (null != m_ActiveMercenary)
                m_ActiveMercenary.uMilitaryCount = aftertMilitaryCount;

            if(null != m_EnemyMercenary)
                m_EnemyMercenary.UnitCount = aftertMilitaryCount;
        }
    }
}
