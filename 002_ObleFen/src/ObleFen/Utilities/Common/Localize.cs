/*
 * Holds shared display formats, localized strings looked up by numeric ID, and conversions between
 * DateTime and Unix-style timestamps. Each string property fetches its entry on first read and
 * caches it. If the lookup gives null, the property returns an empty string and tries again on the
 * next read. The timestamp helpers use an epoch shifted by a region hour from SQLiteManager.self,
 * so they need that manager to exist before they are called.
 */
using System;
using ObleFen.GameData;

namespace ObleFen.Utilities.Common
{
	public sealed class Localize
	{
		public const int	DayHours = 24;
		/// <summary>
		/// A custom TimeSpan format with escaped colons; 1 day 2 h 3 min 4 s prints as
		/// "01:02:03:04".
		/// </summary>
		public const string BaseTimeSpanFormat = "dd\\:hh\\:mm\\:ss";
		public const string BaseDateYearsFormat = "yyyy_MM_dd";
		public const string BaseDateYearsFormatEx = "yyyy/MM/dd";
		public const string BaseDateFormat = "yyyy/MM/dd HH:mm:ss";
		public const string NoDateFormatHours = "0:0:0";
		public const string NoDateFormatMinutes = "0:0";
		public const string DisableDateFormatHours = "--:--:--";
		public const string DisableDateFormatMinutes = "--:--";
		/// <summary>
		/// D1 means no zero padding, so (1, 5, 9) prints "1:5:9", the same shape as
		/// NoDateFormatHours.
		/// </summary>
		public const string BaseDateFormatHours = "{0:D1}:{1:D1}:{2:D1}";
		public const string BaseDateFormatMinutes = "{0:D1}:{1:D1}";
		/// <summary>
		/// Wraps the argument in an FF0000 (red) colour tag closed by "[-]", e.g. "Hi" becomes
		/// "[FF0000]Hi[-]".
		/// </summary>
		public const string RedStringFormat = "[FF0000]{0}[-]";

		static SQLString._STRINGDATA_ m_WillOpen = null;
		public static string willOpen
		{
			get
			{
				if (m_WillOpen == null) m_WillOpen = SQLString._STRINGDATA_.GetData(7017u);
				return m_WillOpen == null ? string.Empty : m_WillOpen.pString;
			}
		}

		static SQLString._STRINGDATA_ m_AllReadyEnd = null;
		public static string allReadyEnd
		{
			get
			{
				if (m_AllReadyEnd == null) m_AllReadyEnd = SQLString._STRINGDATA_.GetData(7018u);
				return m_AllReadyEnd == null ? string.Empty : m_AllReadyEnd.pString;
			}
		}

		static SQLString._STRINGDATA_ m_NotTheDay = null;
		public static string notTheDay
		{
			get
			{
				if (m_NotTheDay == null) m_NotTheDay = SQLString._STRINGDATA_.GetData(7019u);
				return m_NotTheDay == null ? string.Empty : m_NotTheDay.pString;
			}
		}

		static SQLString._STRINGDATA_ g_Sunday = null;
		static SQLString._STRINGDATA_ g_Monday = null;
		static SQLString._STRINGDATA_ g_Tuesday = null;
		static SQLString._STRINGDATA_ g_Wednesday = null;
		static SQLString._STRINGDATA_ g_Thursday = null;
		static SQLString._STRINGDATA_ g_Friday = null;
		static SQLString._STRINGDATA_ g_Saturday = null;
		static SQLString._STRINGDATA_ g_NoLimit = null;
		static SQLString._STRINGDATA_ g_LimitEnd = null;
		static SQLString._STRINGDATA_ g_LimitStart = null;
		static SQLString._STRINGDATA_ g_LimitTime = null;
		public static string sunday
		{
			get
			{
				if (g_Sunday == null) g_Sunday = SQLString._STRINGDATA_.GetData(7006u);
				return g_Sunday == null ? string.Empty : g_Sunday.pString;
			}
		}

		public static string monday
		{
			get
			{
				if (g_Monday == null) g_Monday = SQLString._STRINGDATA_.GetData(7007u);
				return g_Monday == null ? string.Empty : g_Monday.pString;
			}
		}

		public static string tuesday
		{
			get
			{
				if (g_Tuesday == null) g_Tuesday = SQLString._STRINGDATA_.GetData(7008u);
				return g_Tuesday == null ? string.Empty : g_Tuesday.pString;
			}
		}

		public static string wednesday
		{
			get
			{
				if (g_Wednesday == null) g_Wednesday = SQLString._STRINGDATA_.GetData(7009u);
				return g_Wednesday == null ? string.Empty : g_Wednesday.pString;
			}
		}

		public static string thursday
		{
			get
			{
				if (g_Thursday == null) g_Thursday = SQLString._STRINGDATA_.GetData(7010u);
				return g_Thursday == null ? string.Empty : g_Thursday.pString;
			}
		}

		public static string friday
		{
			get
			{
				if (g_Friday == null) g_Friday = SQLString._STRINGDATA_.GetData(7011u);
				return g_Friday == null ? string.Empty : g_Friday.pString;
			}
		}

		public static string saturday
		{
			get
			{
				if (g_Saturday == null) g_Saturday = SQLString._STRINGDATA_.GetData(7012u);
				return g_Saturday == null ? string.Empty : g_Saturday.pString;
			}
		}

		public static string noLimit
		{
			get
			{
				if (g_NoLimit == null) g_NoLimit = SQLString._STRINGDATA_.GetData(7013u);
				return g_NoLimit == null ? string.Empty : g_NoLimit.pString;
			}
		}

		public static string limitEnd
		{
			get
			{
				if (g_LimitEnd == null) g_LimitEnd = SQLString._STRINGDATA_.GetData(7014u);
				return g_LimitEnd == null ? string.Empty : g_LimitEnd.pString;
			}
		}

		public static string limitStart
		{
			get
			{
				if (g_LimitStart == null) g_LimitStart = SQLString._STRINGDATA_.GetData(7015u);
				return g_LimitStart == null ? string.Empty : g_LimitStart.pString;
			}
		}

		public static string limitTime
		{
			get
			{
				if (g_LimitTime == null) g_LimitTime = SQLString._STRINGDATA_.GetData(7016u);
				return g_LimitTime == null ? string.Empty : g_LimitTime.pString;
			}
		}
		public static string LanguageAssetPath
		{
			get
			{
				// Builds a file URL one folder above the data path; for a Japanese system language
				// it ends in "/Languages/Japanese/".
				return "file://" + UnityEngine.Application.dataPath + "/../Languages/" + UnityEngine.Application.systemLanguage + "/";
			}
		}

		/// <summary>
		/// Subtracts an epoch of 1970-01-01 at the region hour. With the JP offset of 9, a date of
		/// 1970-01-01 10:00 gives "3600", or "3600000" in milliseconds. DateTime subtraction
		/// ignores Kind, so both branches use the same base. Convert.ToInt64 rounds to nearest,
		/// with ties to even.
		/// </summary>
		public static string GenerateTimeStamp(DateTime selectDateTime, bool isMiliseconds)
		{
			TimeSpan span = selectDateTime - new DateTime(1970, 1, 1, GetUnixStampTimeZone(), 0, 0, 0, DateTimeKind.Utc);

			if (isMiliseconds == true)
			{
				span = selectDateTime - new DateTime(1970, 1, 1, GetUnixStampTimeZone(), 0, 0, 0);
				return Convert.ToInt64(span.TotalMilliseconds).ToString();
			}
			return Convert.ToInt64(span.TotalSeconds).ToString();
		}
		
		public static string GenerateTimeStamp(DateTime selectDateTime)
		{
			return GenerateTimeStamp(selectDateTime, false);
		}
		
		/// <summary>
		/// Uses the device's local clock through DateTime.Now.
		/// </summary>
		public static string GenerateTimeStamp()
		{
			return GenerateTimeStamp(DateTime.Now, false);
		}

		/// <summary>
		/// double.Parse follows the current culture; it throws on null or non-numeric text.
		/// </summary>
		public static DateTime ConvertToDateTime(string timestamp)
		{
			return ConvertToDateTime(double.Parse(timestamp));
		}
		
		/// <summary>
		/// The inverse of the seconds form: with JP, 3600 gives 1970-01-01 10:00, with an
		/// unspecified Kind.
		/// </summary>
		public static DateTime ConvertToDateTime(double timestamp)
		{
			return new DateTime(1970, 1, 1, GetUnixStampTimeZone(), 0, 0, 0).AddSeconds(timestamp);
		}
		
		/// <summary>
		/// TW gives 8, JP gives 9 and any other type gives 0. The manager must be non-null here.
		/// </summary>
		public static int GetUnixStampTimeZone()
		{
			int unixTimeStamp = 0;
			switch (SQLiteManager.self.m_PathVerisonType)
			{
				case SQLiteManager.PATHVERISONTYPE.TW:
				{
					unixTimeStamp = 8;
					break;
				}
				case SQLiteManager.PATHVERISONTYPE.JP:
				{
					unixTimeStamp = 9;
					break;
				}
			}
			return unixTimeStamp;
		}

		/// <summary>
		/// Appends one localized piece for each nonzero unit, in the order days, hours, minutes,
		/// seconds. For example, 90061 gives four pieces and 3600 gives only the hours piece. Zero
		/// or negative input returns an empty string. Unlike the properties above, these lookups
		/// are not null-checked.
		/// </summary>
		public static string ConvertToNeedTime(int needTime)
		{
			// 日付と時刻に関する情報を表す TimeSpan 値を作る（日、時、分、秒）
			// needTime 秒（1日超の場合もある） 
			string ret = string.Empty;
			TimeSpan t = TimeSpan.FromSeconds(needTime);
			if (t.Days > 0)
			{
				ret += string.Format(SQLString._STRINGDATA_.GetData(3107u).pString, t.Days);
			}
			if (t.Hours > 0)
			{
				ret += string.Format(SQLString._STRINGDATA_.GetData(3108u).pString, t.Hours);
			}
			if (t.Minutes > 0)
			{
				ret += string.Format(SQLString._STRINGDATA_.GetData(3109u).pString, t.Minutes);
			}
			if (t.Seconds > 0)
			{
				ret += string.Format(SQLString._STRINGDATA_.GetData(3110u).pString, t.Seconds);
			}
			return ret;
		}
	}
}
