using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Rank
{
    /// <summary>
    /// A user's place in the month's world-battle ranking (same fields as the day's).
    /// </summary>
    public class WorldBattleMonthUnit : WorldBattleDayUnit
    {
        public WorldBattleMonthUnit() : base() { }
        public WorldBattleMonthUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }
    }
}
