using UnityEngine;

public class MonsterLookAtPlayerCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {

		if(Singleton<MonsterCameraManager>.Instance)
		{
						
			// Copy camera world space rotation (follow tilt)
			transform.rotation = Singleton<MonsterCameraManager>.Instance.finalCameraTransformObject.transform.rotation;
		}

	}
}
