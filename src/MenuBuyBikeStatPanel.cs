/*
 * Shows a bike's five base stats as slider and label pairs. Each stat is passed together with the
 * matching maximum from the player's bike settings in GameManager, so every bike is measured
 * against the same limits. A null bike hides the whole panel, and the panel is shown again on the
 * next call with a bike. Any slider left unassigned is skipped.
 */
using UnityEngine;

public class MenuBuyBikeStatPanel : MonoBehaviour 
{
	public MonsterUISliderLabelCombo baseStatPower;
	public MonsterUISliderLabelCombo baseStatControl;
	public MonsterUISliderLabelCombo baseStatGrip;
	public MonsterUISliderLabelCombo baseStatWeight;
	public MonsterUISliderLabelCombo baseStatBoost;

	public void RefreshStats(Entity_Bike_Basic_Info.BikeElement selectedBike)
	{
		// Hiding the panel on null keeps the previous bike's values from staying on screen.
		if(selectedBike == null)
		{
			this.gameObject.SetActive(false);
			return;
		}

		this.gameObject.SetActive(true);

		// These maximums are shared by every bike, so the bars of different bikes can be compared.
		GenerateBikeSettings.MaxStatValues mxstats = Singleton<GameManager>.Instance.playerBikeData.playerBikeSettings.maxStatValues;

		if(baseStatPower != null)
		{
			baseStatPower.SetValueWithMax((float)selectedBike.Base_Power, (float)mxstats.maxPower.value);
		}
		if(baseStatControl != null)
		{
			baseStatControl.SetValueWithMax((float)selectedBike.Base_Control, (float)mxstats.maxControl.value);
		}

		if(baseStatGrip != null)
		{
			baseStatGrip.SetValueWithMax((float)selectedBike.Base_Grip, (float)mxstats.maxGrip.value);
		}

		if(baseStatWeight != null)
		{
			baseStatWeight.SetValueWithMax((float)selectedBike.Base_Weight, (float)mxstats.maxWeight.value);
		}

		if(baseStatBoost != null)
		{
			baseStatBoost.SetValueWithMax((float)selectedBike.Base_Boost, (float)mxstats.maxBoost.value);
		}		

	}
}
