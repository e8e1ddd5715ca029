using Newtonsoft.Json.Linq;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// Reply of speeding up or cancelling a world battle: the user, records, the activities that
    /// follow and whether the battle starts now.
    /// </summary>
    public class WorldBattleChangeResponseParams : ComplexUserResponseParams
    {
        public WorldBattleChangeResponseParams() : base() { }
        public WorldBattleChangeResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public bool startBattle { get { return getBool(ArmyBattleResponseParams.STARTBATTLE); } }
        /// <summary>Empty when the reply has no activities.</summary>
        public MercenariesActivitiesParams activitiesParams { get { return new MercenariesActivitiesParams(getArray(DATAMERCACTIVITIES)); } }
    }
}
