/*
 * Static helpers for the game code: NGUI delegate lists, tick and second conversion, a ground
 * raycast, a position-accuracy score, localization with a visible fallback, and packing a Color to
 * a 32-bit int and back. The helpers share no state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class MonsterUtility
{
    public static void RemoveDelegate(List<EventDelegate> list, string functionname)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].methodName == functionname)
            {
                list.RemoveAt(i);
                // Stepping the index back after RemoveAt keeps the loop from skipping the element
                // that moved into slot i.
                i--;
            }
        }
    }

    /// <summary>
    /// Removes every entry with the same target and method name before adding one, so repeated
    /// wiring leaves exactly one delegate. The new delegate is returned to the caller.
    /// </summary>
    public static EventDelegate RemoveAllAddDelegateOnce(List<EventDelegate> list, MonoBehaviour target, string functionname)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].methodName == functionname && list[i].target == target)
            {
                list.RemoveAt(i);
                i--;
            }
        }

        EventDelegate d = new EventDelegate(target, functionname);
        list.Add(d);

        return d;
    }

    public static void CheckMenuObject<T>(T obj, string str) where T : MonoBehaviour
    {
        if (obj == null)
            Utility.EditorMessage(null, "Not Found", str + " not found!", true);
    }

    public static long SecondsToTicks(long seconds)
    {
        // TimeSpan.TicksPerSecond is 10,000,000, so 3 seconds gives 30,000,000 ticks;
        // TicksToSeconds truncates back.
        return seconds * TimeSpan.TicksPerSecond;
    }

    public static long TicksToSeconds(long tick)
    {
        return tick / TimeSpan.TicksPerSecond;
    }

    public static bool RayCastTerrainGround(Vector3 pos, float raylength, ref RaycastHit hit)
    {
        // The ray starts half its length above pos and points down, so it finds ground within
        // raylength / 2 above or below pos.
        Ray r = new Ray(pos + Vector3.up * (raylength / 2), -Vector3.up);
        // Only layer 8 is hit.
        int layermask = (1 << 8);

        if (Physics.Raycast(r, out hit, raylength, layermask))
            return true;

        return false;
    }

    /// <summary>
    /// Scores how close checkedobject is to the area's centre along z: 1 at the centre, falling
    /// linearly to 0 at half the bounds depth.
    /// </summary>
    public static float GetAreaAccuracy(Collider area, Transform checkedobject)
    {
        float center = area.transform.position.z;
        float pos = checkedobject.position.z;

        float diff = area.bounds.size.z / 2.0f;
        float accuracy = 1;

        if (pos < center)
        {
            // Example: a depth of 10 gives diff 5; a point 2 units before the centre scores 1 - 2
            // / 5 = 0.6.
            accuracy = (1f - (center - pos) / diff);
        }
        else if (pos > center) // left side area
        {
            accuracy = (1f - (pos - center) / diff);
        }

        // The floor of 0.001 keeps the result above zero even outside the area.
        accuracy = Mathf.Clamp(accuracy, 0.001f, 1f);

        return accuracy;
    }

    /// <summary>
    /// Wires the callback once onto a UIButton, a UIEventTrigger or both. It returns false when the
    /// object has neither.
    /// </summary>
    public static bool MenuLinkButtonOnClick(GameObject button, MonoBehaviour callbackobject, string callbackname)
    {
        bool foundbutton = false;

        UIButton b = button.GetComponent<UIButton>();
        if (b != null)
        {
            RemoveAllAddDelegateOnce(b.onClick, callbackobject, callbackname);
            foundbutton = true;
        }

        UIEventTrigger e = button.GetComponent<UIEventTrigger>();
        if (e != null)
        {
            RemoveAllAddDelegateOnce(e.onClick, callbackobject, callbackname);
            foundbutton = true;
        }

        return foundbutton;
    }

    public static string Localize(string term)
    {
        string ret = LocalizationManager.GetTermTranslation(term);
        if (!string.IsNullOrEmpty(ret)) return ret;

        // A missing or empty translation shows the term with a LocError prefix instead of blank
        // text.
        return "LocError:" + term;
    }

    public static int ColorToInt(Color c)
    {
        int r = Mathf.RoundToInt(c.r * 255.0f);
        int g = Mathf.RoundToInt(c.g * 255.0f);
        int b = Mathf.RoundToInt(c.b * 255.0f);
        int a = Mathf.RoundToInt(c.a * 255.0f);
        // Packs the channels as ARGB, 8 bits each: opaque red is 0xFFFF0000, which is negative as
        // an int.
        return ((a << 24) | (r << 16) | (g << 8) | b);
    }

    public static Color IntToColor(int c)
    {
        Color ret;
        // Each mask takes the low 8 bits after shifting, so the sign from an alpha above 127 does
        // not leak into the channels.
        ret.b = (c & 0xFF) / 255.0f;
        c = c >> 8;
        ret.g = (c & 0xFF) / 255.0f;
        c = c >> 8;
        ret.r = (c & 0xFF) / 255.0f;
        c = c >> 8;
        ret.a = (c & 0xFF) / 255.0f;
        return ret;
    }
}
