/*
 * Holds value packages for units: resource costs, a single reward amount, type-versus-type damage
 * percentages, and combat stats with attack range and movement. ResoucePackage and RewardPackage
 * treat their own values as the cost of one unit and divide a stock package by them to find how
 * many units it can pay for. ExtraAbilityPackage compares an attacker's package with a defender's
 * and gives a damage multiplier. AbilityPackage checks whether a target tile can be reached or
 * attacked, using the tile coordinates of two _MAPBATTLEDATA_ objects and the unit's AttackType,
 * attack distance list and move distance.
 */
using System;
using System.Collections.Generic;
using ObleFen.GameData.SQLMapBattle;

namespace ObleFen.GameData.SQLUnit
{
    /// <summary>
    /// Four resource amounts fixed at construction; UnitCalculate treats this instance as the
    /// per-unit cost and its argument as the stock.
    /// </summary>
    public class ResoucePackage
    {
        private readonly int m_nFoods;
        private readonly int m_nWoods;
        private readonly int m_nWaters;
        private readonly int m_nMaterials;

        public ResoucePackage(int nFood, int nWood, int nWater, int nMaterial)
        {
            m_nFoods = nFood;
            m_nWoods = nWood;
            m_nWaters = nWater;
            m_nMaterials = nMaterial;
        }

        //不帶參數，給與默認值
        public ResoucePackage()
        {
            m_nFoods = 0;
            m_nWoods = 0;
            m_nWaters = 0;
            m_nMaterials = 0;
        }

        public int foods { get { return m_nFoods; } }
        public int woods { get { return m_nWoods; } }
        public int waters { get { return m_nWaters; } }
        public int materials { get { return m_nMaterials; } }

        /// <summary>
        /// 主城資源換算人力
        /// </summary>
        /// <param name="thePackage"></param>
        /// <returns></returns>
        public uint UnitCalculate(ResoucePackage thePackage)
        {
            // With no stock to divide, no unit can be paid for.
            if (thePackage == null)
            {
                return 0;
            }

            // Starts at uint.MaxValue and keeps the smallest quotient, so the scarcest resource
            // sets the answer. If every cost here is 0, nothing is divided and uint.MaxValue is
            // returned.
            uint t_nMin = uint.MaxValue;
            // Integer division rounds down. Example: costs food 10, water 5, wood 0, material 2
            // against stock 35, 12, 9, 100 give 3, 2, skip, 50, so the result is 2.
            if (m_nFoods != 0 && t_nMin > (thePackage.foods / m_nFoods))
            {
                // The int quotient is compared as a long against the uint. A negative quotient
                // therefore passes the test, and Convert.ToUInt32 throws OverflowException on it.
                t_nMin = Convert.ToUInt32(thePackage.foods / m_nFoods);
            }
            if (m_nWaters != 0 && t_nMin > (thePackage.waters / m_nWaters))
            {
                t_nMin = Convert.ToUInt32(thePackage.waters / m_nWaters);
            }
            if (m_nWoods != 0 && t_nMin > (thePackage.woods / m_nWoods))
            {
                t_nMin = Convert.ToUInt32(thePackage.woods / m_nWoods);
            }
            if (m_nMaterials != 0 && t_nMin > (thePackage.materials / m_nMaterials))
            {
                t_nMin = Convert.ToUInt32(thePackage.materials / m_nMaterials);
            }

            return t_nMin;
        }
    }

    /// <summary>
    /// A single reward amount that follows the same cost-versus-stock division as ResoucePackage.
    /// </summary>
    public class RewardPackage
    {
        public RewardPackage()
        {
            rewards = 0;
        }

        public RewardPackage(int nReward)
        {
            rewards = nReward;
        }

        public int rewards { get; private set; }

        /// <summary>
        /// 獎勵資源換算人力
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public uint UnitCaculate(RewardPackage target)
        {
            if (target == null)
            {
                return 0;
            }

            uint t_nMin = uint.MaxValue;
            // A cost of 0 skips the division and returns uint.MaxValue. A cost of 20 against a
            // target of 75 gives 3.
            if (rewards != 0 && t_nMin > (target.rewards / rewards))
            {
                t_nMin = Convert.ToUInt32(target.rewards / rewards);
            }

            return t_nMin;
        }
    }

    /// <summary>
    /// The army type of its owner plus a percentage bonus against each of five army types; extraAdd
    /// reads the attacker's bonus for the defender's type.
    /// </summary>
    public class ExtraAbilityPackage
    {
        private readonly ARMYTYPE selfType;
        private readonly int ExtraToSaber;
        private readonly int ExtraToLancer;
        private readonly int ExtraToRider;
        private readonly int ExtraToArcher;
        private readonly int ExtraToCaster;

        public ExtraAbilityPackage(ARMYTYPE type, int nExtraToSaber, int nExtraToLancer, int nExtraToRider, int nExtraToArcher, int nExtraToCaster)
        {
            selfType = type;
            ExtraToSaber = nExtraToSaber;
            ExtraToLancer = nExtraToLancer;
            ExtraToRider = nExtraToRider;
            ExtraToArcher = nExtraToArcher;
            ExtraToCaster = nExtraToCaster;
        }

        //不帶參數，給與默認值
        public ExtraAbilityPackage()
        {
            selfType = ARMYTYPE.None;
            ExtraToSaber = 0;
            ExtraToLancer = 0;
            ExtraToRider = 0;
            ExtraToArcher = 0;
            ExtraToCaster = 0;
        }

        /// <summary>
        /// 額外傷害乾擾
        /// </summary>
        /// <param name="attackerExtraAbilityPackage"></param>
        /// <param name="defenderExtraAbilityPackage"></param>
        /// <returns></returns>
        public static float extraAdd(ExtraAbilityPackage attackerExtraAbilityPackage, ExtraAbilityPackage defenderExtraAbilityPackage)
        {
            // float.MinValue, the most negative float, is returned only when either package is
            // null.
            float t_addTemp = float.MinValue;
            if (defenderExtraAbilityPackage == null
            || attackerExtraAbilityPackage == null)
            {
                return t_addTemp;
            }

            // The same type on both sides always gives a multiplier of 1, even if the matching
            // ExtraTo value is not 100.
            if (defenderExtraAbilityPackage.selfType == attackerExtraAbilityPackage.selfType)
            {
                return 1f;
            }

            switch (defenderExtraAbilityPackage.selfType)
            {
                case ARMYTYPE.SABER:
                    {
                        // Percentages become multipliers: an ExtraToSaber of 150 against a SABER
                        // defender gives 1.5.
                        t_addTemp = (float)(attackerExtraAbilityPackage.ExtraToSaber) / 100f;
                        break;
                    }
                case ARMYTYPE.LANCER:
                    {
                        t_addTemp = (float)(attackerExtraAbilityPackage.ExtraToLancer) / 100f;
                        break;
                    }
                case ARMYTYPE.RIDER:
                    {
                        t_addTemp = (float)(attackerExtraAbilityPackage.ExtraToRider) / 100f;
                        break;
                    }
                case ARMYTYPE.ARCHER:
                    {
                        t_addTemp = (float)(attackerExtraAbilityPackage.ExtraToArcher) / 100f;
                        break;
                    }
                case ARMYTYPE.CASTER:
                    {
                        t_addTemp = (float)(attackerExtraAbilityPackage.ExtraToCaster) / 100f;
                        break;
                    }
                default:
                    {
                        t_addTemp = 1f; //剋制敵方的英靈，乘以1
                        break;
                    }
            }

            return t_addTemp;
        }
    }

    /// <summary>
    /// Combat stats fixed at construction. The attack distance list is read only at its ends, first
    /// as the minimum range and last as the maximum, so it must be in ascending order for those
    /// names to hold.
    /// </summary>
    public class AbilityPackage
    {
        private readonly int m_nAttack;
        private readonly int m_nDefense;
        private readonly int m_nLife;
        private readonly int m_nMoveDistance;
        public readonly AttackType m_UnitAttackType;
        private readonly List<int> m_nAttackDistance;

        public AbilityPackage(int nAttack, int nDefense, int nMaxLife, int nMoveDistance, AttackType unitAttackType, List<int> unitAttackDistance)
        {
            m_nAttack = nAttack;
            m_nDefense = nDefense;
            m_nLife = nMaxLife;
            m_nMoveDistance = nMoveDistance;
            m_UnitAttackType = unitAttackType;
            m_nAttackDistance = unitAttackDistance;
        }

        //不帶參數，給與默認值
        public AbilityPackage()
        {
            m_nAttack = 0;
            m_nDefense = 0;
            m_nLife = 0;
            m_nMoveDistance = 0;
            m_UnitAttackType = AttackType.None;
            // The parameterless instance has no distance list, so nMinAttackDistance and
            // nMaxAttackDistance throw NullReferenceException on it. attackAreaCalculate still
            // returns false, because AttackType.None never reads the list.
            m_nAttackDistance = null;
        }

        public int attack { get { return m_nAttack; } }
        public int defense { get { return m_nDefense; } }
        public int life { get { return m_nLife; } }
        public int moveDistance { get { return m_nMoveDistance; } }
        public AttackType attackType { get { return m_UnitAttackType; } }
        public int nMinAttackDistance
        {
            get
            {
                // An empty list gives a range of 0 at both ends.
                if (m_nAttackDistance.Count == 0)
                {
                    return 0;
                }

                return m_nAttackDistance[0];
            }
        }
        public int nMaxAttackDistance
        {
            get
            {
                if (m_nAttackDistance.Count == 0)
                {
                    return 0;
                }

                return m_nAttackDistance[m_nAttackDistance.Count - 1];
            }
        }

        /// <summary>
        /// 目標是否在 可到達且攻擊的範圍
        /// </summary>
        /// <param name="targetBattleUnit"></param>
        /// <returns></returns>
        public bool isInAttackableArea(_MAPBATTLEDATA_ targetBattleUnit, _MAPBATTLEDATA_ selfBattleUnit)
        {
            // Passes true so the move distance is added to the maximum range.
            return attackAreaCalculate(targetBattleUnit, selfBattleUnit, true);
        }
        /// <summary>
        /// 目標是否在 攻擊範圍
        /// </summary>
        /// <param name="targetBattleUnit"></param>
        /// <returns></returns>
        public bool isInAttackArea(_MAPBATTLEDATA_ targetBattleUnit, _MAPBATTLEDATA_ selfBattleUnit)
        {
            // Passes false, so only the unit's current position and range count.
            return attackAreaCalculate(targetBattleUnit, selfBattleUnit, false);
        }

        /// <summary>
        /// When bMoveDistanceArea is set, the maximum range is pushed out by the
        /// move distance, asking whether the target can be hit after moving.
        /// </summary>
        private bool attackAreaCalculate(_MAPBATTLEDATA_ targetBattleUnit, _MAPBATTLEDATA_ selfBattleUnit,
                                    bool bMoveDistanceArea)
        {
            bool bInArea = false;

            if (targetBattleUnit == null
            || selfBattleUnit == null)
            {
                return bInArea;
            }

            // Only the upper bound is widened by the move distance; the minimum range stays as it
            // is.
            int nMoveDistanceRate = bMoveDistanceArea ? m_nMoveDistance : 0;

            switch (m_UnitAttackType)
            {
                case AttackType.SpreadCross:
                    {
                        var differenceX = Math.Abs(targetBattleUnit.tileX - selfBattleUnit.tileX);
                        var differenceY = Math.Abs(targetBattleUnit.tileY - selfBattleUnit.tileY);
                        int differenceMaxDistance = (nMaxAttackDistance + nMoveDistanceRate);
                        int differenceMinDistance = nMinAttackDistance;
                        // Uses the Manhattan distance as a band. With range 1 to 3 and move 2,
                        // sums of 1 to 5 qualify.
                        bInArea = ((differenceMaxDistance >= (differenceX + differenceY))
                            && (differenceMinDistance <= (differenceX + differenceY)));
                    }
                    break;
                case AttackType.LinearCross:
                    {
                        // A target off the unit's row and column is rejected for a plain attack
                        // but allowed when movement is counted. Example: self (0,0), target (2,3),
                        // range 1 to 5 fails isInAttackArea but passes the band test in
                        // isInAttackableArea.
                        if ((targetBattleUnit.tileX == selfBattleUnit.tileX)
                            || (targetBattleUnit.tileY == selfBattleUnit.tileY)
                            || bMoveDistanceArea)
                        {
                            var differenceX = Math.Abs(targetBattleUnit.tileX - selfBattleUnit.tileX);
                            var differenceY = Math.Abs(targetBattleUnit.tileY - selfBattleUnit.tileY);

                            int differenceMaxDistance = (nMaxAttackDistance + nMoveDistanceRate);
                            int differenceMinDistance = nMinAttackDistance;
                            bInArea = ((differenceMaxDistance >= (differenceX + differenceY))
                                && (differenceMinDistance <= (differenceX + differenceY)));
                        }
                    }
                    break;
                case AttackType.Squared:
                    {
                        var differenceX = Math.Abs(targetBattleUnit.tileX - selfBattleUnit.tileX);
                        var differenceY = Math.Abs(targetBattleUnit.tileY - selfBattleUnit.tileY);
                        // The radius is the square root of twice (max + min). Range 1 to 1 gives
                        // sqrt(4) = 2, so Manhattan sums 1 and 2 pass the band.
                        var differenceToRadius = Convert.ToDouble(nMaxAttackDistance + nMinAttackDistance);
                        var radiusTemp = Math.Sqrt(differenceToRadius * 2.0);
                        var needDistanceReal = Convert.ToDouble(differenceX + differenceY);
                        var needDistanceDouble = radiusTemp + Convert.ToDouble(nMoveDistanceRate);
                        var minAttackDistanceDouble = Convert.ToDouble(nMinAttackDistance);

                        bInArea = ((needDistanceDouble >= needDistanceReal) && (minAttackDistanceDouble <= needDistanceReal));
                        // A target straight along a row or column at exactly move + max + min
                        // tiles is then dropped. With range 1 to 1 and no move, (0,2) is removed
                        // while the diagonal (1,1) stays, leaving the 8 tiles around the unit.
                        bInArea = targetBattleUnit.tileX == selfBattleUnit.tileX 
                            ? (differenceY != nMoveDistanceRate + nMaxAttackDistance + nMinAttackDistance) && bInArea
                            : bInArea;

                        bInArea = targetBattleUnit.tileY == selfBattleUnit.tileY 
                            ? (differenceX != nMoveDistanceRate + nMaxAttackDistance + nMinAttackDistance) && bInArea
                            : bInArea;
                    }
                    break;
                // AttackType.None and any unlisted type never report a target in range.
                case AttackType.None:
                default:
                    break;
            }

            return bInArea;
        }

        /// <summary>
        /// 目標是否在 移動範圍
        /// </summary>
        /// <param name="targetBattleUnit"></param>
        /// <returns></returns>
        public bool isInMoveDistance(_MAPBATTLEDATA_ targetBattleUnit, _MAPBATTLEDATA_ selfBattleUnit)
        {
            if (targetBattleUnit == null
            || selfBattleUnit == null)
            {
                return false;
            }

            var differenceX = Math.Abs(targetBattleUnit.tileX - selfBattleUnit.tileX);
            var differenceY = Math.Abs(targetBattleUnit.tileY - selfBattleUnit.tileY);

            // Uses the Manhattan distance across the tiles, the same measure as the cross attack
            // types, and passes it to the int overload.
            return isInMoveDistance((int)(differenceX + differenceY));
        }

        /// <summary>
        /// 移動到要到達的目標 是否在移動範圍內
        /// </summary>
        /// <param name="nTryMoveDistance"></param>
        /// <returns></returns>
        public bool isInMoveDistance(int nTryMoveDistance)
        {
            // Inclusive limit: a unit with move 3 can reach a tile exactly 3 steps away, and a
            // move of 0 allows only distances of 0 or less.
            return nTryMoveDistance <= m_nMoveDistance;
        }
    }
}
