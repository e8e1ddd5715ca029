/*
 * Holds one skill effect, its type, a target id, a base value and a per-rank growth, and uses it
 * in combat maths and in the text shown to players. totalSkillEffect turns the stored percentage
 * into a fraction for a given rank. The attack, defence and hurt helpers use that fraction to
 * scale only the values their skill type applies to. canSkillEffect guards every helper, so a null
 * package or a None type leaves values unchanged. skillDescription looks up template strings by
 * fixed id, fills in the target name and the percentage, and strips all whitespace from the
 * result.
 */
using System.Text.RegularExpressions; // Regex

using ObleFen.GameData.SQLString;
using ObleFen.GameData.SQLUnit;

using ObleFen.Utils.Math;

namespace ObleFen.GameData.SQLSkill {
  public class SkillEffectPackage {
    /// <summary>
    /// Base and growth values are stored as percentages; dividing by this turns them into
    /// fractions, so 15 becomes 0.15.
    /// </summary>
    public const float BASERATE = 100f;

    private readonly SKILLTYPE m_SkillType;
    /// <summary>
    /// Read as an ARMYTYPE for unit-targeted skill types and as a QUEST_RESOURCE for
    /// EnhOccupiedRes; its meaning depends on m_SkillType.
    /// </summary>
    private readonly int m_nEffectTarget;
    private readonly float m_fSkillEffect;
    private readonly float m_fEffectGrow;

    public SkillEffectPackage(SKILLTYPE theSkillType, int theEffectTarget,
                              float fSkillEffect, float fEffectGrow) {
      this.m_SkillType = theSkillType;
      this.m_nEffectTarget = theEffectTarget;
      this.m_fSkillEffect = fSkillEffect;
      this.m_fEffectGrow = fEffectGrow;
    }

    public SKILLTYPE skillType {
      get {
        return this.m_SkillType;
      }
    }

    public int nEffectTarget {
      get {
        return this.m_nEffectTarget;
      }
    }

    public float skillEffect {
      get {
        return this.m_fSkillEffect;
      }
    }

    public float effectGrow {
      get {
        return this.m_fEffectGrow;
      }
    }

    public static bool canSkillEffect(SkillEffectPackage skillEffectPackage) {
      return skillEffectPackage != null && skillEffectPackage.skillType != SKILLTYPE.None;
    }

    /// <summary>
    /// Rank 1 gives the base value alone, and each higher rank adds one growth step. Example:
    /// effect 10, grow 2, rank 3 gives (10 + 2*2) / 100 = 0.14. A null package gives 0.
    /// </summary>
    public static float totalSkillEffect(SkillEffectPackage skillEffectPackage, uint uSkillRank) {
      float fSkillEffect = 0f;
      if(skillEffectPackage != null) {
        fSkillEffect = (skillEffectPackage.skillEffect + skillEffectPackage.effectGrow * (uSkillRank - 1)) / BASERATE;
      }
      return fSkillEffect;
    }

    /// <summary>
    /// When a title string is missing, the result is just the percentage. When a target string is
    /// missing, an empty string goes into the template's first slot.
    /// </summary>
    public static string skillDescription(SkillEffectPackage skillEffectPackage, uint uSkillRank) {
      if(!canSkillEffect(skillEffectPackage)) {
        return string.Empty;
      }

      _STRINGDATA_ titleData = null;
      _STRINGDATA_ targetData = null;
      string retDescription = string.Empty;
      // P0 formats the fraction as a whole percentage, so 0.14 becomes 14 percent; the exact text,
      // including any space, follows the current culture.
      string effectValue = totalSkillEffect(skillEffectPackage, uSkillRank).ToString("P0");
      switch(skillEffectPackage.skillType) {
        case SKILLTYPE.AtBoWithUnit:{
          titleData = _STRINGDATA_.GetData(4339);
          switch(skillEffectPackage.nEffectTarget) {
            case (int)ARMYTYPE.SABER:{
              targetData = _STRINGDATA_.GetData(4353);
             } break;
            case (int)ARMYTYPE.LANCER:{
              targetData = _STRINGDATA_.GetData(4354);
             } break;
            case (int)ARMYTYPE.ARCHER:{
              targetData = _STRINGDATA_.GetData(4355);
             } break;
            case (int)ARMYTYPE.RIDER:{
              targetData = _STRINGDATA_.GetData(4356);
             } break;
            case (int)ARMYTYPE.CASTER:{
              targetData = _STRINGDATA_.GetData(4357);
             } break;
          }
          retDescription = (titleData != null ? string.Format(titleData.pString,
                                                              (targetData != null ? targetData.pString : string.Empty),
                                                              effectValue) : effectValue);
         } break;
        case SKILLTYPE.DaReWithUnit:{
          titleData = _STRINGDATA_.GetData(4340);
          switch(skillEffectPackage.nEffectTarget) {
            case (int)ARMYTYPE.SABER:{
              targetData = _STRINGDATA_.GetData(4353);
             } break;
            case (int)ARMYTYPE.LANCER:{
              targetData = _STRINGDATA_.GetData(4354);
             } break;
            case (int)ARMYTYPE.ARCHER:{
              targetData = _STRINGDATA_.GetData(4355);
             } break;
            case (int)ARMYTYPE.RIDER:{
              targetData = _STRINGDATA_.GetData(4356);
             } break;
            case (int)ARMYTYPE.CASTER:{
              targetData = _STRINGDATA_.GetData(4357);
             } break;
          }
          retDescription = (titleData != null ? string.Format(titleData.pString,
                                                              (targetData != null ? targetData.pString : string.Empty),
                                                              effectValue) : effectValue);
         } break;
        case SKILLTYPE.AddAtkWithUnit:{
          titleData = _STRINGDATA_.GetData(4341);
          retDescription = (titleData != null ? string.Format(titleData.pString, effectValue) : effectValue);
         } break;
        case SKILLTYPE.AddDefWithUnit:{
          titleData = _STRINGDATA_.GetData(4342);
          retDescription = (titleData != null ? string.Format(titleData.pString, effectValue) : effectValue);
         } break;
        case SKILLTYPE.AddAtkWithMerc:{
          titleData = _STRINGDATA_.GetData(4343);
          retDescription = (titleData != null ? string.Format(titleData.pString, effectValue) : effectValue);
         } break;
        case SKILLTYPE.AddDefWithMerc:{
          titleData = _STRINGDATA_.GetData(4344);
          retDescription = (titleData != null ? string.Format(titleData.pString, effectValue) : effectValue);
         } break;
        case SKILLTYPE.EnhOccupiedRes:{
          titleData = _STRINGDATA_.GetData(4345);
          switch(skillEffectPackage.nEffectTarget) {
            case (int)QUEST_RESOURCE.food:{
              targetData = _STRINGDATA_.GetData(4346);
             } break;
            case (int)QUEST_RESOURCE.water:{
              targetData = _STRINGDATA_.GetData(4347);
             } break;
            case (int)QUEST_RESOURCE.wood:{
              targetData = _STRINGDATA_.GetData(4348);
             } break;
            case (int)QUEST_RESOURCE.iron:{
              targetData = _STRINGDATA_.GetData(4349);
             } break;
            case (int)QUEST_RESOURCE.chrystal:{
              targetData = _STRINGDATA_.GetData(4350);
             } break;
            case (int)QUEST_RESOURCE.userexp:{
              targetData = _STRINGDATA_.GetData(4351);
             } break;
          }
          retDescription = (titleData != null ? string.Format(titleData.pString,
                                                              (targetData != null ? targetData.pString : string.Empty),
                                                              effectValue) : effectValue);          
         } break;
        default:{
          retDescription = effectValue;
         } break;
      }

      // Removes every whitespace character from the whole text, including the template's own
      // spaces, not only any the percent format adds.
      return Regex.Replace(retDescription, @"\s", string.Empty);
    }

    /// <summary>
    /// Multiplies the ref values in place and leaves them alone for other skill types. AtBoWithUnit
    /// applies when the target is the defender's army type, AddAtkWithUnit when it is the
    /// attacker's, and AddAtkWithMerc always. Example: unit attack 200 with an effect of 0.14
    /// becomes 228.
    /// </summary>
    public static void attackEffectRate(SkillEffectPackage targetPackage, ARMYTYPE attackType, ARMYTYPE defenderType, uint uSkillRank,
                                        ref float fUnitAttack, ref float fMercenaryAttack) {
      if(!canSkillEffect(targetPackage)) {
        return;
      }

      float totalEffectValue = totalSkillEffect(targetPackage, uSkillRank);
      switch(targetPackage.skillType) {
        case SKILLTYPE.AtBoWithUnit:{
          if(targetPackage.nEffectTarget == (int)defenderType) {
            fUnitAttack = fUnitAttack *(1.0f + totalEffectValue);
          }
         } break;
        case SKILLTYPE.AddAtkWithUnit:{
          if(targetPackage.nEffectTarget == (int)attackType) {
            fUnitAttack = fUnitAttack *(1.0f + totalEffectValue);
          }
         } break;
        case SKILLTYPE.AddAtkWithMerc:{
          fMercenaryAttack = fMercenaryAttack *(1.0f + totalEffectValue);
         } break;
        default:{
         } break;
      }
    }

    /// <summary>
    /// attackType is not used here. AddDefWithUnit applies only when the target equals the
    /// defender's army type, while AddDefWithMerc always scales the mercenary defence.
    /// </summary>
    public static void defenceEffectRate(SkillEffectPackage targetPackage, ARMYTYPE attackType, ARMYTYPE defenderType, uint uSkillRank,
                                         ref float fUnitDefence, ref float fMercenaryDefence) {
      if(!canSkillEffect(targetPackage)) {
        return;
      }

      float totalEffectValue = totalSkillEffect(targetPackage, uSkillRank);
      switch(targetPackage.skillType) {
        case SKILLTYPE.AddDefWithUnit:{
          if(targetPackage.nEffectTarget == (int)defenderType) {
            fUnitDefence = fUnitDefence *(1.0f + totalEffectValue);
          }
         } break;
        case SKILLTYPE.AddDefWithMerc:{
          fMercenaryDefence = fMercenaryDefence *(1.0f + totalEffectValue);
         } break;
        default:{
         } break;
      }
    }

    /// <summary>
    /// Returns a damage multiplier that starts at 1. DaReWithUnit lowers it by the effect when the
    /// target matches the attacker's army type, so an effect of 0.14 gives 0.86. Every other case
    /// returns 1.
    /// </summary>
    public static float hurtEffectRate(SkillEffectPackage targetPackage, ARMYTYPE attackType, ARMYTYPE defenderType, uint uSkillRank) {
      float hurtRate = 1.0f;

      if(!canSkillEffect(targetPackage)) {
        return hurtRate;
      }

      float totalEffectValue = totalSkillEffect(targetPackage, uSkillRank);
      switch(targetPackage.skillType) {
        case SKILLTYPE.DaReWithUnit:{
          if(targetPackage.nEffectTarget == (int)attackType) {
            hurtRate *= (1.0f - totalEffectValue);
          }
         } break;
        default:{
         } break;
      }

      return hurtRate;
    }
  }
}
