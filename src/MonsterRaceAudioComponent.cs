/*
 * Hands its raceAudio to the RaceManager on Start, when a RaceManager instance exists.
 */
using UnityEngine;

public class MonsterRaceAudioComponent : MonoBehaviour {
		
	public RaceAudio	raceAudio;
		
	// Use this for initialization
	void Start () {
	
		if(Singleton<RaceManager>.Instance)
		{
			Singleton<RaceManager>.Instance.commonRaceAudio = raceAudio;
		}
	}
	
	void Update () {
	}


}
