/*
 * Reads one friend record from a JSON reply, and each property looks up its key anew. Two static
 * helpers sit beside the reads: one decides whether a gift can go to a friend today, and the other
 * adds a target name to a request's field map. The friend name key and the request key are the
 * same constant, so a name read here is posted back under the identical field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.FRIEND_DEFINE;

namespace ObleFen.GameManager.Friend
{
    /// <summary>
    /// One friend relation seen from userName's side: a request to friendName (askForConfirm) or
    /// a friendship (asConfirm), with both sides' level and last login and the last gift time.
    /// </summary>
    public class FriendUnit : BaseParams
    {
        public const string USERNAMEPARAMS = "username";
        public const string FRIENDNAMEPARAMS = FriendPostKey.REQUESTFRIENDNAMETYPE;
        public const string USERLEVELPARAMS = "userlevel";
        public const string FRIENDLEVELPARAMS = "friendlevel";
        public const string USERLOGINPARAMS = "userlogintime";
        public const string FRIENDLOGINPARAMS = "friendlogintime";
        public const string RESPONESPARAMS = "respones";
        public const string UPDATETIMEPARAMS = "updatetime";
        public const string GIFTTIMEPARAMS = "gifttime";

        public FriendUnit() : base() { }
        public FriendUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public string userName { get { return getString(USERNAMEPARAMS); } }
        public string friendName { get { return getString(FRIENDNAMEPARAMS); } }
        public int userLevel { get { return getInt(USERLEVELPARAMS); } }
        public int friendLevel { get { return getInt(FRIENDLEVELPARAMS); } }
        public DateTime userFinalLoginTime { get { return getTime(USERLOGINPARAMS); } }
        public DateTime friendFinalLoginTime { get { return getTime(FRIENDLOGINPARAMS); } }
        public ResponesType respones { get { return (ResponesType)getInt(RESPONESPARAMS); } }
        public DateTime updateTime { get { return getTime(UPDATETIMEPARAMS); } }

        /// <summary>
        /// A friend gets one gift a day.
        /// </summary>
        public static bool sendGiftable(FriendUnit target, DateTime now)
        {
            // A gift is allowed only for a non-null, confirmed friendship whose gift time falls on
            // another calendar day than now. Only the Date parts are compared, so a gift at 23:59
            // and a check at 00:01 the next day allow a new gift.
            return target != null && target.respones == ResponesType.asConfirm && target.getTime(GIFTTIMEPARAMS).Date != now.Date;
        }

        public static Dictionary<string, string> pushTargetName(string name, Dictionary<string, string> target)
        {
            // A null map is replaced with a new one, so callers may pass null but must use the
            // returned map. An existing name entry is overwritten.
            if (target == null) target = new Dictionary<string, string>();
            target[FriendPostKey.REQUESTFRIENDNAMETYPE] = name;
            return target;
        }
    }
}
