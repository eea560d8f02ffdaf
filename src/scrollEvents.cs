/*
 * Finds the child nearest to the scroll view's starting position. After a drag it sends OnClick to
 * that child, and getSelected returns that child's index.
 */
using UnityEngine;

[RequireComponent (typeof(UIScrollView))]
public class scrollEvents : MonoBehaviour {

    private UIScrollView scroll;
    private Vector3 reference;
    private UIDragScrollView[] sons;
    private UIPanel panel;

    void Awake()
    {
        // The world position at Awake is the fixed point the children are measured against; the
        // children are also collected only here.
        reference = transform.position;
        scroll = GetComponent<UIScrollView>();
        scroll.onDragFinished += OnDragFinished;
        sons = GetComponentsInChildren <UIDragScrollView>();
        panel = NGUITools.FindInParents<UIPanel> (gameObject);
    }

    void OnDragFinished()
    {
        UIDragScrollView closest = null;

        for (int i = 0; i < sons.Length; i++) {
            // Strict > keeps the earlier child when two are equally close.
            if (closest == null || Vector3.Distance (reference, closest.transform.position) > Vector3.Distance (reference, sons [i].transform.position)) {
                closest = sons [i];
            }
        }

        // DontRequireReceiver means a child with no OnClick handler raises no error.
        closest.SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
    }

    public int getSelected()
    {
        UIDragScrollView closest = null;
        int oEst = 0;

        for (int i = 0; i < sons.Length; i++) {
            if (closest == null || Vector3.Distance (reference, closest.transform.position) > Vector3.Distance (reference, sons [i].transform.position)) {
                closest = sons [i];
                oEst = i;
            }
        }

        return oEst;
    }
}
