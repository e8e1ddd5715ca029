/*
 * Reads the name, level and last login of one user from a friend search result. pushTargetName
 * hands off to FriendUnit.pushTargetName, so requests about a found user use the same field as
 * requests about a friend.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Friend
{
    /// <summary>
    /// A user found by the friend search.
    /// </summary>
    public class FriendUserUnit : BaseParams
    {
        public const string NAMEPARAMS = "name";
        public const string LEVELPARAMS = "level";
        public const string LOGINPARAMS = "finallogintime";

        public FriendUserUnit() : base() { }
        public FriendUserUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public string pName { get { return getString(NAMEPARAMS); } }
        public int nLevel { get { return getInt(LEVELPARAMS); } }
        public DateTime finalLoginTime { get { return getTime(LOGINPARAMS); } }

        public static Dictionary<string, string> pushTargetName(string name, Dictionary<string, string> fields) { return FriendUnit.pushTargetName(name, fields); }
    }
}
