/*
 * Shows how upgrading one part would change a bike's stats. Each slider gets the bike's combined
 * value, the difference between the next and current part stats, and the maximum from the player
 * bike settings. Weight passes false as the last argument while the others pass true. If any of
 * the three stat sets is null, the panel hides itself.
 */
using UnityEngine;

public class MenuUpgradingStatsPanel : MonoBehaviour {

	public MonsterUISliderLabelCombo powerStatDisplay;
	public MonsterUISliderLabelCombo controlStatDisplay;
	public MonsterUISliderLabelCombo gripStatDisplay;
	public MonsterUISliderLabelCombo weightStatDisplay;
	public MonsterUISliderLabelCombo boostStatDisplay;


	public void RefreshStats(string vehicleName, string partName, 
	                         CalculatedBikeUpgradeMatrix.Level combinedStats, CalculatedBikeUpgradeMatrix.Level currentPartStats, CalculatedBikeUpgradeMatrix.Level nextPartStats){
		
		if (combinedStats != null && currentPartStats != null && nextPartStats != null) {
			
			gameObject.SetActive(true);


			GenerateBikeSettings.MaxStatValues maxStats = Singleton<GameManager>.Instance.playerBikeData.playerBikeSettings.maxStatValues;
			float maxPower = (float)maxStats.maxPower.value;
			float maxControl = (float)maxStats.maxControl.value;
			float maxGrip = (float)maxStats.maxGrip.value;
			float maxWeight = (float)maxStats.maxWeight.value;
			float maxBoost = (float)maxStats.maxBoost.value;
	
			if (powerStatDisplay) {
				powerStatDisplay.SetValueDiff (combinedStats.power, 
                                               nextPartStats.power - currentPartStats.power,
				                               maxPower, true);
			}
			
			if (controlStatDisplay) {
				controlStatDisplay.SetValueDiff (combinedStats.control, 
                                                 nextPartStats.control - currentPartStats.control,
				                                 maxControl, true);
			}

			if (gripStatDisplay) {
				gripStatDisplay.SetValueDiff (combinedStats.grip,
                                              nextPartStats.grip - currentPartStats.grip,
				                              maxGrip, true);
			}
			
			if (weightStatDisplay) {
				weightStatDisplay.SetValueDiff (combinedStats.weight,
                                                nextPartStats.weight - currentPartStats.weight,
				                                maxWeight, false);
			}
			
			int boostUpgradeLevel = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetVehicleCurrentUpgradeLevel (vehicleName, "Boost");
			// A Boost upgrade level of 0 or less means the bike has no boost yet, so the current
			// value is shown as 0.
			bool noBoost = boostUpgradeLevel <= 0;
			
			float boostDiff = nextPartStats.boostChargeRate - currentPartStats.boostChargeRate;
			
			if (boostStatDisplay) {
				// Without boost, a nonzero step is shown as combined plus step, the whole value
				// gained; e.g. combined 5 and step 2 show 0 with a change of 7. In every other
				// case the plain step is shown.
				boostStatDisplay.SetValueDiff (noBoost ? 0 : combinedStats.boostChargeRate,
					(noBoost && boostDiff != 0)
					? combinedStats.boostChargeRate + boostDiff 
					: boostDiff
                    , maxBoost, true);
			}
			
		} else {
			gameObject.SetActive (false);
			
		}
	
	}
}
