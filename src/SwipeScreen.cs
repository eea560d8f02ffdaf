/*
 * Cycles through a list of screens on horizontal drags, showing one at a time and firing the
 * dragRight or dragLeft delegates. A short lock keeps one gesture from moving more than one
 * screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeScreen : MonoBehaviour {

    public List<EventDelegate> dragRight = new List<EventDelegate>();
    public List<EventDelegate> dragLeft = new List<EventDelegate>();

    public List<Transform> screens;

    public float lockTime = 0.5f;

    private int active;
    private bool locked;

    // Use this for initialization
    void Start () {
    
    }

    void Unlock()
    {
        locked = false;
    }

    void OnDrag(Vector2 drag)
    {
        if (!locked) {
            // Drags that are mostly vertical are ignored; the lock lasts lockTime seconds, until
            // Unlock runs.
            if (Mathf.Abs (drag.x) > Mathf.Abs (drag.y))  {
                locked = true;

                for (int i = 0; i < screens.Count; i++)  {
                    screens [i].gameObject.SetActive (false);
                }

                // A drag with negative x runs dragRight and advances the index, wrapping from the
                // last screen to the first.
                if (drag.x < 0) {
                    for (int i = 0; i < dragRight.Count; i++)  {
                        dragRight [i].Execute ();
                    }

                    if (screens.Count > 0) {
                        active = (active + 1) % screens.Count;
                    }
                }

                if (drag.x > 0) {
                    for (int i = 0; i < dragLeft.Count; i++)  {
                        dragLeft [i].Execute ();
                    }

                    if (screens.Count > 0) {
                        // Adding Count keeps the result non-negative: with 3 screens, index 0 goes
                        // to (0 - 1 + 3) % 3 = 2.
                        active = (active - 1 + screens.Count) % screens.Count;
                    }
                }

                if (screens.Count > 0) {
                    screens [active].gameObject.SetActive (true);
                }
                
                Invoke ("Unlock", lockTime);
            }
        }
    }

    public void Reset()
    {
        active = 0;
        locked = false;

        for (int i = 0; i < screens.Count; i++)  {
            screens [i].gameObject.SetActive (false);
        }

        // Needs at least one entry in screens; index 0 is the start screen.
        screens [0].gameObject.SetActive (true);
    }

}
