using UnityEngine;

public class FinishLine : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{	
	}
	
	void OnTriggerEnter (Collider other) 
	{		
		// A collider without MonsterMain passes null to the race manager.
		Singleton<RaceManager>.Instance.OnRacerReachFinish(other.gameObject.GetComponent<MonsterMain>(), false);
	}
	
	// Update is called once per frame
	void Update () 
	{		
	}
}
