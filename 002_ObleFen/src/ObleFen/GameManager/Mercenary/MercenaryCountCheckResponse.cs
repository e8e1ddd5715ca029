using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.MercenariesActivities;

namespace ObleFen.GameManager.Mercenary
{
    /// <summary>
    /// Reply of checking the mercenary count against the server's: when they differ the server
    /// sends its mercenary ids, the whole list and activities, and the user's records.
    /// </summary>
    public class MercenaryCountCheckResponse : GameRecordsResponseParams
    {
        public const string NEEDUPDATE = "needupdate";
        public const string MERCIDS = "mercids";

        public MercenaryCountCheckResponse() : base() { }
        public MercenaryCountCheckResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public bool bNeedUpdate { get { return getBool(NEEDUPDATE); } }
        public GameRecordsParams userGameRecord { get { return effectGameRecords; } }
        public MercenariesParams mercAllParams { get { JArray a = getArray(DATAMERC); return a == null ? null : new MercenariesParams(a); } }
        public MercenariesActivitiesParams mercNewActivitiesParams { get { JArray a = getArray(DATAMERCACTIVITIES); return a == null ? null : new MercenariesActivitiesParams(a); } }

        /// <summary>
        /// The ids of the mercenaries the server holds; empty when absent.
        /// </summary>
        public List<uint> mercenarIDS
        {
            get
            {
                List<uint> ids = new List<uint>();
                JArray a = getArray(MERCIDS);
                if (a != null) foreach (JToken t in a) ids.Add(System.Convert.ToUInt32(t.ToString()));
                return ids;
            }
        }
    }
}
