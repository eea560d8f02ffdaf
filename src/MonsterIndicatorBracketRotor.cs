/*
 * Tilts the bracket about its local z axis to follow the player's vertical speed, eased each frame
 * toward the target angle by a Slerp.
 */
using UnityEngine;

public class MonsterIndicatorBracketRotor : MonoBehaviour 
{
	public float targetAngle = 0;
	public float maxAngle = 45;
	public float minAngle = -45;
	public float speed = 10;
	public float scale = 2;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Singleton<RaceManager>.Instance == null)
		{
			return;
		}
		
		MonsterMain monMain = Singleton<RaceManager>.Instance.GetPlayerRacer();
		
		if (monMain == null)
		{
			return;
		}

		float yV = monMain.monsterMovement.frameMove.y;
		
		if (monMain.deltaTime > 0)
		{
			yV /= monMain.deltaTime;
		}
		else
		{
			yV = 0;
		}

		// Example: a vertical speed of 10 with scale 2 gives 20 degrees, while 30 gives 60, which
		// is clamped to 45.
		targetAngle = yV * scale;

		targetAngle = Mathf.Clamp(targetAngle, minAngle, maxAngle);
		Quaternion rot = Quaternion.Euler(0f, 0, targetAngle);
		rot = Quaternion.Slerp(transform.localRotation, rot, AdvancedTime.dtGame1 * speed);
		transform.localRotation = rot;
	}
}
