using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.FRIEND_DEFINE;

namespace ObleFen.GameManager.Friend
{
    /// <summary>
    /// The player's friend relations (friends and requests both ways).
    /// </summary>
    public class FriendUnitsParams : ArrayParams<FriendUnit>
    {
        public FriendUnitsParams() : base() { }
        public FriendUnitsParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        public FriendUnit findTarget(string userName, string friendName) { return Find(x => x.userName == userName && x.friendName == friendName); }
        public List<FriendUnit> findFriends(string myName) { return FindAll(x => x.userName == myName && x.respones == ResponesType.asConfirm); }
        /// <summary>Requests others sent to me.</summary>
        public List<FriendUnit> findFriendsRequestTo(string myName) { return FindAll(x => x.friendName == myName && x.respones == ResponesType.askForConfirm); }
        /// <summary>Requests I sent.</summary>
        public List<FriendUnit> findFriendsRequestFrom(string myName) { return FindAll(x => x.userName == myName && x.respones == ResponesType.askForConfirm); }
        /// <summary>Friends that can get a gift now.</summary>
        public List<FriendUnit> findFriendsWithDateTime(string myName, DateTime now) { return FindAll(x => x.userName == myName && FriendUnit.sendGiftable(x, now)); }

        /// <summary>
        /// Takes the changed relations: each replaces the one of the same pair; broken off or
        /// refused ones are dropped.
        /// </summary>
        public void replace(FriendUnitsParams changed)
        {
            if (changed == null) return;
            foreach (FriendUnit each in changed.GetAll())
            {
                m_Units.RemoveAll(x => x.userName == each.userName && x.friendName == each.friendName);
                if (each.respones == ResponesType.askForConfirm || each.respones == ResponesType.asConfirm) Add(each);
            }
        }

        public static Dictionary<string, string> pushFriendName(List<FriendUnit> targets, Dictionary<string, string> fields) { return pushNames(targets, x => x.friendName, fields); }
        public static Dictionary<string, string> pushUserName(List<FriendUnit> targets, Dictionary<string, string> fields) { return pushNames(targets, x => x.userName, fields); }

        /// <summary>
        /// Several names go as one JSON array under the friend-name key.
        /// </summary>
        private static Dictionary<string, string> pushNames(List<FriendUnit> targets, Func<FriendUnit, string> name, Dictionary<string, string> fields)
        {
            if (fields == null) fields = new Dictionary<string, string>();
            JArray names = new JArray();
            if (targets != null) foreach (FriendUnit each in targets) names.Add(name(each));
            fields[FriendPostKey.REQUESTFRIENDNAMETYPE] = names.ToString(Newtonsoft.Json.Formatting.None);
            return fields;
        }
    }
}
