using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;

namespace ObleFen.GameManager.Mercenary
{
    /// <summary>
    /// Reply of dismissing a mercenary: the dismissed mercenary and the changed records.
    /// </summary>
    public class MercenaryDismissResponse : GameRecordsResponseParams
    {
        public MercenaryDismissResponse() : base() { }
        public MercenaryDismissResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public MercenaryUnit deleteMercenary { get { return getUnit<MercenaryUnit>(DATAMERCENARY); } }
    }
}
