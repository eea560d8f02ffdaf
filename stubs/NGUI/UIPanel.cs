// Stand-ins for NGUI's UIPanel (alpha, depth, an optional clip region moved by clipOffset, which
// scroll views shift as they move the panel) and UIRoot (the top of the UI: it scales itself so
// that manualHeight pixels span the screen height, 2 units, as NGUI's fixed-size root does).
using UnityEngine;

public class UIPanel : UIRect
{
    float mAlpha = 1f;
    /// <summary>The clip region in the panel's space, before clipOffset: x and y are its
    /// bottom-left corner. A zero size means the panel does not clip.</summary>
    public Rect baseClipRegion;
    public Vector2 clipOffset;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    internal bool clipsChildren { get { return baseClipRegion.width > 0f && baseClipRegion.height > 0f; } }

    /// <summary>The clip region after clipOffset, in the panel's space.</summary>
    internal Rect finalClipRegion
    {
        get { return new Rect(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.width, baseClipRegion.height); }
    }

    /// <summary>The clip region's corners; a panel that does not clip spans the screen of its root.</summary>
    public override Vector3[] worldCorners
    {
        get
        {
            if (!clipsChildren)
            {
                UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
                if (root != null) return root.worldCorners;
                float w = Screen.width * 0.5f, h = Screen.height * 0.5f;
                return NGUIMath.WorldCorners(transform, -w, -h, w, h);
            }
            Rect r = finalClipRegion;
            return NGUIMath.WorldCorners(transform, r.xMin, r.yMin, r.xMax, r.yMax);
        }
    }

    /// <summary>True unless the panel clips and the widget lies wholly outside the clip region.</summary>
    internal bool IsVisible(UIWidget w)
    {
        if (!clipsChildren) return true;
        Rect r = finalClipRegion;
        Vector3[] c = w.worldCorners;
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (Vector3 wc in c)
        {
            Vector3 p = transform.InverseTransformPoint(wc);
            minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
            minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
        }
        return maxX >= r.xMin && minX <= r.xMax && maxY >= r.yMin && minY <= r.yMax;
    }

    protected override void OnAnchor(float left, float bottom, float right, float top)
    {
        if (!clipsChildren) return;
        Vector3 p = transform.localPosition;
        baseClipRegion = new Rect(left - p.x - clipOffset.x, bottom - p.y - clipOffset.y, right - left, top - bottom);
    }
}

public class UIRoot : MonoBehaviour
{
    /// <summary>The screen height in UI pixels.</summary>
    public int manualHeight = 720;

    internal int activeHeight { get { return Mathf.Max(2, manualHeight); } }

    /// <summary>The screen's corners in world space.</summary>
    internal Vector3[] worldCorners
    {
        get
        {
            float h = activeHeight * 0.5f, w = h * Screen.width / Mathf.Max(1, Screen.height);
            return NGUIMath.WorldCorners(transform, -w, -h, w, h);
        }
    }

    void Start() { UpdateScale(); }
    void Update() { UpdateScale(); }

    void UpdateScale()
    {
        float s = 2f / activeHeight;
        if (transform.localScale != new Vector3(s, s, s)) transform.localScale = new Vector3(s, s, s);
    }
}
