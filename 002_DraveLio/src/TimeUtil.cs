/*
 * Time helpers: conversions between DateTime and Unix seconds, seconds left until the next UTC
 * day, an offset relative to UTC+9, localized countdown text, and a refresh interval chosen from
 * the same unit split. The text methods share one StringBuilder, so each part is turned into a
 * string before the next helper clears it.
 */
using System;
using System.Text;

static public class TimeUtil
{
	private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#region Time Convert
	public static long GetCurrentTimestamp()
    {
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}
	public static long GetCurrentTimestampMilliseconds()
	{
		return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
	}
 
    public static DateTime GetDateTimeFromTimestamp(long timestamp)
    {
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return epoch.AddSeconds(timestamp);
    }

    public static long ConvertToTimestamp(DateTime dateTime)
    {
        System.TimeSpan t = (dateTime - Epoch);
        return (long)t.TotalSeconds;
    }

    /// <summary>
    /// Seconds from the current server time to the next day, days turning at 00:00 UTC.
    /// </summary>
    public static long GetRemainNextDay()
    {
        // For example, a server time 86399 seconds into the day gives 1; exactly at midnight it
        // gives 86400, not 0.
        return 86400L - TimerManager.currServerTime % 86400L;
    }
    #endregion
    #region Time zone

	const int TARGET_TIME_ZONE = 9;

	// 표준시 기준 Offset 값(초) 반환
	// windows 지역 설정이 한국일 경우만 사용 가능하다. 나머진 쓰지 말자.
	public static long GetTimeZoneOffset()
	{
		TimeSpan localUtcOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);			
		TimeSpan targetUtcOffset = new TimeSpan(-TARGET_TIME_ZONE, 0, 0);
		
		// The local offset minus nine hours: a clock on UTC+9 gives 0, and one on UTC gives
		// -32400.
		return (long)localUtcOffset.Add(targetUtcOffset).TotalSeconds;
	}
	#endregion

	#region Time Text
	//남은 시간 -> 텍스트
	private static StringBuilder sb = new StringBuilder(100, 100);
	public static string GetTimeText(long _timeDelta)
	{
		// Negative input is clamped, so an expired time shows the seconds text for 0.
		if (_timeDelta < 0)
			_timeDelta = 0;

		long sec	= _timeDelta % 60; _timeDelta /= 60;		// 60초 = 1분
		long min	= _timeDelta % 60; _timeDelta /= 60;		// 60분 = 1시간
		long hour	= _timeDelta % 24; _timeDelta /= 24;		// 24시 = 1일		
		long day	= _timeDelta;
		
		// Only the two largest units are shown, and the smaller only when nonzero: 93784 seconds
		// (1 day 2 h 3 m 4 s) shows days and hours, while 3600 shows hours alone.
		if (day > 0)
		{
			string dayText = GetTimeText_Day(day);			// "2일"
			if (hour > 0)
			{
				string hourText = GetTimeText_Hour(hour);	// "16시간"
				sb.Clear();
				return sb.AppendFormat("{0} {1}", dayText, hourText).ToString();	// 로그인 제한 (2일 16시간)
			}
			return dayText;		// (2일)
		}
		else if (hour > 0)
		{
			string hourText = GetTimeText_Hour(hour);		// "8시간"
			if (min > 0)
			{
				string minText = GetTimeText_Min(min);		// "12분"
				sb.Clear();
				return sb.AppendFormat("{0} {1}", hourText, minText).ToString();		// (8시간 12분)
			}
			return hourText;		// 아이템 획득 가능까지 (8시간)
		}
		else if (min > 0)
		{
			string minText = GetTimeText_Min(min);			// "12분"
			if (sec > 0)
			{
				string secText = GetTimeText_Sec(sec);		// "23초"
				sb.Clear();
				return sb.AppendFormat("{0} {1}", minText, secText).ToString();		// (12분 23초)
			}
			return minText;			// 아이템 획득 가능까지 (12분)
		}

		return GetTimeText_Sec(sec);							// "23초"
	}

	#region GetUpdateTimeCycle
	private const long MAX_DAY_OVER_SECOND = 60L;
	private const long MAX_DAY_OVER_CYCLE_UPDATE_TIME = 3600L;
	/// <summary>
	/// Splits the delta as GetTimeText does and returns a wait in seconds.
	/// </summary>
	public static long GetUpdateTimeCycle(long _timeDelta)
	{
		if (_timeDelta < 0L)
			_timeDelta = 0L;

		long sec = _timeDelta % 60; _timeDelta /= 60;       // 60초 = 1분
		long min = _timeDelta % 60; _timeDelta /= 60;       // 60분 = 1시간
		long hour = _timeDelta % 24; _timeDelta /= 24;        // 24시 = 1일		
		long day = _timeDelta;

		long todaySecond = 0L;

		if (0L < day)
		{
			// With days left, the wait is min*60 seconds capped at 3600, plus 1: 1 day 0 h 5 m
			// gives 301, and zero minutes gives 3601.
			todaySecond = 0L != min ? min : MAX_DAY_OVER_SECOND;
			return System.Math.Min(MAX_DAY_OVER_CYCLE_UPDATE_TIME, todaySecond * MAX_DAY_OVER_SECOND) + 1L;
		}
		else if (0L < hour)
		{
			// Under a day but with hours left, the wait is the leftover seconds plus 1, or 61 when
			// the seconds are zero; under an hour it is 1.
			todaySecond = 0L != sec ? sec : MAX_DAY_OVER_SECOND;
			return System.Math.Min(MAX_DAY_OVER_SECOND, todaySecond) + 1L;
		}

		return 1L;
	}
	#endregion

	#region String table
	private static string GetTimeText_Day(long _day)
	{
		sb.Clear();
		return sb.AppendFormat(StringTable.Get("TIME_DAY"), _day).ToString();
	}
	private static string GetTimeText_Hour(long _hour)
	{
		sb.Clear();
		return sb.AppendFormat(StringTable.Get("TIME_HOUR"), _hour).ToString();
	}
	private static string GetTimeText_Min(long _minute)
	{
		sb.Clear();
		return sb.AppendFormat(StringTable.Get("TIME_MIN"), _minute).ToString();
	}
	private static string GetTimeText_Sec(long _second)
	{
		sb.Clear();
		return sb.AppendFormat(StringTable.Get("TIME_SEC"), _second).ToString();
	}

	#endregion
	#endregion
}
