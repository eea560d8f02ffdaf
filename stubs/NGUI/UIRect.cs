// Stand-in for NGUI's UIRect: the common base of widgets and panels: the parent rect, alpha, and
// the four edge anchors (each edge follows a point between the target's edges plus a pixel
// offset), applied on Start and every Update as NGUI does by default. Nothing is drawn.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One edge's anchor: the edge sits at lerp(target's near edge, far edge, relative)
    /// plus absolute pixels. A target without a rect counts as a point.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    [NonSerialized] int mAnchoredFrame = -1;

    /// <summary>The nearest rect above this one in the hierarchy.</summary>
    public UIRect parent
    {
        get { return transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent.gameObject) : null; }
    }

    public abstract float alpha { get; set; }

    /// <summary>Alpha multiplied down the chain of parent rects.</summary>
    internal float finalAlpha
    {
        get { UIRect p = parent; return p != null ? alpha * p.finalAlpha : alpha; }
    }

    bool isAnchored
    {
        get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; }
    }

    /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public abstract Vector3[] worldCorners { get; }

    void Start() { UpdateAnchors(); }

    /// <summary>Applies the anchors once a frame.</summary>
    public void Update()
    {
        if (mAnchoredFrame == Time.frameCount) return;
        mAnchoredFrame = Time.frameCount;
        if (isAnchored) ApplyAnchors();
    }

    /// <summary>Points every edge at the same target, keeping the relative and absolute offsets.</summary>
    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t;
        rightAnchor.target = t;
        bottomAnchor.target = t;
        topAnchor.target = t;
        ResetAnchors();
        UpdateAnchors();
    }

    /// <summary>Lets the next Update apply the anchors again even if they were applied this frame
    /// (targets are read afresh each time).</summary>
    public void ResetAnchors()
    {
        mAnchoredFrame = -1;
    }

    /// <summary>Applies the anchors now.</summary>
    public void UpdateAnchors()
    {
        mAnchoredFrame = Time.frameCount;
        if (isAnchored) ApplyAnchors();
    }

    /// <summary>Asks for a redraw; nothing is drawn here, so there is nothing to do.</summary>
    public void MarkAsChanged() { }

    /// <summary>Computes each anchored edge in the parent's space and hands the result on.</summary>
    void ApplyAnchors()
    {
        Transform space = transform.parent;
        Vector3[] mine = LocalCornersInParent(space, worldCorners);
        float left = mine[0].x, right = mine[2].x, bottom = mine[0].y, top = mine[1].y;
        if (leftAnchor.target) left = Edge(space, leftAnchor, true);
        if (rightAnchor.target) right = Edge(space, rightAnchor, true);
        if (bottomAnchor.target) bottom = Edge(space, bottomAnchor, false);
        if (topAnchor.target) top = Edge(space, topAnchor, false);
        OnAnchor(left, bottom, right, top);
    }

    float Edge(Transform space, AnchorPoint a, bool horizontal)
    {
        Vector3[] c = LocalCornersInParent(space, TargetCorners(a.target));
        float near = horizontal ? c[0].x : c[0].y;
        float far = horizontal ? c[2].x : c[1].y;
        return Mathf.LerpUnclamped(near, far, a.relative) + a.absolute;
    }

    static Vector3[] TargetCorners(Transform t)
    {
        UIRect r = t.GetComponent<UIRect>();
        if (r != null) return r.worldCorners;
        UIRoot root = t.GetComponent<UIRoot>();
        if (root != null) return root.worldCorners;
        Vector3 p = t.position;
        return new[] { p, p, p, p };
    }

    static Vector3[] LocalCornersInParent(Transform space, Vector3[] world)
    {
        var local = new Vector3[4];
        for (int i = 0; i < 4; i++) local[i] = space != null ? space.InverseTransformPoint(world[i]) : world[i];
        return local;
    }

    /// <summary>Takes the edges (in the parent's space) that the anchors asked for.</summary>
    protected abstract void OnAnchor(float left, float bottom, float right, float top);
}
