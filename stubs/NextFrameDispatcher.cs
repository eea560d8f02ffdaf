// Shared by the SDK stand-ins (Chartboost, Everyplay): raises an SDK's events from the frame loop,
// as the SDKs raise them after the call that asked for them has returned. Each SDK has its own
// kept object (SA_Singleton), made when first needed; each queued call runs in the next frame's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

internal abstract class NextFrameDispatcher<T> : SA_Singleton<T> where T : NextFrameDispatcher<T>
{
    readonly List<Action> m_Pending = new List<Action>();

    internal static void Later(Action action)
    {
        instance.m_Pending.Add(action);
    }

    void Update()
    {
        Action[] due = m_Pending.ToArray();
        m_Pending.Clear();
        foreach (Action action in due)
        {
            try { action(); }
            catch (Exception e) { Engine.LogException(e); }
        }
    }
}
