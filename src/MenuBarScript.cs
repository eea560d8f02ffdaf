/*
 * Every frame, refreshes the top menu bar from the active profile and several singletons: the cash
 * and premium cash labels, the fuel bar, the XP bar, the level number, and the active bike's name
 * and rating. Update also shows or hides the add-cash button based on the menu state, and the mail
 * button based on tutorial mode. Every optional object is null-checked, so any of them can be left
 * unlinked. The header and level-bar presses both go through ToggleScreen: it opens the target
 * screen, or, if that screen is already open, runs that screen's back action.
 */
using UnityEngine;

public class MenuBarScript : MonoBehaviour 
{
    // UI
    public UILabel ingameCashLabel;
    public UILabel realCashLabel;
    public UILabel playerLevelLabel;
    public UILabel fuelDebugNumber;
    public UIProgressBar fuelBar;
    public UIProgressBar xpBar;
    public UILabel bikeNameLabel;
    public UILabel bikeRatingLabel;

    public GameObject myBikesButton;

    public GameObject mailButton;
    public GameObject m_CashGroup = null;
    public GameObject m_AddCashButton = null;

	// Use this for initialization
	void Start ()
    {
		if(mailButton == null)
		{
			// FindChild looks for a direct child named "Mail"; if none exists, mailButton stays
			// null and Update skips it.
			Transform mbTran = transform.FindChild("Mail");
			if(mbTran)
			{
				mailButton = mbTran.gameObject;
			}
		}
	}
	
    /// <summary>
    /// Unlike Update, this uses fuelBar and xpBar without a null check, so both must be linked
    /// before tutorial mode is toggled.
    /// </summary>
    public void SetTutorialMode(bool enabled)
    {
        if (enabled)
        {   
			fuelBar.gameObject.SetActive(false);
            xpBar.gameObject.SetActive(false);           
        }
        else
        {
            fuelBar.gameObject.SetActive(true);
            xpBar.gameObject.SetActive(true);
        }
    }

	// Update is called once per frame
	void Update ()
    { 
        // ONLY SHOW ADD CASH BUTTONS WHEN FREE ROAM HUB IS ACTIVE

		if(Singleton<MenuMainScript>.Instance.menuState == MenuMainScript.MenuState.Start || 
           Singleton<MenuMainScript>.Instance.menuState == MenuMainScript.MenuState.Options)
        {
            // The add-cash button is hidden only in the Start and Options states and shown in
            // every other state.
            if (m_AddCashButton)
            {
                m_AddCashButton.SetActive(false);
            }
        }
        else
        {
            // The activeSelf test means SetActive is called only when the button is currently
            // hidden.
            if ((m_AddCashButton) && (m_AddCashButton.activeSelf == false))
            {
                m_AddCashButton.SetActive(true);
            }
        }

        // HIDE MAIL MENU ITEM (IF ACTIVE IT PREVENTS START RACE DURING TUTORIAL MODE
		if(Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive)
        {
            if (mailButton)
            {
                mailButton.SetActive(false);
            }
        }
        else
        {
            if (mailButton)
            {
                mailButton.SetActive(true);
            }
        }

        // Cash
        // Make sure we don't update the cash label during endrace effects
        long cash = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Cash;
        // Premium cash is written in every state, including RaceDone, unlike in-game cash.
        long premiumCash = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.PremiumCash;
        if (ingameCashLabel && (Singleton<MenuMainScript>.Instance.menuState != MenuMainScript.MenuState.RaceDone))
        {       
            ingameCashLabel.text = cash.ToString();
        }
        if (realCashLabel)
        {
            realCashLabel.text = premiumCash.ToString();
        }

        // Fuel
        int currentFuel = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.currentFuel;
        if (fuelDebugNumber)
        {
            fuelDebugNumber.text = currentFuel.ToString();
        }
        if (fuelBar) 
        {
            // The float cast avoids integer division, which would give 0 for any fuel below the
            // maximum. For example, 30 fuel with maxFuel 100 gives 0.3.
            fuelBar.value = (float)currentFuel / Singleton<MonsterFuelManager>.Instance.maxFuel; 
        } 

        // set the xp bar 
        int xpreq = Singleton<GameManager>.Instance.levelUpData.GetRequiredXp(Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.level + 1);
        int xp = Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.xp;

        float value = 0.0f;
        // A negative requirement fills the bar completely. Otherwise, for example, 250 xp against
        // a requirement of 1000 gives 0.25.
        if (xpreq < 0)
        {
            value = 1.0f;
        }
        else
        {
            value = ((float)xp) / ((float)xpreq);
        }

        if (xpBar) 
        { 
            xpBar.value = value; 
        }

        // level display
        if (playerLevelLabel)
        {
            // Shows the stored level plus one, so a stored 0 displays as "1", matching the level+1
            // used for the XP requirement above.
            playerLevelLabel.text = (Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.level + 1).ToString();
        }

        // my bikes display

        OBRIFEN.VehicleProfile vehicle = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
        // With no active vehicle, the my-bikes button is hidden and both bike labels are cleared.
        if (vehicle == null)
        {
            if (myBikesButton)
            {
                myBikesButton.SetActive(false);
            }
            if (bikeRatingLabel)
            {
                bikeRatingLabel.text = string.Empty;
            }
            if (bikeNameLabel)
            {
                bikeNameLabel.text = string.Empty;
            }
        }
        else
        {
            if (myBikesButton)
            {
                myBikesButton.SetActive(true);
            }

            if (bikeNameLabel)
            {
                if (vehicle != null)
                {
                    // The display name is looked up by the database's selectedVehicleName, not
                    // taken from the vehicle object; an unknown name clears the label.
                    Entity_Bike_Basic_Info.BikeElement bikeinfo = Singleton<GameManager>.Instance.playerBikeData.GetBikeByName(Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.selectedVehicleName);
                    if (bikeinfo != null)
                    {
                        bikeNameLabel.text = bikeinfo.Bike_Name_UI;
                    }
                    else
                    {
                        bikeNameLabel.text = string.Empty;
                    }

                    
                }
                else
                {
                    bikeNameLabel.text = string.Empty;
                }
            }

           

            if (bikeRatingLabel)
            {
                if (vehicle != null)
                {
                    CalculatedBikeUpgradeMatrix.Level stats = Singleton<GameManager>.Instance.playerBikeData.GetVehicleStatsFromProfile(vehicle);

                    // Tier 0 clears the rating text before the "+" below is added.
                    if (stats.tier > 0)
                    {
                        // CeilToInt rounds the rating up, so tier 2 with rating 47.2 gives "T2 -
                        // 48".
                        bikeRatingLabel.text = "T" + ((int)stats.tier).ToString() + " - " +  Mathf.CeilToInt(stats.rating).ToString();
                    }
                    else
                    {
                        bikeRatingLabel.text = string.Empty;
                    }

                    // Any tune-up appends "+", so the example above becomes "T2 - 48+", and a tier
                    // 0 bike with a tune-up shows just "+".
                    if (vehicle.tuneUpCount > 0)
                    {
                        bikeRatingLabel.text = bikeRatingLabel.text + "+";
                    }

                }
                else
                {
                    bikeRatingLabel.text = string.Empty;
                }
            }


        }




	}

    public void OnHeaderPressed()
    {
        ToggleScreen(MenuMainScript.MenuState.MyBike);
    }

    public void OnLevelProgressBarPressed()
    {
        ToggleScreen(MenuMainScript.MenuState.MyProfile);
    }

    /// <summary>
    /// Pressing the same button twice therefore acts as a toggle: the first press opens the screen,
    /// and the second runs its back handler.
    /// </summary>
    public void ToggleScreen(MenuMainScript.MenuState baseScreen)
    {
        if (Singleton<MenuMainScript>.Instance.menuState != baseScreen)
        {
            Singleton<MenuMainScript>.Instance.SwitchState(baseScreen, true);
        }
        else if (Singleton<MenuMainScript>.Instance.menuScript.ContainsKey(Singleton<MenuMainScript>.Instance.menuState))
        {
            // If no script is registered for the current state in menuScript, the press does
            // nothing.
            Singleton<MenuMainScript>.Instance.menuScript[Singleton<MenuMainScript>.Instance.menuState].OnBackButtonPressed();
        }
    }

   
}
