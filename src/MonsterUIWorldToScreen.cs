/*
 * Keeps this UI element over a world object each frame, and SetTarget sets the object and places
 * the element at once.
 */
using UnityEngine;
public class MonsterUIWorldToScreen: MonoBehaviour {
	public GameObject targetObject;
	public void SetTarget(GameObject t){
		targetObject = t;
		Update();
	}
	void Update(){
		if(targetObject){       
			Vector3 v;
			Vector3 tPos = targetObject.transform.position;
            v = NGUIMath.WorldToLocalPoint(tPos, Singleton<MonsterCameraManager>.Instance.finalCameraCamera, UICamera.mainCamera, transform);
			// Depth is dropped so the element stays flat on the UI plane.
			v.z = 0;
            
			transform.localPosition = v;
            
        }
	}
}
