/*
 * Keeps the active profile's fuel topped up over time. Each frame Update copies the profile's
 * fuel, works out the seconds until the next unit, and grants one unit for each whole regeneration
 * period since the economy's last fuel add time, then saves the profile. BuyFuel and
 * WhenWillItBeFullInSeconds read fields that Update refreshes, so their results follow the last
 * Update. ApplySettings loads the tuning values from the "Fuel Settings" group.
 */
using UnityEngine;
using System;
using OBRIFEN;

public class MonsterFuelManager : Singleton<MonsterFuelManager> 
{

	/// <summary>
	/// Seconds left until the next unit. It goes negative once a period has fully passed: with a 60
	/// s period and 150 s elapsed it is -90.
	/// </summary>
	public float remainingTimeInSeconds = 0;
	public int currentFuel = 0;
	public int fuelToRefill = 0;

	/// <summary>
	/// Named group that ApplySettings reads through the three aliases below.
	/// </summary>
	GameSettings.SettingsGroup settings = new GameSettings.SettingsGroup("Fuel Settings");

	static readonly GameSettings.Alias sGemValue		= new GameSettings.Alias("Gem Value");
	static readonly GameSettings.Alias sMaxValue		= new GameSettings.Alias("Max Value");
	static readonly GameSettings.Alias sRegeneration	= new GameSettings.Alias("Regeneration");

	public int gemsPerFuelUnit = 1;
	public float fuelRegenInSeconds = 60 * 1;
	public int maxFuel = 10;


	public bool BuyFuel()
	{
		// fuelToRefill is set by Update. With maxFuel 10, currentFuel 4 and one gem per unit, the
		// cost is 6.
		int cost = fuelToRefill * gemsPerFuelUnit;

		if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(cost, true) == true)
		{
			// Passes maxFuel both as the amount and as the second argument, and asks the economy
			// to reset its timer.
			AddFuel(maxFuel, true);
			return true;
		}

		return false;
	}

	public void AddFuel(int fuel, bool resettimer)
	{
		Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AddFuel(fuel, maxFuel, resettimer);
	}

	public void ApplySettings()
	{
		maxFuel 			= settings.GetInt(sMaxValue);
		fuelRegenInSeconds 	= settings.GetFloat(sRegeneration);
		gemsPerFuelUnit		= settings.GetInt(sGemValue);
	}

	public float WhenWillItBeFullInSeconds()
	{
		// Example: maxFuel 10, currentFuel 7 and a 60 s period give 180; with 40 s left on the
		// timer the result is 140. The subtraction is skipped when it would not leave a positive
		// value.
		int needed = maxFuel - currentFuel;
		float remaining = needed * fuelRegenInSeconds;

		if (remaining > remainingTimeInSeconds)
			remaining -= remainingTimeInSeconds;

		return remaining;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Nothing below runs while GameSettings.Check returns false.
		if (GameSettings.Check(settings, new GameSettings.OnSettingsChanged(ApplySettings)) == false)
        {
            return;
        }

		if (Singleton<RaceManager>.Instance.IsRaceInProgress() == true || 
			Singleton<MonsterProfileManager>.Instance == null || 
			Singleton<MonsterProfileManager>.Instance.activeProfile.loaded == false)
		{
			return;
		}

		currentFuel = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.currentFuel;
		fuelToRefill = maxFuel - currentFuel;

		long fuel_add_timer = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.lastFuelAddTime;

		long now = System.DateTime.Now.Ticks;
		long diff = now - fuel_add_timer;
		
		// Integer division drops the fractional second.
		long diffSec = diff / System.TimeSpan.TicksPerSecond;

		remainingTimeInSeconds = fuelRegenInSeconds - (diffSec);

		if (diffSec >= fuelRegenInSeconds)
		{
			// Counts whole periods elapsed, so 150 s at 60 s per unit gives 2. The count is
			// clamped to 1..maxFuel and added with a timer reset.
			int refill_times = (int)(diffSec / fuelRegenInSeconds);

			if (refill_times > 0)
			{
				Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AddFuel(Mathf.Clamp(refill_times, 1, maxFuel), maxFuel, true);
				Singleton<MonsterProfileManager>.Instance.SaveProfile();
			}
		}

		// The tutorial is marked completed right after it is activated, and that is the same flag
		// this condition tests.
		if (Singleton<MenuMainScript>.Instance.menuState == MenuMainScript.MenuState.RaceSelection && 
			currentFuel <= 3 &&
			TutorialManager.IsTutorialCompleted("FriendFuelTutorial") == false)
        {
			
            TutorialManager.ActivateTutorial("THFuel");
			TutorialManager.SetTutorialCompleted("FriendFuelTutorial");
        }
	}
}
