using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Post
{
    /// <summary>
    /// A list of posts; one entry per post id.
    /// </summary>
    public class PostArrayParams : ArrayParams<PostUnit>
    {
        public PostArrayParams() : base() { }
        public PostArrayParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        public List<PostUnit> GetPostWithPostExistType(POSTTYPE type) { return FindAll(x => x.postExistType == type); }

        public bool Remove(uint uPostId) { return m_Units.RemoveAll(x => x.uPostId == uPostId) > 0; }

        public void RemoveArray(PostArrayParams targets)
        {
            if (targets == null) return;
            foreach (PostUnit each in targets.GetAll()) Remove(each.uPostId);
        }

        /// <summary>
        /// Each post replaces the one with its id.
        /// </summary>
        public void Replace(PostArrayParams targets)
        {
            if (targets == null) return;
            foreach (PostUnit each in targets.GetAll())
            {
                Remove(each.uPostId);
                Add(each);
            }
        }
    }
}
