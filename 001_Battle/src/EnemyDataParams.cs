using System;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;

/// <summary>
/// One enemy mercenary of a battle as the server sends it.
/// </summary>
public class EnemyDataParams : BaseParams
{
    public const string MERCDATAID = MercenaryUnit.DATAIDPARAMS;
    public const string UNITID = MercenaryUnit.UNITNUMBERPARAMS;
    public const string LEVEL = MercenaryUnit.LEVELPARAMS;
    public const string FORCECOUNT = MercenaryUnit.MILITARYPARAMS;
    public const string ATKPOINTS = MercenaryUnit.ATKPOINTSPARAMS;
    public const string DEFPOINTS = MercenaryUnit.DEFPOINTSPARAMS;
    public const string ATKRATE = "atkrate";
    public const string DEFRATE = "defrate";
    public const string EQUIPITEM = MercenaryUnit.EQUIPITEMPARAMS;

    public EnemyDataParams() : base() { }
    public EnemyDataParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>Troops the enemy has; 0 means it fights at the count its level gives.</summary>
    public uint uEnemyForceCount { get { return getUInt(FORCECOUNT); } }

    /// <summary>
    /// The battle unit; null when its table rows are missing or its level is 0. Missing rates are 1.
    /// </summary>
    public EnemyMercenaryUnit enemyMercenaryUnit
    {
        get
        {
            JToken t;
            return EnemyMercenaryUnit.Instance(getUInt(MERCDATAID), getUInt(UNITID), getUInt(LEVEL), uEnemyForceCount,
                getUInt(ATKPOINTS), getUInt(DEFPOINTS),
                CheckIsExist(ATKRATE, out t) ? getFloat(ATKRATE) : 1f, CheckIsExist(DEFRATE, out t) ? getFloat(DEFRATE) : 1f,
                getUInt(EQUIPITEM));
        }
    }
}
