using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.FRIEND_DEFINE;

namespace ObleFen.GameManager.Friend
{
    /// <summary>
    /// The users a friend search found.
    /// </summary>
    public class FriendUserUnitsParams : ArrayParams<FriendUserUnit>
    {
        public FriendUserUnitsParams() : base() { }
        public FriendUserUnitsParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        /// <summary>
        /// Adds all their names, as one JSON array under the friend-name key.
        /// </summary>
        public static Dictionary<string, string> pushTargetName(FriendUserUnitsParams targets, Dictionary<string, string> fields)
        {
            if (fields == null) fields = new Dictionary<string, string>();
            JArray names = new JArray();
            if (targets != null) foreach (FriendUserUnit each in targets.GetAll()) names.Add(each.pName);
            fields[FriendPostKey.REQUESTFRIENDNAMETYPE] = names.ToString(Newtonsoft.Json.Formatting.None);
            return fields;
        }
    }
}
