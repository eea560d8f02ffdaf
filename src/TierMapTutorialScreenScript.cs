/*
 * Tutorial screen callbacks that lead to race selection. OnTutorialDone marks only the earlier of
 * the two intro tutorials still open, queues race selection and finalizes the race; ToTheTierMap
 * switches the menu straight to race selection.
 */
using UnityEngine;

public class TierMapTutorialScreenScript : MonoBehaviour
{
	public void OnTutorialDone()
	{
		// With neither done, one call marks TrainingIntroTutorial and a later call marks
		// LadderIntroTutorial.
		if ( !TutorialManager.IsTutorialCompleted( "TrainingIntroTutorial" ) )
		{
			TutorialManager.SetTutorialCompleted( "TrainingIntroTutorial" );
		}
		else
		if ( !TutorialManager.IsTutorialCompleted( "LadderIntroTutorial" ) )
		{
			TutorialManager.SetTutorialCompleted( "LadderIntroTutorial" );
		}
		Singleton<GameManager>.Instance.QueueMenuState( MenuMainScript.MenuState.RaceSelection , true );
		Singleton<RaceManager>.Instance.FinalizeRace( true );
	}

	public void ToTheTierMap()
	{
		Singleton<MenuMainScript>.Instance.SwitchState(MenuMainScript.MenuState.RaceSelection);
		if ( !TutorialManager.IsTutorialCompleted( "TrainingIntroTutorial" ) )
		{
		}
		else
		if ( !TutorialManager.IsTutorialCompleted( "LadderIntroTutorial" ) )
		{
		}
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
