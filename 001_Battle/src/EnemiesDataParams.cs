using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;

/// <summary>
/// The enemies of a battle, in the server's order.
/// </summary>
public class EnemiesDataParams : ArrayParams<EnemyDataParams>
{
    public EnemiesDataParams() : base() { }
    public EnemiesDataParams(JArray receivedJSONArray) : base(receivedJSONArray) { }

    /// <summary>
    /// The battle units, leaving out the enemies whose table rows are missing.
    /// </summary>
    public List<EnemyMercenaryUnit> getAllEnemyMercenaryUnit()
    {
        List<EnemyMercenaryUnit> units = new List<EnemyMercenaryUnit>();
        foreach (EnemyDataParams each in m_Units)
        {
            EnemyMercenaryUnit unit = each.enemyMercenaryUnit;
            if (unit != null) units.Add(unit);
        }
        return units;
    }
}
