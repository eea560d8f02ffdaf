/*
 * Finishes the ladder intro tutorial: marks it complete, grants 2 premium cash once by gating on
 * the GemsAward flag, queues the monster customizing menu and finalizes the race.
 */
using UnityEngine;

public class CustomizeTutorialScreenScript1 : MonoBehaviour
{
	public void OnTutorialDone()
	{
		TutorialManager.SetTutorialCompleted( "LadderIntroTutorial" );
		if ( !TutorialManager.IsTutorialCompleted( "GemsAward" ) )
		{
			TutorialManager.SetTutorialCompleted( "GemsAward" );
			Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardPremiumCash( 2 );
		}
		Singleton<GameManager>.Instance.QueueMenuState( MenuMainScript.MenuState.MonsterCustomizing, true );

		Singleton<RaceManager>.Instance.FinalizeRace( true );
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
