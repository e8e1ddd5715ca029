using Newtonsoft.Json.Linq;
using ObleFen.GameManager.TechnologyForBuild;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Technology
{
    /// <summary>
    /// Reply of starting a technology level-up: the technology as it now stands, the town's
    /// resources and the changed records.
    /// </summary>
    public class TechnologyLevelUpParams : ComplexTownResponseParams
    {
        public const string DATATECHNOLOGYFORBUILD = "datatechnologyforbuild";

        public TechnologyLevelUpParams() : base() { }
        public TechnologyLevelUpParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Null when the reply has no technology.</summary>
        public TechnologyForBuildUnit datatechnologyForBuild { get { return getUnit<TechnologyForBuildUnit>(DATATECHNOLOGYFORBUILD); } }
    }
}
