/*
 * Runs the bike dealer menu. On Activate it picks a tier, fills the pooled scroll-list buttons
 * with that tier's bikes and selects one bike. The tier is the highest unlocked one, clamped to
 * 1–3, or the tier of a bike queued through QueueSelectBike. Selecting a bike replaces the
 * show-room model, and UpdateStatus then shows one of three widgets: the buy widget, the delivery
 * panel or the owned marker. Buying takes two steps: Purchase stores a queued price and asks for
 * confirmation, and PurchaseConfirmed later spends the currency, orders or unlocks the bike and
 * saves the profile.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuBikeDealerStart : MenuStateBaseScript 
{
	/// <summary>
	/// Tier highlight objects indexed by tier minus one; UpdateTierParticle enables only the entry
	/// matching selectedTier.
	/// </summary>
	public List<UnityEngine.GameObject> m_SelectedTierEffect = new List<GameObject>();

    /// <summary>
    /// Bike whose model, stats and buy status are shown. It is null after UnloadBike, and
    /// PurchaseConfirmed refuses to run while it is null.
    /// </summary>
    private Entity_Bike_Basic_Info.BikeElement selectedBike;
    /// <summary>
    /// Instance created by LoadBike and destroyed by UnloadBike.
    /// </summary>
    private GameObject selectedBikeObject;
	
	public UIScrollView bikeScrollView;
	public UIWrapContent bikeButtonsContainerWrap;
    /// <summary>
    /// Buttons reused across tiers. When the list is empty at Activate, it is filled from the
    /// scroll view's children, inactive ones included.
    /// </summary>
    public List<MenuBikeDealerBikeButton> bikeButtonsList;
    public MenuBuyBikeStatPanel statsPanel;
    public BuyWidgetScript theBuyWidget;
    public string buyWidgetTitle = "loc_buy";
    public UIWidget ownedWidget;
	public MonsterMenuDeliveryPanel deliveryPanel;

    /// <summary>
    /// Tier last passed to SelectTier, counted from 1.
    /// </summary>
    [HideInInspector]
    public int selectedTier;
	public GameObject bikeTierSelect;

	/// <summary>
	/// Bike-dictionary key of a bike to show on the next Activate instead of the default choice. An
	/// empty value means there is no request.
	/// </summary>
	string m_QueueSelectBike = string.Empty;

    /// <summary>
    /// Price and currency captured by Purchase and kept until PurchaseConfirmed charges them or
    /// PurchaseCanceled drops them, so the amount charged is the amount that was confirmed.
    /// </summary>
    class BikePurchase
    {
        public int price;
        public bool premium;
        public BikePurchase(int _price, bool _premium) { price = _price; premium = _premium; }
    };
    BikePurchase queuedPurchase;

    public override void OnBackButtonPressed()
    {
        // When the sales manager exists and has an active offer, it takes over the back action
        // instead of the normal menu behaviour.
        if (Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance && Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance.m_ActiveOffer != null)
        {
            Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance.UserWantsToBackOut(this);
        }
        else
        {
            base.OnBackButtonPressed();
        }
    }

    public override void Initialize(MenuMainScript.MenuState ms)
    {
        base.Initialize(ms);

        // When no delivery panel is assigned, the first MonsterMenuDeliveryPanel found under this
        // object is used, inactive children included. UpdateStatus uses it without a null check.
        if (deliveryPanel == null)
        {
            MonsterMenuDeliveryPanel[] dp = GetComponentsInChildren<MonsterMenuDeliveryPanel>(true);
            if (dp.Length > 0)
            {
                deliveryPanel = dp[0];
            }
        }

        if (theBuyWidget != null)
        {
            theBuyWidget.Initialize();
            // Each call to Initialize adds another subscription of Purchase to onBuy.
            theBuyWidget.onBuy += Purchase;
            theBuyWidget.SetTitle(MonsterUtility.Localize(buyWidgetTitle));
        }
        else
        {
            Debug.LogError("Buy bike screen: BuyWidget missing reference!");
        }
    }

    public override void Activate()
    {
        base.Activate();
        // Get reference to wrapper if missing.
		if (bikeButtonsContainerWrap == null && bikeScrollView != null)
			bikeButtonsContainerWrap = bikeScrollView.GetComponentInChildren<UIWrapContent>();

        // Hide the stat panel.
        if (statsPanel)
            statsPanel.gameObject.SetActive(false);

		// Grab the button list if it hasn't been already.
		if (bikeButtonsList.Count == 0 && bikeScrollView != null)
		{
			MenuBikeDealerBikeButton[] list = bikeScrollView.transform.GetComponentsInChildren<MenuBikeDealerBikeButton>( true );
			bikeButtonsList.AddRange( list );
        }

		// Stays true unless the tutorial branch below hides tier switching.
		bool showTierSelectUI = true;
		///if queueSelectBike, select that particular bike
		if (string.IsNullOrEmpty(m_QueueSelectBike))
		{ 
			//Select the tier of bikes available. The tier should be the current highest tier that is unlocked.
			int tier = MonsterProfileManager.Instance.activeProfile.gameProgression.GetMaxUnlockedTierNum();

			// ensure not tier 0
			if (tier <= 0)
			{
				// Clamps the tier into 1–3. For example, a max unlocked tier of 0 becomes 1, 5
				// becomes 3, and 2 stays 2.
				tier = 1;
			}
			// Ensure not greater than tier 3.
			else if (tier > 3)
			{
				tier = 3;
			}

			SelectTier(tier);

            ///find the first bike in the current tier that is being delivered instead of selecting the first bike in a shop tier.
            bool shouldSelectBestAffordable = true;

            // Prevent the player from ever switching to another tier while in the tutorial
            if (!TutorialManager.IsTutorialCompleted("BuyBikeTutorial"))
            {
                // While the buy-bike tutorial is unfinished, a bike of this tier already on
                // delivery is preferred. If there is none, the code falls back to the best
                // affordable bike.
                TutorialManager.ActivateTutorial("THBuyBike");
                showTierSelectUI = false;
                Entity_Bike_Basic_Info.BikeElement temporarilySelectedBike = FindBikeBeingDelivered(Singleton<GameManager>.Instance.playerBikeData.bikeTierDictionary[tier]);
                if (temporarilySelectedBike != null)
                {
                    SelectBike(temporarilySelectedBike);
                    shouldSelectBestAffordable = false;
                }
                else
                {
                    shouldSelectBestAffordable = true;
                }
            }

            if (shouldSelectBestAffordable)
                SelectBestAffordableBike(Singleton<GameManager>.Instance.playerBikeData.bikeTierDictionary[tier]);
		}
		else
		{
			// The tier comes from the queued bike itself. SelectTier runs first so the buttons are
			// bound to that tier's bikes before SelectBike searches them by bikeLink.
			Entity_Bike_Basic_Info.BikeElement bike = Singleton<GameManager>.Instance.playerBikeData.bikeDictionary[m_QueueSelectBike];
			SelectTier((int)bike.Tier);
			SelectBike(bike);
			// Cleared so that the next Activate returns to the default tier choice.
			m_QueueSelectBike = string.Empty;
		}

		// Tutorial stuff. If it is not completed, force the current tutorial and hide tier select UI.
		if (bikeTierSelect)
			bikeTierSelect.SetActive(showTierSelectUI);
    }

	/// <summary>
	/// Only stores the key; it takes effect on the next Activate.
	/// </summary>
	public void QueueSelectBike(string n)
	{
		m_QueueSelectBike = n;
	}

    /// <summary>
    /// Destroys the show-room instance and clears selectedBike, then lets Unity release assets that
    /// are no longer referenced, such as the model loaded through Resources.
    /// </summary>
    void UnloadBike()
    {
        if (selectedBikeObject)
            Destroy(selectedBikeObject);
        selectedBike = null;
        Resources.UnloadUnusedAssets();
    }

    public override void Deactivate()
    {
        // The tutorial is deactivated only if this menu was active; the temporary bike and the
        // loaded model are removed after base.Deactivate.
        if (isActive)
            TutorialManager.DeactivateTutorial("THBuyBike");

        base.Deactivate();

        BikeMenuManager.DestroyTemporaryBike();

        UnloadBike();
    }

    /// <summary>
    /// Hides all three widgets, then shows at most one of them. The delivery panel is for bikes on
    /// delivery, the owned widget for equipped or available bikes, and the buy widget for
    /// everything else. The stats panel is refreshed in every case, even when no bike is selected.
    /// </summary>
    private void UpdateStatus()
    {
        theBuyWidget.Deactivate();
        deliveryPanel.gameObject.SetActive(false);
        ownedWidget.gameObject.SetActive(false);

        // A bike with an empty Prefab_Name gets no status widget, only a stats refresh.
        if (selectedBike != null && selectedBike.Prefab_Name.Length > 0)
        {
            OBRIFEN.VehicleProfile.eStatus vehicleStatus = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetVehicleStatus(selectedBike.Prefab_Name);
            // Equipped, on delivery and available count as owned; on delivery means bought but
            // possibly not yet delivered.
            if (vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eEquipped || vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eDelivery || vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eAvailable)
            {
                if (vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eDelivery)
                {
                    OBRIFEN.DeliveryBase deliveryData = Singleton<OBRIFEN.DeliveryManager>.Instance.GetVehicleDeliveryData(selectedBike.Prefab_Name);
                    // When a bike has delivery status but no delivery record, it is unlocked at
                    // once and Activate runs again to rebuild the list and the selection.
                    if (deliveryData == null)
                    {
                        Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.UnlockVehicle(selectedBike.Prefab_Name);

						Activate();
                    }
                    else
                    {
                        // The delivery panel calls UpdateStatus back by name through
                        // EventDelegate, so renaming the method breaks this callback.
                        EventDelegate del = new EventDelegate(this, "UpdateStatus");
                        deliveryPanel.Activate(del, deliveryData);
                    }
                }
                else if (vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eEquipped || vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eAvailable)
                {
                    ownedWidget.gameObject.SetActive(true);
                }
            }
            else
            {
                // A value of -1 means that currency is not offered. On sale, only the gem sale
                // price is set, so the widget shows a premium-only sale.
                int goldPrice = -1;
                int premiumPrice = -1;
                bool isSale = false;
                int discountPercent = 0;

                if (Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance.IsOnSale(selectedBike))
                {
                    isSale = true;
                    premiumPrice = Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance.GetSalePrice(selectedBike);
                    discountPercent = Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance.GetDiscountPercentage();
                }
                else
                {
                    goldPrice = (int)selectedBike.Price_Gold;
                    premiumPrice = (int)selectedBike.Price_Gem;
                }

                // For example, gold 5000 with gem 0 gives a gold-only widget, and gold 0 with gem
                // 40 gives a premium-only widget carrying the sale flag. Both prices positive
                // gives a dual-price widget. Both prices at zero or below logs an error and shows
                // no buy widget.
                if (goldPrice > 0 && premiumPrice <= 0)
                {
                    theBuyWidget.Activate(goldPrice, false, false, 0);
                }
                else if (goldPrice <= 0 && premiumPrice > 0)
                {
                    theBuyWidget.Activate(premiumPrice, true, isSale, discountPercent);
                }
                else if (goldPrice > 0 && premiumPrice > 0)
                {
                    theBuyWidget.Activate(goldPrice, premiumPrice);
                }
                else
                {
                    Debug.LogError("No price set!");
                }
            }
        }

        if (statsPanel)
        {
            statsPanel.RefreshStats(selectedBike);
        }
    }


    /// <summary>
    /// Does not destroy an existing selectedBikeObject, so callers unload the previous bike first,
    /// as OnBikeSelect does. The model is loaded from the Vehicle_Model resource path and tinted by
    /// Color_Name.
    /// </summary>
    private void LoadBike(Entity_Bike_Basic_Info.BikeElement bike)
    {
        selectedBike = bike;

        // Instantiate the bike and put it in the show room.
        GameObject modelPrefab  = (GameObject)Resources.Load(bike.Vehicle_Model, typeof(GameObject));
        selectedBikeObject = Instantiate(modelPrefab) as GameObject;
		Color color = GameManager.GetColor(bike.Color_Name);
		BikeMenuManager.ChangeColorBike(selectedBikeObject, color );
		ShowRoomBike.SetTemporaryBike(selectedBikeObject);

        // Update buy status.
        UpdateStatus();
    }

    /// <summary>
    /// Button i is bound to bike i of the tier list, by index rather than by a running count. A
    /// skipped placeholder therefore leaves its button hidden, and bikes beyond the pool size get
    /// no button.
    /// </summary>
    private void FillBikeList(int tier)
    {
        MonsterMenuPlayerBikeData.ListOfBikes bikes = Singleton<GameManager>.Instance.playerBikeData.bikeTierDictionary[tier];

        // Make sure all bikes are properly set and hidden.
		for(int i=0;i<bikeButtonsList.Count;++i)
		{
            MenuBikeDealerBikeButton b = bikeButtonsList[i];
			b.Reset();
			// Moved out of the wrap so that the wrap only lays out the buttons shown for this
			// tier.
			b.transform.parent = bikeScrollView.transform; // it's wrap parent
			b.gameObject.SetActive(false);
		}
		// Reset position since all are hidden.
		bikeScrollView.ResetPosition();

        // Fill the list.
		for (int i = 0; i < bikes.list.Count; ++i)
		{
			Entity_Bike_Basic_Info.BikeElement bike = bikes.list[i];
            
            // Skip tier placeholders.
            if (bike.Price_Gem < 0 && bike.Price_Gold < 0)
            {
                continue;
            }

			// add and activate the button.
			if (bikeButtonsList.Count > i)
			{
				MenuBikeDealerBikeButton b = bikeButtonsList[i];
                b.Initialize(bike);
				b.transform.parent = bikeButtonsContainerWrap.transform; // it's children of the wrap.
                b.gameObject.SetActive(true);
            }
        }

		// Reset position and move the wrap.
		bikeScrollView.ResetPosition();
		// After reparenting, the wrap re-sorts its children, resets their positions and wraps
		// again, so the visible buttons are laid out from the start.
		if (bikeButtonsContainerWrap)
		{
			bikeButtonsContainerWrap.SortBasedOnScrollMovement();
			bikeButtonsContainerWrap.ResetChildPositions();
			bikeButtonsContainerWrap.WrapContent();
        }
    }

	/// <summary>
	/// Handlers for the tier buttons. Each rebuilds the list and selects the best affordable bike
	/// in that tier.
	/// </summary>
	public void SelectTier1()
	{
		SelectTier(1);
		SelectBestAffordableBike(Singleton<GameManager>.Instance.playerBikeData.bikeTierDictionary[1]);
	}

	public void SelectTier2()
	{
		SelectTier(2);
		SelectBestAffordableBike(Singleton<GameManager>.Instance.playerBikeData.bikeTierDictionary[2]);
	}

    public void SelectTier3()
    {
        SelectTier(3);
        SelectBestAffordableBike(Singleton<GameManager>.Instance.playerBikeData.bikeTierDictionary[3]);
    }

	void UpdateTierParticle()
	{
		for(int i=0;i<m_SelectedTierEffect.Count;++i)
			m_SelectedTierEffect[i].SetActive( (selectedTier-1) == i) ;
	}

    /// <summary>
    /// Does not select a bike; callers follow it with SelectBike or SelectBestAffordableBike.
    /// </summary>
    private void SelectTier(int t)
    {
        // Store the selected tier.
        selectedTier = t;

        // Fill the bike list.
        FillBikeList(selectedTier);

		// Update the particles selection.
		UpdateTierParticle();
    }

    public void OnBikeSelect(Entity_Bike_Basic_Info.BikeElement bike)
    {
        // Reselecting the current bike does nothing, which avoids destroying and reloading the
        // same model.
        if (selectedBike == bike)
        {
            return;
        }
        UnloadBike();
        LoadBike(bike);
    }

    private void SelectBike(Entity_Bike_Basic_Info.BikeElement bike)
    {
        // The bike is loaded only if a pooled button is linked to it; otherwise the selection is
        // left unchanged.
        MenuBikeDealerBikeButton b = bikeButtonsList.Find(btnBike => btnBike.bikeLink == bike);
        if (b != null)
        {
            // The button's InvokeClick runs half a second later through Unity's Invoke, while the
            // model loads immediately.
            b.Invoke("InvokeClick", 0.5f);

            OnBikeSelect(bike);
        }
    }

    /// <summary>
    /// Returns the first bike in list order whose status is delivery, or null if there is none.
    /// </summary>
    private Entity_Bike_Basic_Info.BikeElement FindBikeBeingDelivered(MonsterMenuPlayerBikeData.ListOfBikes bikelist)
    {
        foreach (Entity_Bike_Basic_Info.BikeElement bike in bikelist.list)
        {
            OBRIFEN.VehicleProfile.eStatus vehicleStatus = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetVehicleStatus(bike.Prefab_Name);
            if (vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eDelivery)
            {
                return bike;
            }
        }
        return null;
    }

    /// <summary>
    /// Skips owned bikes. Every bike affordable in gold, or otherwise in gems, replaces the
    /// candidate, so the last affordable bike in list order wins. For example, with A affordable, B
    /// owned and C affordable, C is chosen. Catalogue prices are used, not sale prices.
    /// </summary>
    private void SelectBestAffordableBike(MonsterMenuPlayerBikeData.ListOfBikes bikelist)
    {
        OBRIFEN.EconomySystem economy = Singleton<MonsterProfileManager>.Instance.activeProfile.economy;

        Entity_Bike_Basic_Info.BikeElement bestAfforableBikeBeingDeliveredData = null;
        foreach (Entity_Bike_Basic_Info.BikeElement bike in bikelist.list)
        {
            if (isOwned(bike))
            {
                continue;
            }
            if (bike.Price_Gold > 0 && economy.canPurchase((int)bike.Price_Gold, false))
            {
                bestAfforableBikeBeingDeliveredData = bike;
            }
            else if (bike.Price_Gem > 0 && economy.canPurchase((int)bike.Price_Gem, true))
            {
                bestAfforableBikeBeingDeliveredData = bike;
            }
        }
        if (bestAfforableBikeBeingDeliveredData == null)
        {
            // If no bike qualifies, the first entry is used, even if it is owned or a placeholder.
            bestAfforableBikeBeingDeliveredData = bikelist.list[0];
        }
        SelectBike(bestAfforableBikeBeingDeliveredData);
    }

    public bool isOwned(Entity_Bike_Basic_Info.BikeElement bike)
    {
        OBRIFEN.VehicleProfile.eStatus vehicleStatus = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetVehicleStatus(bike.Prefab_Name);
        // Same three statuses that UpdateStatus treats as owned, with on delivery included.
        return (vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eEquipped || vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eDelivery || vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eAvailable);
    }

    private void Purchase(bool premium)
    {
        // Gold purchases use the catalogue gold price. Premium purchases use the gem price, or the
        // sale price when the bike is on sale.
        int price = (int)selectedBike.Price_Gold;

        if (premium)
        {
            price = (int)selectedBike.Price_Gem;

            if (Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance.IsOnSale(selectedBike))
            {
                price = Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance.GetSalePrice(selectedBike);
            }
        }

        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.canPurchase(price, premium))
        {
            // The purchase is queued, and the confirmation dialog later calls PurchaseConfirmed or
            // PurchaseCanceled.
            queuedPurchase = new BikePurchase(price, premium);

            // OBRIFEN: Added this check.  This method kicks back to MenuBikeDealerStart.PurchaseConfirmed() if successful
            Singleton<MenuMainScript>.Instance.DisplayPurchaseConfirmation(this, price, premium, "Bike");
        }
        else
        {
            Singleton<MenuMainScript>.Instance.DisplayNotEnoughCashMessage(price, premium);
        }
    }

    public void OnPurchaseCashButtonPressed()
    {
        Purchase(false);
    }

    public void OnPurchasePremiumButtonPressed()
    {
        Purchase(true);
    }

    // callback from purchase confirmation messagebox
    public void PurchaseConfirmed()
    {
        // Rejects a confirmation that arrives with nothing queued or after the bike was unloaded.
        if (queuedPurchase == null || selectedBike == null)
        {
            Debug.LogError("Queued bike purchase got lost or the bike selection was changed!");
            return;
        }

        // If the economy refuses the charge, nothing further happens.
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(queuedPurchase.price, queuedPurchase.premium))
        {
            Dictionary<string, string> customData = new Dictionary<string, string>();
            customData["Bike"] = selectedBike.Prefab_Name;
            MainAnalytics.Log("PurchaseBike", customData, false);

            // Bikes with a delivery time are ordered and arrive later. The first time a player
            // buys such a bike, the free delivery offer is shown. Bikes without a delivery time
            // are unlocked and equipped at once.
            if (selectedBike.Delivery_Time > 0)
            {
                Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.OrderVehicle(selectedBike.Prefab_Name, (float)selectedBike.Delivery_Time);

                // If the player has'nt used its free delivery yet, present it to them.
                if (!Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.freeDeliveryUsed)
                {
                    // Display the delivery panel before the purchase panel.
                   Singleton<MenuMainScript>.Instance.ActivateDeliveryScreen(Singleton<OBRIFEN.DeliveryManager>.Instance.GetVehicleDeliveryData(selectedBike.Prefab_Name), true);
                }
            }
            else
            {
                Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.UnlockVehicle(selectedBike.Prefab_Name);
                Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.EquipVehicle(selectedBike.Prefab_Name);
            }
            Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance.OnPurchase(selectedBike.Prefab_Name);

            Singleton<MonsterProfileManager>.Instance.SaveProfile();
            // The refresh now shows the delivery panel or the owned widget instead of the buy
            // widget.
            UpdateStatus();
        }
    }

    // callback from purchase confirmation messagebox
    public void PurchaseCanceled()
    {
        // Clearing the queue makes a late confirmation fail the guard in PurchaseConfirmed.
        queuedPurchase = null;
    }
}
