/*
 * Completes the second tutorial race, queues the bike dealer start menu state, then finalizes the
 * race with true.
 */
using UnityEngine;

public class SecondTutorialScreenScript : MonoBehaviour
{
	public void OnTutorialDone()
	{

		TutorialManager.SetTutorialCompleted( "SecondTutorialRace" );

		Singleton<GameManager>.Instance.QueueMenuState( MenuMainScript.MenuState.BikeDealerStart , true );
		Singleton<RaceManager>.Instance.FinalizeRace( true );
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
