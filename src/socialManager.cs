/*
 * Connects to Google Play services and reports whether the connection is up. Start subscribes to
 * connection results, disconnects and runs the Validate coroutine, which shows the busy screen,
 * asks to connect when disconnected or unconfigured, and waits frame by frame until the result
 * callback clears busy before closing the screen.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// Google play services helper. Handles connecting to the services.
/// </summary>
public class SocialManager : Singleton<SocialManager>
{
    /// <summary>
    /// Set by Validate while a connection is pending and cleared in the connection result handler.
    /// </summary>
    private bool busy;


    public bool Busy
    {
        get
        {
            return busy;
        }
        set
        {

        }
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        if (result.IsSuccess)
        {
            Debug.Log("[SOCIAL] Connected!");
        }
        else
        {
            Debug.LogError("[SOCIAL] Connection failed with code: " + result.code);
        }

        // Clearing busy on failure as well as success lets Validate's wait loop end either way.
        busy = false;
    }


    public void Start()
    {
        // Subscribed before disconnecting and connecting so no connection result is missed.
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

        SA_Singleton<GooglePlayConnection>.instance.disconnect();
        TriggerValidate();
    }

    public IEnumerator Validate()
    {
        Singleton<GameManager>.Instance.simpleBusyScreen.Open();
        Debug.Log("[SOCIAL] GooglePlayConnection.state: " + GooglePlayConnection.state);
        switch (GooglePlayConnection.state)
        {
            case GPConnectionState.STATE_CONNECTED:
                // already connected, no actions needed
                break;

            case GPConnectionState.STATE_CONNECTING:
                busy = true;
                break;

            case GPConnectionState.STATE_UNCONFIGURED:
            case GPConnectionState.STATE_DISCONNECTED:
                busy = true;
                SA_Singleton<GooglePlayConnection>.instance.connect();
                break;
        }

        // Ends once ActionConnectionResultReceived clears busy; when already connected, busy is
        // not set here and the screen closes straight away.
        while (busy)
            yield return new WaitForEndOfFrame();

        Debug.Log("[SOCIAL] Validate ended: " + IsValid());

        Singleton<GameManager>.Instance.simpleBusyScreen.Close();
    }

    public void TriggerValidate()
    {
        Debug.Log("[SOCIAL] TriggerValidate!");
        StartCoroutine(Validate());
    }

    /// <summary>
    /// Gets a value indicating whether google play services are connected.
    /// </summary>
    /// <value><c>true</c> if is connected; otherwise, <c>false</c>.</value>
    public bool IsValid()
    {
        return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
    }
}
