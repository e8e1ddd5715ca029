using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.GameActivityRecord
{
    /// <summary>
    /// The production rates of the running game events a reply carries.
    /// </summary>
    public class GameActivityRecordResponseParams : BaseParams
    {
        public const string DATAGAMEACTIVITYRECORD = "datagameactivityrecord";

        public GameActivityRecordResponseParams() : base() { }
        public GameActivityRecordResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// Rates of 1 when the reply has none.
        /// </summary>
        public GameActivityRecordParams gameActivityParam { get { return new GameActivityRecordParams(getObject(DATAGAMEACTIVITYRECORD)); } }
    }
}
