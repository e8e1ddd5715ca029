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
        /// Each post replaces the one with its id; returns the posts put in.
        /// </summary>
        public List<PostUnit> Replace(PostArrayParams targets)
        {
            List<PostUnit> result = new List<PostUnit>();
            if (targets == null) return result;
            foreach (PostUnit each in targets.GetAll())
            {
                Remove(each.uPostId);
                result.Add(Add(each));
            }
            return result;
        }
    }
}
