/*
 * Reads the reply to taking all posts. Each property builds a fresh wrapper over one part of the
 * JSON and returns null when that part is missing, so callers must check each one before use.
 */
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.NewRequest;

namespace ObleFen.GameManager.Post
{
    /// <summary>
    /// Reply of taking all posts: the posts taken, the mercenaries they brought, the whole item
    /// bag and the menu news.
    /// </summary>
    public class ReceiverAllPostObject : BaseParams
    {
        public const string DATARECRUITS = "datarecruits";
        public const string DATADELPOSTS = "datadelposts";

        public ReceiverAllPostObject() : base() { }
        public ReceiverAllPostObject(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public ArrayParams<RecruitUnit> recruitMercenaries { get { JArray a = getArray(DATARECRUITS); return a == null ? null : new ArrayParams<RecruitUnit>(a); } }
        /// <summary>
        /// Uses the item key that AllItemsParams names itself, so this bag is read the same way as
        /// in a normal item reply.
        /// </summary>
        public AllItemsParams allItemParam { get { JArray a = getArray(AllItemsParams.PARAMETER_NAMES[(int)AllItemsParams.PARAMETERS.dataitems]); return a == null ? null : new AllItemsParams(a); } }
        public PostArrayParams delPosts { get { JArray a = getArray(DATADELPOSTS); return a == null ? null : new PostArrayParams(a); } }
        /// <summary>
        /// Wraps the whole reply, so each read also raises NewRequestesParams' shared last-update
        /// time.
        /// </summary>
        public NewRequestesParams newRequest { get { NewRequestesParams p = new NewRequestesParams(m_JsonObject); return p.hasNewRequest ? p : null; } }
    }
}
