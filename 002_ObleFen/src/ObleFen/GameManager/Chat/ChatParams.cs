using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Chat
{
    /// <summary>
    /// The chat lines received so far.
    /// </summary>
    public class ChatParams : ArrayParams<ChatUnit>
    {
        public ChatParams() : base() { }
        public ChatParams(string receivedJSONArrayCode) : base(receivedJSONArrayCode) { }
        public ChatParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }
        public ChatParams(JArray receivedJSONArray) : base(receivedJSONArray) { }

        /// <summary>
        /// Adds the lines not held yet (by id) and returns them in the given order.
        /// </summary>
        public List<ChatUnit> Add(ChatParams received)
        {
            List<ChatUnit> added = new List<ChatUnit>();
            if (received == null) return added;
            foreach (ChatUnit each in received.GetAll())
            {
                if (Find(x => x.uId == each.uId) != null) continue;
                added.Add(Add(each));
            }
            return added;
        }
    }
}
