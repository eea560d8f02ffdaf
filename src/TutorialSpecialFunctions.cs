/*
 * Holds the callbacks that tutorial widgets call by function name when a tutorial step ends. Most
 * of them mark a step completed, may open the next tutorial window, queue the menu state to show
 * after the race, and then finalize the race.
 */
using UnityEngine;

public class TutorialSpecialFunctions : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void TWFirstRaceCompl()
	{
		TutorialManager.SetTutorialCompleted("FirstTutorialRace");
		Singleton<RaceManager>.Instance.FinalizeRace(false);
		// Loads the second training intro scene after finalizing the race, instead of queuing a
		// menu state.
		Singleton<GameManager>.Instance.LoadLevel("TrainingRaceIntro02", false);
	}
	
	public void TWSecondRaceWon()
	{
		TutorialManager.SetTutorialCompleted("SecondTutorialRace");
		TutorialManager.ActivateTutorial("TWMoneyGained");
		Singleton<GameManager>.Instance.QueueMenuState(MenuMainScript.MenuState.BikeDealerStart, true);
		Singleton<RaceManager>.Instance.FinalizeRace(true);
	}
	
	public void ToTheTierMap()
	{
		Singleton<MenuMainScript>.Instance.SwitchState(MenuMainScript.MenuState.RaceSelection);
	}
	
	public void ToTheTierMapRace()
	{
		// Marks the first of the two intro steps that is not yet done. Outside tutorial mode both
		// count as done, so neither is set.
		if (!TutorialManager.IsTutorialCompleted("TrainingIntroTutorial"))
		{
			TutorialManager.SetTutorialCompleted("TrainingIntroTutorial");
		}
		else if (!TutorialManager.IsTutorialCompleted("LadderIntroTutorial"))
		{
			TutorialManager.SetTutorialCompleted("LadderIntroTutorial");
		}
		Singleton<GameManager>.Instance.QueueMenuState(MenuMainScript.MenuState.RaceSelection, true);
		Singleton<RaceManager>.Instance.FinalizeRace(true);
	}

	public void TWUpgradeMenu()
	{
		TutorialManager.SetTutorialCompleted("LeagueIntroTutorial");
		TutorialManager.ActivateTutorial("TWBoost");
		Singleton<GameManager>.Instance.QueueMenuState(MenuMainScript.MenuState.MonsterUpgrading, true);
		Singleton<RaceManager>.Instance.FinalizeRace(true);
	}

	public void TWCustomization()
	{
		TutorialManager.SetTutorialCompleted("LadderIntroTutorial");
		TutorialManager.ActivateTutorial("TWTutorialDone");
		// The GemsAward step guards the award, so the two premium-currency units are granted only
		// once per profile.
		if (!TutorialManager.IsTutorialCompleted("GemsAward"))
		{
			TutorialManager.SetTutorialCompleted("GemsAward");
			Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardPremiumCash(2);
		}
		Singleton<GameManager>.Instance.QueueMenuState(MenuMainScript.MenuState.MonsterCustomizing, true);
		Singleton<RaceManager>.Instance.FinalizeRace(true);
	}

	public void THBoost()
	{
		MonsterMain monsterMain = Singleton<RaceManager>.Instance.GetPlayerRacer();
		if (monsterMain)
		{
			// Starts the player's boost directly. Nothing happens when there is no player racer.
			monsterMain.monsterMovement.boost.Activate();
		}
	}
}
