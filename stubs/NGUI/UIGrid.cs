// Stand-ins for NGUI's layouts: UIGrid puts its children in fixed-size cells, UITable in rows and
// columns sized by the children's widgets, and UIWrapContent lays a few children out along a
// scroll view and moves the ones that leave the view to the other end, telling onInitializeItem
// which item each now shows.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    /// <summary>Cells per row (or column when vertical); 0 is no limit.</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    void Start() { Reposition(); }

    /// <summary>Places the children, in order, from the grid's origin rightwards and downwards.</summary>
    public void Reposition()
    {
        int x = 0, y = 0;
        foreach (Transform t in transform)
        {
            if (hideInactive && !t.gameObject.activeSelf) continue;
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }

    /// <summary>Columns per row; 0 puts every child in one row.</summary>
    public int columns;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    /// <summary>Set to lay the children out again at the end of the frame.</summary>
    public bool repositionNow;

    void Start() { Reposition(); }

    void LateUpdate()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    /// <summary>Each child's widgets' box goes in a cell as wide as its column's widest and as
    /// tall as its row's tallest, padded on every side.</summary>
    public void Reposition()
    {
        var children = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
        int perRow = columns > 0 ? columns : Mathf.Max(1, children.Count);
        var bounds = new Bounds[children.Count];
        int rows = (children.Count + perRow - 1) / perRow;
        var widths = new float[perRow];
        var heights = new float[rows];
        for (int i = 0; i < children.Count; i++)
        {
            Bounds b;
            if (!NGUIMath.WidgetBounds(children[i], children[i], out b)) b = new Bounds(Vector3.zero, Vector3.zero);
            bounds[i] = b;
            widths[i % perRow] = Mathf.Max(widths[i % perRow], b.size.x);
            heights[i / perRow] = Mathf.Max(heights[i / perRow], b.size.y);
        }
        float y = 0f;
        for (int row = 0; row < rows; row++)
        {
            float x = 0f;
            for (int col = 0; col < perRow && row * perRow + col < children.Count; col++)
            {
                int i = row * perRow + col;
                Bounds b = bounds[i];
                Vector3 pos = children[i].localPosition;
                pos.x = x + padding.x - b.min.x;
                pos.y = direction == Direction.Down ? -(y + padding.y) - b.max.y : y + padding.y - b.min.y;
                children[i].localPosition = pos;
                x += widths[col] + padding.x * 2f;
            }
            y += heights[row] + padding.y * 2f;
        }
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    /// <summary>Distance between items, in pixels.</summary>
    public int itemSize = 100;
    /// <summary>The range of real indices items may show; equal values mean no limit.</summary>
    public int minIndex;
    public int maxIndex;
    public OnInitializeItem onInitializeItem;

    [System.NonSerialized] readonly List<Transform> mChildren = new List<Transform>();
    [System.NonSerialized] UIPanel mPanel;
    [System.NonSerialized] bool mHorizontal = true;
    [System.NonSerialized] Vector2 mLastClipOffset;

    void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
    }

    /// <summary>Wraps again whenever the panel has scrolled.</summary>
    void LateUpdate()
    {
        if (mPanel != null && mPanel.clipOffset != mLastClipOffset) WrapContent();
    }

    void CacheScrollView()
    {
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        UIScrollView sv = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        mHorizontal = sv == null || sv.movement != UIScrollView.Movement.Vertical;
    }

    /// <summary>Orders the children along the scroll axis (left to right, or top to bottom) and
    /// lays them out from the origin.</summary>
    public void SortBasedOnScrollMovement()
    {
        CacheScrollView();
        mChildren.Clear();
        foreach (Transform t in transform) mChildren.Add(t);
        if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        ResetChildPositions();
    }

    /// <summary>Child i goes i items from the origin (rightwards, or downwards) and is initialised.</summary>
    public void ResetChildPositions()
    {
        for (int i = 0; i < mChildren.Count; i++)
        {
            Transform t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    /// <summary>Moves each child that is more than half the list's length from the view's middle
    /// to the other end, if the real index there is in range, and initialises it.</summary>
    public void WrapContent()
    {
        if (mPanel == null) CacheScrollView();
        if (mPanel == null || itemSize <= 0) return;
        mLastClipOffset = mPanel.clipOffset;
        float extents = itemSize * mChildren.Count * 0.5f;
        Vector3[] corners = mPanel.worldCorners;
        Vector3 middle = Vector3.zero;
        for (int i = 0; i < 4; i++) middle += transform.InverseTransformPoint(corners[i]) * 0.25f;

        for (int i = 0; i < mChildren.Count; i++)
        {
            Transform t = mChildren[i];
            if (t == null) continue;
            // A long jump of the view can take a child several lengths of the list away.
            bool moved = false;
            for (int step = 0; step < 10000; step++)
            {
                Vector3 pos = t.localPosition;
                float distance = mHorizontal ? pos.x - middle.x : pos.y - middle.y;
                float shift = distance < -extents ? extents * 2f : distance > extents ? -extents * 2f : 0f;
                if (shift == 0f) break;
                if (mHorizontal) pos.x += shift; else pos.y += shift;
                int realIndex = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
                if (minIndex != maxIndex && (realIndex < minIndex || realIndex > maxIndex)) break;
                t.localPosition = pos;
                moved = true;
            }
            if (moved) UpdateItem(t, i);
        }
    }

    /// <summary>The real index is the position over itemSize: 0, 1, 2... rightwards, or 0, -1,
    /// -2... downwards.</summary>
    void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        int realIndex = Mathf.RoundToInt((mHorizontal ? item.localPosition.x : item.localPosition.y) / itemSize);
        onInitializeItem(item.gameObject, index, realIndex);
    }
}
