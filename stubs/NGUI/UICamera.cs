// Stand-in for NGUI's UICamera: on a camera that sees the UI, it turns the engine's touch (or
// mouse button 0) into NGUI's messages: the object under the touch (by its collider, the widget
// of highest depth first) is the hovered object and gets OnPress(true), OnDrag(delta) while the
// touch moves, OnPress(false) on release, and OnClick when released over it without having moved
// far. Where nothing is hit, the UIRoot stands in.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    /// <summary>Screen position of the last touch.</summary>
    public static Vector2 lastTouchPosition = Vector2.zero;
    /// <summary>Pixels a touch may move and still click.</summary>
    const float clickThreshold = 10f;

    static readonly List<UICamera> s_List = new List<UICamera>();
    static int s_HoverFrame = -1, s_EventFrame = -1;
    static GameObject s_Hovered, s_Pressed;
    static bool s_Held, s_DraggedFar;
    static Vector2 s_PressPosition, s_LastPosition;

    /// <summary>The camera of the first enabled UICamera.</summary>
    public static Camera mainCamera
    {
        get
        {
            UICamera first = First();
            return first != null ? first.GetComponent<Camera>() : null;
        }
    }

    /// <summary>The object under the touch (or mouse) this frame.</summary>
    public static GameObject hoveredObject
    {
        get
        {
            UpdateHover();
            return s_Hovered;
        }
    }

    static UICamera First()
    {
        s_List.RemoveAll(c => c == null);
        foreach (UICamera c in s_List) if (c.enabled && c.gameObject.activeInHierarchy) return c;
        return null;
    }

    void OnEnable() { if (!s_List.Contains(this)) s_List.Add(this); }
    void OnDisable() { s_List.Remove(this); }

    void Update()
    {
        if (First() != this || s_EventFrame == Time.frameCount) return;
        s_EventFrame = Time.frameCount;
        UpdateHover();

        bool held = Input.GetMouseButton(0);
        Vector2 pos = Input.mousePosition;
        if (held && !s_Held)
        {
            s_Pressed = s_Hovered;
            s_PressPosition = s_LastPosition = lastTouchPosition = pos;
            s_DraggedFar = false;
            Notify(s_Pressed, "OnPress", true);
        }
        else if (held)
        {
            lastTouchPosition = pos;
            Vector2 delta = pos - s_LastPosition;
            if (delta != Vector2.zero)
            {
                s_LastPosition = pos;
                if ((pos - s_PressPosition).magnitude > clickThreshold) s_DraggedFar = true;
                Notify(s_Pressed, "OnDrag", delta);
            }
        }
        else if (s_Held)
        {
            GameObject pressed = s_Pressed;
            s_Pressed = null;
            Notify(pressed, "OnPress", false);
            if (pressed != null && pressed == s_Hovered && !s_DraggedFar) Notify(pressed, "OnClick", null);
        }
        s_Held = held;
    }

    /// <summary>The ray through a screen point, from the camera's position and rotation only
    /// (a UI camera sits under the scaled UIRoot, and a camera's scale does not project).</summary>
    static Ray ScreenRay(Camera cam, Vector3 screen)
    {
        float nx = screen.x / Mathf.Max(1, Screen.width) * 2f - 1f, ny = screen.y / Mathf.Max(1, Screen.height) * 2f - 1f;
        Transform t = cam.transform;
        if (cam.orthographic)
        {
            float h = cam.orthographicSize;
            return new Ray(t.position + t.rotation * new Vector3(nx * h * cam.aspect, ny * h, 0f), t.forward);
        }
        float th = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        return new Ray(t.position, t.rotation * new Vector3(nx * th * cam.aspect, ny * th, 1f));
    }

    static void Notify(GameObject go, string message, object arg)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }

    static void UpdateHover()
    {
        if (s_HoverFrame == Time.frameCount) return;
        s_HoverFrame = Time.frameCount;
        s_Hovered = Raycast(Input.mousePosition);
    }

    /// <summary>The object under a screen point: through each UICamera, nearest camera depth
    /// first, the hit with the highest widget depth (then the nearest); else the UIRoot.</summary>
    static GameObject Raycast(Vector3 screen)
    {
        s_List.RemoveAll(c => c == null);
        var cams = s_List.FindAll(c => c.enabled && c.gameObject.activeInHierarchy && c.GetComponent<Camera>() != null);
        cams.Sort((a, b) => b.GetComponent<Camera>().depth.CompareTo(a.GetComponent<Camera>().depth));
        foreach (UICamera uc in cams)
        {
            Camera cam = uc.GetComponent<Camera>();
            Ray ray = ScreenRay(cam, screen);
            GameObject best = null;
            int bestDepth = int.MinValue;
            foreach (RaycastHit hit in Physics.RaycastAll(ray, cam.farClipPlane, cam.cullingMask))
            {
                GameObject go = hit.collider.gameObject;
                UIWidget w = go.GetComponent<UIWidget>();
                int depth = w != null ? w.depth : int.MinValue + 1;
                if (depth > bestDepth) { best = go; bestDepth = depth; }
            }
            if (best != null) return best;
        }
        UICamera first = First();
        UIRoot root = first != null ? NGUITools.FindInParents<UIRoot>(first.gameObject) : null;
        if (root == null) root = Object.FindObjectOfType<UIRoot>();
        return root != null ? root.gameObject : null;
    }
}
