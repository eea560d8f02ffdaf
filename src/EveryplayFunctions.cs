using UnityEngine;

public class EveryplayFunctions : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Tags the replay with the player's finish time when a result exists, then plays it.
	/// </summary>
	public void PlayLastRecordingEndRace()
	{
		RaceManager.RacerResult playerRaceResult = Singleton<RaceManager>.Instance.raceSessionStats.GetPlayerRaceResult();
		if(playerRaceResult != null)
		{
			Everyplay.SetMetadata("Final score : ", playerRaceResult.finishtime);
		}
		Everyplay.PlayLastRecording();
	}
}
