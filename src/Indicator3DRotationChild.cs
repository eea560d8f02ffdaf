using UnityEngine;

public class Indicator3DRotationChild : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Copies the rotation of the player indicator's main rotor every frame, once the track UI
		// manager exists.
		if (Singleton<MonsterTrackUIManager>.Instance == null)
		{
			return;
		}
		Quaternion rot = Singleton<MonsterTrackUIManager>.Instance.playerIndicator.mainRotor.transform.rotation;
		transform.rotation = rot;
	}
}
