using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Item
{
    /// <summary>
    /// Reply of using an item (or of a battle that gave items): the items changed and used up, the
    /// mercenaries and skills it changed, the posts and new-content markers, and the user, town
    /// and records.
    /// </summary>
    public class ItemUsedResponse : ComplexTownResponseParams
    {
        public const string DATAMERCSKILLS = RecruitUnit.DATAMERCSKILLS;

        public ItemUsedResponse() : base() { }
        public ItemUsedResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Each list is null when the reply lacks it.</summary>
        public AllItemsParams allItemsNeedToUpdate { get { JArray a = getArray(DATAITEMS); return a == null ? null : new AllItemsParams(a); } }
        public AllItemsParams allItemsNeedToDelete { get { JArray a = getArray(DATADELITEMS); return a == null ? null : new AllItemsParams(a); } }
        public MercenariesParams allMercenariesNeedToUpdate { get { JArray a = getArray(DATAMERCENARIES); return a == null ? null : new MercenariesParams(a); } }
        public MercenarySkillsParams mercenariesSkills { get { JArray a = getArray(DATAMERCSKILLS); return a == null ? null : new MercenarySkillsParams(a); } }
        public PostsSetParams receivedLastPost { get { return new PostsSetParams(jsonObject); } }
        public NewRequestesParams receivedLastNewRequestes { get { return new NewRequestesParams(jsonObject); } }

        /// <summary>After a rename: the stored user takes the reply's user fields (its new name).</summary>
        public void UpdateUserName() { updateAboutUserParams(GData.Instance.GetParam<UserParams>()); }

        /// <summary>After a rename: the default town takes the reply's town fields (its new name).</summary>
        public void UpdateTown()
        {
            TownParams towns = GData.Instance.GetParam<TownParams>();
            if (towns != null) updateAboutTownParams(towns.GetDefaultTown());
        }
    }
}
