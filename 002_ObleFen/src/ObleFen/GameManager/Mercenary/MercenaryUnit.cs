/*
 * Wraps one owned mercenary's JSON record and derives its combat values from it. Raw values are
 * read by key on each access. Table rows come from SQLMercenary, SQLUnit, SQLAdventure and SQLExp
 * lookups on the stored ids and level. The equipped item is found through the global
 * AllItemsParams in GData. Stats such as uAttack combine the table row, the spent points and the
 * equipped item, so they change as soon as a setter writes a new value. The request helpers build
 * string field maps from the current values, and getAddPoints compares this unit with an edited
 * copy to send only the differences.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.MERCENARY_DEFINE;
using ObleFen.GameData;
using ObleFen.GameManager.Item;

namespace ObleFen.GameManager.Mercenary
{
    /// <summary>
    /// One mercenary the player owns. Attack, defence and the troop maximum follow the same level
    /// formulas as EnemyMercenaryUnit; the f*Rate values are battle multipliers the client sets.
    /// </summary>
    public class MercenaryUnit : BaseParams
    {
        public const string IDPARAMS = "id";
        public const string DATAIDPARAMS = "did";
        public const string LEVELPARAMS = "level";
        public const string EXPPARAMS = "exp";
        public const string HPPARAMS = "hp";
        public const string UNITNUMBERPARAMS = "unitnumber";
        public const string MILITARYPARAMS = "military";
        public const string ATKPOINTSPARAMS = MercenaryPostKey.POINTATK;
        public const string DEFPOINTSPARAMS = MercenaryPostKey.POINTDEF;
        public const string NICEPARAMS = "nice";
        public const string LOCKPARAMS = "lock";
        public const string SYSTEMLOCKPARAMS = "systemlock";
        public const string DEFAULTPARAMS = "isdefault";
        public const string CREATETIMEPARAMS = "createtime";
        public const string EQUIPITEMPARAMS = "equipitem";
        public const string RENTDEFENCEPARAMS = "rentdefence";
        public const string ADDCONSCRIPTPARAMS = "addconscript";

        public MercenaryUnit() : base() { }
        public MercenaryUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// Casts the race byte to RACETYPE and returns the member name. A byte with no named member
        /// comes back as its number in text.
        /// </summary>
        public static string GetIconCountry(byte race) { return ((SQLMercenary.RACETYPE)race).ToString(); }

        #region Reply values
        public uint uId { get { return getUInt(IDPARAMS); } }
        public uint uDid { get { return getUInt(DATAIDPARAMS); } }
        public uint uLevel { get { return getUInt(LEVELPARAMS); } }
        public uint uExp { get { return getUInt(EXPPARAMS); } }
        public int nHP { get { return getInt(HPPARAMS); } }
        public uint uNiceValue { get { return getUInt(NICEPARAMS); } }
        /// <summary>
        /// The military count, points, lock and conscription values are writable. setValue stores
        /// them in the same JSON, so derived values such as uAttack, and getAddPoints on an edited
        /// copy, see them at once.
        /// </summary>
        public uint uMilitaryCount { get { return getUInt(MILITARYPARAMS); } set { setValue(MILITARYPARAMS, value); } }
        public uint uAttackPoints { get { return getUInt(ATKPOINTSPARAMS); } set { setValue(ATKPOINTSPARAMS, value); } }
        public uint uDefencePoints { get { return getUInt(DEFPOINTSPARAMS); } set { setValue(DEFPOINTSPARAMS, value); } }
        public bool bIsLock { get { return getBool(LOCKPARAMS); } set { setValue(LOCKPARAMS, value); } }
        public bool bSystemLock { get { return getBool(SYSTEMLOCKPARAMS); } }
        public bool bIsDefault { get { return getBool(DEFAULTPARAMS); } }
        public DateTime createTime { get { return getTime(CREATETIMEPARAMS); } }
        public uint uRentMercDefenceCount { get { return getUInt(RENTDEFENCEPARAMS); } }
        /// <summary>
        /// Soldiers being conscripted for this mercenary (client side).
        /// </summary>
        public uint uAddConscriptCount { get { return getUInt(ADDCONSCRIPTPARAMS); } set { setValue(ADDCONSCRIPTPARAMS, value); } }
        #endregion

        #region Table data
        public SQLMercenary._MERCENARYDATA_ mercenaryData { get { return SQLMercenary._MERCENARYDATA_.GetData(uDid); } }
        /// <summary>
        /// UNKNOW when the data id has no table row.
        /// </summary>
        public SQLMercenary.MERCENARYRARITY mercenaryRarity { get { SQLMercenary._MERCENARYDATA_ data = mercenaryData; return data == null ? SQLMercenary.MERCENARYRARITY.UNKNOW : data.rarity; } }
        public SQLUnit._UNITDATA_ ForceData { get { return SQLUnit._UNITDATA_.GetData(getUInt(UNITNUMBERPARAMS)); } }
        /// <summary>
        /// 0 when the unit number has no table row.
        /// </summary>
        public int nForceRank { get { SQLUnit._UNITDATA_ unit = ForceData; return unit == null ? 0 : (int)unit.UnitClass; } }
        /// <summary>
        /// Falls back to the current unit number when the mercenary has no table row, so isUnitRank
        /// is false in that case.
        /// </summary>
        public uint nextUnitNumber { get { SQLMercenary._MERCENARYDATA_ data = mercenaryData; uint uNow = getUInt(UNITNUMBERPARAMS); return data == null ? uNow : data.uNextUnitNumber(uNow); } }
        /// <summary>
        /// 0 when there is no table row. Together with nextUnitNumber's fallback, this leaves
        /// isRankUnit false.
        /// </summary>
        public uint nextUnitLv { get { SQLMercenary._MERCENARYDATA_ data = mercenaryData; return data == null ? 0 : data.uNextUnitLv(getUInt(UNITNUMBERPARAMS)); } }
        /// <summary>
        /// The unit has a next rank on its path.
        /// </summary>
        public bool isUnitRank { get { return nextUnitNumber != getUInt(UNITNUMBERPARAMS); } }
        /// <summary>
        /// The next rank is open now: there is one and the level reaches it.
        /// </summary>
        public bool isRankUnit { get { return isUnitRank && uLevel >= nextUnitLv; } }
        public SQLAdventure._ADVENTURECLIENTDATA_ adventureClientData { get { return SQLAdventure._ADVENTURECLIENTDATA_.GetData(uLevel); } }
        #endregion

        #region Derived values
        public ItemUnit EquipItemUnit
        {
            get
            {
                uint uItem = getUInt(EQUIPITEMPARAMS);
                AllItemsParams items = GData.Instance.GetParam<AllItemsParams>();
                // A stored 0 or a missing item list gives null. Otherwise the result is the first
                // item whose id matches, or null when none does.
                return (uItem == 0 || items == null) ? null : items.Find(x => x.nId == uItem);
            }
            // Clearing the item stores 0, the value that both this getter and
            // ItemUnit.EquipMercenaryUnit treat as no item.
            set { setValue(EQUIPITEMPARAMS, value == null ? 0 : value.nId); }
        }

        public uint uMaxMilitaryCount
        {
            get
            {
                SQLMercenary._MERCENARYDATA_ data = mercenaryData;
                // A level of 0 returns 0 before uLevel - 1 could wrap around as an unsigned value.
                if (data == null || uLevel == 0) return 0;
                // Base plus 2% of base for each level above the first, rounded down. For example,
                // base 100 at level 11 gives 100 + floor(100 * 10 * 2 / 100) = 120.
                return data.uBaseLeader + (uint)UnityEngine.Mathf.FloorToInt((float)(data.uBaseLeader * (uLevel - 1) * 2) / 100f);
            }
        }

        public uint uAttack
        {
            get
            {
                SQLMercenary._MERCENARYDATA_ data = mercenaryData;
                ItemUnit equip = EquipItemUnit;
                // Table base, plus the per-point bonus times the points spent, plus the equipped
                // item's uV1. For example, base 50, 4 per point, 3 points and an item with uV1 of
                // 10 give 50 + 12 + 10 = 72. No table row gives 0.
                return data == null ? 0 : data.uBaseAttack + data.uAttackAdd * uAttackPoints + (equip != null && equip.ItemData != null ? equip.ItemData.uV1 : 0);
            }
        }

        public uint uDefence
        {
            get
            {
                SQLMercenary._MERCENARYDATA_ data = mercenaryData;
                ItemUnit equip = EquipItemUnit;
                // Works like uAttack, but with the defence columns and the item's uV2.
                return data == null ? 0 : data.uBaseDefense + data.uDefenseAdd * uDefencePoints + (equip != null && equip.ItemData != null ? equip.ItemData.uV2 : 0);
            }
        }

        /// <summary>
        /// Every level above the first gives LEVELADDSKILLPOINTS points to share out.
        /// </summary>
        public uint uLeftPoints
        {
            get
            {
                // The first factor is cast to long, so the whole sum is signed, and spending more
                // than was earned gives a negative number instead of wrapping. For example, with 3
                // points a level at level 5 and 4 plus 6 points spent, the result is 12 - 10 = 2.
                long nLeft = (long)(uLevel == 0 ? 0 : uLevel - 1) * SQLMercenary._MERCENARYDATA_.LEVELADDSKILLPOINTS - uAttackPoints - uDefencePoints;
                return nLeft < 0 ? 0 : (uint)nLeft;
            }
        }

        /// <summary>
        /// Current HP over the table maximum, kept between 0 and 1; a negative nHP gives 0.
        /// </summary>
        public float fHPProportion { get { return Math.Max(0, Math.Min(1f, nHP / (float)SQLMercenary._MERCENARYDATA_.MAXHP)); } }

        /// <summary>
        /// Experience within the current level against that level's requirement; 1 at the top.
        /// </summary>
        public float fExpProportion
        {
            get
            {
                SQLExp._EXPDATA_ level = SQLExp._EXPDATA_.GetData(uLevel);
                // No row for the level, or a zero requirement, counts as full, which also avoids
                // dividing by zero.
                if (level == null || level.uMercenaryExp == 0) return 1f;
                // Experience is measured from the total needed to reach this level. For example, a
                // total of 1000, a requirement of 500 and 1250 experience give 0.5.
                float fValue = (uExp - (float)level.uMercenaryTotalExp) / level.uMercenaryExp;
                return Math.Max(0, Math.Min(1f, fValue));
            }
        }

        public string pExpFormat
        {
            get
            {
                SQLExp._EXPDATA_ level = SQLExp._EXPDATA_.GetData(uLevel);
                // Shows "MAX" under the same condition in which fExpProportion returns 1.
                // Otherwise it shows the proportion truncated to a whole percent, so 0.999 shows
                // "99%".
                return (level == null || level.uMercenaryExp == 0) ? "MAX" : string.Format("{0}%", (int)(fExpProportion * 100));
            }
        }
        #endregion

        #region Battle multipliers (client side)
        public float fDefaultContunueWinRate { get { return 1.0f; } }
        public float fDefaultAttackUpBuffRate { get { return 1.0f; } }
        public float fDefaultDefenceUpBuffRate { get { return 1.0f; } }
        /// <summary>
        /// These are plain fields, not JSON values, so they start at 1.0 on every new instance and
        /// are not part of the reply data.
        /// </summary>
        private float m_fAttackContinueRate = 1.0f;
        private float m_fAttackUpBuffRate = 1.0f;
        private float m_fDefenceUpBuffRate = 1.0f;
        public float fAttackContinueRate { get { return m_fAttackContinueRate; } set { m_fAttackContinueRate = value; } }
        public float fAttackUpBuffRate { get { return m_fAttackUpBuffRate; } set { m_fAttackUpBuffRate = value; } }
        public float fDefenceUpBuffRate { get { return m_fDefenceUpBuffRate; } set { m_fDefenceUpBuffRate = value; } }
        #endregion

        #region Request fields
        public Dictionary<string, string> getDismissParams()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields[MercenaryPostKey.MERCDISMISSID] = uId.ToString();
            return fields;
        }

        public Dictionary<string, string> getConstriptionParams(uint uCount)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields[MercenaryPostKey.CONSCRIPTMERCID] = uId.ToString();
            fields[MercenaryPostKey.CONSCRIPTMERCCOUNT] = uCount.ToString();
            fields[MercenaryPostKey.CONSCRIPTMERCUNITNUM] = getUInt(UNITNUMBERPARAMS).ToString();
            return fields;
        }

        /// <summary>
        /// The points the edited copy adds over this mercenary.
        /// </summary>
        public Dictionary<string, string> getAddPoints(MercenaryUnit edited)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields[MercenaryPostKey.POINTSETMERCID] = uId.ToString();
            // Each difference is computed in long, so fewer points on the edited copy give a
            // negative number instead of wrapping. For example, 3 points here and 5 on the copy
            // send "2".
            fields[MercenaryPostKey.POINTATK] = ((long)edited.uAttackPoints - uAttackPoints).ToString();
            fields[MercenaryPostKey.POINTDEF] = ((long)edited.uDefencePoints - uDefencePoints).ToString();
            return fields;
        }

        public Dictionary<string, string> getAdventureParams(SQLAdventure._ADVENTURECLIENTDATA_ adventure)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields[MercenaryPostKey.ACTIVITYMERCID] = uId.ToString();
            // A null adventure sends group "0".
            fields[MercenaryPostKey.ADVENTUREGROUP] = adventure == null ? "0" : adventure.uGroup.ToString();
            return fields;
        }

        public string getAdventureString(SQLAdventure._ADVENTURECLIENTDATA_ adventure)
        {
            SQLMercenary._MERCENARYDATA_ data = mercenaryData;
            // The name and the description go on two lines. The name part is empty when there is
            // no table row, and the whole string is empty when there is no adventure.
            return adventure == null ? string.Empty : string.Format("{0}\n{1}", data == null ? string.Empty : data.pName, adventure.pDescribe);
        }
        #endregion
    }
}
