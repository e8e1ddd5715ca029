using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// Reply of an occupation step: the town, user, changed mercenaries and records, the world
    /// unit and the activities that follow.
    /// </summary>
    public class OccupyResultParams : ComplexTownResponseParams
    {
        public OccupyResultParams() : base() { }
        public OccupyResultParams(JToken receivedJSONToken) : base(receivedJSONToken as JObject) { }

        /// <summary>Null when no mercenary changed.</summary>
        public MercenariesParams effectMercs { get { JArray a = getArray(DATAMERCENARIES); return a == null ? null : new MercenariesParams(a); } }
        public WorldUnit processWorldUnit { get { return getUnit<WorldUnit>(DATAWORLDUNIT); } }
        /// <summary>Empty when the reply has no activities.</summary>
        public MercenariesActivitiesParams allActivities { get { return new MercenariesActivitiesParams(getArray(DATAMERCACTIVITIES)); } }
    }
}
