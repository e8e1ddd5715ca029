using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.MercenariesActivities;

namespace ObleFen.GameManager.RefreshWorld
{
    /// <summary>
    /// Reply of refreshing the world map: the world units changed since the update time sent,
    /// the new update time, the user's activities and the units with battles going on.
    /// </summary>
    public class RefreshWorldParams : BaseParams
    {
        public const string WORLDUPDATETIME = nameof(ClientParams.CLIENT_PARAM.worldupdatetime);
        public const string DATAWORLDS = nameof(ClientParams.CLIENT_PARAM.dataworlds);
        public const string DATAMERCACTIVITIES = GameRecord.GameRecordsResponseParams.DATAMERCACTIVITIES;
        public const string DATAWORLDBATTLES = "dataworldbattles";

        public RefreshWorldParams() : base() { }
        public RefreshWorldParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// Stores the reply: changed world units replace the held ones, the update time goes to
        /// the login data for the next refresh, and the activity and battle lists replace the
        /// held lists when the reply has them.
        /// </summary>
        public void UpdateAllWorldMapInformation()
        {
            JToken t;
            GData data = GData.Instance;
            JArray worlds = getArray(DATAWORLDS);
            if (worlds != null)
            {
                WorldParams held = data.GetParam<WorldParams>();
                if (held == null) data.SetParam<WorldParams>(new WorldParams(worlds));
                else foreach (WorldUnit each in new WorldParams(worlds).GetAll()) held.replaceOne(each);
            }
            ClientParams client = data.GetParam<ClientParams>();
            if (client != null && CheckIsExist(WORLDUPDATETIME, out t)) client.jsonObject[WORLDUPDATETIME] = t;
            JArray activities = getArray(DATAMERCACTIVITIES);
            if (activities != null) data.SetParam<MercenariesActivitiesParams>(new MercenariesActivitiesParams(activities));
            JArray battles = getArray(DATAWORLDBATTLES);
            if (battles != null) data.SetParam<ActivityAllWorldParams>(new ActivityAllWorldParams(battles));
        }
    }
}
