using Newtonsoft.Json.Linq;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Mercenary
{
    /// <summary>
    /// Reply of conscripting troops: the mercenary, its activity, town, user and records.
    /// </summary>
    public class MercenaryConscriptionResponse : ComplexTownResponseParams
    {
        public MercenaryConscriptionResponse() : base() { }
        public MercenaryConscriptionResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public MercenaryUnit effectMercenary { get { return getUnit<MercenaryUnit>(DATAMERCENARY); } }
        public MercenaryActivityParams effectMercenaryActivity { get { return getUnit<MercenaryActivityParams>(DATAMERCACTIVITY); } }
    }
}
