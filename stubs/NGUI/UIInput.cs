// Stand-ins for NGUI's value controls: UIInput (the typed text), UIProgressBar and UISlider (a
// value from 0 to 1). They keep their value; nothing is drawn.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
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
