using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.NewRequest
{
    /// <summary>
    /// The news of all menus; one entry per menu type.
    /// </summary>
    public class AllNewRequestParams : ArrayParams<NewRequestUnit>
    {
        public AllNewRequestParams() : base() { }
        public AllNewRequestParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        public NewRequestUnit GetNewRequest(string type) { return Find(x => x.type == type); }

        /// <summary>
        /// Puts the news in place of the one of its menu type; returns it.
        /// </summary>
        public NewRequestUnit replace(NewRequestUnit target)
        {
            if (target == null) return null;
            m_Units.RemoveAll(x => x.type == target.type);
            return Add(target);
        }

        public void replace(AllNewRequestParams targets)
        {
            if (targets == null) return;
            foreach (NewRequestUnit each in targets.GetAll()) replace(each);
        }
    }
}
