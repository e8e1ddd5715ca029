using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Quest;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Item
{
    /// <summary>
    /// Reply of buying with points: the user's points, and the item bought or the posts it was
    /// sent to.
    /// </summary>
    public class ComplexPointResponseWithItemParams : ComplexUserResponseParams
    {
        public ComplexPointResponseWithItemParams() : base() { }
        public ComplexPointResponseWithItemParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Null when the item went to the post box.</summary>
        public ItemUnit responseItem { get { return getUnit<ItemUnit>(CompleteQuest.DATAITEM); } }
        public PostsSetParams receivedPosts { get { return new PostsSetParams(jsonObject); } }
    }
}
