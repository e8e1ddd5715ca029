/*
 * Runs a whole automatic battle between the player's mercenaries and enemy units inside the
 * constructor. It then exposes the survivors and a round-by-round report as server post
 * parameters. Each of up to ten rounds has two phases: first the enemies strike, then the player's
 * units strike back with counter-strikes allowed. startOneRound scores each exchange and applies
 * the damage to the live units, and the report records every exchange as it happens.
 */
using System.Collections.Generic;
using ObleFen.Common.BATTLE_DEFINE;
using ObleFen.GameData;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.TechnologyForBuild;
using UnityEngine;
using ObleFen.ScriptTools;
using Newtonsoft.Json.Linq;

namespace ObleFen.ScriptTools.Battle
{
	/// <summary>
	/// 士兵战斗方式
	/// </summary>
	public class MercenaryAutoCombats
	{

		LinkedList<BattleUnit> m_Assaults = new LinkedList<BattleUnit>();

		LinkedList<BattleUnit> m_Enemys = new LinkedList<BattleUnit>();

		BattleReportDetails m_BattleResult = new BattleReportDetails();

		
		public MercenaryAutoCombats( List<MercenaryUnit> Assaults , List< EnemyMercenaryUnit > enemys )
		{
			//生成BattleUnit,转换数据结构
			foreach (var _assault in Assaults)
			{
				m_Assaults.AddLast(new BattleUnit(_assault));
			}

			foreach (var _enemy in enemys)
			{
				m_Enemys.AddLast(new BattleUnit(_enemy));
			}

		
			//进入10个回合的交战
			for (int rounds = 1; rounds <= 10 && m_Assaults.Count > 0 && m_Enemys.Count > 0; rounds++)
			{
				bool theFlag = false;

				//第一次攻防
				var eachEnemyT = m_Enemys.First;
				var eachAssaultE = m_Assaults.First;
				// Every enemy attacks in turn, but the defending unit changes only when it falls.
				// With A1, A2 against E1, E2, E3, A1 faces E1, E2 and E3 until it drops, and then
				// A2 takes the remaining attackers.
				while (eachEnemyT != null && eachAssaultE != null)
				{
					var currentRouds = startOneRound(eachEnemyT.Value, eachAssaultE.Value, false);
					// Units are removed based on the troop count of their copy in the result. The
					// next node is taken before Remove so the walk can continue.
					if (currentRouds.currentAttacker.aftertMilitaryCount <= 0)
					{
						var nodeEnemy= eachEnemyT.Next;
						m_Enemys.Remove(eachEnemyT);
						eachEnemyT = nodeEnemy;
					}else{
						eachEnemyT = eachEnemyT.Next;
					}
					
					if (currentRouds.currentDefender.aftertMilitaryCount <= 0)
					{
						var nodeAssault = eachAssaultE.Next;
						m_Assaults.Remove(eachAssaultE);
						eachAssaultE = nodeAssault;
					}

					m_BattleResult.pushOneRound(rounds, theFlag, currentRouds, false);
				}

				theFlag = !theFlag;
				var assaultTeamChance = m_Assaults.First;
				var enemyTeamChance = m_Enemys.First;
				// Roles swap here: each player unit attacks the front surviving enemy, which is
				// replaced only when its troops reach zero.
				while (assaultTeamChance != null && enemyTeamChance != null)
				{
					var currentRouds = startOneRound(assaultTeamChance.Value, enemyTeamChance.Value, true);
					
					if (currentRouds.currentAttacker.aftertMilitaryCount <= 0)
					{
						var nodeAssault= assaultTeamChance.Next;
						m_Assaults.Remove(assaultTeamChance);
						assaultTeamChance = nodeAssault;
					}else{
						assaultTeamChance = assaultTeamChance.Next;
					}
					
					if (currentRouds.currentDefender.aftertMilitaryCount <= 0)
					{
						var nodeEnemy = enemyTeamChance.Next;
						m_Enemys.Remove(enemyTeamChance);
						enemyTeamChance = nodeEnemy;
					}

					m_BattleResult.pushOneRound(rounds, theFlag, currentRouds, true);
				}

			}

		}

		/// <summary>
		/// 向服务器提交的自动战斗道具的包装
		/// </summary>
		public Dictionary<string, string > autoBattlePostParams
		{
			get{

				Dictionary<string, string> postData = new Dictionary<string, string>();
				
				int i = 1;
				foreach (BattleUnit assautlUnit in m_Assaults)
				{
					var assaultMercenaryUnitCC = assautlUnit.mercenaryUnit;
					postData.Add(string.Format("mercid{0}", i), assaultMercenaryUnitCC.uId.ToString());
					postData.Add(string.Format("mercid{0}units", i), assautlUnit.aftertMilitaryCount.ToString());
					i ++;
				}
				// i ends one past the last index. Two survivors give mercid1, mercid2 and
				// merccount 2, and no survivors give merccount 0.
				postData.Add("merccount", ( i - 1 ).ToString());
				
				
				int j = 1;
				foreach (BattleUnit enemyUnit in m_Enemys)
				{
					var enemyMercenaryUnitCC = enemyUnit.activeMercenaryData;
					postData.Add(string.Format("enemy{0}", j), enemyMercenaryUnitCC.uId.ToString());
					postData.Add(string.Format("enemy{0}units", j), enemyUnit.aftertMilitaryCount.ToString());
					j ++;
				}
				postData.Add("enemycount", ( j - 1 ).ToString());

				postData.Add("reportdetails", m_BattleResult.jsonenCode);

				
				return postData;
			}
		}
		

		private MercenaryCombatResult startOneRound(BattleUnit attacker , BattleUnit defender , bool bSquelchAble)
		{
			var mercenaryCombat = new MercenaryCombatResult(attacker, defender);
			
			var skillDamage = mercenaryCombat.uSkillDamage;
			var skillSquelchDamage = mercenaryCombat.uSkillSquelchDamage;
			
			BattleUnit adfender = mercenaryCombat.currentDefender;
			
			// Damage goes both to the live unit in the list and to its copy in the result. Later
			// exchanges therefore see it, and the report shows the count after the hit.
			defender.uTotalDamage += skillDamage;
			adfender.uTotalDamage += skillDamage;

			// The counter-strike happens only in the second phase, and only while the defender
			// still has troops after taking the hit. Its damage was read before the hit was added.
			if (bSquelchAble && adfender.aftertMilitaryCount > 0)
			{
				BattleUnit abttacker = mercenaryCombat.currentAttacker;
				attacker.uTotalDamage += skillSquelchDamage;
				abttacker.uTotalDamage += skillSquelchDamage;
			}
			
			return mercenaryCombat;

		}
		
		
		
		

	}
}
