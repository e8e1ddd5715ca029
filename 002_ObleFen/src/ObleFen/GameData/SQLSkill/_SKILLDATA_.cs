/*
 * Holds one row of the skill table and turns it into battle numbers and text. Each field is filled
 * from its column through the base class's static getters while an instance is being constructed,
 * and GetData looks a row up by uid. The two launch-odds columns give a chance per rank. bUsed
 * rolls against that chance, and description prints it as a percentage. The three effect packages
 * are always visited in the order 1, 2, 3 by the static attack, defence and hurt helpers. The five
 * combination ids feed getAddSkillGroupList.
 */
using UnityEngine;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameData.SQLUnit;
using ObleFen.GameData.SQLBase;

namespace ObleFen.GameData.SQLSkill {
    /// <summary>
    /// The class passes itself as the type argument to _GAMEDATA_, so the inherited popOutData
    /// returns _SKILLDATA_ instances for this table.
    /// </summary>
    public class _SKILLDATA_ : _GAMEDATA_<_SKILLDATA_> {
        //@param public
        public const double BASESKILLODDRATE = 10000.0d;
        //@param private
        private const string SQLITE = "skill";
        //@param data key
        private const string SQLITEUID = "col_1";
        /// <summary>
        /// The column constants are matched to fields only by the initializers below, so a column
        /// moving in the table needs a change here alone.
        /// </summary>
        private const string SQLITENAME = "col_2";
        private const string SQLITELAUNCHODDS = "col_3";
        private const string SQLITELAUNCHODDSGROW = "col_4";
        private const string SQLITESKILLTYPE1 = "col_5";
        private const string SQLITETARGET1 = "col_6";
        private const string SQLITESKILLEFFECT1 = "col_7";
        private const string SQLITEEFFECTGROW1 = "col_8";
        private const string SQLITESKILLTYPE2 = "col_9";
        private const string SQLITETARGET2 = "col_10";
        private const string SQLITESKILLEFFECT2 = "col_11";
        private const string SQLITEEFFECTGROW2 = "col_12";
        private const string SQLITESKILLTYPE3 = "col_13";
        private const string SQLITETARGET3 = "col_14";
        private const string SQLITESKILLEFFECT3 = "col_15";
        private const string SQLITEEFFECTGROW3 = "col_16";
        private const string SQLITECOMBIN1 = "col_17";
        private const string SQLITECOMBIN2 = "col_18";
        private const string SQLITECOMBIN3 = "col_19";
        private const string SQLITECOMBIN4 = "col_20";
        private const string SQLITECOMBIN5 = "col_21";
        private const string SQLITECAPTION = "col_22";
        public const int MAXCOMBINSKILLS = 5;
        //@param public & private
        public readonly uint uId = GetUInt32(SQLITEUID);
        public readonly string pName = GetString(SQLITENAME);
        /// <summary>
        /// Launch odds are stored in units of 1/BASESKILLODDRATE, so a stored 2500 means a 25%
        /// chance.
        /// </summary>
        private readonly double fLaunchOdds = GetDouble(SQLITELAUNCHODDS);
        private readonly double fLaunchOddsGrow = GetDouble(SQLITELAUNCHODDSGROW);
        public SkillEffectPackage skillEffectPackage1 = new SkillEffectPackage((SKILLTYPE)GetInt32(SQLITESKILLTYPE1),
                                                                           GetInt32(SQLITETARGET1),
                                                                           GetInt32(SQLITESKILLEFFECT1), 
                                                                           GetInt32(SQLITEEFFECTGROW1));
        public SkillEffectPackage skillEffectPackage2 = new SkillEffectPackage((SKILLTYPE)GetInt32(SQLITESKILLTYPE2),
                                                                           GetInt32(SQLITETARGET2),
                                                                           GetInt32(SQLITESKILLEFFECT2), 
                                                                           GetInt32(SQLITEEFFECTGROW2));
        public SkillEffectPackage skillEffectPackage3 = new SkillEffectPackage((SKILLTYPE)GetInt32(SQLITESKILLTYPE3),
                                                                           GetInt32(SQLITETARGET3),
                                                                           GetInt32(SQLITESKILLEFFECT3), 
                                                                           GetInt32(SQLITEEFFECTGROW3));
        /// <summary>
        /// A value of 0 in any combination slot means the slot is empty, and getAddSkillGroupList
        /// skips it.
        /// </summary>
        public readonly uint uCombinSkill1 = GetUInt32(SQLITECOMBIN1);
        public readonly uint uCombinSkill2 = GetUInt32(SQLITECOMBIN2);
        public readonly uint uCombinSkill3 = GetUInt32(SQLITECOMBIN3);
        public readonly uint uCombinSkill4 = GetUInt32(SQLITECOMBIN4);
        public readonly uint uCombinSkill5 = GetUInt32(SQLITECOMBIN5);
        private readonly string pCaption = GetString(SQLITECAPTION);

        //@param constructor
        public _SKILLDATA_() {
        }

        //@@ Static @@//
        //@param Static_method
        public static _SKILLDATA_ GetData(uint uIndex) {
            // Builds a single equality condition on the uid column of the "skill" table and lets
            // the base class run it and return the row as an object.
            SQLSELECTCommand sSelectCommand = new SQLSELECTCommand();
            sSelectCommand.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sSelectCommand.getSQLiteCommand(SQLITE));
        }

        public string getSkillNameForLv(int lv) {
            // Appends the level directly after "LV" with no separator, so name "Fire" at level 3
            // becomes "FireLV3".
            return pName + "LV" + lv.ToString();
        }

        public bool bUsed(uint uSkillLv) {
            // Random.Range with float bounds can return either end of 0..1, so a rate of 1.0 or
            // more always fires, and a rate near 0 almost never does.
            return skillRate(uSkillLv) >= UnityEngine.Random.Range(0.0f, 1.0f);
        }

        public double skillRate(uint uSkillRank) {
            // Rank is counted from 1, so rank 1 gives the base odds alone. For example, odds 2500
            // with growth 100 at rank 3 gives (2500 + 100 * 2) / 10000 = 0.27.
            return (fLaunchOdds + fLaunchOddsGrow * (uSkillRank-1)) / BASESKILLODDRATE;
        }

        public static void getAttackRate(_SKILLDATA_ theSkill, ARMYTYPE attackType, ARMYTYPE defenderType, uint uSkillRank,
                                                         ref float fUnitAttack, ref float fMercenaryAttack) {
            // A missing skill leaves both ref values as the caller passed them, so callers can
            // chain this call without checking for null.
            if (null == theSkill) {
                return;
            }

            // Each package receives the running values from the one before it, so packages 1, 2
            // and 3 stack their changes on the same pair of floats.
            SkillEffectPackage.attackEffectRate(theSkill.skillEffectPackage1, attackType, defenderType, uSkillRank, 
                                                ref fUnitAttack, ref fMercenaryAttack);
            SkillEffectPackage.attackEffectRate(theSkill.skillEffectPackage2, attackType, defenderType, uSkillRank, 
                                                ref fUnitAttack, ref fMercenaryAttack);
            SkillEffectPackage.attackEffectRate(theSkill.skillEffectPackage3, attackType, defenderType, uSkillRank, 
                                                ref fUnitAttack, ref fMercenaryAttack);
        }

        public static void getDefencekRate(_SKILLDATA_ theSkill, ARMYTYPE attackType, ARMYTYPE defenderType, uint uSkillRank,
                                           ref float fUnitDefence, ref float fMercenaryDefence) {
            if (null == theSkill) {
                return;
            }

            // Same chaining as getAttackRate, but for the two defence values.
            SkillEffectPackage.defenceEffectRate(theSkill.skillEffectPackage1, attackType, defenderType, uSkillRank, 
                                                 ref fUnitDefence, ref fMercenaryDefence);
            SkillEffectPackage.defenceEffectRate(theSkill.skillEffectPackage2, attackType, defenderType, uSkillRank,
                                                 ref fUnitDefence, ref fMercenaryDefence);
            SkillEffectPackage.defenceEffectRate(theSkill.skillEffectPackage3, attackType, defenderType, uSkillRank,
                                                 ref fUnitDefence, ref fMercenaryDefence);
        }

        public static float getFinalHurtRate(_SKILLDATA_ theSkill, ARMYTYPE attackType, ARMYTYPE defenderType, 
                                             uint uSkillRank) {
            // Starts from the neutral factor 1.0, so a null skill, or packages that return 1,
            // leave the damage unchanged.
            float fReduceHurtRate = 1.0f;
            if (null == theSkill) {
                return fReduceHurtRate;
            }

            // The three package factors multiply together. For example, 0.9 * 0.8 * 1.0 gives a
            // final rate of 0.72.
            fReduceHurtRate *= SkillEffectPackage.hurtEffectRate(theSkill.skillEffectPackage1, attackType, defenderType,
                                                                 uSkillRank);
            fReduceHurtRate *= SkillEffectPackage.hurtEffectRate(theSkill.skillEffectPackage2, attackType, defenderType, 
                                                                 uSkillRank);
            fReduceHurtRate *= SkillEffectPackage.hurtEffectRate(theSkill.skillEffectPackage3, attackType, defenderType,
                                                                 uSkillRank);
            return fReduceHurtRate;
        }

        /// <summary>
        /// Returns the combination skill ids the caller does not already hold, each mapped to the
        /// slot number (1 to 5) it came from and ordered by id. theSkillList must not be null,
        /// because Contains is called on it.
        /// </summary>
        public SortedList<uint, int> getAddSkillGroupList(List<uint> theSkillList) {
            SortedList<uint, int> sorted = new SortedList<uint, int>();

            // The loop bound and the switch must stay in step with the five uCombinSkill fields.
            for (int i = 1; i <= MAXCOMBINSKILLS; i++) {
                uint uCombinSkillId = 0;
                switch (i) {
                case 1: uCombinSkillId = uCombinSkill1; break;
                case 2: uCombinSkillId = uCombinSkill2; break;
                case 3: uCombinSkillId = uCombinSkill3; break;
                case 4: uCombinSkillId = uCombinSkill4; break;
                case 5: uCombinSkillId = uCombinSkill5; break;
                }

                if (0 != uCombinSkillId && !theSkillList.Contains(uCombinSkillId)) {
                    // Removing before adding stops SortedList.Add from throwing when one id is in
                    // two slots. The later slot wins: the same id in slots 2 and 4 ends up mapped
                    // to 4.
                    sorted.Remove(uCombinSkillId);
                    sorted.Add(uCombinSkillId, i);
                }
            }

            return sorted;
        }


        /// <summary>
        /// Joins the caption, the three package descriptions and the launch rate, in that order,
        /// with no separators added.
        /// </summary>
        public string description(uint uSkillRank) {
            string pSkill1 = SkillEffectPackage.skillDescription(skillEffectPackage1, uSkillRank);
            string pSkill2 = SkillEffectPackage.skillDescription(skillEffectPackage2, uSkillRank);
            string pSkill3 = SkillEffectPackage.skillDescription(skillEffectPackage3, uSkillRank);

            // String row 4352 is used as a format for the rate. If that row is missing, the bare
            // percentage is used.
            SQLString._STRINGDATA_ caption = SQLString._STRINGDATA_.GetData(4352);
            // "P0" formats the rate as a percentage with no decimals under the current culture, so
            // 0.27 prints as 27%.
            string sRate = skillRate(uSkillRank).ToString("P0");
            string sSkillRate = null == caption ? sRate : string.Format(caption.pString, sRate);

            return pCaption + pSkill1 + pSkill2 + pSkill3 + sSkillRate;
        }
    }
}
