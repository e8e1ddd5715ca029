using System;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// An event campaign: a campaign that is open between its start and end time, on the week
    /// days it lists (all days when it lists none), while the server keeps it active.
    /// </summary>
    public class CampaignEventUnit : CampaignNormalUnit
    {
        public const string ACTIVE = "active";
        public const string STARTTIME = "starttime";
        public const string ENDTIME = "endtime";
        /// <summary>Array of DayOfWeek numbers (0 Sunday .. 6 Saturday).</summary>
        public const string WEEKDAYS = "weekdays";

        public CampaignEventUnit() : base() { }
        public CampaignEventUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public bool isActive { get { return getBool(ACTIVE); } }
        public DateTime startTime { get { return getTime(STARTTIME); } }
        /// <summary>MaxValue when the event has no end.</summary>
        public DateTime endTime { get { JToken t; return CheckIsExist(ENDTIME, out t) ? getTime(ENDTIME) : DateTime.MaxValue; } }

        public string dateFormatString(DateTime now)
        {
            return endTime == DateTime.MaxValue ? startTime.ToString("yyyy/MM/dd HH:mm") + " ~"
                : string.Format("{0:yyyy/MM/dd HH:mm} ~ {1:yyyy/MM/dd HH:mm}", startTime, endTime);
        }

        public static bool isThisDayOfWeek(DateTime now, CampaignEventUnit target)
        {
            JToken t;
            if (target == null) return false;
            if (!target.CheckIsExist(WEEKDAYS, out t) || !(t is JArray) || ((JArray)t).Count == 0) return true;
            foreach (JToken day in (JArray)t)
                if (Convert.ToInt32(day.ToString()) == (int)now.DayOfWeek) return true;
            return false;
        }

        public static bool isOpened(DateTime now, CampaignEventUnit target)
        {
            return target != null && target.isActive && now >= target.startTime && now < target.endTime && isThisDayOfWeek(now, target);
        }

        /// <summary>
        /// Why the event is closed now: when it opens, or since when it is over; empty when open.
        /// </summary>
        public static string notAbleString(DateTime now, CampaignEventUnit target)
        {
            if (target == null || isOpened(now, target)) return string.Empty;
            if (now < target.startTime) return string.Format("({0:MM/dd HH:mm} ~)", target.startTime);
            if (now >= target.endTime) return string.Format("(~ {0:MM/dd HH:mm})", target.endTime);
            return "(-)";
        }
    }
}
