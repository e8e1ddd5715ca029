using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.NewRequest;

namespace ObleFen.GameManager.Post
{
    /// <summary>
    /// Reply of taking one post: the post taken, what it brought (a mercenary or the whole item
    /// bag), whether there was room for it, and the menu news.
    /// </summary>
    public class ReceiverPostObject : BaseParams
    {
        public const string DATARECRUIT = "datarecruit";
        public const string DATADELPOST = "datadelpost";
        public const string ITEMSPACEENOUGH = "itemspaceenough";
        public const string MERCSPACEENOUGH = "mercspaceenough";

        public ReceiverPostObject() : base() { }
        public ReceiverPostObject(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// The mercenary the post brought; an empty unit when it brought none.
        /// </summary>
        public RecruitUnit recruitMercenary { get { return new RecruitUnit(getObject(DATARECRUIT)); } }
        public AllItemsParams allItemParams { get { JArray a = getArray(AllItemsParams.PARAMETER_NAMES[(int)AllItemsParams.PARAMETERS.dataitems]); return a == null ? null : new AllItemsParams(a); } }
        public PostUnit delPost { get { JObject o = getObject(DATADELPOST); return o == null ? null : new PostUnit(o); } }
        public bool isItemSpaceEnough { get { return getBool(ITEMSPACEENOUGH); } }
        public bool isMercSpaceEnough { get { return getBool(MERCSPACEENOUGH); } }
        public NewRequestesParams newRequest { get { NewRequestesParams p = new NewRequestesParams(m_JsonObject); return p.hasNewRequest ? p : null; } }
    }
}
