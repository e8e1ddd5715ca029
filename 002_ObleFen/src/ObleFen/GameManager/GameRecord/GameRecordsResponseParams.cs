using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Client;

namespace ObleFen.GameManager.GameRecord
{
    /// <summary>
    /// Reply that carries the game records the request changed; the base of the replies that
    /// also change the user, the town or other stored parts.
    /// </summary>
    public class GameRecordsResponseParams : BaseParams
    {
        #region Keys of the reply parts that several replies share
        public const string DATAGAMERECORDS = nameof(ClientParams.CLIENT_PARAM.datagamerecords);
        /// <summary>The whole mercenary list (the key the world-map replies already read).</summary>
        public const string DATAMERC = "datamerc";
        /// <summary>The mercenaries the request changed.</summary>
        public const string DATAMERCENARIES = nameof(ClientParams.CLIENT_PARAM.datamercenaries);
        public const string DATAMERCENARY = "datamercenary";
        /// <summary>Mercenary activities (the key the conscription reply already reads).</summary>
        public const string DATAMERCACTIVITIES = nameof(ClientParams.CLIENT_PARAM.datamercactivities);
        public const string DATAMERCACTIVITY = "datamercactivity";
        /// <summary>The items the request changed (the key the store replies already read).</summary>
        public const string DATAITEMS = nameof(ClientParams.CLIENT_PARAM.dataitems);
        public const string DATADELITEMS = "datadelitems";
        public const string DATAWORLDUNIT = "dataworldunit";
        #endregion

        /// <summary>
        /// The changed records, for GameRecordsParams.replace; null when the reply has none.
        /// </summary>
        public GameRecordsParams effectGameRecords { get { JArray a = getArray(DATAGAMERECORDS); return a == null ? null : new GameRecordsParams(a); } }

        public GameRecordsResponseParams() : base() { }
        public GameRecordsResponseParams(string receivedJSONCode) : base(receivedJSONCode) { }
        public GameRecordsResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// The object part under key as a T; null when absent.
        /// </summary>
        protected T getUnit<T>(string key) where T : BaseParams, new()
        {
            JObject o = getObject(key);
            if (o == null) return null;
            T unit = new T();
            unit.JSONReload(o);
            return unit;
        }

        /// <summary>
        /// The object part under key holds the new values of the fields that changed: they replace
        /// the target's (arrays whole), the other fields stay. Nothing happens when either is missing.
        /// </summary>
        protected void mergeInto(BaseParams target, string key)
        {
            JObject o = getObject(key);
            if (target == null || o == null) return;
            JObject merged = (JObject)target.jsonObject.DeepClone();
            merged.Merge(o, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            target.JSONReload(merged);
        }
    }
}
