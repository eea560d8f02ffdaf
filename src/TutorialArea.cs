/*
 * Trigger area that starts a named tutorial when the player racer enters it. Finger areas only
 * show the tutorial finger and hide it on leave; other areas store the tutorial level, activate
 * the tutorial, pass the window flag and pause the game.
 */
using UnityEngine;

public class TutorialArea : MonsterArea
{
	public string tutorialName;
	public bool tutorialFinger;
	public bool tutorialWindow;
	public int tutorialLevel;
	public override void OnMonsterEnterArea( MonsterMain mm )
	{
		base.OnMonsterEnterArea( mm );

		// Only the player racer triggers tutorials; a crashed racer is ignored.
		if ( tutorialName != null && mm == Singleton<RaceManager>.Instance.GetPlayerRacer() )
		{
			if ( mm.monsterState == MonsterMain.MonsterState.RaceCrashed )
			{
				return;
			}
			// The boost tutorial is skipped while the boost button group is hidden in the
			// hierarchy.
			if (tutorialName=="THBoost" && !Singleton<UIManager>.Instance.boostButton.group.activeInHierarchy)
			{
				return;
			}
			if ( tutorialFinger )
			{
				Singleton<UIManager>.Instance.tutorialFinger.gameObject.SetActive( true );
				if ( tutorialName=="ladder" )
				{
					// Puts the finger one eighth of the screen width right of the boost button,
					// keeping its y and z.
					Singleton<UIManager>.Instance.tutorialFinger.gameObject.transform.localPosition= new Vector3( Singleton<UIManager>.Instance.boostButton.group.transform.localPosition.x+ (Screen.width/8), Singleton<UIManager>.Instance.boostButton.group.transform.localPosition.y, Singleton<UIManager>.Instance.boostButton.group.transform.localPosition.z );
				}

				// Finger areas return here, so they never pause the game or activate a tutorial.
				return;
			}
			Singleton<RaceManager>.Instance.tutorialLevel=tutorialLevel;
			TutorialManager.ActivateTutorial( tutorialName );
			Singleton<TutorialManager>.Instance.tutorialWindow=tutorialWindow;
			Singleton<GameManager>.Instance.PauseGame();

		}
	}

	public override void OnMonsterLeaveArea( MonsterMain mm )
	{
		if ( tutorialFinger )
		{
			Singleton<UIManager>.Instance.tutorialFinger.gameObject.SetActive( false );
			
		}
	}

	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{

	}

	public override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}
}
