/*
 * Sends the inspector-set logName to MainAnalytics as an untimed event, as a timed event, or as
 * the end of a timed event.
 */
using UnityEngine;

public class AnalyticsEvent : MonoBehaviour
{
	public string logName = "Default";

	public void LogEvent()
	{
		MainAnalytics.Log(logName, null, false);
	}

	public void LogEventBegins()
	{
		MainAnalytics.Log(logName, null, true);
	}

	public void LogEventEnds()
	{
		MainAnalytics.Log(logName, null, true);
	}

	public void EndEvent()
	{
		MainAnalytics.EndLog(logName);
	}
}
