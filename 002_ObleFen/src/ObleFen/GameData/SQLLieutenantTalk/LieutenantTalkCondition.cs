/*
 * Decides whether a lieutenant talk row may be shown by checking up to three typed min/max
 * conditions against the player's profile, game record, current scene and server time.
 * conditionsCheck takes the condition queue of a _LIEUTENANTTALKDATA_ row and runs conditionCase
 * on each entry. It combines the results as all-of or any-of, depending on the row's
 * bPartCondition flag. Each condition object cannot change once it is built and holds a type plus
 * two raw strings. Those strings are parsed only when a check runs, so bad numbers show up as
 * Convert exceptions during a check, not when the table is loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
//storage condition class
namespace ObleFen.GameData.SQLLieutenantTalk
{
		public class LieutenantTalkCondition
		{
				#region private variable
				readonly private LieutenantConditionType conditionType; //check condition type
				/// <summary>
				/// Min and max stay as strings because their meaning depends on the type: integers
				/// for level-like checks, "MM,dd" dates for Festival, and a scene number for
				/// TargetScenes.
				/// </summary>
				readonly private string pMinRequirement = string.Empty; //check min value
				readonly private string pMaxRequirement = string.Empty; //check max value
				#endregion
				#region public method
				public LieutenantTalkCondition (LieutenantConditionType theConditionType, string theMinRequirement, 
						string theMaxRequirement)
				{
						conditionType = theConditionType;
						pMinRequirement = theMinRequirement;
						pMaxRequirement = theMaxRequirement;
				}
				//is condition type need condition
				public bool isNeedCondition {
						// Rows use type None for an unused condition slot, and the data class's
						// conditionQueue drops such slots using this flag.
						get { return conditionType != LieutenantConditionType.None; }
				}
				/// <summary>
				/// Check lieutenant talk conditions
				/// </summary>
				/// <returns>check resault</returns>
				/// <param name="theData">lieutenant talk data</param>
				/// <param name="theTarget">target condition params</param>
				public static Resault conditionsCheck (_LIEUTENANTTALKDATA_ theData, 
						ObleFen.GameManager.User.UserParams checkTargetUserData, 
						ObleFen.GameManager.GameRecord.GameRecordParams checkTargetUserRecord, 
						DateTime nowServerTime)
				{
						// A missing row counts as failure, so callers that keep only Success or
						// None leave it out.
						if (theData == null) {
								return Resault.Check_Failure;
						}
						Queue<LieutenantTalkCondition> tempList = theData.conditionQueue;
						// With no active conditions the result is Check_None, not Success, so
						// callers can tell a talk with no conditions from one that passed them.
						if (tempList == null || tempList.Count <= 0) {
								return Resault.Check_None;
						}
						// When bPartCondition is false the loop acts as AND and stops at the first
						// false result; when it is true the loop acts as OR and stops at the first
						// true result.
						foreach (LieutenantTalkCondition item in tempList) {
								bool tempBool = conditionCase (item, checkTargetUserData, checkTargetUserRecord, nowServerTime);
								if (!theData.bPartCondition && !tempBool) {
										return Resault.Check_Failure;
								}
								if (theData.bPartCondition && tempBool) {
										return Resault.Check_Success;
								}
						}
						// Reached only when no early exit fired: in OR mode every condition
						// failed, and in AND mode every condition passed.
						return theData.bPartCondition ? Resault.Check_Failure : Resault.Check_Success;
				}
				#endregion
				#region private method
				//check target
				private static bool conditionCase (LieutenantTalkCondition conditionPackage, 
						ObleFen.GameManager.User.UserParams checkTarget, 
						ObleFen.GameManager.GameRecord.GameRecordParams checkTargetRecord, 
						DateTime serverTime)
				{
						bool tempBool = false;
						string min = conditionPackage.pMinRequirement;
						string max = conditionPackage.pMaxRequirement;
						switch (conditionPackage.conditionType) {
						case LieutenantConditionType.None:
								tempBool = true;
								break;
						case LieutenantConditionType.UserCreate:
								// UserCreate holds only when no user, no record and
								// DateTime.MinValue are passed in.
								tempBool = checkTarget == null && checkTargetRecord == null && serverTime == DateTime.MinValue;
								break;
						case LieutenantConditionType.UserLevel:
								// Empty bound strings become 0, and 0 means no bound. With both
								// bounds set the test is the half-open range min <= level < max,
								// so min 5 and max 10 pass levels 5 to 9. With only min set the
								// level must match it exactly, with only max set the level must be
								// below max, and with neither set the check fails. Crusades,
								// prestige and tutorial steps use the same rule.
								uint userMinLV = string.IsNullOrEmpty (min) ? 0 : Convert.ToUInt32 (min);
								uint userMaxLV = string.IsNullOrEmpty (max) ? 0 : Convert.ToUInt32 (max);
								uint username = checkTarget.uLevel;
								if (userMinLV != 0 && userMaxLV != 0) {
										tempBool = userMinLV <= username && userMaxLV > username;
								} else if (userMinLV != 0 && userMaxLV == 0) {
										tempBool = userMinLV == username;
								} else if (userMaxLV != 0 && userMinLV == 0) {
										tempBool = userMaxLV > username;
								} else {
										tempBool = false;
								}
								break;
						case LieutenantConditionType.Crusades:
								int userMinCP = string.IsNullOrEmpty (min) ? 0 : Convert.ToInt32 (min);
								int userMaxCP = string.IsNullOrEmpty (max) ? 0 : Convert.ToInt32 (max);
								// Crusade bounds are parsed as signed int, while level bounds use
								// uint, so a negative bound string parses here but makes
								// Convert.ToUInt32 throw for level.
								int userCP = checkTarget.nCrusade;
								if (userMinCP != 0 && userMaxCP != 0) {
										tempBool = userMinCP <= userCP && userMaxCP > userCP;
								} else if (userMinCP != 0 && userMaxCP == 0) {
										tempBool = userMinCP == userCP;
								} else if (userMaxCP != 0 && userMinCP == 0) {
										tempBool = userMaxCP > userCP;
								} else {
										tempBool = false;
								}
								break;
						case LieutenantConditionType.UserPrestige:
								int userMinPrestige = string.IsNullOrEmpty (min) ? 0 : Convert.ToInt32 (min);
								int userMaxPrestige = string.IsNullOrEmpty (max) ? 0 : Convert.ToInt32 (max);
								int prestige = checkTarget.nPrestige;
								if (userMinPrestige != 0 && userMaxPrestige != 0) {
										tempBool = userMinPrestige <= prestige && userMaxPrestige > prestige;
								} else if (userMinPrestige != 0 && userMaxPrestige == 0) {
										tempBool = userMinPrestige == prestige;
								} else if (userMaxPrestige != 0 && userMinPrestige == 0) {
										tempBool = userMaxPrestige > prestige;
								} else {
										tempBool = false;
								}
								break;
						case LieutenantConditionType.UserBirthDay:
								tempBool = checkTarget.isBirthDay (serverTime);
								break;
						case LieutenantConditionType.Festival:
								// The bounds and the current date are "MM,dd" strings. The check
								// passes when both bounds are empty, when begin is empty and today
								// equals end, or when end is empty and today equals begin.
								// Otherwise both bounds must be present.
								string pFestivalBegiinTime = string.IsNullOrEmpty (min) ? string.Empty : min;
								string pFestivalEndTime = string.IsNullOrEmpty (max) ? string.Empty : max;
								string festivalNowTime = serverTime.ToString (_LIEUTENANTTALKDATA_.DATEPARSEFORMAT);
								if ((string.IsNullOrEmpty (pFestivalBegiinTime) && string.IsNullOrEmpty (pFestivalEndTime))
										|| (string.IsNullOrEmpty (pFestivalBegiinTime) && festivalNowTime == pFestivalEndTime)
										|| (festivalNowTime == pFestivalBegiinTime && string.IsNullOrEmpty (pFestivalEndTime))) {
										tempBool = true;
								} else if (!string.IsNullOrEmpty (pFestivalBegiinTime) 
										&& !string.IsNullOrEmpty (pFestivalEndTime)) {
										string[] parseBegin = pFestivalBegiinTime.Split (new char[]{','},
										StringSplitOptions.RemoveEmptyEntries);
										string[] parseEnd = pFestivalEndTime.Split (new char[]{','},
										StringSplitOptions.RemoveEmptyEntries);
										string[] parseNow = festivalNowTime.Split (new char[]{','},
										StringSplitOptions.RemoveEmptyEntries);
										// When both bounds are in the same month, the month must
										// match and the day must fall between begin and end
										// inclusive; e.g. "12,20" to "12,31" passes "12,25".
										if (Convert.ToInt32 (parseBegin [0]) == Convert.ToInt32 (parseEnd [0])) {
												tempBool = Convert.ToInt32 (parseBegin [0]) == Convert.ToInt32 (parseNow [0]) //check month
														&& Convert.ToInt32 (parseEnd [0]) == Convert.ToInt32 (parseNow [0]) //check month
														&& Convert.ToInt32 (parseBegin [1]) <= Convert.ToInt32 (parseNow [1]) //check day
														&& Convert.ToInt32 (parseEnd [1]) >= Convert.ToInt32 (parseNow [1]); //check day
										} else {
												// When the months differ, today must be on or after
												// begin and on or before end, comparing month first
												// and then day; e.g. "11,25" to "12,05" passes
												// "11,30" and "12,03" but not "11,20".
												tempBool = (Convert.ToInt32 (parseBegin [0]) < Convert.ToInt32 (parseNow [0]) //check month
														|| (Convert.ToInt32 (parseBegin [0]) == Convert.ToInt32 (parseNow [0]) && Convert.ToInt32 (parseBegin [1]) <= Convert.ToInt32 (parseNow [1]))) //check day
														&& (Convert.ToInt32 (parseEnd [0]) > Convert.ToInt32 (parseNow [0]) //check month
														|| (Convert.ToInt32 (parseEnd [0]) == Convert.ToInt32 (parseNow [0]) && Convert.ToInt32 (parseEnd [1]) >= Convert.ToInt32 (parseNow [1]))); //check day
										}
								} else {
										tempBool = false;
								}
								break;
						case LieutenantConditionType.TargetScenes:
								// An empty scene string maps to -1. The test also rejects
								// NoneScene and MainAwake as targets, so those scenes can never
								// satisfy this condition.
								GameManager.LevelFlows targetLevel = (GameManager.LevelFlows)(string.IsNullOrEmpty (min) 
										? -1 : Convert.ToInt32 (min));
								// Reads the loader's current scene statically, so this case does
								// not use the passed user or record.
								GameManager.LevelFlows nowLevel = GameManager.GLoader.g_CurrentSceneLevel;
								tempBool = nowLevel == targetLevel && targetLevel != GameManager.LevelFlows.NoneScene
								&& targetLevel != GameManager.LevelFlows.MainAwake;
								break;
						case LieutenantConditionType.TutorialsSteps:
								// Without a game record the step condition is false.
								if (checkTargetRecord == null) {
										tempBool = false;
								} else {
										int min_step = string.IsNullOrEmpty (min) ? 0 : Convert.ToInt32 (min);
										int max_step = string.IsNullOrEmpty (max) ? 0 : Convert.ToInt32 (max);
										int step = checkTargetRecord.theTutorialsSteps;
										if (min_step != 0 && max_step != 0) {
												tempBool = min_step <= step && max_step > step;
										} else if (min_step != 0 && max_step == 0) {
												tempBool = min_step == step;
										} else if (max_step != 0 && min_step == 0) {
												tempBool = max_step > step;
										} else {
												tempBool = false;
										}
								}
								break;
						case LieutenantConditionType.Interval://講評間隔（最小）
								if (checkTarget == null) {
										tempBool = false;
								} else {
										int minDays = string.IsNullOrEmpty (min) ? 0 : Convert.ToInt32 (min);
										int maxDays = string.IsNullOrEmpty (max) ? 0 : Convert.ToInt32 (max);
										// This is the number of days since the last login.
										// Convert.ToInt32 on a double rounds to the nearest whole
										// number with ties to even, so 2.5 days counts as 2 and
										// 2.6 days counts as 3.
										TimeSpan days = serverTime - checkTarget.finallogintime;
										int nowDay = Convert.ToInt32 (days.TotalDays);

										// With only min set, the days must be at least min (min 3
										// passes 3 or more). With a max, with or without min, the
										// test is min <= days < max. With neither set, the check
										// fails.
										if (minDays > 0 && maxDays == 0) {
												tempBool = minDays <= nowDay;
										} else if ((minDays > 0 && maxDays > 0) ||
											   (minDays == 0 && maxDays > 0)) {
												tempBool = minDays <= nowDay
												&& maxDays > nowDay;
										} else {
												tempBool = false;
										}
								}
								break;
						default:
								// Condition types not listed above never block a talk.
								tempBool = true;
								break;
						}
						return tempBool;
				}
				#endregion
				#region enum
				/// <summary>
				/// Callers in the data class treat Check_None as a pass, the same as Check_Success.
				/// </summary>
				public enum Resault : byte
				{
						Check_Success, //success
						Check_None, //nothing
						Check_Failure //failure
				}
				#endregion
		}
}
