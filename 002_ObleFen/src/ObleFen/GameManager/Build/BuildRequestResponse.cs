using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Build
{
    /// <summary>
    /// Reply of a building request (build, level up, destroy, cancel, speed up): the building as
    /// it now stands, and the town, user and records.
    /// </summary>
    public class BuildRequestResponse : ComplexTownResponseParams
    {
        public const string DATABUILD = "databuild";

        public BuildRequestResponse() : base() { }
        public BuildRequestResponse(JToken receivedJSONToken) : base(receivedJSONToken as JObject) { }

        /// <summary>Null when the reply has no building.</summary>
        public BuildUnit buildResponse { get { return getUnit<BuildUnit>(DATABUILD); } }
    }
}
