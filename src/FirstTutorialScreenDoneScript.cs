/*
 * Marks the first tutorial race complete, finalizes the race with false, then loads the
 * TrainingRaceIntro02 level.
 */
using UnityEngine;

public class FirstTutorialScreenDoneScript : MonoBehaviour
{
	public void OnTutorialDone()
	{
		TutorialManager.SetTutorialCompleted( "FirstTutorialRace" );
		Singleton<RaceManager>.Instance.FinalizeRace( false );
		Singleton<GameManager>.Instance.LoadLevel( "TrainingRaceIntro02", false );

	}

	void Start()
	{
	}

	void Update()
	{
	}
}
