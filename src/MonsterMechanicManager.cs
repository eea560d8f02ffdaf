/*
 * Runs the mechanic tune-up offer. ApplySettings fills the unlock track, the popup thresholds,
 * three shop buttons and two stat multiplier sets from "Mechanic Settings". After a race,
 * OnRaceFinished compares the result against what the player could have done with the tune-up
 * speed multiplier, and queues a popup when that would have been close. UpdateShowPopup opens the
 * screen later, and a race-count cooldown spaces the offers out. Purchase flags set from elsewhere
 * are applied in Update only when no race is running.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using OBRIFEN;

public class MonsterMechanicManager : Singleton<MonsterMechanicManager> 
{
	/// <summary>
	/// One shop option: a premium price and a tune-up race count, both read from settings.
	/// </summary>
	[Serializable]
    public class ButtonData
    {
        public int premiumPrice;
        public int raceCountTuneUp;
    }

	GameSettings.Alias sUnlockCondition		= new GameSettings.Alias("Unlock Condition");
	GameSettings.Alias sPopupTimeRange		= new GameSettings.Alias("Popup Time Range");
	GameSettings.Alias sPopupRaceCountTimeout= new GameSettings.Alias("Popup Race Count Timeout");

	GameSettings.Alias sButton1Price		= new GameSettings.Alias("Button 1 Price");
	GameSettings.Alias sButton1TuneUp		= new GameSettings.Alias("Button 1 Tune Up");

	GameSettings.Alias sButton2Price		= new GameSettings.Alias("Button 2 Price");
	GameSettings.Alias sButton2TuneUp		= new GameSettings.Alias("Button 2 Tune Up");

	GameSettings.Alias sButton3Price		= new GameSettings.Alias("Button 3 Price");
	GameSettings.Alias sButton3TuneUp		= new GameSettings.Alias("Button 3 Tune Up");

	GameSettings.Alias sTuneUpMaxSpeedMul	= new GameSettings.Alias("Tune Up Max Speed Mul");
	GameSettings.Alias sTuneUpAccMul		= new GameSettings.Alias("Tune Up Acc Mul");
	GameSettings.Alias sTuneUpBoostChargeMul= new GameSettings.Alias("Tune Up Boost Charge Mul");

	GameSettings.Alias sRMPMaxSpeedMul		= new GameSettings.Alias("RMP Max Speed Mul");
	GameSettings.Alias sRMPAccMul			= new GameSettings.Alias("RMP Acc Mul");
	GameSettings.Alias sRMPBoostChargeMul	= new GameSettings.Alias("RMP Boost Charge Mul");

	GameSettings.SettingsGroup settings = new GameSettings.SettingsGroup("Mechanic Settings");

	public int popupRaceCountTimeout = 5;
	/// <summary>
	/// Cooldown counter. After a popup is queued, this many later unlocked race finishes are
	/// skipped.
	/// </summary>
	private int popupRaceCountTimeoutCurrent = 0;

    public float popupTimeRange = 0.5f;
    /// <summary>
    /// Rebuilt with exactly three entries, in button order, on every ApplySettings call.
    /// </summary>
    public List<ButtonData> shopButtonData = new List<ButtonData>();
	public MonsterStats tuneUpModifiers = new MonsterStats(1.0f);

	public MonsterStats realMoneyPurchaseModifiers = new MonsterStats(1.0f);

	public string mechanicUnlocksAfterLevel = String.Empty;

	public bool applyTuneUp = false;
	public bool applyRMPTuneUp = false;

	public bool closeRacePopupQueued = false;

	/// <summary>
	/// Builds a new MonsterStats from statsbase and multiplies that, so Mul is never called on
	/// statsbase itself.
	/// </summary>
	public MonsterStats ApplyRealMoneyPurchaseModifiers(MonsterStats statsbase)
	{
		MonsterStats res = new MonsterStats(statsbase);
		res.Mul(realMoneyPurchaseModifiers);
		return res;
	}

	public MonsterStats ApplyTuneUpModifiers(MonsterStats statsbase)
	{
		MonsterStats res = new MonsterStats(statsbase);
		res.Mul(tuneUpModifiers);
		return res;
	}

	public bool IsMechanicUnlocked()
	{
		// An empty unlock condition keeps the mechanic locked.
		if (mechanicUnlocksAfterLevel == String.Empty)
			return false;

		return Singleton<MonsterProfileManager>.Instance.activeProfile.wasTrackPlayed(mechanicUnlocksAfterLevel);
	}

	public void OnRaceFinished(RaceManager.RaceSessionStats stats)
	{
		if (IsMechanicUnlocked() == false)
			return;

		if (popupRaceCountTimeoutCurrent > 0)
		{
			popupRaceCountTimeoutCurrent --;
			return;
		}

		VehicleProfile vp = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
		MonsterMain player = Singleton<RaceManager>.Instance.GetPlayerRacer();

		// Only offers when the player finished without crashing, was not first, there is more than
		// one result, and the active vehicle has a tune-up count of zero or less.
		if (player != null &&
			player.monsterState != MonsterMain.MonsterState.RaceCrashed &&
			stats.playerPos != 0 && 
			stats.resultList.Count > 1)
			if (vp != null)
			{
				if (vp.tuneUpCount <= 0)
				{
					// Example: the first entry finished in 60 s at max speed 20, and the player's
					// speed is 20 with a tune-up multiplier of 1.2. 60*20 = 1200, and 1200 / 24 =
					// 50; since 50 <= 60 + 0.5, the popup is queued.
					float playerfinishtime = stats.resultList[0].finishtime;
					float playerMaxSpeed = stats.resultList[0].monster.monsterStats.combinedStats.maxRunSpeed.value;
					float playerTime = playerfinishtime * playerMaxSpeed;

					float intendedSpeed = player.monsterStats.combinedStats.maxRunSpeed.value;
					float intendedMaxSpeed = intendedSpeed * tuneUpModifiers.maxRunSpeed.value;

					//difference in time in same track range same speed
					float timediff = playerTime / intendedMaxSpeed;

					if (timediff <= playerfinishtime + popupTimeRange)
					{
						closeRacePopupQueued = true;
						// Restarting the cooldown here means the next popupRaceCountTimeout
						// unlocked finishes only decrement it.
						popupRaceCountTimeoutCurrent = popupRaceCountTimeout;
					}
				}
			}
	}

	public void UpdateShowPopup()
	{
		if (closeRacePopupQueued == true)
		{
			// The flag is cleared first, so one queued offer opens the screen once.
			closeRacePopupQueued = false;
			Singleton<MenuMainScript>.Instance.ActivateMechanicScreen(true);	
		}
	}

	void Start () 
	{
	}

	public void ApplySettings()
	{
		mechanicUnlocksAfterLevel 		= settings.GetString(sUnlockCondition);
		popupTimeRange 					= settings.GetFloat(sPopupTimeRange);
		popupRaceCountTimeout 			= settings.GetInt(sPopupRaceCountTimeout);

		tuneUpModifiers.maxRunSpeed.value 		= settings.GetFloat(sTuneUpMaxSpeedMul);
		tuneUpModifiers.acceleration.value		= settings.GetFloat(sTuneUpAccMul);
		tuneUpModifiers.boostChargeRate.value 	= settings.GetFloat(sTuneUpBoostChargeMul);

		realMoneyPurchaseModifiers.maxRunSpeed.value 		= settings.GetFloat(sRMPMaxSpeedMul);
		realMoneyPurchaseModifiers.acceleration.value		= settings.GetFloat(sRMPAccMul);
		realMoneyPurchaseModifiers.boostChargeRate.value	= settings.GetFloat(sRMPBoostChargeMul);

		// Cleared first so that repeated settings changes do not append extra buttons.
		shopButtonData.Clear();
		ButtonData button01 = new ButtonData();
		button01.premiumPrice = settings.GetInt(sButton1Price);
		button01.raceCountTuneUp = settings.GetInt(sButton1TuneUp);
        shopButtonData.Add(button01);

		ButtonData button02 = new ButtonData();
		button02.premiumPrice = settings.GetInt(sButton2Price);
		button02.raceCountTuneUp = settings.GetInt(sButton2TuneUp);
        shopButtonData.Add(button02);

		ButtonData button03 = new ButtonData();
		button03.premiumPrice = settings.GetInt(sButton3Price);
		button03.raceCountTuneUp = settings.GetInt(sButton3TuneUp);
        shopButtonData.Add(button03);
	}

	void Update () 
	{
		if (GameSettings.Check(settings, new GameSettings.OnSettingsChanged(ApplySettings)) == false)
        {
            return;
        }

        if (Singleton<RaceManager>.Instance.IsRaceInProgress() == true)
            return;

		if (applyRMPTuneUp == true)
		{
			// Each flag is cleared before acting, so one request gives one call. Requests made
			// during a race wait, because Update returns earlier.
			applyRMPTuneUp = false;

			Singleton<MonsterProfileManager>.Instance.activeProfile.economy.OnRealMoneyPurchase(1);
		}

		if (applyTuneUp == true)
		{
			applyTuneUp = false;
			Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile().SetTuneUp(1);
		}
	}
}
