/*
 * Reads one settled point purchase from a reply: the cash paid and the points added as unsigned
 * numbers, and the process time under "time". IabPurchaseMonthUnit reads its purchase time from
 * that same "time" key.
 */
using System;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.IabHalper
{
    /// <summary>
    /// One settled point purchase: cash paid, points given and when.
    /// </summary>
    public class IabPurchasedUnit : BaseParams
    {
        public const string COSTCASHS = "costcashs";
        public const string ADDPOINTS = "addpoints";
        public const string TIME = "time";

        public IabPurchasedUnit() : base() { }
        public IabPurchasedUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uCostCashs { get { return getUInt(COSTCASHS); } }
        public uint uAddPoints { get { return getUInt(ADDPOINTS); } }
        public DateTime processDateTime { get { return getTime(TIME); } }
    }
}
