/*
 * Fills one bike entry in the My Bikes list and forwards presses on it to the My Bikes menu.
 * Initialize stores the bike record in bikeLink and looks up its vehicle profile in the active
 * profile, which sets the background sprite and the rating. Reset clears the labels and images and
 * drops bikeLink, so OnPressed does nothing until Initialize runs again.
 */
using UnityEngine;

public class MenuMyBikesBikeButton : MenuButtonBaseScript {

	public Entity_Bike_Basic_Info.BikeElement bikeLink;

	public UILabel ratingLabel;

	public UILabel bikeName;
	public UISprite bikeDisplayImage;
	public UISprite bikeBackgroundImage;

	/// <summary>
	/// Background sprite names: Initialize picks one by whether the vehicle profile's status is
	/// equipped, while Reset always shows the unequipped one.
	/// </summary>
	public string equipedSprite = "BgMotivator";
    public string unequipedSprite = "BgMechanic";

	public void Reset(){

		if (ratingLabel) {
			ratingLabel.text = string.Empty;
		}

		if(bikeName){
			bikeName.text = string.Empty;
		}

		if(bikeDisplayImage){
			bikeDisplayImage.gameObject.SetActive(false);

			bikeDisplayImage.spriteName = string.Empty;
		}

		if (bikeBackgroundImage) {
            bikeBackgroundImage.spriteName = unequipedSprite;
		}

		bikeLink = null;
	}

	public void Initialize(Entity_Bike_Basic_Info.BikeElement bike){
		
		if (bike == null) {
			return;
		}

		bikeLink = bike;

		OBRIFEN.VehicleProfile vp = Singleton<MonsterProfileManager>.Instance
			.activeProfile.vehicleDatabase.GetVehicleProfile(bike.Prefab_Name);

		if(bikeBackgroundImage){
			if(vp.status == OBRIFEN.VehicleProfile.eStatus.eEquipped){
				bikeBackgroundImage.spriteName = equipedSprite;
			} else {
				bikeBackgroundImage.spriteName = unequipedSprite;
			}
		}

		CalculatedBikeUpgradeMatrix.Level combinedStats = Singleton<GameManager>.Instance.playerBikeData.GetVehicleStatsFromProfile(vp);

		if (ratingLabel){
            // The rating is rounded up after the tier and a dash, e.g. a rating of 41.2 is shown
            // as 42.
            ratingLabel.text = bike.Tier.ToString() + " - " + Mathf.CeilToInt(combinedStats.rating);

		}
		
		if(bikeName){
			if(bike.Bike_Name_UI.Length == 0){
				bikeName.text = "NONAME";
			} else {
				bikeName.text = bike.Bike_Name_UI;
			}
		}

		if(bikeDisplayImage){
			bikeDisplayImage.gameObject.SetActive(true);
			bikeDisplayImage.spriteName = bike.Icon;
		}
	}

	public override void OnPressed(){
		// Entries with no bike record or an empty vehicle model ignore presses entirely, including
		// the base press behaviour.
		if(bikeLink == null || bikeLink.Vehicle_Model.Length == 0){
			return;
		}

		base.OnPressed();

		MenuMyBikes myBikes = Singleton<MenuMainScript>.Instance.menuScript[MenuMainScript.MenuState.MyBike] as MenuMyBikes;
		myBikes.OnBikeSelect(bikeLink);
	}
}
