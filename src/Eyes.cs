/*
 * Turns this object each frame to face the player's racer while one exists. Outside the Race state
 * it snaps straight at the racer. During a race it eases toward the racer by Slerp.
 */
using UnityEngine;

public class Eyes : MonoBehaviour {

	public Transform eyeTop;

	Vector3 direction;
	Vector3 directionTop;
	Quaternion lookRotation;
	Quaternion lookRotationTop;
	public float smooth =2;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(Singleton<RaceManager>.Instance.GetPlayerRacer() != null)
		{
			if(Singleton<RaceManager>.Instance.raceState != RaceManager.RaceState.Race)
			{
				direction = ( Singleton<RaceManager>.Instance.GetPlayerRacer().transform.position - transform.position).normalized;
				transform.rotation = Quaternion.LookRotation(direction);
			}
			direction = ( Singleton<RaceManager>.Instance.GetPlayerRacer().transform.position - transform.position).normalized;
			
			lookRotation = Quaternion.LookRotation(direction);
			// Example: smooth 2 at 60 frames per second blends about 3% of the way per frame;
			// after the snap above the blend changes nothing.
			transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * smooth);
		}
	}
}
