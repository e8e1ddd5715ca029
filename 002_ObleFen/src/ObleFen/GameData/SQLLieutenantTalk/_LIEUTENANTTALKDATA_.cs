/*
 * Maps one row of the lieutenantTalk SQLite table onto mostly read-only fields and offers static
 * queries that pick talks by lieutenant, talk type, group or id. Each field is filled during
 * construction by passing its column name to the getter helpers of the generic base class. The
 * three condition slots are wrapped as LieutenantTalkCondition objects. The trigger and type
 * queries build an SQLSELECTCommand, fetch rows through popOutDatas and keep only rows whose
 * conditionsCheck result is Success or None. getGroupTalks can expand a chosen talk into its whole
 * group, ordered by talk rank. Derived properties turn stored ids into an image folder name, a
 * sound name, enum values, an event node and the value to report to the server.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObleFen.GameData.SQLBase;
//SQLite Table Data - LieutenantTalk
namespace ObleFen.GameData.SQLLieutenantTalk
{
		//storage class required to change 
		public class _LIEUTENANTTALKDATA_ : GameData.SQLBase._GAMEDATA_<_LIEUTENANTTALKDATA_>
		{
				#region const
				/// <summary>
				/// Format template that lieutenantAtlasFloder fills with the numeric lieutenant id.
				/// </summary>
				public const string LIEUTENANTIMAGEFLODER = "Lieutenant_{0}";
				public const string LIEUTENANTIMAGENAME = "select";
				public const string DATEFORMAT = "{0},{1}";
				/// <summary>
				/// The Festival condition uses this format to render server time as month and day,
				/// so date bounds in the table must be written the same way, e.g. "03,15".
				/// </summary>
				public const string DATEPARSEFORMAT = "MM,dd";
				public const string LIEUTENANTBASE = "0";
				#endregion
				#region sql table column name
				/// <summary>
				/// Table name passed to getSQLiteCommand by every query in this class.
				/// </summary>
				private const string SQLITE = "lieutenantTalk"; //数据文件（SQL 表格）
				private const string SQLITEUID = "col_1"; //台詞ID
				private const string SQLITEGROUPID = "col_2"; //台詞群組ID
				private const string SQLITETALKRANK = "col_3"; //台詞順序
				private const string SQLITELIEUTENANTNAMETITLE = "col_4"; //副官表頭
				private const string SQLITELIEUTENANTNAME = "col_5"; //副官ID
				private const string SQLITETYPETITLE = "col_6"; //表頭
				private const string SQLITETYPE = "col_7"; //台詞類型
				private const string SQLITETALKCONTENT = "col_8"; //台詞內容
				private const string SQLITEPICTITLE = "col_9"; //顯示文件表頭
				private const string SQLITEPIC = "col_10"; //顯示文件名
				private const string SQLITEUSETALKTITLE = "col_11"; //顯示玩家想法
				private const string SQLITEUSETALK = "col_12"; //顯示玩家想法
				private const string SQLITELIEUTENANTFACE = "col_13"; //副官表情
				private const string SQLITESOUND = "col_14"; //台詞音檔
				private const string SQLITELOCKTITLE = "col_15"; //鎖要求表頭
				private const string SQLITELOCK = "col_16"; //需要認同獎勵
				private const string SQLITESELECTGROUP = "col_17"; // 台詞選項群組
				private const string SQLITECALLTALK = "col_18"; // 呼叫台詞
				private const string SQLITESELECTRELEVANCE = "col_19"; // 選項關聯變數
				private const string SQLITEPARTCONDITIONTITLE = "col_20";
				private const string SQLITEPARTCONDITION = "col_21";
				private const string SQLITECONDITIONTITLE1 = "col_22"; //台詞條件1表頭
				private const string SQLITECONDITION1 = "col_23"; //台詞條件1
				private const string SQLITECONDITIONMIN1 = "col_24"; //台詞條件1需求類型（最小限制）
				private const string SQLITECONDITIONMAX1 = "col_25"; //台詞條件1需求類型（最大限制）
				private const string SQLITECONDITIONTITLE2 = "col_26"; //台詞條件2表頭
				private const string SQLITECONDITION2 = "col_27"; //台詞條件2
				private const string SQLITECONDITIONMIN2 = "col_28"; //台詞條件2需求類型（最小限制）
				private const string SQLITECONDITIONMAX2 = "col_29"; //台詞條件2需求類型（最大限制）
				private const string SQLITECONDITIONTITLE3 = "col_30"; //台詞條件3表頭
				private const string SQLITECONDITION3 = "col_31"; //台詞條件3
				private const string SQLITECONDITIONMIN3 = "col_32"; //台詞條件3需求類型（最小限制）
				private const string SQLITECONDITIONMAX3 = "col_33"; //台詞條件3需求類型（最大限制）
				private const string SQLITEGETMISSION = "col_34"; //取得任務次数
				private const string SQLITEGETFOOD = "col_35"; //取得資源：糧
				private const string SQLITEGETWATER = "col_36"; //取得資源：水
				private const string SQLITEGETWOOD = "col_37"; //取得資源：木
				private const string SQLITEGETMATERIAL = "col_38"; //取得資源：素材
				private const string SQLITEGETCRYSTAL = "col_39"; //取得資源：水晶
				private const string SQLITEUSEREXP = "col_40"; //玩家經验值
				private const string SQLITEGETPRESTIGE = "col_41"; //玩家聲望
				private const string SQLITEGETREWARD = "col_42"; //玩家獎狀
				private const string SQLITEGETMERCENARY = "col_43"; //招募傭兵數
				private const string SQLITEGETSOLDIER = "col_44"; //招募駐留兵
				private const string SQLITEGETITEM = "col_45"; //取得道具
				private const string SQLITEEVENTGROUP = "col_47"; //Event群组ＩＤ
				private const string SQLITESENDSERVERNAME = "col_48"; //传送伺服器标题
				private const string SQLITESENDSERVER = "col_49"; //传送伺服器
				#endregion
				#region private variable
				/// <summary>
				/// Each initializer passes its col_N constant to a base-class getter while the
				/// object is being constructed. After that the readonly fields cannot change.
				/// </summary>
				readonly public uint uId = GetUInt32 (SQLITEUID); //id　of db　
				readonly public uint uGroupID = GetUInt32 (SQLITEGROUPID); // group id
				readonly public uint uTalkRank = GetUInt32 (SQLITETALKRANK); //talk rank
				/// <summary>
				/// This field is not readonly. It comes from the lieutenant-name header column
				/// col_4, while the numeric lieutenant id is read from col_5.
				/// </summary>
				public string lieutenantName = GetString (SQLITELIEUTENANTNAMETITLE); //lieutenant name
				readonly private uint uLieutenant = GetUInt32 (SQLITELIEUTENANTNAME); //lieutenant id
				readonly private uint uTalkType = GetUInt32 (SQLITETYPE); //talk type
				readonly public string pTalkContent = GetString (SQLITETALKCONTENT); //talk conetnt
				/// <summary>
				/// Any nonzero stored value sets this flag, whereas bSendServer below requires a
				/// positive value.
				/// </summary>
				readonly private bool bPic = GetInt32 (SQLITEPIC) == 0 ? false : true; //pic type
				readonly public bool bUserTalk = GetInt32 (SQLITEUSETALK) == 0 ? false : true; //is user talk 
				readonly public string pLieutenantFace = GetString (SQLITELIEUTENANTFACE); //lieutenant face name
				readonly public string pSound = GetString (SQLITESOUND); //talk sound
				readonly public bool bLock = GetInt32 (SQLITELOCK) == 0 ? false : true; //is lock character
				readonly public uint uSelectGroup = GetUInt32 (SQLITESELECTGROUP); // 台詞選項群組
				readonly public uint uCallTalk = GetUInt32 (SQLITECALLTALK); // 台詞呼叫出現
				readonly public uint uSelectRelevance = GetUInt32 (SQLITESELECTRELEVANCE); // 選項的關聯變數
				/// <summary>
				/// When set, conditionsCheck combines the talk's conditions as any-of instead of
				/// all-of.
				/// </summary>
				readonly public bool bPartCondition = GetInt32 (SQLITEPARTCONDITION) == 0 ? false : true; //is part condition
				/// <summary>
				/// A slot whose type byte is None is still built here, but conditionQueue leaves it
				/// out.
				/// </summary>
				readonly private LieutenantTalkCondition m_ConditionPackage1 = new LieutenantTalkCondition ( //condition one
						(LieutenantConditionType)GetByte (SQLITECONDITION1),
						GetString (SQLITECONDITIONMIN1), GetString (SQLITECONDITIONMAX1));
				readonly private LieutenantTalkCondition m_ConditionPackage2 = new LieutenantTalkCondition ( //condition two
						(LieutenantConditionType)GetByte (SQLITECONDITION2),
						GetString (SQLITECONDITIONMIN2), GetString (SQLITECONDITIONMAX2));
				readonly private LieutenantTalkCondition m_ConditionPackage3 = new LieutenantTalkCondition ( //condition three
						(LieutenantConditionType)GetByte (SQLITECONDITION3),
						GetString (SQLITECONDITIONMIN3), GetString (SQLITECONDITIONMAX3));
				readonly public uint uGetMission = GetUInt32 (SQLITEGETMISSION); //mission number 
				readonly public int nGetFood = GetInt32 (SQLITEGETFOOD); //food number
				readonly public int nGetWater = GetInt32 (SQLITEGETWATER); //water number
				readonly public int nGetWood = GetInt32 (SQLITEGETWOOD); //wood number
				readonly public int nGetMaterial = GetInt32 (SQLITEGETMATERIAL); //material number
				readonly public int nGetCrystal = GetInt32 (SQLITEGETCRYSTAL); //Crystal number
				readonly public int nUserExp = GetInt32 (SQLITEUSEREXP); //Exp
				readonly public int nGetPrestige = GetInt32 (SQLITEGETPRESTIGE); //prestige 
				readonly public int nGetReward = GetInt32 (SQLITEGETREWARD); //reward
				readonly public int nGetMercenary = GetInt32 (SQLITEGETMERCENARY); //mercenary number
				/// <summary>
				/// Soldier recruits are read as a list of integers from one column, unlike the
				/// single-value reward columns around it.
				/// </summary>
				readonly public List<int> nGetSoldier = GetArrayInt32 (SQLITEGETSOLDIER); //soldier number
				readonly public int nGetItem = GetInt32 (SQLITEGETITEM); //item id	
				readonly private uint uEventGroupID = GetUInt32 (SQLITEEVENTGROUP); //event id				
				/// <summary>
				/// Zero or negative values leave the flag false; only a positive value lets
				/// valueToServer report the talk rank.
				/// </summary>
				readonly private bool bSendServer = GetInt32 (SQLITESENDSERVER) > 0 ? true : false; //是否传送这个值到伺服器
				#endregion
				#region public method
				/// <summary>
				/// The body is empty; all state comes from the field initializers, which run before
				/// it.
				/// </summary>
				public _LIEUTENANTTALKDATA_ ()
				{
				}

				/// <summary>
				/// Lieutenants talk id format creator
				/// </summary>
				/// <returns>The talk create.</returns>
				/// <param name="target">Target.</param>
				public static string LieutenantTalkCreate (Lieutenants target)
				{
						// Returns a fixed talk id for each of the four lieutenants and an empty
						// string for any other value, including None.
						if (target == Lieutenants.Celia) {
								return "3001"; //Celia
						} else if (target == Lieutenants.Jessica) {
								return "3051"; //Jessica
						} else if (target == Lieutenants.Gerald) {
								return "3101"; //Gerald
						} else if (target == Lieutenants.Cervantes) {
								return "3151"; //Cervantes
						} 
						return string.Empty;
				}

				/// <summary>
				/// random select lieutenant talk 
				/// </summary>
				/// <returns>The select.</returns>
				/// <param name="theTargetDatasList">The target datas list.</param>
				public static _LIEUTENANTTALKDATA_ randomSelect (List<_LIEUTENANTTALKDATA_> theTargetDatasList)
				{
						if (theTargetDatasList != null && theTargetDatasList.Count > 0) {
								// Random.Range with int arguments excludes the upper bound, so the
								// index runs from 0 to Count-1. A null or empty list yields null.
								int random = UnityEngine.Random.Range (0, theTargetDatasList.Count);
								return theTargetDatasList [random];
						}
						return null;
				}
				/// <summary>
				/// 台詞群組化
				/// </summary>
				/// <returns>The group talks.</returns>
				/// <param name="searchTarget">Search target.</param>
				public static Queue<_LIEUTENANTTALKDATA_> getGroupTalks (_LIEUTENANTTALKDATA_ searchTarget)
				{
						// A null target gives an empty queue, and group id 0 marks a standalone
						// talk that is returned alone. Otherwise every talk with the same
						// lieutenant, type and group is enqueued in ascending talk rank, including
						// the target itself.
						Queue<_LIEUTENANTTALKDATA_> temp_queue = new Queue<_LIEUTENANTTALKDATA_> ();
						if (searchTarget != null && searchTarget.uGroupID != 0) {
								foreach (_LIEUTENANTTALKDATA_ item in getGroupTalksWithType(searchTarget.lieutenant, 
								searchTarget.type, searchTarget.uGroupID)) {
										temp_queue.Enqueue (item);
								}
						} else if (searchTarget != null && searchTarget.uGroupID == 0) {
								temp_queue.Enqueue (searchTarget);
						}
						return temp_queue;
				}

				/// <summary>
				/// Gets the all creatre user lieutenants talk.
				/// </summary>
				/// <returns>The all creatre lieutenants talk.</returns>
				public static List<string> getAllCreateUserLieutenantsTalk ()
				{
						// Builds "Name_id" keys from the enum name and LieutenantTalkCreate, e.g.
						// "Celia_3001".
						List<string> temp = new List<string> ();
						temp.Add (string.Format ("{0}_{1}", Lieutenants.Celia.ToString (), LieutenantTalkCreate (Lieutenants.Celia)));
						temp.Add (string.Format ("{0}_{1}", Lieutenants.Jessica.ToString (), LieutenantTalkCreate (Lieutenants.Jessica)));
						temp.Add (string.Format ("{0}_{1}", Lieutenants.Gerald.ToString (), LieutenantTalkCreate (Lieutenants.Gerald)));
						temp.Add (string.Format ("{0}_{1}", Lieutenants.Cervantes.ToString (), LieutenantTalkCreate (Lieutenants.Cervantes)));
						return temp;
				}

				/// <summary>
				/// Gets all tutorials prea load name with lieutenants.
				/// </summary>
				/// <returns>The all tutorials prea load name with lieutenants.</returns>
				/// <param name="targetLieutenant">Target lieutenant.</param>
				public static List<String> getAllTutorialsPreLoadNameWithLieutenants (Lieutenants targetLieutenant)
				{
						// None returns null rather than an empty list, as the two type queries
						// below also do, so callers must check for null.
						if (targetLieutenant == Lieutenants.None) {
								return null;
						}
						SQLSELECTCommand command = new SQLSELECTCommand ();
						int lieutenant_id = (int)targetLieutenant;
						int talk_type = (int)LieutenantTalkType.Tutorials;
						// Enum values are sent as decimal strings and compared with EQUAL against
						// the lieutenant id and talk type columns.
						command.pushConditionAND (SQLITELIEUTENANTNAME, lieutenant_id.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						command.pushConditionAND (SQLITETYPE, talk_type.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						List<string> temp = new List<string> ();
						// Rows without a sound add an empty string, so the list may contain empty
						// entries.
						foreach (_LIEUTENANTTALKDATA_ item in popOutDatas(command.getSQLiteCommand (SQLITE))) {
								temp.Add (item.lieutenantSoundFloder);
						}
						return temp;
				}
				public static List<_LIEUTENANTTALKDATA_> getAllTriggerTalksWithType (Lieutenants targetLieutenant, 
						LieutenantTalkType targetTalkType, 
				ObleFen.GameManager.User.UserParams userParams, 
				ObleFen.GameManager.GameRecord.GameRecordParams userGameRecrodParams, 
				DateTime currentServerTime)
				{
						if (targetLieutenant == Lieutenants.None) {
								return null;
						}
						SQLSELECTCommand command = new SQLSELECTCommand ();
						int lieutenant_id = (int)targetLieutenant;
						int talk_type = (int)targetTalkType;
						command.pushConditionAND (SQLITELIEUTENANTNAME, lieutenant_id.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						command.pushConditionAND (SQLITETYPE, talk_type.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						// This extra clause pairs the group id column with the uid column under
						// EQUAL, on top of the lieutenant and type filters.
						command.pushConditionSelfAND (SQLITEGROUPID, SQLITEUID, SQLSELECTCommand.EQUALTYPE.EQUAL);
						List<_LIEUTENANTTALKDATA_> temp = new List<_LIEUTENANTTALKDATA_> ();
						foreach (_LIEUTENANTTALKDATA_ item in popOutDatas(command.getSQLiteCommand (SQLITE))) {
								LieutenantTalkCondition.Resault tempResault = LieutenantTalkCondition.conditionsCheck (item, 
								userParams, userGameRecrodParams, currentServerTime);
								// Check_None counts as a pass, so talks with no conditions are
								// offered; Check_Failure drops the row.
								if (tempResault == LieutenantTalkCondition.Resault.Check_Success || tempResault == LieutenantTalkCondition.Resault.Check_None) {
										temp.Add (item);
								}
						}
						return temp;
				}

				/// <summary>
				/// select lieutenant talks with type 
				/// </summary>
				/// <returns>The with type.</returns>
				/// <param name="targetLieutenant">Target lieutenant.</param>
				/// <param name="targetTalkType">Target talk type.</param>
				/// <param name="userParams">condition params</param>
				/// <param name="userGameRecrodParams">condition params</param>
				/// <param name="currentServerTime">server time</param>
				public static List<_LIEUTENANTTALKDATA_> getTalksWithType (Lieutenants targetLieutenant, 
						LieutenantTalkType targetTalkType, 
				ObleFen.GameManager.User.UserParams userParams, 
				ObleFen.GameManager.GameRecord.GameRecordParams userGameRecrodParams, DateTime currentServerTime)
				{
						// Lieutenants.None returns null before any query is built.
						if (targetLieutenant == Lieutenants.None) {
								return null;
						}
						SQLSELECTCommand command = new SQLSELECTCommand ();
						int lieutenant_id = (int)targetLieutenant;
						int talk_type = (int)targetTalkType;
						command.pushConditionAND (SQLITELIEUTENANTNAME, lieutenant_id.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						command.pushConditionAND (SQLITETYPE, talk_type.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);

						List<_LIEUTENANTTALKDATA_> temp = new List<_LIEUTENANTTALKDATA_> ();
						// Same filtering as getAllTriggerTalksWithType but without the group id
						// clause, so every line of a group is checked on its own.
						foreach (_LIEUTENANTTALKDATA_ item in popOutDatas(command.getSQLiteCommand (SQLITE))) {
								LieutenantTalkCondition.Resault tempResault = LieutenantTalkCondition.conditionsCheck (item, 
								userParams, userGameRecrodParams, currentServerTime);
								if (tempResault == LieutenantTalkCondition.Resault.Check_Success || tempResault == LieutenantTalkCondition.Resault.Check_None) {
										temp.Add (item);
								}
						}
						return temp;
				}
				/// <summary>
				/// Find same group tallks
				/// </summary>
				/// <returns>The talks with type.</returns>
				/// <param name="targetLieutenant">Lieutenant.</param>
				/// <param name="targetTalkType">talk type.</param>
				/// <param name="uTargetGroupID">talk group id.</param>
				public static List<_LIEUTENANTTALKDATA_> getGroupTalksWithType (Lieutenants targetLieutenant, 
						LieutenantTalkType targetTalkType, uint uTargetGroupID)
				{
						// This method has no None check, so a None lieutenant is queried by its
						// integer value like any other.
						SQLSELECTCommand command = new SQLSELECTCommand ();
						int lieutenant_id = (int)targetLieutenant;
						int talk_type = (int)targetTalkType;
						command.pushConditionAND (SQLITELIEUTENANTNAME, lieutenant_id.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						command.pushConditionAND (SQLITETYPE, talk_type.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						command.pushConditionAND (SQLITEGROUPID, uTargetGroupID.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						// Sorts by talk rank ascending, compared as a value, which gives the order
						// in which the group's lines are returned.
						command.requestOrder (SQLITETALKRANK, SQLSELECTCommand.ORDERTYPE.ASC, SQLSELECTCommand.COLTYPE.VALUE);
						return popOutDatas (command.getSQLiteCommand (SQLITE));
				}

				/// <summary>
				/// 找出特定lieutenant台詞
				/// </summary>
				/// <returns>The target talk with type.</returns>
				/// <param name="targetLieutenant">Target lieutenant.</param>
				/// <param name="targetTalkType">Target talk type.</param>
				/// <param name="uTargetTalkID">talk id</param>
				public static _LIEUTENANTTALKDATA_ getTargetTalkWithType (Lieutenants targetLieutenant, 
						LieutenantTalkType targetTalkType, uint uTargetTalkID)
				{
						SQLSELECTCommand command = new SQLSELECTCommand ();
						int lieutenant_id = (int)targetLieutenant;
						int talk_type = (int)targetTalkType;
						command.pushConditionAND (SQLITELIEUTENANTNAME, lieutenant_id.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						command.pushConditionAND (SQLITETYPE, talk_type.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						command.pushConditionAND (SQLITEUID, uTargetTalkID.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						// popOutData returns a single row for the uid match.
						return popOutData (command.getSQLiteCommand (SQLITE));
				}
				#endregion

				#region public readonly variable
				/// <summary>
				/// pic floder name
				/// </summary>
				/// <value>The lieutenant atlas floder.</value>
				public string lieutenantAtlasFloder {
						get {
								// Empty unless the row is flagged to show a picture; e.g.
								// lieutenant id 2 gives "Lieutenant_2".
								return bPic ? string.Format (LIEUTENANTIMAGEFLODER, uLieutenant.ToString ()) : string.Empty;
						}
				}
				/// <summary>
				/// sound name
				/// </summary>
				/// <value>The lieutenant sound floder.</value>
				public string lieutenantSoundFloder {
						get {
								if (string.IsNullOrEmpty (pSound))
										return string.Empty;
								// Enum.GetName returns null for an id not defined in Lieutenants,
								// and string concatenation treats null as empty, so such a row
								// yields "_" followed by the sound name.
								string tempName = Enum.GetName (typeof(Lieutenants), lieutenant);
								return tempName + "_" + pSound;
						}
				}
				/// <summary>
				/// lieutenant id
				/// </summary>
				/// <value>The lieutenant.</value>
				public Lieutenants lieutenant {
						get {
								// Cast through int, so a stored number not defined in Lieutenants
								// still comes back as that enum value.
								return (Lieutenants)((int)uLieutenant);
						}
				}
				/// <summary>
				/// talk type
				/// </summary>
				/// <value>The type.</value>
				public LieutenantTalkType type {
						get {
								// Also cast through int, so undefined talk type numbers pass
								// through unchecked.
								return (LieutenantTalkType)((int)uTalkType);
						}
				}
				/// <summary>
				/// condition queue
				/// </summary>
				/// <value>The condition queue.</value>
				public Queue<LieutenantTalkCondition> conditionQueue {
						get {
								// Rebuilt on every read. It keeps slot order 1, 2, 3 and skips
								// None-type slots, so a row with two used slots gives a queue of
								// two. A row with no used slots gives an empty queue, which
								// conditionsCheck reports as Check_None.
								Queue<LieutenantTalkCondition> temp = new Queue<LieutenantTalkCondition> (3);
								if (m_ConditionPackage1.isNeedCondition) {
										temp.Enqueue (m_ConditionPackage1);
								}
								if (m_ConditionPackage2.isNeedCondition) {
										temp.Enqueue (m_ConditionPackage2);
								}
								if (m_ConditionPackage3.isNeedCondition) {
										temp.Enqueue (m_ConditionPackage3);
								}
								return temp;
						}
				}
				/// <summary>
				/// Gets the group name.
				/// </summary>
				/// <value>The name of the group.</value>
				public LinkedListNode<GameData.SQLEvent._EVENTDATA_> eventGroup {
						get {
								// Support has only one event
								LinkedList<GameData.SQLEvent._EVENTDATA_> temp = GameData.SQLEvent._EVENTDATA_.GetDataByGroupID (uEventGroupID);
                                if (temp != null) {
										return temp.First;
								}
								return null;
						}
				}
				/// <summary>
				/// 要回传到server的值
				/// </summary>
				/// <value>The value to server.</value>
				public uint valueToServer {
						get {
								// Only tutorial talks flagged for sending report their talk rank;
								// every other talk reports 0.
								if (type == LieutenantTalkType.Tutorials && bSendServer) {
										return uTalkRank;
								}
								return 0;
						}
				}
				#endregion
		}
}
