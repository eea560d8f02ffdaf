/*
 * In Awake, stores every direct child of this object in trackLengthNames, in hierarchy order.
 */
using UnityEngine;

public class TrackData : MonoBehaviour {
    [HideInInspector] 
    public GameObject[] trackLengthNames;

    void Awake() {
        trackLengthNames = new GameObject[this.gameObject.transform.childCount];
        for (int i=0; i<this.gameObject.transform.childCount; i++)
            trackLengthNames[i] = this.gameObject.transform.GetChild(i).gameObject;
    }
}
