// Stand-in for the Android native plugin's local notifications (AndroidNotificationManager): the
// notifications the game schedules are kept in a list with their ids and fire times, and can be
// cancelled by id or all at once. The id of the notification the app was launched from is a
// setting of the host/tests (0: not launched from a notification).
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    /// <summary>One scheduled notification.</summary>
    public class LocalNotification
    {
        public int id;
        public string title;
        public string message;
        public DateTime fireTime;
    }

    /// <summary>Setting of the host/tests: the notification id the app was launched from.</summary>
    public static int appLaunchNotificationId = 0;

    static int s_LastId;
    readonly List<LocalNotification> m_Scheduled = new List<LocalNotification>();

    public event Action<int> OnNotificationIdLoaded;

    /// <summary>For the host/tests: the notifications scheduled and not cancelled.</summary>
    public IReadOnlyList<LocalNotification> scheduledNotifications
    {
        get { return m_Scheduled; }
    }

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        var n = new LocalNotification();
        n.id = ++s_LastId;
        n.title = title;
        n.message = message;
        n.fireTime = DateTime.Now.AddSeconds(seconds);
        m_Scheduled.Add(n);
        return n.id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs)
    {
        m_Scheduled.RemoveAll(n => n.id == id);
    }

    public void CancelAllLocalNotifications()
    {
        m_Scheduled.Clear();
    }

    public void LocadAppLaunchNotificationId()
    {
        if (OnNotificationIdLoaded != null) OnNotificationIdLoaded(appLaunchNotificationId);
    }
}
