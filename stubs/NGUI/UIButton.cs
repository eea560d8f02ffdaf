// Stand-ins for NGUI's event receivers: UIButton, UIEventTrigger and UIEventListener answer the
// OnClick/OnPress messages that UICamera (or the host) sends to the touched object and call
// their handlers; UIPlayTween and UIPlaySound play tweens or a sound when clicked or called.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        if (NGUITools.IsClickable(this)) EventDelegate.Execute(onClick);
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        if (!NGUITools.IsClickable(this)) return;
        EventDelegate.Execute(pressed ? onPress : onRelease);
    }

    void OnClick()
    {
        if (NGUITools.IsClickable(this)) EventDelegate.Execute(onClick);
    }
}

/// <summary>Added to an object by Get; forwards its messages to the delegates set in code.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }
}

/// <summary>Plays the tweens of tweenTarget (and its children when includeChildren) in group
/// tweenGroup, if the target is active; on click it plays them forward.</summary>
public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public int tweenGroup;
    public bool includeChildren;
    public bool resetOnPlay;

    void OnClick()
    {
        if (enabled) Play(true);
    }

    public void Play(bool forward)
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        if (!go.activeInHierarchy) return;
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
        foreach (UITweener tw in tweens)
        {
            if (tw.tweenGroup != tweenGroup) continue;
            if (resetOnPlay) tw.ResetToBeginning(forward);
            tw.Play(forward);
        }
    }
}

/// <summary>Plays audioClip through NGUITools.PlaySound; on click, or when Play is called.</summary>
public class UIPlaySound : MonoBehaviour
{
    public AudioClip audioClip;
    public float volume = 1f;
    public float pitch = 1f;

    void OnClick()
    {
        if (enabled) Play();
    }

    public void Play()
    {
        NGUITools.PlaySound(audioClip, volume, pitch);
    }
}
