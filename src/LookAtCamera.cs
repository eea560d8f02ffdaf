/*
 * Turns this object each frame to face TargetCamera, which falls back to the main camera.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
	public Camera TargetCamera;
	
	void Awake()
	{
		if(!TargetCamera)
		{
			TargetCamera = Camera.main;
		}
	}
	
	void Update()
	{
		if(TargetCamera)
		{
			transform.LookAt(TargetCamera.transform.position);
		}
	}
}
