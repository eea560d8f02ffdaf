/*
 * A two-state button that shows the ON widget and hides OFF, or the reverse, and keeps state in
 * step. OnEnable reapplies state so the visuals match again after the object is reactivated.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour {
    public UIWidget ON;
    public UIWidget OFF;
    public bool state = false;
    public virtual void On()
    {
        state = true;
        // Each widget is optional and is changed only when assigned.
        if (ON)
        {
            ON.gameObject.SetActive(true);
        }
        if (OFF)
        {
            OFF.gameObject.SetActive(false);
        }
    }
    public virtual void Off()
    {
        state = false;
        if (ON)
        {
            ON.gameObject.SetActive(false);
        }
        if (OFF)
        {
            OFF.gameObject.SetActive(true);
        }
    }
    public void Toggle()
    {
        // Flipped first; On or Off then sets it again to the same value.
        state = !state;
        if (state)
        {
            On();
        }
        else
        {
            Off();
        }
    }
    public void Set(bool value)
    {
        if (value)
        {
            On();
        }
        else
        {
            Off();
        }
    }

    public virtual void OnEnable()
    {
        if (state)
        {
            On();
        }
        else
        {
            Off();
        }
    }
}
