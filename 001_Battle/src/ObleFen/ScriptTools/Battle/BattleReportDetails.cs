/*
 * Collects the exchanges of a battle grouped by round number and serializes them as compact JSON.
 * Each round keeps its exchanges in a queue, in the order pushOneRound received them. jsonenCode
 * then writes one object per round, holding the attacker and defender snapshots of each exchange.
 */
using System;
using System.Collections.Generic;
using ObleFen.GameManager.Mercenary;
using Newtonsoft.Json.Linq;

namespace ObleFen.ScriptTools.Battle
{
	public class BattleReportDetails
	{
		Dictionary<int, Queue<OneRoundsActive>> m_BattleDetails = new Dictionary<int, Queue<OneRoundsActive>>();
		
		public BattleReportDetails()
		{

		}

		public void pushOneRound(int roundCount, bool bIsAssault, MercenaryCombatResult currentRoundsResult, bool bSquelchAble)
		{
			Queue<OneRoundsActive> details = null;

			// The first exchange of a round creates that round's queue, and later exchanges with
			// the same round number join it.
			if (!m_BattleDetails.TryGetValue(roundCount, out details))
			{
				details = new Queue<OneRoundsActive>();

				m_BattleDetails.Add(roundCount, details);
			}

			details.Enqueue(new OneRoundsActive(bIsAssault, bSquelchAble, currentRoundsResult));
		}

		public string jsonenCode
		{
			get
			{
				JArray battleDetails = new JArray();

				foreach (var kvp in m_BattleDetails)
				{
					JArray _details = new JArray();

					foreach (var details in kvp.Value)
					{
						var jObj = new JObject();
						jObj.Add("isassault", details.isAssault);
						jObj.Add("attacker", transformAsJObject(details.currentRoundsResult.currentAttacker));
						jObj.Add("defender", transformAsJObject(details.currentRoundsResult.currentDefender));

						_details.Add(jObj);
					}

					// Each round becomes an object of the form {"rounds":3,"details":[...]}, one
					// for each key in the dictionary.
					var jObjRounds = new JObject();
					jObjRounds.Add("rounds", kvp.Key);
					jObjRounds.Add("details", _details);

					battleDetails.Add(jObjRounds);
				}

				// Removes every space, form feed, newline, carriage return, tab and vertical tab
				// from the serialized text, including any inside string values, which leaves
				// single-line JSON.
				System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("[ \f\n\r\t\v]");

				return r.Replace(battleDetails.ToString(), "");
			}
		}

		private static JObject transformAsJObject(BattleUnit theUnit)
		{
			var unitData = new JObject();

			unitData.Add("mercenary", theUnit.activeMercenaryData.uId);
			unitData.Add("unit", theUnit.activeMercenaryUnitData.uId);
			unitData.Add("unitbeforecount", theUnit.beforeMilitaryCount);
			unitData.Add("unitaftercount", theUnit.aftertMilitaryCount);
			// skill and skilllevel are written only when the unit used a skill. Otherwise the
			// entry holds just the mercenary id, unit id and the two troop counts.
			if (theUnit.currentskill != null)
			{
				unitData.Add("skill", theUnit.currentskill.uId);
				unitData.Add("skilllevel", theUnit.useSkillLevel);
			}

			return unitData;
		}
	}
	
	/// <summary>
	/// 单次攻防数据
	/// </summary>
	public class OneRoundsActive
	{
		bool m_IsSquelchAble/*是否突袭*/, m_IsAssault/*是否是攻击方*/;
		MercenaryCombatResult m_CurrentRoundsResult;

		public OneRoundsActive(bool bIsAssault, bool bIsSquelchAble, MercenaryCombatResult currentRoundsResult)
		{
			m_IsAssault = bIsAssault;
			m_IsSquelchAble = bIsSquelchAble;

			m_CurrentRoundsResult = currentRoundsResult;
		}

		public bool isSquelchAble{
			get{
				return m_IsSquelchAble;
			}
		}
		public bool isAssault{
			get{
				return m_IsAssault;
			}
		}

		public MercenaryCombatResult currentRoundsResult{
			get{
				return m_CurrentRoundsResult;
			}
		}
	}
}
