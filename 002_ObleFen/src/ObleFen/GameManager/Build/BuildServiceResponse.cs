using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Build
{
    /// <summary>
    /// Reply of checking or finishing building work: the buildings it changed, and the town, user
    /// and records.
    /// </summary>
    public class BuildServiceResponse : ComplexTownResponseParams
    {
        public const string DATABUILDS = "databuilds";

        public BuildServiceResponse() : base() { }
        public BuildServiceResponse(JToken receivedJSONToken) : base(receivedJSONToken as JObject) { }

        /// <summary>Null when no building changed.</summary>
        public BuildParams effectbuildings { get { JArray a = getArray(DATABUILDS); return a == null ? null : new BuildParams(a); } }
    }
}
