// Stand-ins for NGUI's helpers: NGUITools (PlaySound through the listener's audio source,
// honouring the mute and the sound volume; FindInParents; SetDirty), NGUIMath (world points to
// UI local points; the box of a tree's widgets) and NGUIDebug (log lines).
using UnityEngine;

public static class NGUITools
{
    /// <summary>While true, PlaySound plays nothing.</summary>
    public static bool globalMute { get; set; }
    /// <summary>Scales every PlaySound volume, 0 to 1.</summary>
    public static float soundVolume { get; set; } = 1f;

    public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }

    /// <summary>Plays the clip once on the audio source beside the scene's listener (added to
    /// the main camera if there is none); null when muted, too quiet or nothing to play on.</summary>
    internal static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        volume *= soundVolume;
        if (clip == null || globalMute || volume <= 0.01f) return null;
        AudioListener listener = Object.FindObjectOfType<AudioListener>();
        if (listener == null)
        {
            Camera cam = Camera.main ?? Object.FindObjectOfType<Camera>();
            if (cam == null) return null;
            listener = cam.gameObject.AddComponent<AudioListener>();
        }
        AudioSource source = listener.GetComponent<AudioSource>();
        if (source == null) source = listener.gameObject.AddComponent<AudioSource>();
        source.pitch = pitch;
        source.PlayOneShot(clip, volume);
        return source;
    }

    /// <summary>The first T on the object or above it.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go != null ? go.GetComponentInParent<T>() : null;
    }

    /// <summary>The receiver is enabled and its collider, if it has one, too.</summary>
    internal static bool IsClickable(Behaviour b)
    {
        if (!b.enabled) return false;
        Collider c = b.GetComponent<Collider>();
        return c == null || c.enabled;
    }

    /// <summary>Marks an object changed for the editor; at run time there is nothing to refresh
    /// (scroll views read their content afresh each time).</summary>
    public static void SetDirty(Object obj) { }
}

public static class NGUIMath
{
    /// <summary>The world corners of the rect (x0, y0)-(x1, y1) in t's plane: bottom-left, top-left,
    /// top-right, bottom-right.</summary>
    internal static Vector3[] WorldCorners(Transform t, float x0, float y0, float x1, float y1)
    {
        return new[] { t.TransformPoint(x0, y0, 0f), t.TransformPoint(x0, y1, 0f), t.TransformPoint(x1, y1, 0f), t.TransformPoint(x1, y0, 0f) };
    }

    /// <summary>A world point seen by worldCam, put at the same place on screen for uiCam, in
    /// the space of relativeTo's parent (so it can be relativeTo's localPosition).</summary>
    public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCam, Camera uiCam, Transform relativeTo)
    {
        Vector3 v = worldCam.WorldToViewportPoint(worldPos);
        worldPos = uiCam.ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        if (relativeTo == null || relativeTo.parent == null) return worldPos;
        return relativeTo.parent.InverseTransformPoint(worldPos);
    }

    /// <summary>The box around the active widgets under content, in relativeTo's space; false
    /// when there are none.</summary>
    internal static bool WidgetBounds(Transform relativeTo, Transform content, out Bounds bounds)
    {
        bounds = new Bounds();
        bool any = false;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            foreach (Vector3 corner in w.worldCorners)
            {
                Vector3 p = relativeTo.InverseTransformPoint(corner);
                if (!any) { bounds = new Bounds(p, Vector3.zero); any = true; }
                else bounds.Encapsulate(p);
            }
        }
        return any;
    }
}

public static class NGUIDebug
{
    public static void Log(string text) { Debug.Log(text); }
}
