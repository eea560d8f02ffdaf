// Stand-in for the Everyplay gameplay recording SDK: recording sessions (start, stop, metadata),
// replay of the last recording, the face camera session and its microphone permission, and the
// ReadyForRecording and FaceCamRecordingPermission events. Nothing is captured: a recording keeps
// its start and end time and its metadata. Events are raised from the frame loop, after the call
// that asked for them has returned.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    /// <summary>Setting of the host/tests: whether this device can record.</summary>
    public static bool recordingSupported = true;
    /// <summary>Setting of the host/tests: the player's answer to the microphone permission request.</summary>
    public static bool faceCamPermissionGranted = false;

    public static event Action<bool> ReadyForRecording;
    public static event Action<bool> FaceCamRecordingPermission;

    class Recording
    {
        public float startTime;
        public float endTime;
        public readonly Dictionary<string, object> metadata = new Dictionary<string, object>();
        public int timesPlayed;
    }

    static bool s_Initialized;
    static bool s_LowMemoryDevice;
    static Recording s_Current;
    static Recording s_Last;
    static bool s_FaceCamSessionRunning;

    public static void Initialize()
    {
        s_Initialized = true;
        EveryplayDispatcher.Later(() => { if (ReadyForRecording != null) ReadyForRecording(IsRecordingSupported()); });
    }

    public static void SetLowMemoryDevice(bool state)
    {
        s_LowMemoryDevice = state;
    }

    public static bool IsRecordingSupported()
    {
        return s_Initialized && recordingSupported;
    }

    public static bool IsRecording()
    {
        return s_Current != null;
    }

    public static void StartRecording()
    {
        if (!IsRecordingSupported() || s_Current != null) return;
        s_Current = new Recording();
        s_Current.startTime = Time.realtimeSinceStartup;
    }

    public static void StopRecording()
    {
        if (s_Current == null) return;
        s_Current.endTime = Time.realtimeSinceStartup;
        s_Last = s_Current;
        s_Current = null;
    }

    /// <summary>Tags the recording in progress, else the last one.</summary>
    public static void SetMetadata(string key, object value)
    {
        Recording rec = s_Current ?? s_Last;
        if (rec != null) rec.metadata[key] = value;
    }

    public static void PlayLastRecording()
    {
        if (s_Last == null)
        {
            Debug.Log("[Everyplay] No recording to play");
            return;
        }
        s_Last.timesPlayed++;
        Debug.Log("[Everyplay] Playing the last recording (" + (s_Last.endTime - s_Last.startTime).ToString("0.0") + " s)");
    }

    public static void FaceCamRequestRecordingPermission()
    {
        EveryplayDispatcher.Later(() =>
        {
            if (FaceCamRecordingPermission != null) FaceCamRecordingPermission(faceCamPermissionGranted);
        });
    }

    public static void FaceCamStartSession()
    {
        // The face camera records the microphone, so it runs only with the player's permission.
        if (faceCamPermissionGranted) s_FaceCamSessionRunning = true;
    }

    public static bool FaceCamIsSessionRunning()
    {
        return s_FaceCamSessionRunning;
    }

    public static void FaceCamStopSession()
    {
        s_FaceCamSessionRunning = false;
    }
}

/// <summary>Raises Everyplay's events from the frame loop (NextFrameDispatcher).</summary>
internal class EveryplayDispatcher : NextFrameDispatcher<EveryplayDispatcher> { }
