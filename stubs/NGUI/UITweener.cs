// Stand-ins for NGUI's tweens: UITweener moves a factor from 0 to 1 (or back) over duration
// seconds of the engine's clock (unscaled when ignoreTimeScale), after delay, once, looping or
// ping-ponging, and runs onFinished when a one-shot play ends; TweenRotation, TweenScale and
// TweenAlpha apply from..to at that factor.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Update starts the delay clock on its first frame, then steps mFactor by the frame delta divided
/// by duration, wraps it for Loop and PingPong, and for Once clamps it, samples it as finished,
/// disables itself and runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [System.NonSerialized] float mFactor;
    [System.NonSerialized] float mDirection = 1f;
    [System.NonSerialized] bool mStarted;
    [System.NonSerialized] float mStartTime;

    float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * mDirection; } }

    void Start()
    {
        if (!mStarted) Sample(mFactor, false);
    }

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = time + delay;
        }
        if (time < mStartTime) return;

        mFactor += amountPerDelta * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
            else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mDirection = -mDirection;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mDirection = -mDirection;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else Sample(mFactor, false);
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    /// <summary>Runs the tween towards to (forward) or back towards from, from where it stands.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
        Sample(mFactor, false);
    }

    /// <summary>Back to the start of the current direction; the delay counts again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    internal void ResetToBeginning(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        ResetToBeginning();
    }

    public abstract void SetStartToCurrentValue();

    void Sample(float factor, bool isFinished)
    {
        // The clamped factor goes straight to OnUpdate, with no animation curve or easing method
        // applied, unlike NGUI, whose Sample passes the factor through both.
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(new Vector3(
            Mathf.LerpUnclamped(from.x, to.x, factor),
            Mathf.LerpUnclamped(from.y, to.y, factor),
            Mathf.LerpUnclamped(from.z, to.z, factor)));
    }
    public override void SetStartToCurrentValue() { from = value.eulerAngles; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
    public override void SetStartToCurrentValue() { from = value; }
}

/// <summary>Fades the widget or panel on the object (or below it), else the renderer's material.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    float value
    {
        get
        {
            UIRect rect = Rect();
            if (rect != null) return rect.alpha;
            Renderer r = GetComponent<Renderer>();
            return r != null && r.material != null ? r.material.color.a : 1f;
        }
        set
        {
            UIRect rect = Rect();
            if (rect != null) { rect.alpha = value; return; }
            Renderer r = GetComponent<Renderer>();
            if (r != null && r.material != null) { Color c = r.material.color; c.a = value; r.material.color = c; }
        }
    }

    UIRect Rect() { return GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>(); }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.LerpUnclamped(from, to, factor); }
    public override void SetStartToCurrentValue() { from = value; }
}
