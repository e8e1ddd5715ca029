using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Mercenary
{
    /// <summary>
    /// Reply of recruiting: the mercenaries recruited (normal and special) or sent to the post box
    /// when there is no room, the prize items and their posts, the recruit items used, the user,
    /// the records and the new-content markers.
    /// </summary>
    public class RecruitComplexMercenary : ComplexUserResponseParams
    {
        public const string DATARECRUITS = "datarecruits";
        public const string DATASPECIALRECRUITS = "dataspecialrecruits";
        public const string DATARECRUITPOSTS = "datarecruitposts";
        public const string DATASPECIALRECRUITPOSTS = "dataspecialrecruitposts";
        public const string DATAITEMPOSTS = "dataitemposts";
        public const string DATAPRIZEITEMS = "dataprizeitems";

        public RecruitComplexMercenary() : base() { }
        public RecruitComplexMercenary(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>The lists below are empty when the reply lacks them.</summary>
        public ArrayParams<RecruitUnit> allMerc { get { return new ArrayParams<RecruitUnit>(getArray(DATARECRUITS)); } }
        public ArrayParams<RecruitUnit> allSpMerc { get { return new ArrayParams<RecruitUnit>(getArray(DATASPECIALRECRUITS)); } }
        public PostArrayParams allPost { get { return new PostArrayParams(getArray(DATARECRUITPOSTS)); } }
        public PostArrayParams allSpPost { get { return new PostArrayParams(getArray(DATASPECIALRECRUITPOSTS)); } }
        public PostArrayParams itemaAllPost { get { return new PostArrayParams(getArray(DATAITEMPOSTS)); } }
        public AllItemsParams itemaAllParams { get { return new AllItemsParams(getArray(DATAPRIZEITEMS)); } }
        /// <summary>Null when no item changed or went.</summary>
        public AllItemsParams allItemsNeedToUpdate { get { JArray a = getArray(DATAITEMS); return a == null ? null : new AllItemsParams(a); } }
        public AllItemsParams allItemsNeedToDelete { get { JArray a = getArray(DATADELITEMS); return a == null ? null : new AllItemsParams(a); } }
        public NewRequestesParams newRequest { get { return new NewRequestesParams(jsonObject); } }
    }
}
