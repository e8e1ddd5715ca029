/*
 * Reads four production rates from a reply and falls back to 1.0 for any rate the reply does not
 * carry.
 */
using System;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.GameActivityRecord
{
    /// <summary>
    /// Rates the running game events put on the towns' production (1 = unchanged).
    /// </summary>
    public class GameActivityRecordParams : BaseParams
    {
        public const string FOODRATEPARAMS = "foodrate";
        public const string WATERRATEPARAMS = "waterrate";
        public const string WOODRATEPARAMS = "woodrate";
        public const string MATERIALRATEPARAMS = "materialrate";

        public GameActivityRecordParams() : base() { }
        public GameActivityRecordParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// The existence check runs before getFloat, so a missing key gives 1.0. For example, a
        /// reply with only "foodrate" at 1.5 gives 1.5 for food and 1.0 for water, wood and
        /// material.
        /// </summary>
        private float rate(string key) { JToken t; return CheckIsExist(key, out t) ? getFloat(key) : 1.0f; }

        public float FoodGenerateTotalRate { get { return rate(FOODRATEPARAMS); } }
        public float WaterGenerateTotalRate { get { return rate(WATERRATEPARAMS); } }
        public float WoodGenerateTotalRate { get { return rate(WOODRATEPARAMS); } }
        public float MaterialGenerateTotalRate { get { return rate(MATERIALRATEPARAMS); } }
    }
}
