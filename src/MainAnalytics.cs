/*
 * Static pass-through to the FlurryAnalytics singleton that forwards events, timed events and
 * their ends, and the user's age, gender and location, each unchanged.
 */
using System.Collections.Generic;

public class MainAnalytics
{
	/// <summary>
	/// When timed is true, the event stays open until EndLog is called with the same logID.
	/// </summary>
	public static void Log(string logID, Dictionary<string, string> parameter = null, bool timed = false)
	{
		FlurryAnalytics.Instance().LogEvent(logID, parameter, timed);
	}

	public static void EndLog(string logID)
	{
		FlurryAnalytics.Instance().EndTimedEvent(logID);
	}

	public static void LogUserAge(int age)
	{
		FlurryAnalytics.Instance().SetUserAge(age);
	}

	public static void LogUserGender(bool isFemale)
	{
		FlurryAnalytics.Instance().SetUserGender(isFemale);
	}

	public static void LogUserLocation(double lat, double lng)
	{
		FlurryAnalytics.Instance().SetUserLocation(lat, lng);
	}
}
