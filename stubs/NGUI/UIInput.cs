// Stand-ins for NGUI's value controls: UIInput (the typed text, and onChange when it changes),
// UIProgressBar and UISlider (a value from 0 to 1). They keep their value; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string mValue = "";

    /// <summary>Called when the text changes (typed or set), as the inspector binds it.</summary>
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (v == mValue) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    float mValue = 1f;

    /// <summary>0 to 1.</summary>
    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar
{
}
