// Stand-in for the Flurry analytics SDK (FlurryAnalytics): logged events, with their parameters and
// whether they are timed, are kept in a list (and logged, as the SDK's debug log does); a timed
// event stays open until it is ended. The user age, gender and location are kept as given.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlurryAnalytics
{
    /// <summary>One logged event.</summary>
    public class LoggedEvent
    {
        public string name;
        public Dictionary<string, string> parameters;
        public bool timed;
        public bool ended;
        public float time;
        public float endTime;
    }

    static FlurryAnalytics s_Instance;

    readonly List<LoggedEvent> m_Events = new List<LoggedEvent>();
    int m_UserAge;
    bool m_UserIsFemale;
    double m_Latitude;
    double m_Longitude;

    public static FlurryAnalytics Instance()
    {
        if (s_Instance == null) s_Instance = new FlurryAnalytics();
        return s_Instance;
    }

    /// <summary>For the host/tests: every event logged, in order.</summary>
    public IReadOnlyList<LoggedEvent> loggedEvents
    {
        get { return m_Events; }
    }

    public void LogEvent(string eventName, Dictionary<string, string> parameters, bool timed)
    {
        var e = new LoggedEvent();
        e.name = eventName;
        e.parameters = parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>();
        e.timed = timed;
        e.time = Time.realtimeSinceStartup;
        m_Events.Add(e);
        Debug.Log("[Flurry] " + eventName + (timed ? " (timed)" : "") + (e.parameters.Count > 0 ? " " + string.Join(", ", e.parameters) : ""));
    }

    /// <summary>Ends the latest open timed event of that name; does nothing when there is none.</summary>
    public void EndTimedEvent(string eventName)
    {
        for (int i = m_Events.Count - 1; i >= 0; i--)
        {
            LoggedEvent e = m_Events[i];
            if (e.name == eventName && e.timed && !e.ended)
            {
                e.ended = true;
                e.endTime = Time.realtimeSinceStartup;
                Debug.Log("[Flurry] " + eventName + " ended");
                return;
            }
        }
    }

    public void SetUserAge(int age)
    {
        m_UserAge = age;
    }

    public void SetUserGender(bool isFemale)
    {
        m_UserIsFemale = isFemale;
    }

    public void SetUserLocation(double latitude, double longitude)
    {
        m_Latitude = latitude;
        m_Longitude = longitude;
    }
}
