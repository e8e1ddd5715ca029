using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameData.SQLTechnology_Merc;
using ObleFen.GameData.SQLTechnology_Unit;
using ObleFen.GameData.SQLUnit;

namespace ObleFen.GameManager.TechnologyForBuild
{
    /// <summary>
    /// The player's research lines; one entry per id. Its statics give the battle bonuses of the
    /// research reached, as the skills give theirs: a unit research of an army type raises that
    /// type's attack (Atk), defence (Def) or lowers the damage it takes (Unit); a mercenary
    /// research raises the mercenaries' attack or defence.
    /// </summary>
    public class TechnologyForBuildParams : ArrayParams<TechnologyForBuildUnit>
    {
        public TechnologyForBuildParams() : base() { }
        public TechnologyForBuildParams(JArray receivedJSONArray) : base(receivedJSONArray) { }

        public TechnologyForBuildUnit GetTechnology(uint uId) { return Find(x => x.uId == uId); }

        /// <summary>
        /// Adds the line in place of the one with its id; returns it.
        /// </summary>
        public new TechnologyForBuildUnit Add(TechnologyForBuildUnit target)
        {
            if (target == null) return null;
            m_Units.RemoveAll(x => x == target || x.uId == target.uId);
            return base.Add(target);
        }

        private static bool isUnitOf(TechnologyForBuildUnit each, ARMYTYPE armyType)
        {
            return each.unitType != UNITTYPE.None && (int)armyType == (1 << (int)each.unitType);
        }

        public static void getAttackEffectRate(ARMYTYPE attackType, ARMYTYPE defenderType, List<TechnologyForBuildUnit> researches, ref float fUnitAttack, ref float fMercenaryAttack)
        {
            if (researches == null) return;
            foreach (TechnologyForBuildUnit each in researches)
            {
                float fRate = 1.0f + each.fReachedEffect / 100f;
                if (each.technologytype == TECHNOLOGYTYPE.Unit && each.type == (int)TECHNOLOGYUNITTYPE.Atk && isUnitOf(each, attackType)) fUnitAttack *= fRate;
                else if (each.technologytype == TECHNOLOGYTYPE.Merc && each.type == (int)TECHNOLOGYMERCTYPE.Atk) fMercenaryAttack *= fRate;
            }
        }

        public static void getDefenceEffectRate(ARMYTYPE attackType, ARMYTYPE defenderType, List<TechnologyForBuildUnit> researches, ref float fUnitDefence, ref float fMercenaryDefence)
        {
            if (researches == null) return;
            foreach (TechnologyForBuildUnit each in researches)
            {
                float fRate = 1.0f + each.fReachedEffect / 100f;
                if (each.technologytype == TECHNOLOGYTYPE.Unit && each.type == (int)TECHNOLOGYUNITTYPE.Def && isUnitOf(each, defenderType)) fUnitDefence *= fRate;
                else if (each.technologytype == TECHNOLOGYTYPE.Merc && each.type == (int)TECHNOLOGYMERCTYPE.Def) fMercenaryDefence *= fRate;
            }
        }

        public static float getHurtEffectRate(ARMYTYPE attackType, ARMYTYPE defenderType, List<TechnologyForBuildUnit> researches)
        {
            float fHurtRate = 1.0f;
            if (researches == null) return fHurtRate;
            foreach (TechnologyForBuildUnit each in researches)
                if (each.technologytype == TECHNOLOGYTYPE.Unit && each.type == (int)TECHNOLOGYUNITTYPE.Unit && isUnitOf(each, attackType))
                    fHurtRate *= 1.0f - each.fReachedEffect / 100f;
            return fHurtRate;
        }
    }
}
