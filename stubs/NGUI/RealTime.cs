// Stand-in for NGUI's RealTime: the frame's time unaffected by Time.timeScale.
using UnityEngine;

public static class RealTime
{
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
