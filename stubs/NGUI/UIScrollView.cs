// Stand-ins for NGUI's scrolling: UIScrollView moves its panel (shifting the clip region the other
// way, so the content slides under it), keeps it within the content's bounds and tells
// onDragFinished when a drag ends; UIDragScrollView passes a child's press and drag on to it;
// SpringPanel eases a panel to a position; UICenterOnChild and UICenterOnClick bring a child to
// the middle of the panel.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public bool restrictWithinPanel = true;
    public OnDragNotification onDragFinished;

    [System.NonSerialized] bool mStartKept;
    [System.NonSerialized] Vector3 mStartPosition;
    [System.NonSerialized] Vector2 mStartClipOffset;
    [System.NonSerialized] bool mPressed, mDragged;

    internal UIPanel panel { get { return GetComponent<UIPanel>(); } }

    void Awake() { KeepStart(); }

    void KeepStart()
    {
        if (mStartKept) return;
        mStartKept = true;
        mStartPosition = transform.localPosition;
        UIPanel p = panel;
        mStartClipOffset = p != null ? p.clipOffset : Vector2.zero;
    }

    /// <summary>Back to where the view stood when it woke, at once.</summary>
    public void ResetPosition()
    {
        KeepStart();
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
        transform.localPosition = mStartPosition;
        UIPanel p = panel;
        if (p != null) p.clipOffset = mStartClipOffset;
    }

    /// <summary>Moves the view so the content covers the clip region (or, when smaller, lies
    /// inside it) on the asked axes; at once when instant, else by spring. True if it had to move.</summary>
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        UIPanel p = panel;
        if (p == null || !p.clipsChildren) return false;
        Bounds b;
        if (!NGUIMath.WidgetBounds(transform, transform, out b)) return false;
        Rect clip = p.finalClipRegion;
        Vector2 offset = Vector2.zero;
        if (horizontal) offset.x = Constrain(b.min.x, b.max.x, clip.xMin, clip.xMax);
        if (vertical) offset.y = Constrain(b.min.y, b.max.y, clip.yMin, clip.yMax);
        if (offset.sqrMagnitude < 0.01f) return false;
        // The clip region has to move by -offset, so the panel moves by offset.
        Vector3 move = new Vector3(offset.x, offset.y, 0f);
        if (instant)
        {
            MoveRelative(move);
            SpringPanel sp = GetComponent<SpringPanel>();
            if (sp != null) sp.enabled = false;
        }
        else SpringPanel.Begin(gameObject, transform.localPosition + move, 13f);
        return true;
    }

    /// <summary>How far the content must move so that it does not leave the clip edges showing.</summary>
    static float Constrain(float min, float max, float clipMin, float clipMax)
    {
        if (max - min > clipMax - clipMin)
        {
            if (min > clipMin) return clipMin - min;
            if (max < clipMax) return clipMax - max;
        }
        else
        {
            if (min < clipMin) return clipMin - min;
            if (max > clipMax) return clipMax - max;
        }
        return 0f;
    }

    /// <summary>Moves the view's transform; its clip region moves back by the same amount.</summary>
    internal void MoveRelative(Vector3 relative)
    {
        MovePanel(gameObject, relative);
    }

    internal static void MovePanel(GameObject go, Vector3 relative)
    {
        go.transform.localPosition += relative;
        UIPanel p = go.GetComponent<UIPanel>();
        if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
    }

    internal void Press(bool pressed)
    {
        if (pressed)
        {
            mPressed = true;
            mDragged = false;
            SpringPanel sp = GetComponent<SpringPanel>();
            if (sp != null) sp.enabled = false;
            return;
        }
        if (!mPressed) return;
        mPressed = false;
        if (restrictWithinPanel) RestrictWithinBounds(false, movement != Movement.Vertical, movement != Movement.Horizontal);
        if (mDragged && onDragFinished != null) onDragFinished();
        mDragged = false;
    }

    /// <summary>A drag of delta screen pixels, along the view's axes.</summary>
    internal void Drag(Vector2 delta)
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        mDragged = true;
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        float pixels = root != null ? (float)root.activeHeight / Mathf.Max(1, Screen.height) : 1f;
        Vector3 move = new Vector3(delta.x * pixels, delta.y * pixels, 0f);
        if (movement == Movement.Horizontal) move.y = 0f;
        else if (movement == Movement.Vertical) move.x = 0f;
        MoveRelative(move);
    }
}

/// <summary>On a child of a scroll view: a press or drag on it scrolls the view.</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    UIScrollView View()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        return scrollView;
    }

    void OnPress(bool pressed)
    {
        UIScrollView sv = View();
        if (enabled && sv != null) sv.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        UIScrollView sv = View();
        if (enabled && sv != null) sv.Drag(delta);
    }
}

/// <summary>Eases the object's local position to target; a panel's clip region follows.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
        if ((after - target).sqrMagnitude < 0.01f)
        {
            after = target;
            enabled = false;
        }
        UIScrollView.MovePanel(gameObject, after - before);
    }
}

/// <summary>Centres the panel on the child of this object nearest its middle when enabled and
/// after each drag of the scroll view.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;

    [System.NonSerialized] UIScrollView mScrollView;

    void OnEnable()
    {
        if (mScrollView == null)
        {
            mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            if (mScrollView != null) mScrollView.onDragFinished += OnDragFinished;
        }
        Recenter();
    }

    void OnDragFinished()
    {
        if (enabled) Recenter();
    }

    internal void Recenter()
    {
        UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
        if (p == null) return;
        Vector3 middle = PanelMiddle(p);
        Transform closest = null;
        float best = float.MaxValue;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeInHierarchy) continue;
            float d = (p.transform.InverseTransformPoint(child.position) - middle).sqrMagnitude;
            if (d < best) { best = d; closest = child; }
        }
        if (closest != null) CenterOn(closest);
    }

    internal void CenterOn(Transform target)
    {
        UIPanel p = NGUITools.FindInParents<UIPanel>(target.gameObject);
        if (p != null) Center(p, target, springStrength);
    }

    internal static Vector3 PanelMiddle(UIPanel p)
    {
        if (!p.clipsChildren) return Vector3.zero;
        Vector2 c = p.finalClipRegion.center;
        return new Vector3(c.x, c.y, 0f);
    }

    /// <summary>Springs the panel so that target sits in its middle, along the scroll axes.</summary>
    internal static void Center(UIPanel p, Transform target, float strength)
    {
        Vector3 offset = p.transform.InverseTransformPoint(target.position) - PanelMiddle(p);
        offset.z = 0f;
        UIScrollView sv = p.GetComponent<UIScrollView>();
        if (sv != null && sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
        if (sv != null && sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
        SpringPanel.Begin(p.gameObject, p.transform.localPosition - offset, strength);
    }
}

/// <summary>On a child of a centred list: a click brings this child to the middle.</summary>
public class UICenterOnClick : MonoBehaviour
{
    void OnClick()
    {
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        if (center != null)
        {
            if (center.enabled) center.CenterOn(transform);
            return;
        }
        UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
        if (p != null && p.clipsChildren) UICenterOnChild.Center(p, transform, 10f);
    }
}
