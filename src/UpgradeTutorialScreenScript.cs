/*
 * Sets the end-of-race upgrade tutorial text by finishing position and, when the tutorial is done,
 * sends the player to the upgrade menu.
 */
using UnityEngine;

public class UpgradeTutorialScreenScript : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		if (null == textLocalize)
		{
			Transform tx = Utility.FindChild(this.transform, "TutorialText");
			textLocalize = tx.GetComponent<I2.Loc.Localize>();
		}
		// A playerPos of 0 is treated as a win. In that case the scene's end-screen tutorial also
		// opens and the win text is shown.
		if (0 == Singleton<RaceManager>.Instance.raceSessionStats.playerPos)
		{
			TutorialManager.ActivateTutorial(Singleton<RaceManager>.Instance.specialSceneSettings.endScreenTutorial);
			textLocalize.Term = "Tutorial/loc_tut_upgrademenu_win_text";
		}
		else
		{
			textLocalize.Term = "Tutorial/loc_tut_upgrademenu_text";
		}		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	public void OnTutorialDone()
	{
		TutorialManager.SetTutorialCompleted("LeagueIntroTutorial");
		Singleton<GameManager>.Instance.QueueMenuState(MenuMainScript.MenuState.MonsterUpgrading, true);
		Singleton<RaceManager>.Instance.FinalizeRace(true);
	}
	
	I2.Loc.Localize textLocalize;
}
