/*
 * Builds the display text for a recruit screen, models an enemy mercenary's combat stats, and
 * holds a queryable list of the player's mercenaries. The Recruit helpers look up rows of
 * SQLString._STRINGDATA_ by numeric ID and fill them with costs, counts and currency names.
 * RecruitCostCurrency is the shared step that turns a CurrencyType into a name; RecruitTitle,
 * RecruitCostMessageString, RecruitCostNotEnough and RecruitDisableString all go through it.
 * EnemyMercenaryUnit computes attack, defense and unit counts once, either from level alone or
 * from spent points, an item and rate multipliers, and its factories return null for zero IDs,
 * zero level or missing rows. MercenariesParams wraps a JSON-built list of MercenaryUnit with
 * filters and remove/replace operations keyed by uId.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Utilities.Common;
using ObleFen.GameData;

namespace ObleFen.GameManager.Mercenary
{
    ////////////////////////////////////////////////////////////
    public static class Recruit
    {
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitTitle(CurrencyType theType)
        {
            // Both lookups run before the check, so a missing row and a currency with no name both
            // lead to the same empty result.
            SQLString._STRINGDATA_ pTitleData = SQLString._STRINGDATA_.GetData(9051);
            string pCurrencyString = RecruitCostCurrency(theType);

            // The format string receives the currency name as {0}. Returning empty when either
            // part is missing means no half-filled template is returned.
            if (  string.IsNullOrEmpty(pCurrencyString) || 
                  pTitleData == null )
            {
                return string.Empty;
            }

            return string.Format(pTitleData.pString, pCurrencyString);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitAble(CurrencyType theType)
        {
            // Stays empty for None, for any value not listed below, and for any currency that
            // matches no branch.
            string pAbleString = string.Empty;

            // Goldex, GoldA and GoldB share one fixed string with no placeholder, while Gold is
            // grouped with Crystal and VipPoint. RecruitCostCurrency, by contrast, gives all four
            // gold types the same name row.
            switch (theType)
            {
                case CurrencyType.Goldex:
                case CurrencyType.GoldA:
                case CurrencyType.GoldB:
                    {
                        pAbleString = SQLString._STRINGDATA_.GetString(9004);
                    }
                    break;
                

                // The shared block branches again by type, and exactly one of the three ifs
                // matches. It fills template 9056 with row 9102 for Gold, 9103 for Crystal or 9101
                // for VipPoint.
                case CurrencyType.VipPoint:
                case CurrencyType.Gold:
                case CurrencyType.Crystal:
                    {
                        if (theType == CurrencyType.Gold)
                        {
                            pAbleString = string.Format(SQLString._STRINGDATA_.GetString(9056), SQLString._STRINGDATA_.GetString(9102));
                        }

                        if (theType == CurrencyType.Crystal)
                        {
                            pAbleString = string.Format(SQLString._STRINGDATA_.GetString(9056), SQLString._STRINGDATA_.GetString(9103));
                        }

                        if (theType == CurrencyType.VipPoint)
                        {
                            pAbleString = string.Format(SQLString._STRINGDATA_.GetString(9056), SQLString._STRINGDATA_.GetString(9101));
                        }
                    }
                    break;
                
                case CurrencyType.Reward:
                    {
                        pAbleString = SQLString._STRINGDATA_.GetString(9006);
                    }
                    break;
                
                default:
                    break;
            }

            return pAbleString;
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitCostButtonString(int nCost, string pSubString)
        {
            // The number and text are joined with no separator, so a cost of 300 and a sub string
            // "x" give "300x".
            return string.Format("{0}{1}", nCost, pSubString);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitCostMessageString(int nCost, CurrencyType theType, RecruitSellType sellType)
        {
            // When RecruitAbleSubString returns text, it already starts with a line break. The
            // extra "\n" added below therefore leaves two line breaks between the message and the
            // sub string.
            string pSubString = RecruitAbleSubString(sellType);

            // If RecruitCostMessage returns empty because the sell type is rejected or its row is
            // missing, the result is only the sub string part, or an empty string.
            return string.Format("{0}{1}", 
                                 RecruitCostMessage(nCost, RecruitCostCurrency(theType), sellType),
                                 string.IsNullOrEmpty(pSubString) ? string.Empty : "\n" + pSubString);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitCostNotEnough(int nCost, int nTotalHave, CurrencyType theType, RecruitSellType sellType)
        {
            string pCostName = RecruitCostCurrency(theType);
            // The absolute difference makes the order irrelevant: a cost of 500 with 320 held
            // gives 180, and 600 held against 500 gives 100.
            int nDefect = Mathf.Abs(nCost - nTotalHave);

            // The template receives the currency name as {0} and the shortfall as {1}; a missing
            // row gives an empty string.
            SQLString._STRINGDATA_ pStringText = SQLString._STRINGDATA_.GetData(9063);

            string pFinalString = pStringText == null ? string.Empty : string.Format(pStringText.pString, pCostName, nDefect);

            return pFinalString;
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitDisableString(CurrencyType theType)
        {
            string pDisableString = string.Empty;

            #region //效验有效性
            // IsDefined rejects integers cast to CurrencyType that match no member. None is
            // rejected separately because it is a defined member.
            if (System.Enum.IsDefined(typeof(CurrencyType), theType) == false)
            {
                return pDisableString;
            }

            if (theType == CurrencyType.None)
            {
                return pDisableString;
            }
            #endregion
            #region //生成文本
            // The currency name is computed once for all branches. None and out-of-range values
            // were already rejected above, so every branch below receives a lookup result.
            string pCostName = RecruitCostCurrency(theType);

            // Each currency family has its own template: 9062 for the four gold types, 9066 for
            // Crystal and 9064 for Reward. Each template gets the currency name as {0}.
            switch (theType)
            {
                case CurrencyType.Goldex:
                case CurrencyType.Gold:
                case CurrencyType.GoldA:
                case CurrencyType.GoldB:
                    {
                        SQLString._STRINGDATA_ pStringText = SQLString._STRINGDATA_.GetData(9062);

                        pDisableString = pStringText == null ? string.Empty : string.Format(pStringText.pString, pCostName);
                    }
                    break;
                    
                case CurrencyType.Crystal:
                    {
                        SQLString._STRINGDATA_ pStringText = SQLString._STRINGDATA_.GetData(9066);

                        pDisableString = pStringText == null ? string.Empty : string.Format(pStringText.pString, pCostName);
                    }
                    break;
                    
                case CurrencyType.Reward:
                    {
                        SQLString._STRINGDATA_ pStringText = SQLString._STRINGDATA_.GetData(9064);

                        pDisableString = pStringText == null ? string.Empty : string.Format(pStringText.pString, pCostName);
                    }
                    break;
                    
                case CurrencyType.VipPoint:
                    {
                        SQLString._STRINGDATA_ pStringText = SQLString._STRINGDATA_.GetData(9065);
                        // The VipPoint template takes two arguments: the text of row 9502 as {0}
                        // and the currency name as {1}. Row 9502 is also the row
                        // RecruitCostCurrency uses as the gold name.
                        SQLString._STRINGDATA_ pVipString = SQLString._STRINGDATA_.GetData(9502);

                        pDisableString = (pStringText == null || pVipString == null) ? string.Empty : string.Format(pStringText.pString, pVipString.pString, pCostName);
                    }
                    break;
                    
                default:
                    break;
            }
            #endregion

            return pDisableString;
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitAbleSubString(RecruitSellType theActive)
        {
            string pDisableString = string.Empty;

            #region //效验有效性
            // Same guard as in the other helpers: undefined enum values, and any sell type other
            // than the three recruit kinds, return empty.
            if (System.Enum.IsDefined(typeof(RecruitSellType), theActive) == false)
            {
                return pDisableString;
            }

            if (theActive != RecruitSellType.TenAddTimes &&
                theActive != RecruitSellType.TenTimes &&
                theActive != RecruitSellType.Once)
            {
                return pDisableString;
            }
            #endregion
            #region //生成文本
            // Only TenAddTimes produces text. Once and TenTimes pass validation but fall to
            // default and return empty.
            switch (theActive)
            {
                case RecruitSellType.TenAddTimes:
                    {
                        SQLString._STRINGDATA_ pStringText = SQLString._STRINGDATA_.GetData(9059);

                        // The leading "\n" is added here, so callers that add their own line break
                        // get two.
                        pDisableString = pStringText == null ? string.Empty : "\n" + pStringText.pString;
                    }
                    break;
                    
                default:
                    break;
            }
            #endregion

            return pDisableString;
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitAbleString(RecruitSellType theActive, CurrencyType theType, int nCount)
        {
            string pAbleString = string.Empty;

            #region //效验有效性
            // Invalid or None currencies return empty. After that, only Crystal and Reward produce
            // text, and the other valid currencies fall through to default.
            if (System.Enum.IsDefined(typeof(CurrencyType), theType) == false)
            {
                return pAbleString;
            }

            if (theType == CurrencyType.None)
            {
                return pAbleString;
            }
            #endregion
            #region //生成文本
            switch (theType)
            {
                case CurrencyType.Crystal:
                case CurrencyType.Reward:
                    {
                        SQLString._STRINGDATA_ pStringText = SQLString._STRINGDATA_.GetData(9061);

                        // nCount fills {0} of template 9061.
                        pAbleString = pStringText == null ? string.Empty : string.Format(pStringText.pString, nCount);
                    }
                    break;
                    
                default:
                    break;
            }
            #endregion

            return pAbleString;
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitCostString(RecruitSellType theType)
        {
            // The row is fetched before validation. Its null check comes last, so an invalid sell
            // type returns empty whether or not the row exists.
            SQLString._STRINGDATA_ pCountString = SQLString._STRINGDATA_.GetData(9053);

            #region //效验有效性
            if (System.Enum.IsDefined(typeof(RecruitSellType), theType) == false)
            {
                return string.Empty;
            }

            if (theType != RecruitSellType.TenAddTimes &&
                theType != RecruitSellType.TenTimes &&
                theType != RecruitSellType.Once)
            {
                return string.Empty;
            }
            
            if (pCountString == null)
            {
                return string.Empty;
            }
            #endregion
            
            #region //生成文本
            string pCostString = string.Empty;

            // The count is passed as text, not a number: "1", "10" or "10 + 1" fills {0} of the
            // template.
            switch (theType)
            {
                case RecruitSellType.Once:
                    pCostString = string.Format(pCountString.pString, "1");
                    break;
                    
                case RecruitSellType.TenTimes:
                    pCostString = string.Format(pCountString.pString, "10");
                    break;
                    
                case RecruitSellType.TenAddTimes:
                    pCostString = string.Format(pCountString.pString, "10 + 1");
                    break;
                    
                default:
                    break;
            }
            #endregion

            return pCostString;
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitCostMessage(int nTotalNeed, string pCurrency, RecruitSellType theType)
        {
            // As in RecruitCostString, the lookup runs first but is checked only after the sell
            // type is validated.
            SQLString._STRINGDATA_ pMessageString = SQLString._STRINGDATA_.GetData(9057);

            #region //效验有效性
            
            if (System.Enum.IsDefined(typeof(RecruitSellType), theType) == false)
            {
                return string.Empty;
            }

            if (theType != RecruitSellType.TenAddTimes &&
                theType != RecruitSellType.TenTimes &&
                theType != RecruitSellType.Once)
            {
                return string.Empty;
            }
            
            if (pMessageString == null)
            {
                return string.Empty;
            }
            #endregion
            
            #region //生成文本
            string pCostMessage = string.Empty;

            // The template gets three arguments: the total need as {0}, the currency name as {1}
            // and the count text as {2}. For example, Once with 100 gives (100, name, "1").
            switch (theType)
            {   
                case RecruitSellType.Once:
                    pCostMessage = string.Format(pMessageString.pString, nTotalNeed, pCurrency, "1");
                    break;
                    
                case RecruitSellType.TenTimes:
                    pCostMessage = string.Format(pMessageString.pString, nTotalNeed, pCurrency, "10");
                    break;
                    
                case RecruitSellType.TenAddTimes:
                    pCostMessage = string.Format(pMessageString.pString, nTotalNeed, pCurrency, "10 + 1");
                    break;
                    
                default:
                    break;
            }
            #endregion

            return pCostMessage;
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitCostCurrency(CurrencyType theType)
        {
            // Zero marks "no mapping": None and unknown values keep it and return empty without
            // any lookup.
            uint uStringID = 0;

            switch (theType)
            {
                case CurrencyType.VipPoint:
                    uStringID = 9510;
                    break;
                    
                // All four gold variants map to the same name row, so they display the same
                // currency name.
                case CurrencyType.Goldex:
                case CurrencyType.Gold:
                case CurrencyType.GoldA:
                case CurrencyType.GoldB:
                    uStringID = 9502;
                    break;
                    
                case CurrencyType.Crystal:
                    uStringID = 9501;
                    break;
                    
                case CurrencyType.Reward:
                    uStringID = 9503;
                    break;
                    
                case CurrencyType.None:
                default:
                    break;
            }

            if (uStringID == 0)
            {
                return string.Empty;
            }

            SQLString._STRINGDATA_ pData = SQLString._STRINGDATA_.GetData(uStringID);

            // A currency with a mapping whose row is missing still returns empty, so callers
            // cannot tell it apart from None.
            return pData == null ? string.Empty : pData.pString;
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        public static string RecruitTitleSub()
        {
            SQLString._STRINGDATA_ pMessageString = SQLString._STRINGDATA_.GetData(9052);

            // Returns the raw text of row 9052 with no formatting.
            return pMessageString == null ? string.Empty : pMessageString.pString;
        }
    }

    #region EnemyMercenaryUnit
    /////////////////////////////////////////////////////////////
    public class EnemyMercenaryUnit
    {
        /// <summary>
        /// Every stat is fixed in the constructor and readonly. Only the current unit count can
        /// change afterwards, through UnitCount.
        /// </summary>
        private readonly SQLMercenary._MERCENARYDATA_   m_TargetMercenary;
        private readonly SQLUnit._UNITDATA_             m_TargetUnit;
        private readonly uint                           m_uTargetMaxUnitCount;
        private readonly uint                           m_uTargetAtk;
        private readonly uint                           m_uTargetDef;
        private readonly uint                           m_uTargetLevel;
        
        /// <summary>
        /// Holds the current unit count. It starts equal to the maximum in the level-only
        /// constructor and takes the caller's force count in the other constructor.
        /// </summary>
        [HideInInspector]
        private uint                                   m_uTargetUnitCount;
        /////////////////////////////////////////////////////////
        public EnemyMercenaryUnit(  SQLMercenary._MERCENARYDATA_ mercenaryData, 
                                    SQLUnit._UNITDATA_ targetUnit,
                                    uint mercLv)
        {
            m_TargetMercenary = mercenaryData;
            m_TargetUnit = targetUnit;
            m_uTargetLevel = mercLv;

            // The level is split into half and remainder, so level 7 gives 3 and 1. Attack scales
            // by the half only: base 50 with 4 per step at level 7 gives 50 + 3*4 = 62.
            uint uLevelDivMd2 = m_uTargetLevel / 2;
            // Defense uses half + remainder - 1, which is the level divided by two rounded up,
            // minus one. At level 7 that is 3 steps, so base 30 with 5 per step gives 45; at level
            // 1 it is 0 steps, which leaves base defense.
            uint uLevelHalfAdd = m_uTargetLevel % 2;

            //ATK = 初始攻击力 + 等级力 * 攻击力攻击加成
            m_uTargetAtk = mercenaryData.uBaseAttack + (uLevelDivMd2 * mercenaryData.uAttackAdd);
            //DEF = 初始防御力 + 等级力 * 防御力攻击加成
            m_uTargetDef = mercenaryData.uBaseDefense + (uLevelDivMd2 + uLevelHalfAdd - 1) * mercenaryData.uDefenseAdd;

            // Unit count grows by 2% of base leadership per level above 1, floored. Base 50 at
            // level 11 gives 50*10*2 = 1000, then 1000/100 = 10, so 60. Count and max use the same
            // formula, so a unit built this way starts full.
            m_uTargetUnitCount = mercenaryData.uBaseLeader + (uint)Mathf.FloorToInt((float)(mercenaryData.uBaseLeader * (m_uTargetLevel - 1) * 2) / 100f);
            m_uTargetMaxUnitCount = mercenaryData.uBaseLeader + (uint)Mathf.FloorToInt((float)(mercenaryData.uBaseLeader * (m_uTargetLevel - 1) * 2) / 100f);
        }

        public EnemyMercenaryUnit(SQLMercenary._MERCENARYDATA_ mercenaryData, 
                                  SQLUnit._UNITDATA_ targetUnit,
                                  uint mercLv,
                                  uint uForceCount, 
                                  uint uAttackPoint, 
                                  uint uDefencePoint,
                                  float fAttackAddRate,
                                  float fDefenceAddRate,
                                  uint uEquipItem)
        {
            m_TargetMercenary = mercenaryData;
            m_TargetUnit = targetUnit;

            // The item row adds flat bonuses: uV1 to attack and uV2 to defense. An item ID with no
            // row adds nothing.
            SQLItem._ITEMDATA_ pData = SQLItem._ITEMDATA_.GetData(uEquipItem);
            uint uAddAttack = 0;
            uint uAddDefend = 0;
            if (pData != null)
            {
                uAddAttack = pData.uV1;
                uAddDefend = pData.uV2;
            }

            // In this constructor the level only affects the maximum unit count. Attack and
            // defense come from points and the item, are multiplied by the rate and then truncated
            // by the uint cast. Base 50, 4 per point, 5 points, item 10 and rate 1.2 give
            // (50+20+10)*1.2 = 96.
            m_uTargetLevel = mercLv;
            //ATK = ( 初始攻击力 + 增加的点数 * 每点的攻击加成 + 装备加成值 ) * 加成率
            m_uTargetAtk = (uint)(((mercenaryData.uBaseAttack + mercenaryData.uAttackAdd * uAttackPoint) + uAddAttack) * fAttackAddRate);
            //DEF = ( 初始防御力 + 增加的点数 * 每点的防御力加成 + 装备加成值 ) * 加成率
            m_uTargetDef = (uint)(((mercenaryData.uBaseDefense + mercenaryData.uDefenseAdd * uDefencePoint) + uAddDefend) * fDefenceAddRate);

            // The current count comes from the caller and can differ from the maximum, which still
            // follows the level formula.
            m_uTargetUnitCount = uForceCount;
            m_uTargetMaxUnitCount = mercenaryData.uBaseLeader + (uint)Mathf.FloorToInt((float)(mercenaryData.uBaseLeader * (m_uTargetLevel - 1) * 2) / 100f);
        }
        /////////////////////////////////////////////////////////
        public SQLMercenary._MERCENARYDATA_ Enemy  { get { return m_TargetMercenary; } }
        public SQLUnit._UNITDATA_ EnemyUnit { get { return m_TargetUnit; } }
        public uint MaxUnitCount { get { return m_uTargetMaxUnitCount; } }
        public uint uTargetAtk { get { return m_uTargetAtk; } }
        public uint uTargetDef { get { return m_uTargetDef; } }
        /// <summary>
        /// This is the only mutable value, and the setter does not compare the new value against
        /// MaxUnitCount.
        /// </summary>
        public uint UnitCount { set { m_uTargetUnitCount = value; } get { return m_uTargetUnitCount; } }
        /////////////////////////////////////////////////////////
        public string reportInfo(int deMilitarycount)
        {
            // Joins the data row uId, the current unit count and the given number with "-", for
            // example "1203-45-5".
            return m_TargetMercenary.uId + "-" + m_uTargetUnitCount + "-" + deMilitarycount;
        }
        /////////////////////////////////////////////////////////
        public static EnemyMercenaryUnit Instatce(uint mercenaryDataID, uint targetUnitID, uint mercLv)
        {
            // Zero IDs or a zero level return null before any lookup. The row-based overload then
            // returns null if either lookup finds nothing.
            if (mercenaryDataID == 0 || targetUnitID == 0 || mercLv == 0)
            {
                return null;
            }
            return Instatce(SQLMercenary._MERCENARYDATA_.GetData(mercenaryDataID), SQLUnit._UNITDATA_.GetData(targetUnitID), mercLv);
        }

        public static EnemyMercenaryUnit Instance(uint mercenaryDataID, 
                                                  uint targetUnitID, 
                                                  uint mercLv, 
                                                  uint uForceCount, 
                                                  uint uAttackPoint, 
                                                  uint uDefencePoint,
                                                  float fAttackAddRate,
                                                  float fDefenceAddRate,
                                                  uint uEquipItem)
        {
            if (mercenaryDataID == 0 || targetUnitID == 0 || mercLv == 0)
            {
                return null;
            }

            // uForceCount is unsigned, so this catches only zero. In that case points, rates and
            // the item are ignored and the level-only constructor is used.
            if (uForceCount <= 0)
            {
                return Instatce(SQLMercenary._MERCENARYDATA_.GetData(mercenaryDataID), SQLUnit._UNITDATA_.GetData(targetUnitID), mercLv);
            }

            return Instance(SQLMercenary._MERCENARYDATA_.GetData(mercenaryDataID),
                            SQLUnit._UNITDATA_.GetData(targetUnitID),
                            mercLv,
                            uForceCount,
                            uAttackPoint,
                            uDefencePoint,
                            fAttackAddRate,
                            fDefenceAddRate,
                            uEquipItem);
        }

        public static EnemyMercenaryUnit Instatce(SQLMercenary._MERCENARYDATA_ mercenaryData, SQLUnit._UNITDATA_ targetUnit, uint mercLv)
        {
            // Rows that the ID overloads failed to find arrive here as null and produce a null
            // result.
            if (mercenaryData == null || targetUnit == null || mercLv == 0)
            {
                return null;
            }
            return (new EnemyMercenaryUnit(mercenaryData, targetUnit, mercLv));
        }

        public static EnemyMercenaryUnit Instance(SQLMercenary._MERCENARYDATA_ mercenaryData, 
                                                  SQLUnit._UNITDATA_ targetUnit, 
                                                  uint mercLv, 
                                                  uint uForceCount, 
                                                  uint uAttackPoint, 
                                                  uint uDefencePoint,
                                                  float fAttackAddRate,
                                                  float fDefenceAddRate,
                                                  uint uEquipItem)
        {
            if (mercenaryData == null || targetUnit == null || mercLv == 0)
            {
                return null;
            }

            // Same fallback as the ID overload, applied when callers pass rows directly.
            if (uForceCount <= 0)
            {
                return (new EnemyMercenaryUnit(mercenaryData, targetUnit, mercLv));
            }

            return (new EnemyMercenaryUnit(mercenaryData, 
                                           targetUnit, 
                                           mercLv,
                                           uForceCount,
                                           uAttackPoint,
                                           uDefencePoint,
                                           fAttackAddRate,
                                           fDefenceAddRate,
                                           uEquipItem));
        }
    }
    #endregion
    #region MERCENARIES
    /////////////////////////////////////////////////////////////
    public class MercenariesParams : ArrayParams<MercenaryUnit>
    {
        /////////////////////////////////////////////////////////
        public MercenariesParams(string receivedJSONArrayCode) : base(receivedJSONArrayCode) { }
        /// <summary>
        /// The token is cast with as, so a token that is not a JArray reaches the base constructor
        /// as null.
        /// </summary>
        public MercenariesParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }
        public MercenariesParams(JArray receivedJSONArray) : base(receivedJSONArray) { }
        /////////////////////////////////////////////////////////
        public MercenaryUnit GetDefaultMercenary()
        {
            // Matches on the unit's own bIsDefault flag; what Find returns with no match depends
            // on ArrayParams.
            return Find(Match =>
            {
                return Match.bIsDefault;
            });
        }

        public MercenaryUnit GetMercenary(uint uId)
        {
            return Find(Match =>
            {
                return Match.uId == uId;
            });
        }

        public MercenaryUnit GetMaxExpMercenaryWithDataID(uint uDId)
        {
            // Collects every unit that shares the data ID uDid, whereas GetMercenary matches the
            // instance uId.
            List<MercenaryUnit> pTargetList = FindAll(Match =>
            {
                return Match.uDid == uDId;
            });

            #region //效验有效性
            if (pTargetList.Count < 1)
            {
                return null;
            }
            #endregion ~

            //排个序
            pTargetList.Sort(delegate(MercenaryUnit x, MercenaryUnit y)
            {
                // y before x sorts by uExp descending, so element 0 has the most experience. Among
                // ties, which unit comes first is not fixed, because List.Sort is not stable.
                return y.uExp.CompareTo(x.uExp);
            });

            return pTargetList[0];
        }

        public List<MercenaryUnit> getMercenariesMilitariesEnough()
        {
            return FindAll(Match =>
            {
                // Rented mercenaries count as ready even with zero military count. A rented unit
                // at zero therefore appears both here and in getMercenariesMilitariesNotEnough.
                return Match.uMilitaryCount > 0 || Match.mercenaryData.bIsRent;
            });
        }

        public List<MercenaryUnit> getMercenariesMilitariesNotEnough()
        {
            return FindAll(Match =>
            {
                return Match.uMilitaryCount == 0;
            });
        }

        public List<MercenaryUnit> getMercenariesReadyForActivity()
        {
            // The threshold is strict, so a unit whose HP equals MINIACTIVEHP is left out.
            return getMercenariesHPEnough(SQLMercenary._MERCENARYDATA_.MINIACTIVEHP);
        }

        public List<MercenaryUnit> getMercenariesHPEnough(int nNeedHP)
        {
            return FindAll(Match =>
            {
                return Match.nHP > nNeedHP;
            });
        }

        public List<MercenaryUnit> getMercenariesHPNotMax()
        {
            return FindAll(Match =>
            {
                // 100 is treated as full HP, so only units below it are returned.
                return Match.nHP < 100;
            });
        }

        public List<MercenaryUnit> getMercenariesPointsUsed()
        {
            return FindAll(Match =>
            {
                // Returns units with any attack or defense points assigned.
                return (Match.uAttackPoints != 0 || Match.uDefencePoints != 0);
            });
        }

        public List<MercenaryUnit> GetMercenariesWhichIsIdle()
        {
            return FindAll(Match =>
            {
                // Reads the lock flag of the data row (mercenaryData.isLock), not the unit's own
                // bIsLock and bSystemLock used by getMercenariesNotLock.
                return (!Match.mercenaryData.isLock);
            });
        }

        public List<MercenaryUnit> getMercenariesList(List<uint> searchIDlist)
        {
            if (searchIDlist == null)
            {
                return new List<MercenaryUnit>();
            }

            // The caller's searchIDlist is modified: matched IDs are removed, so after the call it
            // holds only IDs that matched no unit. An ID listed once can match only one unit, even
            // if several units share that uId.
            return FindAll(Match =>
            {
                //先查找该元素是否在传入的列表里，然后再从传入的列表中删除当前的这个元素
                //这样才能返回一个保证没有重复元素的列表到函数外面去。
                bool bContains = searchIDlist.Contains(Match.uId);
                if (bContains)
                {
                    searchIDlist.Remove(Match.uId);
                }

                return bContains;
            });
        }

        public List<MercenaryUnit> getMercenariesNotLock()
        {
            return FindAll(Match =>
            {
                // A unit passes only when both the player lock and the system lock are clear.
                return !Match.bIsLock && !Match.bSystemLock;
            });
        }
        /////////////////////////////////////////////////////////
        public bool Remove(uint targetID)
        {
            // Returns true only when a unit with this uId exists and the base Remove returns
            // non-null. One call removes at most the unit GetMercenary finds.
            MercenaryUnit pData = GetMercenary(targetID);

            return pData == null ? false : Remove(pData) == null ? false : true;
        }
        
        public MercenaryUnit replace(MercenaryUnit target)
        {
            if (target == null)
            {
                return null;
            }

            // Removing by uId first makes the following Add replace any existing entry; the result
            // is whatever Add returns.
            Remove(target.uId);

            return Add(target);
        }

        public List<MercenaryUnit> replace(MercenariesParams targetArray)
        {
            List<MercenaryUnit> returnList = new List<MercenaryUnit>();

            if (targetArray == null)
            {
                return returnList;
            }

            // All incoming IDs are removed first, and then each unit is added. The list holds
            // Add's return values in the order of targetArray.
            RemoveArray(targetArray);

            foreach (MercenaryUnit each in targetArray.GetAll())
            {
                returnList.Add(Add(each));
            }

            return returnList;
        }

        public List<uint> RemoveArray(MercenariesParams targetList)
        {
            List<uint> returnIdArray = new List<uint>();

            if (targetList == null)
            {
                return returnIdArray;
            }

            foreach (MercenaryUnit each in targetList.GetAll())
            {
                // The result of Remove is not checked, so the returned list also contains IDs that
                // were not present.
                Remove(each.uId);

                returnIdArray.Add(each.uId);
            }

            return returnIdArray;
        }

        public List<uint> AddArray(MercenariesParams targetList)
        {
            if (targetList == null)
            {
                return new List<uint>();
            }

            List<uint> returnIdArray = new List<uint>();

            foreach (MercenaryUnit each in targetList.GetAll())
            {
                // Unlike replace, units with the same uId are not removed first, and every
                // incoming ID is returned.
                Add(each);

                returnIdArray.Add(each.uId);
            }

            return returnIdArray;
        }
        /////////////////////////////////////////////////////////
        public List<MercenaryUnit> RentMercenaries
        {
            get
            {
                // The filter runs again on each access to the property.
                return FindAll(Match =>
                {
                    return Match.mercenaryData.bIsRent;
                });
            }
        }
        public List<MercenaryUnit> GetMercenaryList(System.Func<MercenaryUnit, bool> func)
        {
            // Wraps the Func in FindAll's predicate, so callers can filter on any condition.
            return FindAll(x => { return func(x); });
        }
    }
    #endregion
}
