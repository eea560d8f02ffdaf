using UnityEngine;

public class Indicator3DRotationParent : MonoBehaviour 
{
	public float speed = -180f;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Spins about its own forward axis at speed degrees per game second; the default -180
		// turns half a circle each second.
		this.transform.RotateAround(transform.position, transform.forward, AdvancedTime.dtGame1 * speed);
	}
}
