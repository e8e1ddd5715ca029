/*
 * Maps one row of the SQLite "unit" table onto a read-only unit record. Its fields are filled when
 * an instance is built, and GetData and GetNextData find rows with an equality SELECT on col_1
 * that is handed to the base type's popOutData. loadTarget, combineLoadString and containType all
 * apply the same bit mask to UnitType to choose where resources load from. AnalysisPackage splits
 * a combined load string back into its two names.
 */
using ObleFen.GameData.SQLBase;
using System;

namespace ObleFen.GameData.SQLUnit
{
    /// <summary>
    /// Each readonly field is set by its initializer through the base type's static column getters,
    /// in declaration order. UnitType and the extra-ability type go through Enum.Parse, which
    /// accepts a member name or a numeric string and throws on empty or unknown text. UnitClass
    /// narrows the integer to byte first, so 257 becomes 1. The reward is built from the same class
    /// column as an unnarrowed int. Resource costs are passed as food, wood, water, material, which
    /// is not the column order.
    /// </summary>
    public class _UNITDATA_ : ObleFen.GameData.SQLBase._GAMEDATA_<_UNITDATA_>
    {
        public const int MAXCOUNT = 5;
        public const string BATTLEANIMASSOURCE = "BattleAnimas";
        public const string BATTLEEFFASSOURCE = "BattleEffects";
        public const string BATTLEUNITFLOADERNAME = "BattleMain";
        public const string BATTLEUNITACTIONBASE = "ACT";
        /// <summary>
        /// SQLite_값
        /// </summary>
        private const string SQLITE = "unit";
        /// <summary>
        /// Column names for the "unit" table; every field reads its cell through one of these, so a
        /// moved column only needs its mapping changed here.
        /// </summary>
        private const string SQLITEUNUNBER = "col_1";
        private const string SQLITECLASSTITLE = "col_2";
        private const string SQLITECLASS = "col_3";
        private const string SQLITEUNITTITLE = "col_4";
        private const string SQLITEUNIT = "col_5";
        private const string SQLITENAME = "col_6";
        private const string SQLITELIFE = "col_7";
        private const string SQLITEATTACK = "col_8";
        private const string SQLITEDEFENSE = "col_9";
        private const string SQLITEFOOD = "col_10";
        private const string SQLITEWATER = "col_11";
        private const string SQLITEWOOD = "col_12";
        private const string SQLITEMATERIAL = "col_13";
        private const string SQLITETIME = "col_14";
        private const string SQLITEEXP = "col_15";
        private const string SQLITEDISTANCE = "col_16";
        private const string SQLITEATTACKTYPETITLE = "col_17";
        private const string SQLITEATTACKTYPE = "col_18";
        private const string SQLITEATTACKDISTANCE = "col_19";
        private const string SQLITEPICPATH = "col_20";
        private const string SQLITEDESCRIPTION = "col_21";
        private const string SQLITEEXTRASABER = "col_22";
        private const string SQLITEEXTRALANCER = "col_23";
        private const string SQLITEEXTCRIDER = "col_24";
        private const string SQLITEEXTARCHER = "col_25";
        private const string SQLITEEXTCASTER = "col_26";

        /// <summary>
        /// Row key that GetData matches against and that GetNextData offsets.
        /// </summary>
        public readonly UInt32 uId = GetUInt32(SQLITEUNUNBER);

        /// <summary>
        /// 용병의 진행방향을 통해 종족을 표시함.
        /// </summary>
        public readonly string pUnitRank = GetString(SQLITECLASSTITLE);

        /// <summary>
        /// 0:Mon 1:Hum, 2:Leg, 3:Fuc 스트링으로 저장 되지만 Byte로 Enum화 시켜서 관리함.
        /// </summary>
        public readonly ARMYCLASS UnitClass = (ARMYCLASS)((byte)GetInt32(SQLITECLASS));

        /// <summary>
        /// 유닛 각 타입니역. 
        /// </summary>
        public readonly ARMYTYPE UnitType = (ARMYTYPE)Enum.Parse(typeof(ARMYTYPE), GetString(SQLITEUNIT));

        /// <summary>
        /// 용병이름
        /// </summary>
        public readonly string pName = GetString(SQLITENAME);

        /// <summary>
        /// 입장 표시 생김새
        /// </summary>
        public readonly string pPicPath = GetString(SQLITEPICPATH);

        /// <summary>
        /// 이동하는데 까지 걸리는 시간 (고용 시간)
        /// </summary>
        private readonly UInt32 uTime = GetUInt32(SQLITETIME);

        /// <summary>
        /// 유닛의 리워드 정보
        /// </summary>
        private readonly RewardPackage m_Reward = new RewardPackage(GetInt32(SQLITECLASS));

        /// <summary>
        /// 유닛의 소모 자원 정보
        /// </summary>
        private readonly ResoucePackage m_Resource = new ResoucePackage(GetInt32(SQLITEFOOD), GetInt32(SQLITEWOOD), GetInt32(SQLITEWATER), GetInt32(SQLITEMATERIAL));

        /// <summary>
        /// 유닛의 능력 정보
        /// </summary>
        private readonly AbilityPackage m_Ability = new AbilityPackage(GetInt32(SQLITEATTACK), GetInt32(SQLITEDEFENSE), GetInt32(SQLITELIFE), GetInt32(SQLITEDISTANCE),
                                                                                        string.IsNullOrEmpty(GetString(SQLITEATTACKTYPE)) ? AttackType.NORMAL : (AttackType)Enum.Parse(typeof(AttackType), GetString(SQLITEATTACKTYPE)),
                                                                                        GetArrayInt32(SQLITEATTACKDISTANCE));

        /// <summary>
        /// 월드맵에서 특수효과 조건 발동시, 들어가는 능력치 증감치. 
        /// </summary>
        private readonly ExtraAbilityPackage m_ExtraAbility = new ExtraAbilityPackage((ARMYTYPE)Enum.Parse(typeof(ARMYTYPE), GetString(SQLITEUNIT)), GetInt32(SQLITEEXTRASABER),
                                                                                                                                                           GetInt32(SQLITEEXTRALANCER), GetInt32(SQLITEEXTCRIDER), GetInt32(SQLITEEXTARCHER), GetInt32(SQLITEEXTCASTER));

        public _UNITDATA_() { }

        /// <summary>
        /// Selects the row whose col_1 equals uIndex; the result is whatever popOutData returns for
        /// that query.
        /// </summary>
        public static _UNITDATA_ GetData(UInt32 uIndex)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEUNUNBER, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// Looks up the row whose id is exactly data.uId + 10, so 2030 leads to 2040; data must not
        /// be null, and the sum is unchecked uint arithmetic.
        /// </summary>
        public static _UNITDATA_ GetNextData(_UNITDATA_ data)
        {
            SQLSELECTCommand cmm = new SQLSELECTCommand();
            cmm.pushConditionAND(SQLITEUNUNBER, (data.uId + 10).ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(cmm.getSQLiteCommand(SQLITE));
        }


        /// <summary>
        /// 유닛 보상 정보.
        /// </summary>
        public RewardPackage reward { get { return m_Reward; } }

        /// <summary>
        /// 유닛 요구 자원.
        /// </summary>
        public ResoucePackage resource { get { return m_Resource; } }

        /// <summary>
        /// 병종의 상태 패키지. 
        /// </summary>
        public AbilityPackage abilityPackage { get { return m_Ability; } }


        /// <summary>
        /// 병종의 부여할 수 있는 상태 증감치 패키지.
        /// </summary>
        public ExtraAbilityPackage extraAbilityPackage { get { return m_ExtraAbility; } }




        /// <summary>
        /// 초입시, 리소스를 가져와야 하는 곳. 
        /// </summary>
        public string loadTarget
        {
            // 511 is 0x1FF, so the test passes when UnitType's numeric value has any of its low
            // nine bits set; a value of 512 gives 512 & 511 = 0 and falls through to the empty
            // result.
            get
            {
                //병종 일시. 
                if ((511 & (int)UnitType) != 0)
                {
                    return Enum.GetName(typeof(ARMYTYPE), ARMYTYPE.MercenaryBattleObject);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 초입시, 리소스를 가져와야 하는 곳. 
        /// </summary>
        public string combineLoadString
        {
            get
            {
                //병종 일시. 
                if ((511 & (int)UnitType) != 0)
                {
                    // Produces "MercenaryBattleObject&" plus the picture path, the same shape as
                    // AnalysisPackage.COMBINEFORMATE. An empty path leaves a single non-empty
                    // piece after splitting, so AnalysisPackage would report failure.
                    return string.Format("{0}&{1}", Enum.GetName(typeof(ARMYTYPE), ARMYTYPE.MercenaryBattleObject), this.pPicPath);
                }
                return string.Empty;
            }
        }

        public ARMYTYPE containType
        {
            // Uses the same mask as loadTarget: a type that passes gives MercenaryBattleObject and
            // every other type gives BOSS.
            get
            {
                //병종 일시. 
                if ((511 & (int)UnitType) != 0)
                {
                    return ARMYTYPE.MercenaryBattleObject;
                }
                return ARMYTYPE.BOSS;
            }
        }


        /// <summary>
        /// 징병에 필요한 시간.
        /// </summary>
        /// <param name="uConscript"> 징병 수 </param>
        /// <returns> 징병(초 시간)에 필요한 시간. </returns>
        public UInt32 TotalSecondsNeed(UInt32 uConscript)
        {
            // Unchecked uint product, so 3 conscripts with uTime 20 gives 60 seconds, and very
            // large counts wrap rather than throw.
            return uConscript * uTime;
        }


        /// <summary>
        /// Reverses TotalSecondsNeed by dividing elapsed seconds by the per-unit time and
        /// truncating toward zero, so 95.0 seconds with uTime 20 gives 4. With uTime 0 the quotient
        /// is infinity or NaN, and the language leaves its int conversion unspecified.
        /// </summary>
        public int TotalMilitary(double dConscriptTime)
        {
            return (int)(dConscriptTime / uTime);
        }

        public UInt32 TotalSecondsNeed(ResoucePackage thePackage)
        {
            ResoucePackage unitPackage = this.resource;

            // The count comes from this unit's own resource package via UnitCalculate against the
            // given package, then is multiplied by uTime as in the count overload.
            UInt32 theConscriptUnitValue = unitPackage.UnitCalculate(thePackage);

            return theConscriptUnitValue * uTime;
        }

        /// <summary>
        /// Parses an "object&amp;picture" string such as the one combineLoadString builds; callers
        /// must check IsSuccess before using the two names.
        /// </summary>
        public class AnalysisPackage
        {
            public const string COMBINEFORMATE = "{0}&{1}";
            private const string COMBINESIGN = "&";


            public readonly bool IsSuccess;
            public readonly string LoadGameObjectName = string.Empty;
            public readonly string LoadPicName = string.Empty;

            public AnalysisPackage(string analysisString)
            {
                // Failure is the default, and both name fields keep their empty initializers
                // unless parsing reaches the end.
                this.IsSuccess = false;
                if (string.IsNullOrEmpty(analysisString))
                {
                    //넘어온 스트링이 없으므로. 그냥 실패하기.
                    return;
                }
                // RemoveEmptyEntries drops empty pieces, so "A&&B" still yields two parts while
                // "A&" yields one.
                string[] theSplitStrings = analysisString.Split(new string[] { COMBINESIGN }, StringSplitOptions.RemoveEmptyEntries);

                // Exactly two parts are required, so "A&B&C" gives three and fails.
                if (theSplitStrings == null || theSplitStrings.Length != 2)
                {
                    //이 문자열은 규격화된 데이터와 다른 데이터. 그냥 실패 하기. 
                    return;
                }

                //위 두곳을 다 통과시, 프리팹 이름과 Path가 나옴. 
                LoadGameObjectName = theSplitStrings[0];
                LoadPicName = theSplitStrings[1];

                // 성공리턴. 
                this.IsSuccess = true;
            }
        }

    }
}
