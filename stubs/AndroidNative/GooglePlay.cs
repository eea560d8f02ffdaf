// Stand-in for the Android native plugin's Google Play games services (GooglePlayConnection,
// GooglePlayConnectionResult, GPConnectionState, GooglePlayManager): a sign-in service. Whether the
// player is signed in to Google Play is a setting of the host/tests (playerSignedIn, default not);
// connecting goes through STATE_CONNECTING and on the next frame raises the connection result,
// success when the player is signed in. Achievements unlock only while connected.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_CONNECTING,
    STATE_CONNECTED,
    STATE_DISCONNECTED
}

public enum GP_ConnectionResultCode
{
    SUCCESS,
    SIGN_IN_REQUIRED
}

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;

    public GooglePlayConnectionResult(GP_ConnectionResultCode code)
    {
        this.code = code;
    }

    public bool IsSuccess
    {
        get { return code == GP_ConnectionResultCode.SUCCESS; }
    }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    /// <summary>Setting of the host/tests: whether the player is signed in to Google Play.</summary>
    public static bool playerSignedIn = false;

    public static GPConnectionState state = GPConnectionState.STATE_UNCONFIGURED;

    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public void connect()
    {
        if (state == GPConnectionState.STATE_CONNECTED || state == GPConnectionState.STATE_CONNECTING) return;
        state = GPConnectionState.STATE_CONNECTING;
        StartCoroutine(Connecting());
    }

    public void disconnect()
    {
        StopAllCoroutines();
        state = GPConnectionState.STATE_DISCONNECTED;
    }

    IEnumerator Connecting()
    {
        yield return null;
        GooglePlayConnectionResult result;
        if (playerSignedIn)
        {
            state = GPConnectionState.STATE_CONNECTED;
            result = new GooglePlayConnectionResult(GP_ConnectionResultCode.SUCCESS);
        }
        else
        {
            state = GPConnectionState.STATE_DISCONNECTED;
            result = new GooglePlayConnectionResult(GP_ConnectionResultCode.SIGN_IN_REQUIRED);
        }
        if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(result);
    }

    void OnDestroy()
    {
        // A connection in progress ends with the service.
        if (state == GPConnectionState.STATE_CONNECTING) state = GPConnectionState.STATE_DISCONNECTED;
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    readonly HashSet<string> m_UnlockedAchievements = new HashSet<string>();
    int m_AchievementsUIShown;

    /// <summary>For the host/tests: the achievement ids unlocked so far.</summary>
    public IReadOnlyCollection<string> unlockedAchievements
    {
        get { return m_UnlockedAchievements; }
    }

    public void UnlockAchievementById(string achievementId)
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            Debug.LogWarning("[GooglePlay] Not connected, achievement " + achievementId + " not unlocked");
            return;
        }
        m_UnlockedAchievements.Add(achievementId);
    }

    public void ShowAchievementsUI()
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            Debug.LogWarning("[GooglePlay] Not connected, achievements not shown");
            return;
        }
        m_AchievementsUIShown++;
        Debug.Log("[GooglePlay] Achievements shown: " + m_UnlockedAchievements.Count + " unlocked");
    }
}
