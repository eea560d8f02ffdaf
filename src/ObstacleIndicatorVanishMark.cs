using UnityEngine;

public class ObstacleIndicatorVanishMark : MonoBehaviour
{
    UITweener[] tweenArray;

    /// <summary>
    /// Restarts every child tween from its beginning. Start must have run first so tweenArray is
    /// filled.
    /// </summary>
    public void Activate()
    {
        for (int i = 0; i < tweenArray.Length; ++i)
        {
            UITweener t = tweenArray[i];
            t.ResetToBeginning();
            t.Play(true);
        }
    }

    // Use this for initialization
    void Start()
    {
        tweenArray = GetComponentsInChildren<UITweener>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
