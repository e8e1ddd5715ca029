/*
 * Maps rows of the mercenary table into read-only stats, texts, art settings and skill lists,
 * filled by field initializers through the base's static column getters. Some columns are
 * converted on the way: rarity and force are parsed from text, race is mapped from a byte code,
 * and flags are derived from integers. GetData fetches one mercenary by id and GetDataList fetches
 * several by ORing id conditions. uNextUnitNumber and uNextUnitLv walk the parallel force rank and
 * level lists to find a unit's next step, skillsList pairs skill ids with their levels, and the
 * static helpers build prefab names from format strings.
 */
using System.Security;
using System.Security.Cryptography;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLUnit;
using ObleFen.GameManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObleFen.GameData.SQLMercenary
{
    public class _MERCENARYDATA_ : _GAMEDATA_<_MERCENARYDATA_>
    {
        /// <summary>
        /// The values match the byte stored in col_13, which is cast straight to this enum.
        /// </summary>
        public enum MERCENARTYGENDER
        {
            NONE = 0,
            MALE = 1,
            FEMALE = 2
        }

        public const uint MAXBATTLEROUNDS = 10;
        const string MERCENARYCARDPREFABNAME = "MercenaryCard";
        /// <summary>
        /// Pads to five digits: 42 gives "MercenaryCard_00042".
        /// </summary>
        const string MERCENARYCARDPREFABFORMATNAME = "MercenaryCard_{0:D5}";
        /// <summary>
        /// Takes sp, the rarity as an integer and the id, padded to 2, 2 and 7 digits: sp 1, rarity
        /// 3 and id 1234 give "MercenaryCard_01_03_0001234".
        /// </summary>
        const string MERCENARYCARDSIMPLEPREFABFORMATNAME = "MercenaryCard_{0:D2}_{1:D2}_{2:D7}";
        public const string DRAGPANELNAME = "MercenaryCardDrag";
        public const string SQLITE = "mercenary";
        private const string SQLITEUID = "col_1";
        private const string SQLITENAME = "col_2";
        private const string SQLITEPICUID = "col_3";
        private const string SQLITERARITY = "col_4";
        private const string SQLITELOCKTITLE = "col_5";
        private const string SQLITELOCK = "col_6";
        private const string SQLITETALKTITLE = "col_7";
        private const string SQLITETALK = "col_8";
        private const string SQLITEDRAWER = "col_9";
        private const string SQLITERACETITLE = "col_10";
        private const string SQLITERACE = "col_11";
        private const string SQLITEGENDERTITLE = "col_12";
        private const string SQLITEGENDER = "col_13";
        private const string SQLITEATTACK = "col_14";
        private const string SQLITEDEFENSE = "col_15";
        private const string SQLITELEADER = "col_16";
        private const string SQLITEATTACKADD = "col_17";
        private const string SQLITEDEFENSEADD = "col_18";
        private const string SQLITEFORCETYPETITLE = "col_19";
        private const string SQLITEFORCETYPE = "col_20";
        private const string SQLITEFORCELEVELSPACE = "col_21";
        private const string SQLITEFORCERANKSPACE = "col_22";
        private const string SQLITEFROMBATTLEFIELDTITLE = "col_23";
        private const string SQLITEFROMBATTLEFIELD = "col_24";
        private const string SQLITESKILLS = "col_25";
        private const string SQLITESKILLSLV = "col_26";
        private const string SQLITEINTRODUCTION = "col_27";
        private const string SQLITEDESCRIPTION = "col_28";
        private const string SQLITEDISMISSREWARD = "col_29";
        private const string SQLITEALLBODYPIC = "col_30";
        private const string SQLITEALLBODYPIC_PADX = "col_31";
        private const string SQLITEALLBODYPIC_PADY = "col_32";
        private const string SQLITEALLBODYPIC_ORIGINPADX = "col_33";
        private const string SQLITEALLBODYPIC_ORIGINPADY = "col_34";
        private const string SQLITEISRENT = "col_35";
        public const string FLODERNAME = "Mercenaries";
        public const string ATLASNAME = "image";
        public const string GUICOMMONFLODER = "Common";
        public const string GUIMARKSNAME = "CommonMarks";
        public const string FORCELEVELNAME = "Rank";
        public const string HEADFORCUS = "b";
        public const string MERCENARTYCARD = "c";
        public const string SKILLCUTIN = "k";
        public const string MERCENARTYICON = "s";
        public const string FULLFIGURE = "m";
        public const string ALLBODYPICNAME = "max";

        public const int MAXHP = 100;

        public const byte LEVELADDSKILLPOINTS = 3;

        public const float HPRECOVERRATE = 1;
        public const float HPRECOVERTIMER = 120f;

        /// <summary>
        /// A mutable static rather than a const, so it is shared by every instance and can be
        /// reassigned at runtime.
        /// </summary>
        public static int MINIACTIVEHP = 30;

        public static string getCardFormatName(int nNameValue)
        {
            return string.Format(MERCENARYCARDPREFABFORMATNAME, nNameValue);
        }

        /// <summary>
        /// targetData must not be null, because its rarity and uId are read.
        /// </summary>
        public static string getCardFormatName(_MERCENARYDATA_ targetData, int sp)
        {
            return string.Format(MERCENARYCARDSIMPLEPREFABFORMATNAME, sp, (int)targetData.rarity, targetData.uId);
        }

        public readonly uint uId = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITEUID);
        public readonly string pName = _GAMEDATA_<uint, _MERCENARYDATA_>.GetString(SQLITENAME);
        readonly uint uPicDataID = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITEPICUID);
        /// <summary>
        /// Enum.Parse accepts a declared name (case-sensitive) or a number written as text; any
        /// other text in col_4 throws while the row is being built.
        /// </summary>
        public readonly MERCENARYRARITY rarity = (MERCENARYRARITY)Enum.Parse(typeof(MERCENARYRARITY), _GAMEDATA_<uint, _MERCENARYDATA_>.GetString(SQLITERARITY));
        /// <summary>
        /// Any non-zero value counts as true for both isLock and canTalk.
        /// </summary>
        public readonly bool isLock = _GAMEDATA_<uint, _MERCENARYDATA_>.GetInt32(SQLITELOCK) == 0 ? false : true;
        public readonly bool canTalk = _GAMEDATA_<uint, _MERCENARYDATA_>.GetInt32(SQLITETALK) == 0 ? false : true;
        public readonly string pDrawerName = _GAMEDATA_<uint, _MERCENARYDATA_>.GetString(SQLITEDRAWER);
        /// <summary>
        /// GetRace reads col_11 through the same static getter, so it runs as one of the
        /// initializers in declaration order.
        /// </summary>
        public readonly RACETYPE race = GetRace();
        /// <summary>
        /// The byte is cast without checks, so values above 2 become unnamed MERCENARTYGENDER
        /// values.
        /// </summary>
        public readonly SQLMercenary._MERCENARYDATA_.MERCENARTYGENDER gender = ((SQLMercenary._MERCENARYDATA_.MERCENARTYGENDER)_GAMEDATA_<uint, _MERCENARYDATA_>.GetByte(SQLITEGENDER));
        public readonly uint uBaseAttack = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITEATTACK);
        public readonly uint uBaseDefense = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITEDEFENSE);
        public readonly uint uBaseLeader = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITELEADER);
        public readonly uint uAttackAdd = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITEATTACKADD);
        public readonly uint uDefenseAdd = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITEDEFENSEADD);
        /// <summary>
        /// Parsed the same way as rarity, so col_20 must hold an ARMYTYPE name or number or
        /// construction throws.
        /// </summary>
        public readonly ARMYTYPE force = (ARMYTYPE)Enum.Parse(typeof(ARMYTYPE), _GAMEDATA_<uint, _MERCENARYDATA_>.GetString(SQLITEFORCETYPE));
        /// <summary>
        /// nForceLevelArray and nForceRankArray are read as parallel lists: the level at index i
        /// belongs to the rank at index i, as uNextUnitLv assumes.
        /// </summary>
        readonly List<int> nForceLevelArray = _GAMEDATA_<uint, _MERCENARYDATA_>.GetArrayInt32(SQLITEFORCELEVELSPACE);
        readonly List<int> nForceRankArray = _GAMEDATA_<uint, _MERCENARYDATA_>.GetArrayInt32(SQLITEFORCERANKSPACE);

        /// <summary>
        /// uSkillList and uSkillLevelList are parallel, and skillsList pairs them by index.
        /// </summary>
        readonly List<uint> uSkillList = _GAMEDATA_<uint, _MERCENARYDATA_>.GetArrayUInt32(SQLITESKILLS);
        readonly List<uint> uSkillLevelList = _GAMEDATA_<uint, _MERCENARYDATA_>.GetArrayUInt32(SQLITESKILLSLV);
        public readonly string pIntroduction = _GAMEDATA_<uint, _MERCENARYDATA_>.GetString(SQLITEINTRODUCTION);
        public readonly string pDescription = _GAMEDATA_<uint, _MERCENARYDATA_>.GetString(SQLITEDESCRIPTION);
        public readonly uint uDismissReward = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITEDISMISSREWARD);
        /// <summary>
        /// Only exactly 1 counts as true here, unlike isLock and canTalk, where any non-zero value
        /// does.
        /// </summary>
        public readonly bool bAllBodyPic = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITEALLBODYPIC) == 1;
        /// <summary>
        /// These offsets are stored as integers and widened to float, so they are always whole
        /// numbers.
        /// </summary>
        public readonly float fAllBodyPicPADX = _GAMEDATA_<uint, _MERCENARYDATA_>.GetInt32(SQLITEALLBODYPIC_PADX);
        public readonly float fAllBodyPicPADY = _GAMEDATA_<uint, _MERCENARYDATA_>.GetInt32(SQLITEALLBODYPIC_PADY);
        public readonly float fAllBodyPicOriginPADX = _GAMEDATA_<uint, _MERCENARYDATA_>.GetInt32(SQLITEALLBODYPIC_ORIGINPADX);
        public readonly float fALLBodyPicOriginPADY = _GAMEDATA_<uint, _MERCENARYDATA_>.GetInt32(SQLITEALLBODYPIC_ORIGINPADY);
        public readonly bool bIsRent = _GAMEDATA_<uint, _MERCENARYDATA_>.GetUInt32(SQLITEISRENT) == 1;

        public _MERCENARYDATA_()
        {
        }

        public string MercenariesImageFloader
        {
            get
            {
                // Returns the decimal text of uPicDataID; for example, 7 gives "7".
                return System.Convert.ToString(uPicDataID);
            }
        }

        public static _MERCENARYDATA_ GetData(uint uIndex)
        {
            SQLSELECTCommand sqlSelectCmd  = new SQLSELECTCommand();
            sqlSelectCmd.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sqlSelectCmd.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// A null or empty list returns an empty list without building a query. Otherwise each id
        /// becomes an OR condition, so any row matching one of them is returned, and a repeated id
        /// only repeats its condition.
        /// </summary>
        public static List<_MERCENARYDATA_> GetDataList(List<uint> uIndexs)
        {
            if (uIndexs == null || uIndexs.Count <= 0)
            {
                return new List<_MERCENARYDATA_>();
            }

            SQLSELECTCommand sqlSelectCmd  = new SQLSELECTCommand();
            foreach (var target in uIndexs)
            {
                sqlSelectCmd.pushConditionOR(SQLITEUID, target.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            }
            return popOutDatas(sqlSelectCmd.getSQLiteCommand(SQLITE));
        }

        static RACETYPE GetRace()
        {
            byte race = _GAMEDATA_<uint, _MERCENARYDATA_>.GetByte(SQLITERACE);
            // Codes 0 to 4 map to the five named races, and every other byte yields RACETYPE.None.
            switch (race)
            {
                case 0:
                    return RACETYPE.SAINT;
                case 1:
                    return RACETYPE.NIGHT;
                case 2:
                    return RACETYPE.BEAST;
                case 3:
                    return RACETYPE.DEVIL;
                case 4:
                    return RACETYPE.HUMAN;
                default:
                    return RACETYPE.None;

            }
        }

        /// <summary>
        /// Finds the first rank equal to unitnumber and returns the rank after it. With ranks [10,
        /// 20, 30], 20 gives 30, while 30, an absent value or an empty list return unitnumber
        /// unchanged. The uint and the int are both widened to long for the comparison, so negative
        /// entries never match.
        /// </summary>
        public uint uNextUnitNumber(uint unitnumber)
        {

            if (nForceRankArray.Count <= 0)
            {
                return unitnumber;// error
            }

            for (int i = 0; i < nForceRankArray.Count; ++i)
            {
                if (unitnumber == nForceRankArray[i] && (i + 1) < nForceRankArray.Count)
                {
                    return (uint)nForceRankArray[i + 1];
                }
            }

            return unitnumber; //error
        }

        /// <summary>
        /// Locates unitnumber in the rank list and returns the level list's entry at the next
        /// index: with ranks [10, 20, 30] and levels [1, 5, 10], 10 gives 5. Returns 0 when either
        /// list is null or empty, when unitnumber is absent, or when the level list has no next
        /// entry.
        /// </summary>
        public uint uNextUnitLv(uint unitnumber)
        {
            if (nForceLevelArray == null || nForceLevelArray.Count == 0 || nForceRankArray== null || nForceRankArray.Count == 0)
            {
                return 0;// error
            }

            for (int i = 0; i < nForceRankArray.Count; ++i)
            {
                if (unitnumber == nForceRankArray[i] && (i + 1) < nForceLevelArray.Count)
                {
                    return (uint)nForceLevelArray[i + 1];
                }
            }
            return 0; //error
        }


        /// <summary>
        /// Built fresh on each read and keyed by skill id in ascending order, with id 0 skipped.
        /// SortedList.Add throws on a repeated non-zero id, and uSkillLevelList must be at least as
        /// long as uSkillList or the indexing throws.
        /// </summary>
        public SortedList<uint, uint> skillsList
        {
            get
            {
                SortedList<uint, uint> skillsList = new SortedList<uint, uint>();
                for (int i = 0; i < uSkillList.Count; ++i)
                {
                    if (uSkillList[i] == 0)
                    {
                        continue;
                    }
                    skillsList.Add(uSkillList[i], uSkillLevelList[i]);
                }
                return skillsList;
            }
        }
    }
}
