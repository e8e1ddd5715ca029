using Newtonsoft.Json.Linq;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Town
{
    /// <summary>
    /// Reply that changes a town (resources, people) besides the user and game records.
    /// </summary>
    public class ComplexTownResponseParams : ComplexUserResponseParams
    {
        public const string DATATOWN = "datatown";

        public ComplexTownResponseParams() : base() { }
        public ComplexTownResponseParams(string receivedJSONCode) : base(receivedJSONCode) { }
        public ComplexTownResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// Writes the reply's town fields into the given town.
        /// </summary>
        public void updateAboutTownParams(TownUnit target) { mergeInto(target, DATATOWN); }
    }
}
