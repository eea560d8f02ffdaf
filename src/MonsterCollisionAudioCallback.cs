using UnityEngine;

/// <summary>
/// Forwards collisions from a child body to the linked MonsterCollisionAudio.
/// </summary>
public class MonsterCollisionAudioCallback : MonoBehaviour {
	[HideInInspector]
	public MonsterCollisionAudio master;
	
	public void SetLink( MonsterCollisionAudio mca ){ master = mca; }
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void OnCollisionEnter( Collision c ){
		// Does nothing until SetLink has been called.
		if( master )
			master.OnCollisionEnter( c );
	}
}
