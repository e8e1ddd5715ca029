/*
 * Turns rows of the "quest" table into quest definitions and decides whether a player may accept a
 * given quest. The static query helpers build a SELECT with AND-ed column conditions and pass it
 * to the base class's popOutData or popOutDatas, which return instances whose fields are filled by
 * the column readers in their initializers. acceptableCheck needs no particular call order. It
 * combines the prerequisite-quest test in MercenaryQuest with the user level range and, when the
 * quest names a mercenary, that mercenary's id and level range. accomplishCheckPackages hands the
 * four completion packages out in order as a new queue.
 */
using System.Collections.Generic;

using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLSkill;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Mercenary;

namespace ObleFen.GameData.SQLQuest {
  public class _QUESTDATA_ : _GAMEDATA_<_QUESTDATA_> {
    /// <summary>
    /// Table name passed to getSQLiteCommand by every query helper below.
    /// </summary>
    private const string SQLITE                    = "quest";

    /// <summary>
    /// The table's columns have positional names, so these constants are the only link between a
    /// column and its meaning; renumbering them shifts every field read below.
    /// </summary>
    private const string SQLITEUID                 = "col_1" ;
    private const string SQLITENAME                = "col_2" ;
    private const string SQLITETYPETITLE           = "col_3" ;
    private const string SQLITETYPE                = "col_4" ;                    
    private const string SQLITEMISSIONCONTENT      = "col_5" ;
    private const string SQLITEREPORTEDLASTMISSION = "col_6" ;
    private const string SQLITEUSERLEVELLIMIT      = "col_7" ;
    private const string SQLITEMERCLEVELLIMIT      = "col_8" ;
    private const string SQLITEAUTOCATCHMISION     = "col_9" ;
    private const string SQLITEAUTOTALK            = "col_10" ;
    private const string SQLITEAUTOEVENTTALK       = "col_11" ;
    private const string SQLITEOWNEDMERC1          = "col_12" ;
    private const string SQLITEOWNEDMERC2          = "col_13" ;
    private const string SQLITELIEUTENANTTALK      = "col_14";
    // package 1
    private const string SQLITEACCOMPLISHTYPETITLE1 = "col_15" ; 
    private const string SQLITEACCOMPLISHTYPE1      = "col_16" ;
    private const string SQLITEACCOMPLISHPROJECTTITLE1 = "col_17" ;
    private const string SQLITEACCOMPLISHPROJECT1   = "col_18" ;
    private const string SQLITEACCOMPLISHCOUNT1     = "col_19" ;
    // package 2
    private const string SQLITEACCOMPLISHTYPETITLE2 = "col_20" ; 
    private const string SQLITEACCOMPLISHTYPE2      = "col_21" ;
    private const string SQLITEACCOMPLISHPROJECTTITLE2 = "col_22" ;
    private const string SQLITEACCOMPLISHPROJECT2   = "col_23" ;
    private const string SQLITEACCOMPLISHCOUNT2     = "col_24" ;
    // package3
    private const string SQLITEACCOMPLISHTYPETITLE3 = "col_25" ; 
    private const string SQLITEACCOMPLISHTYPE3      = "col_26" ;
    private const string SQLITEACCOMPLISHPROJECTTITLE3 = "col_27" ;
    private const string SQLITEACCOMPLISHPROJECT3   = "col_28" ;
    private const string SQLITEACCOMPLISHCOUNT3     = "col_29" ;
    // package 4
    private const string SQLITEACCOMPLISHTYPETITLE4 = "col_30" ; 
    private const string SQLITEACCOMPLISHTYPE4      = "col_31" ;
    private const string SQLITEACCOMPLISHPROJECTTITLE4 = "col_32" ;
    private const string SQLITEACCOMPLISHPROJECT4   = "col_33" ;
    private const string SQLITEACCOMPLISHCOUNT4     = "col_34" ;
    // reward
    private const string SQLITEREWARDFOOD           = "col_35" ;
    private const string SQLITEREWARDWATER          = "col_36" ;
    private const string SQLITEREWARDWOOD           = "col_37" ;
    private const string SQLITEREWARDIRON           = "col_38" ;
    private const string SQLITEREWARDCRYSTAL        = "col_39" ;
    private const string SQLITEREWARDUSEREXP        = "col_40" ;
    private const string SQLITEREWARDPRESTIGE       = "col_41" ;
    private const string SQLITEREWARDITEM           = "col_42" ;
    private const string SQLITEEXPLAIN              = "col_43" ;
    
    /// <summary>
    /// Every field is set in its initializer by a base-class reader keyed by column name, so the
    /// field values depend on the row the base class is reading when the instance is built.
    /// </summary>
    public readonly uint   uId = GetUInt32(SQLITEUID) ;
    public readonly string pName = GetString(SQLITENAME) ;
    /// <summary>
    /// Stored as a byte and cast directly, so any byte value becomes a QuestType even if the enum
    /// does not name it.
    /// </summary>
    private readonly QuestType type = (QuestType)GetByte(SQLITETYPE) ;
    
    public readonly string pMissionContent = GetString(SQLITEMISSIONCONTENT);
    
    public readonly uint   uReportedMission = GetUInt32(SQLITEREPORTEDLASTMISSION) ;
    /// <summary>
    /// Level limits hold zero, one or more entries: none means no limit, one is a minimum at index
    /// BASE, and two or more give MIN and MAX (see acceptableCheck).
    /// </summary>
    private readonly List<uint> uUserLevelLimit = GetArrayUInt32(SQLITEUSERLEVELLIMIT) ;
    private readonly List<uint> uMercLevelLimit = GetArrayUInt32(SQLITEMERCLEVELLIMIT) ;
    public readonly uint   uAutoCatchMissionId          = GetUInt32(SQLITEAUTOCATCHMISION);
    public readonly uint   uAutTalkId                   = GetUInt32(SQLITEAUTOTALK) ;
    public readonly uint   uAutEventTalkId              = GetUInt32(SQLITEAUTOEVENTTALK) ;
    public readonly uint   uOwnedMercId1                = GetUInt32(SQLITEOWNEDMERC1) ;
    public readonly uint   uOwnedMercId2                = GetUInt32(SQLITEOWNEDMERC2) ;
    public bool         bLieutenanTalk     = GetUInt32(SQLITELIEUTENANTTALK) > 0 ? true : false;
    /// <summary>
    /// Reads the same column as uAutEventTalkId, so this is true exactly when that id is nonzero.
    /// </summary>
    public bool         bAutoEventTalk     = GetUInt32(SQLITEAUTOEVENTTALK) > 0 ? true : false;
    private readonly QuestCheckPackage accomplishPackage1 = new QuestCheckPackage(
        (QuestAccomplishType)(GetInt32(SQLITEACCOMPLISHTYPE1)), GetInt32(SQLITEACCOMPLISHPROJECT1), GetInt32(SQLITEACCOMPLISHCOUNT1)) ;
        
    private readonly QuestCheckPackage accomplishPackage2 = new QuestCheckPackage(
        (QuestAccomplishType)(GetInt32(SQLITEACCOMPLISHTYPE2)), GetInt32(SQLITEACCOMPLISHPROJECT2), GetInt32(SQLITEACCOMPLISHCOUNT2)) ;
        
    private readonly QuestCheckPackage accomplishPackage3 = new QuestCheckPackage(
        (QuestAccomplishType)(GetInt32(SQLITEACCOMPLISHTYPE3)), GetInt32(SQLITEACCOMPLISHPROJECT3), GetInt32(SQLITEACCOMPLISHCOUNT3)) ;
        
    private readonly QuestCheckPackage accomplishPackage4 = new QuestCheckPackage(
        (QuestAccomplishType)(GetInt32(SQLITEACCOMPLISHTYPE4)), GetInt32(SQLITEACCOMPLISHPROJECT4), GetInt32(SQLITEACCOMPLISHCOUNT4)) ;
        
    public readonly uint uRewardFood = GetUInt32(SQLITEREWARDFOOD);
    public readonly uint uRewardWater = GetUInt32(SQLITEREWARDWATER);
    public readonly uint uRewardWood = GetUInt32(SQLITEREWARDWOOD);
    public readonly uint uRewardIron = GetUInt32(SQLITEREWARDIRON);
    public readonly uint uRewardCrystal = GetUInt32(SQLITEREWARDCRYSTAL);
    public readonly uint uRewardUserExp = GetUInt32(SQLITEREWARDUSEREXP);
    public readonly uint uRewardPrestige = GetUInt32(SQLITEREWARDPRESTIGE);
    public readonly uint uRewardItem = GetUInt32(SQLITEREWARDITEM);
    public readonly string pExplain = GetString(SQLITEEXPLAIN);

    /// <summary>
    /// Matches on the uid column and returns the single result of popOutData.
    /// </summary>
    public static _QUESTDATA_ GetData(uint uIndex)
    {
      SQLSELECTCommand Query = new SQLSELECTCommand();
      Query.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
      return popOutData(Query.getSQLiteCommand(SQLITE));
    }

    /// <summary>
    /// Only the first owned-mercenary column is matched, and only rows of type Mercenaries are
    /// returned; a quest naming the mercenary only in the second column is not found.
    /// </summary>
    public static List<_QUESTDATA_> GetDataWithMercenaryID(uint uMercenaryID){
      int mercenaryType = (int)QuestType.Mercenaries;
      SQLSELECTCommand Query = new SQLSELECTCommand();
      Query.pushConditionAND(SQLITETYPE, mercenaryType.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
      Query.pushConditionAND(SQLITEOWNEDMERC1, uMercenaryID.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
      return popOutDatas(Query.getSQLiteCommand(SQLITE));
    }

    public static List<_QUESTDATA_> getDataWithType(QuestType targetType){
      int type = (int)targetType;
      SQLSELECTCommand query = new SQLSELECTCommand();
      query.pushConditionAND(SQLITETYPE, type.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
      return popOutDatas(query.getSQLiteCommand(SQLITE));
    }

    /// <summary>
    /// The three NOTEQUAL conditions are AND-ed, so this leaves out rows of type None, rows of type
    /// Mercenaries, and rows whose type column equals the empty string.
    /// </summary>
    public static List<_QUESTDATA_> GetAllNotMercenaryData(){
      SQLSELECTCommand query = new SQLSELECTCommand();
      query.pushConditionAND(SQLITETYPE, ((int)QuestType.None).ToString(), SQLSELECTCommand.EQUALTYPE.NOTEQUAL);
      query.pushConditionAND(SQLITETYPE, ((int)QuestType.Mercenaries).ToString(), SQLSELECTCommand.EQUALTYPE.NOTEQUAL);
      query.pushConditionAND(SQLITETYPE, string.Empty, SQLSELECTCommand.EQUALTYPE.NOTEQUAL);
      return popOutDatas(query.getSQLiteCommand(SQLITE));
    }

    public QuestType questType {
      get {
        return type;
      }
    }

    /// <summary>
    /// A new queue is built on every call, so dequeuing from it never touches the stored packages.
    /// All four are always enqueued in order 1 to 4, including slots the row leaves unused, so the
    /// caller must skip those itself.
    /// </summary>
    public Queue<QuestCheckPackage> accomplishCheckPackages {
      get {
        Queue<QuestCheckPackage> retQueue = new Queue<QuestCheckPackage>(4);
        retQueue.Enqueue(accomplishPackage1);
        retQueue.Enqueue(accomplishPackage2);
        retQueue.Enqueue(accomplishPackage3);
        retQueue.Enqueue(accomplishPackage4);
        return retQueue;
      }
    }

    /// <summary>
    /// A null user always fails. A null mercenary fails only when the quest names a mercenary;
    /// otherwise it is never read. The result is the AND of the prerequisite, user-level,
    /// mercenary-id and mercenary-level checks.
    /// </summary>
    public static bool acceptableCheck(_QUESTDATA_ checkTarget, UserParams targetUserParams, MercenaryUnit ownedTargetMercenary, List<uint> theFinishQuest){
      bool bFlag = true;
      if(targetUserParams == null){
        return false;
      }
      
      // mercenary quest
      bool bMerc = MercenaryQuest(checkTarget, theFinishQuest);
      // level check
      uint uUserLevel = targetUserParams.uLevel;
      // With two or more entries the upper bound is inclusive, and a MAX of 0 means no upper
      // bound. Example: MIN 10 and MAX 0 with user level 25 gives 25 >= 10 and MAX == 0, so the
      // quest passes.
      if(checkTarget.uUserLevelLimit.Count == 0){
        bMerc = bMerc && bFlag;
      } else if (checkTarget.uUserLevelLimit.Count == 1){
        bMerc = bMerc && (uUserLevel >= checkTarget.uUserLevelLimit[(int)LIMIT.BASE]);
      } else {
        bMerc = bMerc && ((uUserLevel >= checkTarget.uUserLevelLimit[(int)LIMIT.MIN]) &&
          ((uUserLevel <= checkTarget.uUserLevelLimit[(int)LIMIT.MAX] || checkTarget.uUserLevelLimit[(int)LIMIT.MAX] == 0)));
      }
      
      // A quest needs a mercenary when either owned-mercenary id is nonzero. Quests without one
      // return here, so the mercenary checks below never dereference a null unit.
      bool bMercNeed = (checkTarget.uOwnedMercId1 != 0 || checkTarget.uOwnedMercId2 != 0);
      if(bMercNeed && ownedTargetMercenary == null){
        return false;
      }
      if(!bMercNeed){
        return bMerc;
      }
      
      // owned mercenary check
      // note : acceptable just check for mercenary condition
      bMerc = bMerc && (checkTarget.uOwnedMercId1 == 0 ? true : ownedTargetMercenary.uDid == checkTarget.uOwnedMercId1);
      bMerc = bMerc && (checkTarget.uOwnedMercId2 == 0 ? true : ownedTargetMercenary.uDid == checkTarget.uOwnedMercId2);
      // level check
      if(checkTarget.uMercLevelLimit.Count == 0){
        bMerc = bMerc && bFlag;
      } else if (checkTarget.uMercLevelLimit.Count == 1){
        // Each mercenary level test applies only when its slot's id is nonzero, and it is checked
        // against the same unit.
        bMerc = bMerc && ((checkTarget.uOwnedMercId1 == 0 ? true : ownedTargetMercenary.uLevel >= checkTarget.uMercLevelLimit[(int)LIMIT.BASE])&&
          (checkTarget.uOwnedMercId2 == 0 ? true : ownedTargetMercenary.uLevel >= checkTarget.uMercLevelLimit[(int)LIMIT.BASE]));
      } else {
        // Unlike the user range, the mercenary upper bound is exclusive and has no
        // zero-means-unbounded case. Example: MIN 5 and MAX 10 accept levels 5 through 9.
        bMerc = bMerc && ((checkTarget.uOwnedMercId1 == 0 ? true : ownedTargetMercenary.uLevel >= checkTarget.uMercLevelLimit[(int)LIMIT.MIN] &&
          ownedTargetMercenary.uLevel < checkTarget.uMercLevelLimit[(int)LIMIT.MAX])&&
          (checkTarget.uOwnedMercId2 == 0 ? true: ownedTargetMercenary.uLevel >= checkTarget.uMercLevelLimit[(int)LIMIT.MIN] &&
          ownedTargetMercenary.uLevel < checkTarget.uMercLevelLimit[(int)LIMIT.MAX]));
      }
      
      return bMerc;
    }

    /// <summary>
    /// A uReportedMission of 0 means no prerequisite. Otherwise that quest id must appear in
    /// theFinishQuest.
    /// </summary>
    public static bool MercenaryQuest(_QUESTDATA_ checkTarget, List<uint> theFinishQuest) {
      bool bFlag = true;
      bFlag = bFlag && (checkTarget.uReportedMission == 0? true : theFinishQuest.Contains(checkTarget.uReportedMission));
      return bFlag;
    }
  }
}
