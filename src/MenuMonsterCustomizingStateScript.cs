/*
 * Drives the garage customization menu, where the player picks a paint color, decal or costume for
 * the active vehicle and driver and buys locked ones. Activate finds the costume buttons and binds
 * the decal and costume buttons to the GameManager data dictionaries. It also marks owned items
 * and hooks the buy widget's onBuy to Purchase. Selection callbacks store the chosen element, and
 * Update refreshes the buy widget every frame according to currentState, which the ChangeStateTo
 * methods set. A purchase is checked with canPurchase, queued as a CustomizationPurchase and shown
 * for confirmation, then applied by PurchaseConfirmed; Deactivate reapplies the profile's saved
 * look to the menu bike and saves the profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using OBRIFEN;
public class MenuMonsterCustomizingStateScript : MenuStateBaseScript
{
    private MonsterColorCustomizationImporter.ColorElement selectedColor = null;
    /// <summary>
    /// Decal chosen through OnDecalSelect; UpdateDecalStatus and PurchaseDecal read it, and
    /// PurchaseDecal dereferences it directly, so a decal has to be selected before a buy happens
    /// in the DECAL state.
    /// </summary>
    private MonsterDecalCustomizationImporter.DecalElement selectedDecal = null;
    /// <summary>
    /// Costume chosen through OnCostumeSelect; read by UpdateCostumeStatus and by PurchaseCostume,
    /// which dereferences it directly.
    /// </summary>
    private MonsterPlayerCostumeListImporter.CostumeElement selectedCostume = null;
    /// <summary>
    /// If left unlinked, Activate looks it up by name under this transform and takes the container
    /// from its children.
    /// </summary>
    public UIScrollView costumeButtonsScrollView = null;
    /// <summary>
    /// FillCostumeList moves the bound costume buttons under this container and parks the unused
    /// ones directly under the scroll view.
    /// </summary>
    public UIWrapContent costumeButtonsContainer = null;

    /// <summary>
    /// Fixed pool of buttons; FillDecalList binds decals to them by index, and any buttons past the
    /// number of decals stay reset.
    /// </summary>
    public List<DecalButton> decalButtonsList;
    /// <summary>
    /// Filled once from the scroll view's children on the first Activate that finds it empty; later
    /// activations reuse the same buttons.
    /// </summary>
    public List<CostumeButton> costumeButtonsList;

	public UIButton DecalMenuButton = null;
	public UIButton PaintMenuButton = null;
	public UIEventTrigger CostumeMenuButton = null;
    /// <summary>
    /// Active customization tab: Update uses it to pick which buy-widget refresh runs each frame,
    /// and Purchase uses it to pick the matching purchase path; NONE keeps the widget hidden.
    /// </summary>
    private enum CustomizeState
    {
        NONE,
        COLOR,
        DECAL,
        COSTUME
    }
	public string buyWidgetTitle = "General/loc_buy";
    public BuyWidgetScript buyWidget = null;


	/// <summary>
	/// Reassigned on every Activate, so it refers to the most recently activated instance.
	/// </summary>
	public static MenuMonsterCustomizingStateScript instance = null;

    private CustomizeState currentState = CustomizeState.NONE;

    public MonsterColorPicker colorPicker = null;

	/// <summary>
	/// Consumed at the end of Activate and then cleared, so a costume can be requested before the
	/// menu opens and is selected once the buttons exist.
	/// </summary>
	public string m_QueuedCostumeName = string.Empty;

    public void QueueSelectCostume(string costumename)
    {
        m_QueuedCostumeName = costumename;
    }

    public override void OnBackButtonPressed()
    {
        // While an offer is active, the back action goes to SalesAndPromotionsManager with this
        // state instead of the default navigation.
        if (Singleton<SalesAndPromotionsManager>.Instance && Singleton<SalesAndPromotionsManager>.Instance.m_ActiveOffer != null)
        {
            Singleton<SalesAndPromotionsManager>.Instance.UserWantsToBackOut(this);
        }
        else
        {
            base.OnBackButtonPressed();
        }
    }
    public override void Activate()
    {
        instance = this;

        // The state is reset before base.Activate, so every visit starts with no tab chosen and
        // the buy widget hidden by Update.
        currentState = CustomizeState.NONE;
        base.Activate();

		if(costumeButtonsScrollView == null)
		{
			// The fallback search runs only when the scroll view is unlinked; the container is the
			// first UIWrapContent found under it, including inactive children.
			costumeButtonsScrollView = Utility.FindObject<UIScrollView>(transform, "MonsterCustomizeCostumes2");
			if(costumeButtonsScrollView && costumeButtonsContainer == null)
			{
				UIWrapContent[] wraps = costumeButtonsScrollView.GetComponentsInChildren<UIWrapContent>(true);

				if(wraps.Length > 0)
				{
					costumeButtonsContainer = wraps[0];
				}
			}
		}

        // Gathers the buttons only when the list is still empty, so the list is built once from
        // the scroll view's children, including inactive ones.
        if (costumeButtonsList.Count == 0 && costumeButtonsScrollView != null)
        {
            
            CostumeButton[] costumeButtons = costumeButtonsScrollView.transform.GetComponentsInChildren<CostumeButton>(true);
            costumeButtonsList.AddRange(costumeButtons);
        }


        MonsterMenuCamera.MoveTo(MonsterMenuCamera.Positions.Garage);

        // Load color
        UpdateColorPurchased();

        // Load decal
        FillDecalList();
        UpdateDecalPurchased();

        // Load costume
        FillCostumeList();
        UpdateCostumePurchased();

        // Hide colorpicker
        if (colorPicker)
        {
            colorPicker.gameObject.SetActive(false);
        }

		// Finalize buyer
        if (buyWidget != null)
        {

			buyWidget.Initialize();	
			// The buy widget reports whether the premium currency was chosen, and Purchase routes
			// that to the purchase method for the current tab.
			buyWidget.onBuy += Purchase;
			
			buyWidget.title = MonsterUtility.Localize(buyWidgetTitle);
        }
		// TUTORIAL CHECKING
		if (!TutorialManager.IsTutorialCompleted("CustomizeTutorial"))
		{
			// Back navigation stays enabled until CustomizeTutorial is completed; Deactivate marks
			// it completed.
			Singleton<MenuMainScript>.Instance.backFunctionalityEnabled = true;
		}
		
		// Set menu buttons
		if (CostumeMenuButton != null)
		{
			// Runs the handlers wired to the costume tab (the UIButton's onClick on the same
			// GameObject, then the trigger's onPress), as a tap on that tab would.
			for (int i = 0 ; i < CostumeMenuButton.gameObject.GetComponent<UIButton>().onClick.Count ; i++)
			{
				CostumeMenuButton.gameObject.GetComponent<UIButton>().onClick[i].Execute();
			}
			for (int i = 0 ; i < CostumeMenuButton.onPress.Count ; i++)
			{
				CostumeMenuButton.onPress[i].Execute();
			}
		}
		else
		{
			Utility.EditorMessage(gameObject,"Costume button!", "Link costume button in MenuMonsterCustomizingStateScript.cs", true);
		}
		
		if (DecalMenuButton != null)
		{
			// The decal and paint buttons are both shown only when the active vehicle's bike data
			// has CustomDecals set; the dictionary indexer throws if that vehicle name is not a
			// key.
			DecalMenuButton.gameObject.SetActive(Singleton<GameManager>.Instance.playerBikeData.bikeDictionary[Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile().vehicleName].CustomDecals);
		}
		else
		{
			Utility.EditorMessage(gameObject,"Decal button!", "Link decal button in MenuMonsterCustomizingStateScript.cs", true);
		}
		if (PaintMenuButton != null)
		{
			PaintMenuButton.gameObject.SetActive(Singleton<GameManager>.Instance.playerBikeData.bikeDictionary[Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile().vehicleName].CustomDecals);
		}
		else
		{
			Utility.EditorMessage(gameObject,"Paint button!", "Link paint button in MenuMonsterCustomizingStateScript.cs", true);
		}
		// End Tutorial CHECK

		if (!string.IsNullOrEmpty(m_QueuedCostumeName))
		{
			SelectCostume(m_QueuedCostumeName);
			m_QueuedCostumeName = string.Empty;
		}
    }

	/// <summary>
	/// Looks the costume up by name, finds the button bound to it, sends that button an OnClick
	/// message and then runs OnCostumeSelect; nothing happens if no button matches.
	/// </summary>
	private void SelectCostume(string costumename)
	{
		MonsterPlayerCostumeListImporter.CostumeElement costume = null;
		if (Singleton<GameManager>.Instance.costumeData.costumeDictionary.ContainsKey(costumename))
		{
			costume = Singleton<GameManager>.Instance.costumeData.costumeDictionary[costumename];
		}
		CostumeButton costumeButton = costumeButtonsList.Find(btnCostume => btnCostume.costumeLink == costume);
		if (costumeButton != null)
		{
			costumeButton.transform.SendMessage("OnClick");
			this.OnCostumeSelect(costume);
		}
	}

    public void OnPressed(GameObject button)
    {
    }

    /// <summary>
    /// Runs only while the state is active. Each frame it re-evaluates the buy widget for the
    /// current tab, so price and visibility follow selection and ownership changes without extra
    /// calls.
    /// </summary>
    void Update()
    {
        if (isActive == false)
        {
            return;
        }
        
		if (currentState == CustomizeState.COLOR)
		{
			UpdateColorStatus();
		}
		else if (currentState == CustomizeState.DECAL)
		{
			UpdateDecalStatus();
		}
		else if (currentState == CustomizeState.COSTUME)
		{
			UpdateCostumeStatus();
		}
		
		if (currentState == CustomizeState.NONE)
		{
			UpdateNoneStatus();
		}
	}
	
	public void OnColorSelect(MonsterColorCustomizationImporter.ColorElement colorLink)
	{
		LoadColor(colorLink);
		// Each selection callback stores the element, refreshes the buy widget, moves the camera
		// to that tab's view and logs the choice to analytics.
		MonsterMenuCamera.MoveTo(MonsterMenuCamera.Positions.CustomColor);
		
		// Log
		Dictionary<string,string> logTags 	= new Dictionary<string,string>();
		logTags["ColorLink"] 				= colorLink.Name;
		MainAnalytics.Log("SelectColor",logTags);
	}
	
	public void OnDecalSelect(MonsterDecalCustomizationImporter.DecalElement decalLink)
	{
		LoadDecal(decalLink);
		MonsterMenuCamera.MoveTo(MonsterMenuCamera.Positions.CustomDecal);
		
		// Log
		Dictionary<string,string> logTags 	= new Dictionary<string,string>();
		logTags["DecalLink"] 				= decalLink.Decal_name;
		MainAnalytics.Log("SelectDecal",logTags);
	}
	
	public void OnCostumeSelect(MonsterPlayerCostumeListImporter.CostumeElement costumeLink)
	{		
		LoadCostume(costumeLink);
		MonsterMenuCamera.MoveTo(MonsterMenuCamera.Positions.CustomCostume);
		
		// Log
		Dictionary<string,string> logTags 	= new Dictionary<string,string>();
		logTags["CostumeLink"] 				= costumeLink.Costume_Name;
		MainAnalytics.Log("SelectCostume",logTags);
	}

    private void UpdateNoneStatus()
    {
        if (buyWidget)
        {
            buyWidget.Deactivate();
        }
    }
    
	/// <summary>
	/// Hides the widget, then shows it with both colorData prices when the vehicle's stored
	/// colorRed differs from the picker's currentColor; with no active vehicle profile, it stays
	/// hidden.
	/// </summary>
	private void UpdateColorStatus()
    {
        buyWidget.Deactivate();

		OBRIFEN.VehicleProfile vehicleProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
		if (vehicleProfile != null)
		{
			if (vehicleProfile.colorRed != colorPicker.currentColor)
			{
				int goldPrice = Singleton<GameManager>.Instance.colorData.goldPrice;
				int gemPrice = Singleton<GameManager>.Instance.colorData.gemsPrice;
				buyWidget.Activate(goldPrice, gemPrice);
			}
		}
    }

    /// <summary>
    /// Shown only for a decal not in the vehicle's unlockedDecals. Costs pick the overload: for
    /// example, Gold_cost 300 and Gem_cost 0 gives Activate(300, false), gold only. Gem only uses
    /// Activate(gem, true), both positive offers both, and neither logs an error and leaves the
    /// widget hidden.
    /// </summary>
    private void UpdateDecalStatus()
    {
        buyWidget.Deactivate();

        
        
        OBRIFEN.VehicleProfile vehicleProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
        if (selectedDecal != null && vehicleProfile != null)
        {
            if ((vehicleProfile.unlockedDecals.Contains(selectedDecal.Decal_name) == false) &&
                buyWidget != null)
            {
                int goldPrice = (int)selectedDecal.Gold_cost;
                int gemPrice = (int)selectedDecal.Gem_cost;
                if (goldPrice > 0 && gemPrice > 0)
                {
                    buyWidget.Activate(goldPrice, gemPrice);
                }
                else if (goldPrice > 0 && gemPrice <= 0)
                {
                    buyWidget.Activate(goldPrice, false);
                }
                else if (goldPrice <= 0 && gemPrice > 0)
                {
                    buyWidget.Activate(gemPrice, true);
                }
                else
                {
                    Debug.LogError("No price set for decal " + selectedDecal.Decal_name);
                }
            }
        }
    }

    /// <summary>
    /// Same price selection as decals, keyed to the driver's unlocked costumes, plus sales. For
    /// example, with Gold_cost 500, Gem_cost 20 and a sale price of 15, goldPrice becomes -1 and
    /// gemPrice 15, so the gem-only branch calls Activate(15, true, true, discountPercentage).
    /// </summary>
    private void UpdateCostumeStatus()
    {
        buyWidget.Deactivate();
        
		if (selectedCostume != null && Singleton<MonsterProfileManager>.Instance.activeProfile != null)
        {
            OBRIFEN.DriverProfile driverProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile;
            if ((driverProfile.isCostumeUnlocked(selectedCostume.Costume_Name) == false) &&
                buyWidget != null)
            {
                int goldPrice = (int)selectedCostume.Gold_cost;
                int gemPrice = (int)selectedCostume.Gem_cost;
                bool isDiscounted = false;
                int discountPercentage = 0;
                if (Singleton<SalesAndPromotionsManager>.Instance.IsOnSale(selectedCostume))
                {
                    isDiscounted = true;
                    discountPercentage = Singleton<SalesAndPromotionsManager>.Instance.GetDiscountPercentage();
                    gemPrice = Singleton<SalesAndPromotionsManager>.Instance.GetSalePrice(selectedCostume);
                    goldPrice = -1;
                }
                if (goldPrice > 0 && gemPrice > 0)
                {
                    buyWidget.Activate(goldPrice, gemPrice);
                }
                else if (goldPrice > 0 && gemPrice <= 0)
                {
                    buyWidget.Activate(goldPrice, false);
                }
                else if (goldPrice <= 0 && gemPrice > 0)
                {
                    buyWidget.Activate(gemPrice, true, isDiscounted, discountPercentage);
                }
            }
        }
    }
    
    /// <summary>
    /// Resets every button, then binds decals to buttons in dictionary enumeration order. The first
    /// decal with both costs negative stops the fill, leaving it and every later decal unbound;
    /// decals beyond the button count are skipped.
    /// </summary>
    private void FillDecalList()
    {
		Dictionary<string, MonsterDecalCustomizationImporter.DecalElement> decalDictionary = Singleton<GameManager>.Instance.decalData.decalDictionary;

		for (int i = 0 ; i < decalButtonsList.Count ; ++i)
		{
			DecalButton decalButton = decalButtonsList[i];
			decalButton.Reset();
		}
		int index = 0;
		foreach (KeyValuePair<string,MonsterDecalCustomizationImporter.DecalElement> pair in decalDictionary)
		{
			MonsterDecalCustomizationImporter.DecalElement decal = pair.Value;
			if (decal.Gold_cost < 0 && decal.Gem_cost < 0)
			{
				return;
			}
            if (decalButtonsList.Count > index)
            {
                DecalButton decalButton = decalButtonsList[index];
                decalButton.Initialize(decal);
            }
			index++;
		}

    }
    /// <summary>
    /// First every button is reset, moved under the scroll view and hidden. Then each bound button
    /// is moved under the wrap container and shown, so the container holds only buttons with
    /// costumes. The same negative-cost stop and button-count limit as FillDecalList apply.
    /// </summary>
    private void FillCostumeList()
    {
		Dictionary<string, MonsterPlayerCostumeListImporter.CostumeElement> costumeDictionary = Singleton<GameManager>.Instance.costumeData.costumeDictionary;

		for (int i = 0 ; i < this.costumeButtonsList.Count ; ++i)
		{
			CostumeButton costumeButton = costumeButtonsList[i];
			costumeButton.Reset();
			costumeButton.transform.parent = this.costumeButtonsScrollView.transform;
			costumeButton.gameObject.SetActive(false);
		}
		int index = 0;
		foreach (KeyValuePair<string,MonsterPlayerCostumeListImporter.CostumeElement> pair in costumeDictionary)
		{
			MonsterPlayerCostumeListImporter.CostumeElement costume = pair.Value;
			if (costume.Gold_cost < 0 && costume.Gem_cost < 0)
			{
				return;
			}
            if (this.costumeButtonsList.Count > index)
            {
                CostumeButton costumeButton = costumeButtonsList[index];
                costumeButton.Initialize(costume);
				costumeButton.transform.parent = this.costumeButtonsContainer.transform;
				costumeButton.gameObject.SetActive(true);
            }
			index++;
		}
        // Marks the scroll view dirty so NGUI rebuilds it after buttons were moved and toggled.
        NGUITools.SetDirty(costumeButtonsScrollView);
    }
    
    /// <summary>
    /// The Load methods store the selection and refresh the buy widget at once, rather than waiting
    /// for the next Update.
    /// </summary>
    private void LoadColor(MonsterColorCustomizationImporter.ColorElement colorLink)
    {
        selectedColor = colorLink;
        UpdateColorStatus();
    }
    
    private void LoadDecal(MonsterDecalCustomizationImporter.DecalElement decalLink)
    {
        selectedDecal = decalLink;
        UpdateDecalStatus();
    }
    
    private void LoadCostume(MonsterPlayerCostumeListImporter.CostumeElement costumeLink)
    {
        selectedCostume = costumeLink;
		
        UpdateCostumeStatus();
    }

	public override void Deactivate ()
	{

		// Tutorial END
		if (isActive && !TutorialManager.IsTutorialCompleted("CustomizeTutorial") )
		{
			TutorialManager.SetTutorialCompleted("CustomizeTutorial");
			
			TutorialManager.DeactivateTutorial("THCustomizeBack");
			TutorialManager.DeactivateTutorial("THCustomizeAndroidBack");
			Singleton<TutorialManager>.Instance.isActiveHintBack = false;
			
			Singleton<TutorialManager>.Instance.OnLastTutorialDone();
		}
		
		base.Deactivate ();
		
		
        // Only with a loaded active profile: reapplies the saved color, decal and costume prefab
        // to the menu bike, then saves the profile. usedDecal must be a key in decalDictionary, or
        // the indexer throws.
        if (Singleton<MonsterProfileManager>.Instance != null && 
            Singleton<MonsterProfileManager>.Instance.activeProfile != null && 
            Singleton<MonsterProfileManager>.Instance.activeProfile.loaded)
        {
			
			OBRIFEN.VehicleProfile vehicleProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
			if (vehicleProfile != null)
			{
				BikeMenuManager.ChangeColorBike(vehicleProfile.colorRed, vehicleProfile.colorGreen, vehicleProfile.colorBlue);
				
				Texture decalTexture = Resources.Load<Texture>(Singleton<GameManager>.Instance.decalData.decalDictionary[vehicleProfile.usedDecal].Texture_path);
				BikeMenuManager.ChangeDecalBike(decalTexture);

			}

            if (Singleton<MonsterProfileManager>.Instance.activeProfile != null &&
                Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile != null)
            {
                BikeMenuManager.ChangeBiker(Resources.Load<GameObject>(Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile.usedCostumePrefabPath));
            }

            Singleton<MonsterProfileManager>.Instance.SaveProfile();
        }


	
	}

    /// <summary>
    /// Routes the buy request to the purchase method for the current tab; in NONE nothing happens.
    /// </summary>
    private void Purchase(bool premium)
    {
        if (currentState == CustomizeState.COLOR)
        {
            PurchaseColor(premium);
        }
        if (currentState == CustomizeState.DECAL)
        {
            PurchaseDecal(premium);
        }
        if (currentState == CustomizeState.COSTUME)
        {
            PurchaseCostume(premium);
        }

    }
    
    /// <summary>
    /// Holds the single pending purchase between the confirmation prompt and its answer; a new
    /// purchase request replaces it, and PurchaseCanceled or ApplyPurchase clears it.
    /// </summary>
    private CustomizationPurchase queuedPurchase = null;

    /// <summary>
    /// Captures the item, price and currency when the purchase is queued, so that finalizing uses
    /// these values and not the selection at confirmation time.
    /// </summary>
    private class CustomizationPurchase
    {
        public CustomizationPurchase(Color color, int price, bool premium)
        {
            m_Type = CustomizeState.COLOR;
            m_Color = color;
			m_Price = price;
			m_Premium = premium;
        }
        public CustomizationPurchase(MonsterDecalCustomizationImporter.DecalElement decal, bool premium)
        {
            m_Type = CustomizeState.DECAL;
            m_Decal = decal;
			// The price is taken from the cost of the chosen currency: gems when premium, gold
			// otherwise.
			m_Price = premium ? (int)decal.Gem_cost : (int)decal.Gold_cost;
			m_Premium = premium;
        }
        public CustomizationPurchase(MonsterPlayerCostumeListImporter.CostumeElement costume, bool premium)
        {
            m_Type = CustomizeState.COSTUME;
            m_Costume = costume;
			// A costume on sale is always queued at its sale price with premium set, regardless of
			// the premium argument.
			if (Singleton<SalesAndPromotionsManager>.Instance.IsOnSale(costume))
			{
				m_Price = Singleton<SalesAndPromotionsManager>.Instance.GetSalePrice(costume);
				m_Premium = true;
			}
			else
			{
				m_Price = premium ? (int)costume.Gem_cost : (int)costume.Gold_cost;
				m_Premium = premium;
			}
        }
        public CustomizeState m_Type;
        public Color m_Color = Color.white;
        public int m_Price;
        public bool m_Premium;
        public MonsterDecalCustomizationImporter.DecalElement m_Decal = null;
        public MonsterPlayerCostumeListImporter.CostumeElement m_Costume = null;
    }
    /// <summary>
    /// Checks affordability at the colorData price for the chosen currency, then queues the
    /// purchase and asks for confirmation; otherwise it shows the not-enough-cash message. The
    /// color comes from the MonsterColorPicker singleton.
    /// </summary>
    private void PurchaseColor(bool premium)
    {
        int price = premium ? Singleton<GameManager>.Instance.colorData.gemsPrice : Singleton<GameManager>.Instance.colorData.goldPrice;
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.canPurchase(price, premium))
        {
            queuedPurchase = new CustomizationPurchase(Singleton<MonsterColorPicker>.Instance.currentColor, price, premium);
            Singleton<MenuMainScript>.Instance.DisplayPurchaseConfirmation(this, queuedPurchase.m_Price, queuedPurchase.m_Premium, "Customization");
        }
        else
        {
            Singleton<MenuMainScript>.Instance.DisplayNotEnoughCashMessage(price, premium);
        }
    }
    /// <summary>
    /// The color is saved, logged and the achievement unlocked only if economy.Purchase succeeds;
    /// otherwise nothing happens.
    /// </summary>
    private void FinalizeColorPurchase(Color color, int price, bool premium)
    {
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(price, premium))
        {
            MonsterColorPicker.Save(color);
            
            // Log
            Dictionary<string,string> logTags 	= new Dictionary<string,string>();
            logTags["ColorName"] 				= color.ToString();
            logTags["ForBike"] 					= Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile().vehicleName;
            logTags["BuyWithPremium"]			= premium.ToString();
            MainAnalytics.Log("PurchaseColor", logTags);

            Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_SuperFly");
        }
    }
	
    private void UpdateColorPurchased()
    {
    }
    
    /// <summary>
    /// Turns each decal button's bought marker on or off from the active vehicle's unlockedDecals.
    /// </summary>
    private void UpdateDecalPurchased()
    {
        OBRIFEN.VehicleProfile vehicleProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
        if (vehicleProfile != null)
        {
            for (int i = 0; i < decalButtonsList.Count; i++)
            {
                if (vehicleProfile.unlockedDecals.Contains(decalButtonsList[i].decalLink.Decal_name))
                {
                    decalButtonsList[i].boughtChecker.gameObject.SetActive(true);
                }
                else
                {
                    decalButtonsList[i].boughtChecker.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// A button with no bound costume counts as locked, and buttons without a boughtChecker are
    /// skipped.
    /// </summary>
    private void UpdateCostumePurchased()
    {
        OBRIFEN.DriverProfile driverProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile;
        if (driverProfile != null)
        {
            for (int i = 0; i < costumeButtonsList.Count; i++)
            {
                bool unlocked = false;
                if (costumeButtonsList[i].costumeLink != null)
                {
                    unlocked = driverProfile.isCostumeUnlocked(costumeButtonsList[i].costumeLink.Costume_Name);
                }
                if (costumeButtonsList[i].boughtChecker)
                {
                    costumeButtonsList[i].boughtChecker.gameObject.SetActive(unlocked);
                }
            }
        }
    }

    /// <summary>
    /// The price uses the same currency choice as the CustomizationPurchase constructor, so the
    /// checked price matches the queued one.
    /// </summary>
    private void PurchaseDecal(bool premium)
    {
        int price = (int)selectedDecal.Gold_cost;
        if (premium)
        {
            price = (int)selectedDecal.Gem_cost;
        }
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.canPurchase(price, premium))
        {
            queuedPurchase = new CustomizationPurchase(selectedDecal, premium);
            Singleton<MenuMainScript>.Instance.DisplayPurchaseConfirmation(this, queuedPurchase.m_Price, queuedPurchase.m_Premium, "Customization");
        }
        else
        {
            Singleton<MenuMainScript>.Instance.DisplayNotEnoughCashMessage(price, premium);
        }
    }
    
    /// <summary>
    /// On a successful charge, unlocks and equips the decal, saves the profile, then refreshes the
    /// markers and the widget, which now hides because the decal is owned.
    /// </summary>
    private void FinalizeDecalPurchase(MonsterDecalCustomizationImporter.DecalElement decal, int price, bool premium)
    {
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(price, premium))
        {
            Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile().unlockedDecals.Add(decal.Decal_name);
            Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile().usedDecal = decal.Decal_name;
            
            // Log
            Dictionary<string,string> logTags 	= new Dictionary<string,string>();
            logTags["DecalName"] 				= decal.Decal_name;
            logTags["BikeName"] 				= Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile().vehicleName;
			logTags["BuyWithPremium"]			= premium.ToString();
            MainAnalytics.Log("PurchaseDecal", logTags);
            
            Singleton<MonsterProfileManager>.Instance.SaveProfile();
            UpdateDecalPurchased();

            UpdateDecalStatus();

            Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_Banksy");
        }
        else
        {
            Debug.LogError("Couldn't finalize decal purchase!");
        }
    }
    
    /// <summary>
    /// Because the widget offers only gems for a costume on sale, the sale price is applied on the
    /// premium path; the queued purchase sets the same sale price itself.
    /// </summary>
    private void PurchaseCostume(bool premium)
    {

        int price = (int)selectedCostume.Gold_cost;
        if (premium)
        {

			price = (int)selectedCostume.Gem_cost;
			if (Singleton<SalesAndPromotionsManager>.Instance.IsOnSale(selectedCostume))
			{
				price = Singleton<SalesAndPromotionsManager>.Instance.GetSalePrice(selectedCostume);
			}

		}
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.canPurchase(price, premium))
        {
            queuedPurchase = new CustomizationPurchase(selectedCostume, premium);
            Singleton<MenuMainScript>.Instance.DisplayPurchaseConfirmation(this, queuedPurchase.m_Price, queuedPurchase.m_Premium, "Customization");
        }
        else
        {
            Singleton<MenuMainScript>.Instance.DisplayNotEnoughCashMessage(price, premium);
        }
    }
    
    /// <summary>
    /// On a successful charge, unlocks the costume, notifies the sales manager and equips it.
    /// usedCostumePrefabPath is what Deactivate loads for the menu biker. It then saves and
    /// refreshes the markers and the widget.
    /// </summary>
    private void FinalizeCostumePurchase(MonsterPlayerCostumeListImporter.CostumeElement costume, int price, bool premium)
    {
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(price, premium))
        {
            Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile.unlockedCostumes.Add(costume.Costume_Name);
			Singleton<SalesAndPromotionsManager>.Instance.OnPurchase(costume.Costume_Name);
			Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile.usedCostumeName = costume.Costume_Name;
            Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile.usedCostumePrefabPath = costume.Path;
            
            // Log
            Dictionary<string,string> logTags 	= new Dictionary<string,string>();
            logTags["CostumeName"] 				= costume.Path;
            logTags["BuyWithPremium"]			= premium.ToString();
            MainAnalytics.Log("PurchaseCostume", logTags);

            Singleton<MonsterProfileManager>.Instance.SaveProfile();
            UpdateCostumePurchased();

            UpdateCostumeStatus();
        }
        else
        {
            Debug.LogError("Couldn't finalize costume purchase!");
        }
    }

    /// <summary>
    /// Button entry points that buy with gold (false) or the premium currency (true).
    /// </summary>
    public void OnPurchaseCashButtonPressed()
    {
        this.Purchase(false);
    }

    public void OnPurchasePremiumButtonPressed()
    {
        this.Purchase(true);
    }
    /// <summary>
    /// The color picker is shown only on the color tab; the other tabs hide it.
    /// </summary>
    public void ChangeStateToColor()
    {
        currentState = CustomizeState.COLOR;
        if (colorPicker)
        {
            colorPicker.gameObject.SetActive(true);
        }
    }
    public void ChangeStateToDecal()
    {
        currentState = CustomizeState.DECAL;
        if (colorPicker)
        {
            colorPicker.gameObject.SetActive(false);
        }
    }
    public void ChangeStateToCostumes()
    {
        currentState = CustomizeState.COSTUME;
        if (colorPicker)
        {
            colorPicker.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Applies the queued purchase; if nothing is queued, it logs an error and returns.
    /// </summary>
    public void PurchaseConfirmed()
    {
        if (queuedPurchase == null)
        {
            Debug.LogError("Queued upgrade purchase got lost!");
            return;
        }
        ApplyPurchase();
    }
    public void PurchaseCanceled()
    {
        this.queuedPurchase = null;
    }

    /// <summary>
    /// Finalizes according to the queued type, then clears the queue whether or not the charge
    /// succeeded.
    /// </summary>
    void ApplyPurchase()
    {
        int price = this.queuedPurchase.m_Price;
        bool premium = this.queuedPurchase.m_Premium;
        switch (queuedPurchase.m_Type)
        {
            case CustomizeState.COLOR:
                FinalizeColorPurchase(queuedPurchase.m_Color, price, premium);
                break;
            case CustomizeState.DECAL:
                FinalizeDecalPurchase(queuedPurchase.m_Decal, price, premium);
                break;
            case CustomizeState.COSTUME:
                FinalizeCostumePurchase(queuedPurchase.m_Costume, price, premium);
                break;
            default:
                Debug.LogError("Invalid queued purchase!");
                break;
        }
        queuedPurchase = null;
    }
}
