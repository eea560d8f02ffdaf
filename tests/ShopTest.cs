// What the shop's tests share: the menu, taps on its widgets, and moving the profile's stored
// wall-clock timestamps back (the game reads DateTime.Now for fuel, free spins and the daily race).
using System;
using System.Reflection;
using UnityEngine;

public abstract class ShopTest : GameTest
{
    protected ShopTest()
    {
        // The account's change listeners are a static list that each boot adds to; one game
        // process boots once, so the listeners of earlier tests' (destroyed) objects go.
        TELRONEXManager.m_StateChangeCallbacks.Clear();
        // Likewise the store's purchase handler, made anew by each boot, listens to static events.
        foreach (FieldInfo f in typeof(Soomla.Store.StoreEvents).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
    }

    protected static MenuMainScript Menu { get { return Singleton<MenuMainScript>.Instance; } }

    /// <summary>A tap on the widget (NGUI's OnClick), then a frame.</summary>
    protected static void Click(Component widget)
    {
        widget.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        Engine.RunFrames(1);
    }

    protected static void Click(string path)
    {
        Click(Find(path).transform);
    }

    protected static GameObject Find(string path)
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        GameObject root = GameObject.Find(parts[0]);
        return parts.Length == 1 ? root : root.transform.Find(parts[1]).gameObject;
    }

    /// <summary>The menu's garage screen.</summary>
    protected void ShowGarage()
    {
        Run("call Game/UI/Menu MenuMainScript SwitchState MonsterSelected");
    }

    /// <summary>The garage's race button opens the race selection screen.</summary>
    protected void ShowRaceSelection()
    {
        ShowGarage();
        Run("send Game/UI/Menu/RaceButton OnClick");
    }

    /// <summary>A stored timestamp (DateTime.Now ticks) set to the given seconds ago.</summary>
    protected static void SetTimestamp(object owner, string field, double secondsAgo)
    {
        FieldInfo f = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        f.SetValue(owner, DateTime.Now.Ticks - (long)(secondsAgo * TimeSpan.TicksPerSecond));
    }
}
