/*
 * Builds one building record per row of the building table and decides whether the default town
 * can build or upgrade to a given record. GetAll, GetData and GetDataWithTypeAndLevel each fill a
 * SQLSELECTCommand with conditions and turn its result into records through popOutData or
 * popOutDatas. The two condition getters read the ids in col_6 and fetch the records those ids
 * point to, caching each one. buildingFailedMessage uses those condition records along with the
 * town, castle, military, mercenary and resource state to build the first blocking reason as
 * localized text.
 */
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Town;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using ObleFen.GameManager.Mercenary;

namespace ObleFen.GameData.SQLBuilding
{
	/// <summary>
	/// Each instance holds one row. Its readonly fields are set at construction by calling
	/// GetUInt32, GetInt32, GetString and similar getters with a column name, so the values never
	/// change for the life of the object.
	/// </summary>
	public class _BUILDINGDATA_ : _GAMEDATA_<_BUILDINGDATA_>
	{
		/// <summary>
		/// These constants hold the table and column names. The queries and field initializers
		/// below repeat the same literals, so renaming a column means changing both places.
		/// </summary>
		private const string SQLITE = "building";

		private const string SQLITEID = "col_1";

		private const string SQLITETYPE = "col_2";

		private const string SQLITENAME = "col_3";

		private const string SQLITELEVEL = "col_4";

		private const string SQLITEMAXLIMITATION = "col_5";

		private const string SQLITECONDITION = "col_6";

		private const string SQLITEFOOD = "col_7";

		private const string SQLITEWATER = "col_8";

		private const string SQLITEWOOD = "col_9";

		private const string SQLITEMATERIAL = "col_10";

		private const string SQLITETIME = "col_11";

		private const string SQLITEPEOPLE = "col_12";

		private const string SQLITEOUTPUT = "col_13";

		private const string SQLITEPARAMETER = "col_14";

		private const string SQLITEPERCENTAGE = "col_15";

		private const string SQLITEPERCENTAGEVALUE = "col_16";

		private const string SQLITEDEOPENFUNCTION = "col_17";

		private const string SQLITEDESCRIPTION = "col_18";

		private const string SQLITETECHNOLOGYTIMERATE = "col_19";

		/// <summary>
		/// These fields cache the two condition lookups. Each cache is reloaded only when its uId
		/// no longer matches the id stored in m_uCondition, so repeated reads skip the query.
		/// </summary>
		[HideInInspector]
		private _BUILDINGDATA_ m_RecordMinConditionBuildingData;

		[HideInInspector]
		private _BUILDINGDATA_ m_RecordMaxConditionBuildingData;

		public readonly uint uId = GetUInt32("col_1");

		public readonly BuildType type = (BuildType)GetInt32("col_2");

		public readonly string pName = GetString("col_3");

		public readonly int nLevel = GetInt32("col_4");

		public readonly int nMaxLimitation = GetInt32("col_5");

		/// <summary>
		/// Any nonzero value in col_17 counts as true.
		/// </summary>
		public readonly bool isOpenFunction = GetInt32("col_17") == 0 ? false : true;

		public readonly string pDescription = GetString("col_18");

		/// <summary>
		/// Holds the condition ids from col_6. The getters below use this list only when it holds
		/// exactly two ids: the first is the lower-bound building and the second is the upper-bound
		/// building.
		/// </summary>
		protected readonly List<uint> m_uCondition = GetArrayUInt32("col_6");

		public readonly uint uNeedFood = GetUInt32("col_7");

		public readonly uint uNeedWater = GetUInt32("col_8");

		public readonly uint uNeedWood = GetUInt32("col_9");

		public readonly uint uNeedMaterial = GetUInt32("col_10");

		public readonly uint uEffect = GetUInt32("col_13");

		public readonly int nBuildingTime = GetInt32("col_11");

		public readonly int nNeedPeople = GetInt32("col_12");

		public readonly string pParameter = GetString("col_14");

		public readonly double fPercentage = GetDouble("col_15");

		public readonly int nPercentageValue = GetInt32("col_16");

		public readonly double fPercentTime = GetDouble("col_19");

		public _BUILDINGDATA_ minConditionBuildingData
		{
			get
			{
				// Any count other than exactly two, including an empty list, means there is no
				// condition pair, so the getter returns null.
				if (m_uCondition.Count <= 1 || m_uCondition.Count > 2)
				{
					return null;
				}
				if (m_RecordMinConditionBuildingData == null || m_RecordMinConditionBuildingData.uId != m_uCondition[0])
				{
					m_RecordMinConditionBuildingData = GetData(m_uCondition[0]);
				}
				return m_RecordMinConditionBuildingData;
			}
		}

		public _BUILDINGDATA_ maxConditionBuildingData
		{
			get
			{
				if (m_uCondition.Count <= 1 || m_uCondition.Count > 2)
				{
					return null;
				}
				if (m_RecordMaxConditionBuildingData == null || m_RecordMaxConditionBuildingData.uId != m_uCondition[1])
				{
					m_RecordMaxConditionBuildingData = GetData(m_uCondition[1]);
				}
				return m_RecordMaxConditionBuildingData;
			}
		}

		public float fTechnologyTimeRate
		{
			get
			{
				// A value of zero or below falls back to 100, which gives a rate of 1.0. For
				// example, 80 gives 0.8 and 150 gives 1.5.
				float num = fPercentTime <= 0.0 ? 100f : ((float)fPercentTime);
				return num / 100.0f;
			}
		}

		public string UnitSpriteName
		{
			get
			{
				// Integer division puts every ten levels under one sprite index. A Farmhouse at
				// level 9 gives Farmhouse_1, and at level 10 or 15 it gives Farmhouse_2.
				return type.ToString() + "_" + (nLevel / 10 + 1);
			}
		}

		public string needTime
		{
			get
			{
				string text = string.Empty;
				// Joins one localized format string for each nonzero unit. For example, 3725
				// seconds is 1 hour, 2 minutes and 5 seconds, so the day part is skipped. Zero
				// seconds yields an empty string.
				TimeSpan timeSpan = TimeSpan.FromSeconds(nBuildingTime);
				if (timeSpan.Days > 0)
				{
					text += string.Format(_STRINGDATA_.GetData(3107u).pString, timeSpan.Days);
				}
				if (timeSpan.Hours > 0)
				{
					text += string.Format(_STRINGDATA_.GetData(3108u).pString, timeSpan.Hours);
				}
				if (timeSpan.Minutes > 0)
				{
					text += string.Format(_STRINGDATA_.GetData(3109u).pString, timeSpan.Minutes);
				}
				if (timeSpan.Seconds > 0)
				{
					text += string.Format(_STRINGDATA_.GetData(3110u).pString, timeSpan.Seconds);
				}
				return text;
			}
		}

		public _BUILDINGDATA_()
		{
		}

		public static List<_BUILDINGDATA_> GetAll()
		{
			SQLSELECTCommand sQLSELECTCommand = new SQLSELECTCommand();
			// Selects every row of the table, with no condition.
			return popOutDatas(sQLSELECTCommand.getSQLiteCommand("building"));
		}

		public static _BUILDINGDATA_ GetData(uint uIndex)
		{
			SQLSELECTCommand sQLSELECTCommand = new SQLSELECTCommand();
			// Matches the id column exactly, and popOutData builds a single record from the
			// result.
			sQLSELECTCommand.pushConditionAND("col_1", uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
			return popOutData(sQLSELECTCommand.getSQLiteCommand("building"));
		}

		public static _BUILDINGDATA_ GetDataWithTypeAndLevel(BuildType checkType, int nLevel)
		{
			// The enum is compared by its integer value, because col_2 stores the type as a
			// number.
			int num = (int)checkType;
			SQLSELECTCommand sQLSELECTCommand = new SQLSELECTCommand();
			sQLSELECTCommand.pushConditionAND("col_2", num.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
			sQLSELECTCommand.pushConditionAND("col_4", nLevel.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
			return popOutData(sQLSELECTCommand.getSQLiteCommand("building"));
		}

		/// <summary>
		/// Returns why the town cannot reach targetNextBuildingData, or an empty string when
		/// nothing blocks it. targetBuildingData is the current level and is null for a new
		/// building. A null target yields only the 3324 text. The checks run in a fixed order, and
		/// each later check runs only while the builder is still empty, so the first failure
		/// decides the message.
		/// </summary>
		public static string buildingFailedMessage(_BUILDINGDATA_ targetBuildingData, _BUILDINGDATA_ targetNextBuildingData)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (targetNextBuildingData == null)
			{
				stringBuilder.Append(_STRINGDATA_.GetData(3324u).pString);
			}
			else
			{
				// All checks read from the default town and its castle.
				TownParams param = GData.Instance.GetParam<TownParams>();
				TownUnit defaultTown = param.GetDefaultTown();
				BuildParams param2 = GData.Instance.GetParam<BuildParams>();
				BuildUnit buildUnit = param2.FindCastle(defaultTown);
				GameRecordsParams param3 = GData.Instance.GetParam<GameRecordsParams>();
				MercenariesActivitiesParams param4 = GData.Instance.GetParam<MercenariesActivitiesParams>();
				int num;
				// With no game records the military count is 0. Otherwise the count is added to
				// the population total below.
				if (param3 == null)
				{
					num = 0;
				}
				else
				{
					num = (int)param3.getMilitaryCount(SQLUnit.ARMYTYPE.None, 0u);
				}
				uint num2 = (uint)num;
				uint num3 = 0u;
				// Sums uParam1 over every Occupy activity. This total also counts toward
				// population.
				if (param4 != null)
				{
					using (IEnumerator<MercenaryActivityParams> enumerator = param4.GetAll().GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							MercenaryActivityParams current = enumerator.Current;
							if (current.type == MERCENARYSTATE.Occupy)
							{
								num3 += current.uParam1;
							}
						}
					}
				}
				// The level condition applies only when both condition records resolve.
				if (targetNextBuildingData.minConditionBuildingData != null && targetNextBuildingData.maxConditionBuildingData != null)
				{
					bool flag = false;
					using (List<BuildUnit>.Enumerator enumerator2 = param2.FindAllTownBuilding(defaultTown).GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							BuildUnit current2 = enumerator2.Current;
							// A building passes when its type equals one of the two condition
							// types. If it has the lower-bound type, its level must be at least
							// that record's level. If it has the upper-bound type, its level must
							// be at most that record's level. One passing building anywhere in the
							// town is enough.
							if ((current2.type == targetNextBuildingData.minConditionBuildingData.type || current2.type == targetNextBuildingData.maxConditionBuildingData.type) && (current2.type != targetNextBuildingData.minConditionBuildingData.type || current2.buildinglevel >= targetNextBuildingData.minConditionBuildingData.nLevel) && (current2.type != targetNextBuildingData.maxConditionBuildingData.type || current2.buildinglevel <= targetNextBuildingData.maxConditionBuildingData.nLevel))
							{
								flag = true;
							}
						}
					}
					if (!flag)
					{
						// Reports the lower-bound building's name and level.
						stringBuilder.AppendFormat(_STRINGDATA_.GetData(3312u).pString, targetNextBuildingData.minConditionBuildingData.pName, targetNextBuildingData.minConditionBuildingData.nLevel.ToString());
					}
				}
				if (string.IsNullOrEmpty(stringBuilder.ToString()))
				{
					// A non-castle building cannot go above the castle's level. For example,
					// target level 6 with castle level 5 fails here.
					if (targetNextBuildingData.type != BuildType.Castle && targetNextBuildingData.nLevel > buildUnit.buildinglevel)
					{
						stringBuilder.Append(_STRINGDATA_.GetData(3308u).pString);
					}
					else
					{
						ulong uMaxPeople = defaultTown.uMaxPeople;
						ulong uAllPeople = defaultTown.uAllPeople;
						int nNeedPeople = targetNextBuildingData.nNeedPeople;
						int num4;
						// A new building has no current level, so none of its workers are counted
						// yet.
						if (targetBuildingData == null)
						{
							num4 = 0;
						}
						else
						{
							num4 = targetBuildingData.nNeedPeople;
						}
						// Only the added workers count. For example, max 100, current 90, next
						// level needs 8 and current level needs 5, military 4 and occupiers 2
						// gives 90+3+4+2 = 99, which passes. Houses skip this check.
						if ((long)uMaxPeople < (long)(uAllPeople + (ulong)((long)nNeedPeople - (long)num4) + num2 + num3) && targetNextBuildingData.type != BuildType.House)
						{
							stringBuilder.Append(_STRINGDATA_.GetData(3306u).pString);
						}
						else
						{
							if (defaultTown.nWater < (long)targetNextBuildingData.uNeedWater || defaultTown.nFood < (long)targetNextBuildingData.uNeedFood || defaultTown.nWood < (long)targetNextBuildingData.uNeedWood || defaultTown.nMaterial < (long)targetNextBuildingData.uNeedMaterial)
							{
								// Writes the header line once if any resource is short, then one
								// entry per short resource.
								stringBuilder.AppendLine(_STRINGDATA_.GetData(3301u).pString);
							}
							// Tracks whether an entry has already been written, so that each later
							// entry is preceded by a comma.
							bool flag2 = false;
							if (defaultTown.nWater < (long)targetNextBuildingData.uNeedWater)
							{
								stringBuilder.Append((!flag2) ? string.Empty : ", ");
								// Each entry shows the missing amount, which is the need minus the
								// stock, wrapped in the two bracketed tags.
								stringBuilder.AppendFormat(_STRINGDATA_.GetData(3302u).pString, "[FF0000]" + (targetNextBuildingData.uNeedWater - defaultTown.nWater) + "[FFFFFF]");
								flag2 = true;
							}
							if (defaultTown.nFood < (long)targetNextBuildingData.uNeedFood)
							{
								stringBuilder.Append((!flag2) ? string.Empty : ", ");
								stringBuilder.AppendFormat(_STRINGDATA_.GetData(3303u).pString, "[FF0000]" + (targetNextBuildingData.uNeedFood - defaultTown.nFood) + "[FFFFFF]");
								flag2 = true;
							}
							if (defaultTown.nWood < (long)targetNextBuildingData.uNeedWood)
							{
								stringBuilder.Append((!flag2) ? string.Empty : ", ");
								stringBuilder.AppendFormat(_STRINGDATA_.GetData(3304u).pString, "[FF0000]" + (targetNextBuildingData.uNeedWood - defaultTown.nWood) + "[FFFFFF]");
								flag2 = true;
							}
							if (defaultTown.nMaterial < (long)targetNextBuildingData.uNeedMaterial)
							{
								stringBuilder.Append((!flag2) ? string.Empty : ", ");
								stringBuilder.AppendFormat(_STRINGDATA_.GetData(3305u).pString, "[FF0000]" + (targetNextBuildingData.uNeedMaterial - defaultTown.nMaterial) + "[FFFFFF]");
								flag2 = true;
							}
						}
					}
				}
			}
			return stringBuilder.ToString();
		}
	}
}
