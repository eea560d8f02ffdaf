/*
 * Controls the in-race pause menu. Pause hides the pause button, shows this menu and pauses the
 * game, and Resume does the reverse. Retry and Quit resume before restarting or leaving the race,
 * and RetryButton and QuitButton reach them through a confirmation message. Initialize finds a
 * pause button under the UI manager when none is assigned.
 */
using UnityEngine;
using I2.Loc;

public class MonsterPauseRace : MonoBehaviour 
{
	public GameObject btnRetry;
	public GameObject	btnQuit;
	public UIGrid grid;
	public PauseButton	button;

	/// <summary>
	/// This initializer runs when the component is created, and both confirmation buttons show this
	/// same message.
	/// </summary>
	public string confirmationMessage = MonsterUtility.Localize("Races/loc_endrace_confirm_msg");

	bool _paused = false;
	
	public bool paused 
	{
		get { return _paused; }
		private set { _paused = value; }
	}

	public void Initialize()
	{
		if (button == null)
		{
			// The search includes inactive children, so a hidden button is still found. The first
			// match is used.
			PauseButton[] pauseButtons = Singleton<UIManager>.Instance.transform.GetComponentsInChildren<PauseButton>(true);
			if (pauseButtons.Length > 0)
			{
				button = pauseButtons[0];
			}
		}

	}

	public void Pause()
	{
		if (Singleton<GameManager>.Instance) 
		{
			paused = true;
			HidePauseButton();
			ShowPauseMenu();
			Singleton<GameManager>.Instance.PauseGame();
			if (btnRetry != null)
			{
				// Retry is hidden during a challenge or the tutorial, and Quit only during the
				// tutorial. The grid is then repositioned so the visible buttons close up.
				btnRetry.gameObject.SetActive(!Singleton<RaceManager>.Instance.challengeActive && !Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive);
			}
			if (btnQuit != null)
			{
				btnQuit.gameObject.SetActive(!Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive);
			}
			if (grid != null)
			{
				grid.Reposition();
			}
		}
	}
	
	public void Resume()
	{
		if (Singleton<GameManager>.Instance) 
		{ 
			paused = false;
			HidePauseMenu();
			ShowPauseButton();
			Singleton<GameManager>.Instance.ResumeGame();
		}
	}

	public void Retry()
	{
		bool continueRetry = false;
		bool costsFuel = false;

		if (Singleton<GameManager>.Instance) 
		{
			// A restart that takes fuel needs enough fuel for the selected track's cost. Otherwise
			// the not-enough-fuel message is shown and the menu stays open and paused.
			if (Singleton<RaceManager>.Instance.WillRestartTakeFuel())
			{
				if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.HasEnoughFuel((int)Singleton<GameManager>.Instance.selectedTrackData.Fuel_Cost))
				{
					continueRetry = true;
					costsFuel = true;
				}
				else
				{
					Singleton<MenuMainScript>.Instance.ActivateNotEnoughFuelMessage((int)Singleton<GameManager>.Instance.selectedTrackData.Fuel_Cost);
				}
			}
			else
			{
				continueRetry = true;
				costsFuel = false;
			}
		}

		if (continueRetry)
		{
			Resume();
			Singleton<GameManager>.Instance.SetRestartLevel(costsFuel);
		}
	}

	public void Quit()
	{
		if (Singleton<GameManager>.Instance) 
		{
			Resume();
			if (Singleton<RaceManager>.Instance)
			{
				Singleton<RaceManager>.Instance.QuitRace();
			}
		}
	}
	
	public void QuitButton()
	{
		MonsterMenuGenericConfirmationMessage.Activate(Quit, confirmationMessage);
	}

	public void RetryButton()
	{
		MonsterMenuGenericConfirmationMessage.Activate(Retry, confirmationMessage);
	}
	
	public void ShowPauseButton()
	{
		if (button)
		{
			button.gameObject.SetActive(true);
		}
	}
	
	public void HidePauseButton()
	{
		if (button)
		{
			button.gameObject.SetActive(false);
		}
	}

	void ShowPauseMenu()
	{
		gameObject.SetActive(true);
	}

	void HidePauseMenu()
	{
		gameObject.SetActive(false);
	}
}
