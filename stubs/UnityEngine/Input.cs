// Stand-in for UnityEngine.Input: keys, mouse, touches and the gyroscope, fed by the host (its
// key/touch/release commands) instead of a device.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32, A = 97, E = 101, L = 108, O = 111, Q = 113, S = 115, W = 119,
        PageUp = 280, PageDown = 281, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F12 = 293, Pause = 19,
        Mouse0 = 323, Mouse1 = 324
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        static readonly List<Touch> s_Touches = new List<Touch>();
        static bool s_PendingTouch, s_PendingRelease;
        static Vector2 s_TouchPosition;

        public static readonly Gyroscope gyro = new Gyroscope();
        public static bool mousePresent { get; set; }
        public static Vector3 mousePosition { get { return s_TouchPosition; } }
        public static int touchCount { get { return mousePresent ? 0 : s_Touches.Count; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }

        /// <summary>Host: a key goes down on the next frame and stays held until Release.</summary>
        public static void Press(KeyCode key) { s_PendingDown.Add(key); }
        public static void Release(KeyCode key) { s_PendingUp.Add(key); }
        /// <summary>Host: a finger (and mouse button 0) goes down at a screen point on the next frame.</summary>
        public static void Touch(Vector2 position) { s_TouchPosition = position; s_PendingTouch = true; Press(KeyCode.Mouse0); }
        public static void ReleaseTouch() { s_PendingRelease = true; Release(KeyCode.Mouse0); }

        /// <summary>Pending presses go down; pending releases go up, except of what went down this
        /// same frame, which is released on the next (so a press and release between two frames
        /// is seen held for one frame).</summary>
        internal static void BeginFrame()
        {
            foreach (KeyCode k in s_PendingDown) { if (s_Held.Add(k)) s_Down.Add(k); }
            s_PendingDown.Clear();
            foreach (KeyCode k in new List<KeyCode>(s_PendingUp))
                if (!s_Down.Contains(k)) { s_Held.Remove(k); s_PendingUp.Remove(k); }
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                Touch t = s_Touches[i];
                if (t.phase == TouchPhase.Ended) { s_Touches.RemoveAt(i); continue; }
                t.phase = TouchPhase.Stationary;
                s_Touches[i] = t;
            }
            if (s_PendingTouch) s_Touches.Add(new Touch { position = s_TouchPosition, phase = TouchPhase.Began });
            else if (s_PendingRelease)
            {
                if (s_Touches.Count > 0) { Touch t = s_Touches[s_Touches.Count - 1]; t.phase = TouchPhase.Ended; s_Touches[s_Touches.Count - 1] = t; }
                s_PendingRelease = false;
            }
            s_PendingTouch = false;
        }
        internal static void EndFrame() { s_Down.Clear(); }
        internal static void Reset()
        {
            s_Held.Clear(); s_Down.Clear(); s_PendingDown.Clear(); s_PendingUp.Clear(); s_Touches.Clear();
            s_PendingTouch = s_PendingRelease = false;
        }
    }
}
