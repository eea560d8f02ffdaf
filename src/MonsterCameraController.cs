/*
 * Keeps a child camera switched off and uses it as a pose and lens source. A "smoothObj" child
 * trails that camera's position. Awake finds the camera and creates smoothObj. Activate aligns
 * smoothObj with the camera. Each LateUpdate either eases smoothObj's position toward the camera
 * or snaps it when the gap grows past 5 units. Rotation is always copied directly.
 */
using UnityEngine;

public class MonsterCameraController : MonoBehaviour {

	[HideInInspector]
	public GameObject target;
	[HideInInspector]
	public Camera camera;
	
	public GameObject smoothObject;

	public Vector2 followSpeed = new Vector2(-1f, -1f);
		
	public void Activate(){
		gameObject.SetActive(true);

		if(camera)
		{
			camera.gameObject.SetActive(false);
		}
		
		// smoothObj starts at the camera's pose, so easing starts from there.
		smoothObject.transform.position = camera.transform.position;
		smoothObject.transform.rotation = camera.transform.rotation;
	}
	
	public void Deactivate(){
		gameObject.SetActive(false);
	}
	
	public void SetFollowTarget(GameObject t){
		target = t;
	}
	
	void Awake() {
		camera = gameObject.GetComponentInChildren<Camera>();
		if(camera) {
			camera.gameObject.SetActive(false);
		}
		smoothObject = new GameObject("smoothObj");
		smoothObject.transform.parent = transform;
		smoothObject.transform.localPosition = Vector3.zero;
		smoothObject.transform.localRotation = Quaternion.identity;
	}

	void Start () {
	}
	
	void LateUpdate()
	{
		// The factor is ten times the game delta: at 0.02 s, smoothObj covers 20% of the remaining
		// gap each frame.
		float delta = AdvancedTime.dtGame1 * 10.0f;
		bool instantSnap = false;
		
			float dist = Vector3.Distance(smoothObject.transform.position, camera.transform.position);
			// Snapping past 5 units stops a long, visible slide after a jump or teleport.
			if(dist > 5f || instantSnap) {
				smoothObject.transform.position = camera.transform.position;
				smoothObject.transform.rotation = camera.transform.rotation;
			} else {
				smoothObject.transform.position = Vector3.Slerp(smoothObject.transform.position, camera.transform.position, delta);          
          		smoothObject.transform.rotation = camera.transform.rotation;
			}
    }
}
