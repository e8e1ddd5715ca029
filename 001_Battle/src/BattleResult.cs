/*
 * Holds a battle's troop totals for both sides, which are summed as each side's mercenary list is
 * assigned.
 */
using System.Collections.Generic;
using ObleFen;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;

public class BattleResult : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Current and maximum troop counts per side, accumulated by the list setters below.
    /// </summary>
    public int assaultCount = 0;
    public int enemyCount = 0;
    public int assaultMaxCount = 0;
    public int enemyMaxCount = 0;
    public int assaultDeCount = 0;
    public int enemyDeCount = 0;

    List<MercenaryUnit> m_AssaultMercenaries = new List<MercenaryUnit>();
    List<EnemyMercenaryUnit> m_EnemyMercenaries = new List<EnemyMercenaryUnit>();

    public List<MercenaryUnit> assaultMercenaries
    {
        get { return this.m_AssaultMercenaries; }
        // Assigning a list adds each unit's uMilitaryCount and uMaxMilitaryCount to the counters
        // without resetting them. For example, units with 30/50 and 20/40 raise assaultCount by 50
        // and assaultMaxCount by 90, and assigning again adds once more.
        set
        {
            this.m_AssaultMercenaries = value;

            if (value.Count > 0)
            {
                foreach (var item in value)
                {
                    this.assaultCount += (int)item.uMilitaryCount;
                    this.assaultMaxCount += (int)item.uMaxMilitaryCount;
                }
            }

        }
    }

    public List<EnemyMercenaryUnit> enemyMercenaries
    {
        get { return this.m_EnemyMercenaries; }
        // The enemy side accumulates the same way, using UnitCount and MaxUnitCount.
        set
        {
            this.m_EnemyMercenaries = value;

            if (value.Count > 0)
            {
                foreach (var item in value)
                {
                    this.enemyCount += (int)item.UnitCount;
                    this.enemyMaxCount += (int)item.MaxUnitCount;
                }
            }
        }
    }
}
