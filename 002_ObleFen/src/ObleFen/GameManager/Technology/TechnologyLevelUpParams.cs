using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Technology
{
    /// <summary>
    /// Reply of starting a technology level-up: the town's resources and the changed records.
    /// </summary>
    public class TechnologyLevelUpParams : ComplexTownResponseParams
    {
        public TechnologyLevelUpParams() : base() { }
        public TechnologyLevelUpParams(JObject receivedJSONObject) : base(receivedJSONObject) { }
    }
}
