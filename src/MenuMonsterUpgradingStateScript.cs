using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Menu state for buying bike part upgrades, one part type at a time, with free-upgrade items and
/// delivery times.
/// </summary>
public class MenuMonsterUpgradingStateScript : MenuStateBaseScript
{
	public MenuUpgradingStatsPanel statPanel;
	public UIWidget stageWidget;
	public UILabel stageLabel;
	public BuyWidgetScript buyWidget;
	public MonsterMenuDeliveryPanel deliveryPanel;
	public UILabel selectedPartTypeLabel;

	public string selectedPartType;

	public scrollEvents upgradeSelection;
	public MenuUpgradingUpgradeTypeElement	selectedElement;

	public string						selectedVehicleName;
	public OBRIFEN.VehicleProfile			selectedVehicleProfile;			// This is actual profile information of what the player posseses
	public Entity_Bike_Basic_Info.BikeElement selectedBikeBasic;			// This is the Bike database
	public CalculatedBikeUpgradeMatrix.Bike			selectedBikeCalculated;			// This is the Upgrade information per bike

	public CalculatedBikeUpgradeMatrix.Level combinedStats;

	public string buyWidgetTitle = "loc_upgrade";
	
	private int currentLevelIndex;
	private int nextLevelIndex;

	private CalculatedBikeUpgradeMatrix.Level nextLevelStats;
	private CalculatedBikeUpgradeMatrix.Level currentLevelStats;

	private UpgradePurchase queuedPurchase = null;

	public int previousSelectionIndex	= -1;

	public List<MenuUpgradingUpgradeTypeElement> upgradeElements 	= new List<MenuUpgradingUpgradeTypeElement>();	

	public override void Initialize(MenuMainScript.MenuState ms)
	{
		base.Initialize(ms);

		// Falls back to the first delivery panel found under this object, including inactive ones,
		// when none is assigned in the inspector.
		if (deliveryPanel == null)
		{
			MonsterMenuDeliveryPanel[] panels	= GetComponentsInChildren<MonsterMenuDeliveryPanel>(true);
			if (panels.Length > 0)
			{
				deliveryPanel					= panels[0];
			}
		}
		if (buyWidget != null)
		{
			buyWidget.Initialize();
			// OnBuy is added on every Initialize call, so a second call would make one buy press
			// fire twice.
			buyWidget.onBuy += new BuyWidgetScript.DelegateOnBuy(OnBuy);		
			buyWidget.title = MonsterUtility.Localize(buyWidgetTitle);
		}
	}

	/// <summary>
	/// Leaves the selected profile, bike info and upgrade matrix from earlier when no vehicle is
	/// selected, so callers check selectedVehicleName before using them.
	/// </summary>
	public void GetActiveBikeInfo()
	{
		// Get the selected bike information
		selectedVehicleName		= Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.selectedVehicleName;
		if (String.IsNullOrEmpty(selectedVehicleName))
		{
			return;
		}

		selectedVehicleProfile			= Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
		selectedBikeBasic				= Singleton<GameManager>.Instance.playerBikeData.GetBikeByName(selectedVehicleName);

		// Look up bike
		if (Singleton<GameManager>.Instance.playerBikeData.bikeUpgradeDictionary.ContainsKey(selectedVehicleName))
		{
			 selectedBikeCalculated		= Singleton<GameManager>.Instance.playerBikeData.bikeUpgradeDictionary[selectedVehicleName];
		}	
	}

	/// <summary>
	/// Needs GetActiveBikeInfo to have run with a non-empty vehicle name, because
	/// selectedBikeCalculated is used without a null check.
	/// </summary>
	public void GetSelectedPartLevelInfo()
	{
		// Both panels start hidden and only one is shown again below: the delivery panel for a
		// next level on delivery, or the buy widget otherwise.
		buyWidget.Deactivate();
		deliveryPanel.gameObject.SetActive(false);

		OBRIFEN.VehicleDatabase vehicleDatabase	= Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase;

		currentLevelIndex			    	= vehicleDatabase.GetVehicleCurrentUpgradeLevel(selectedVehicleName, selectedPartType);
		currentLevelStats		 	    	= null;
		nextLevelStats				    	= null;

		nextLevelIndex				    	= currentLevelIndex + 1;
		bool maximumUpgrade					= false;
		bool showDelivery					= false;

		// Levels run from 0 (stock) to upgradeCount. With upgradeCount 3 and current level 3, next
		// level 4 marks the part as fully upgraded.
		if (nextLevelIndex > Singleton<GameManager>.Instance.playerBikeData.playerBikeSettings.upgradeCount)
		{
			maximumUpgrade					= true;
		}
		else
		{
			// Detect if the next level is already owned by the player
			OBRIFEN.VehicleProfile.PartStatus status		= vehicleDatabase.GetVehiclePartStatus(selectedVehicleName, selectedPartType, nextLevelIndex);

			// A next level on delivery has been ordered and is still on its way, so the
			// delivery panel is shown instead of the buy widget.
			if (status.status == OBRIFEN.VehicleProfile.eStatus.eDelivery)
			{
				OBRIFEN.DeliveryBase delivery			= Singleton<OBRIFEN.DeliveryManager>.Instance.GetVehiclePartDeliveryData(selectedVehicleName, selectedPartType, nextLevelIndex);
											
				// Always enable for 'Active' selection.
				EventDelegate onActive				= new EventDelegate(this, "OnUpgradeSelectionChanged");
				deliveryPanel.Activate(onActive, delivery);
				showDelivery						= true;		
			}
		}

		// Fill the current and next levels with information
		bool foundNextLevelPartStats	    = false;
		for (int i = 0; i < selectedBikeCalculated.partTypes.Count; i++)
		{
			if (selectedBikeCalculated.partTypes[i].name == selectedPartType)
			{
				currentLevelStats	= selectedBikeCalculated.partTypes[i].partList[currentLevelIndex];
				// At maximum, next equals current, so partList is never indexed past upgradeCount.
				nextLevelStats		= maximumUpgrade ? currentLevelStats : selectedBikeCalculated.partTypes[i].partList[nextLevelIndex];

				foundNextLevelPartStats	= true;
				break;
			}
		} 

		// Do not show the buy widget when there are no more upgrades for this part
		if (maximumUpgrade)
		{
			return;
		}

		if (!foundNextLevelPartStats)
		{
			Debug.LogError("Next level part stats not found! " + selectedVehicleName + ", " + selectedPartType);
			return;
		}

		// Enable the Buy Widget
		if (!showDelivery)
		{
			// The price shown here must match what OnUpgradeButtonPressed charges, so the
			// free-upgrade rule is kept the same in both places.
			int price									= (int)nextLevelStats.priceGold;

			// Determine whether a free upgrade item is used first
			if (Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.GetItemCount(OBRIFEN.PlayerInventory.Item.Type.FreeUpgrade) > 0)
			{
				price									= 0; // Due to a Free Upgrade item, the cash needed becomes zero.
			}

			buyWidget.Activate(price, false, false, 0);
		}
	}

	public override void Deactivate()
	{
		if (isActive)
		{
			// Check if we are in tutorial mode if so push tutorial to next state
			TutorialManager.DeactivateTutorial("THBuyBoost");
		}

		base.Deactivate();
	}

	public override void Activate()
	{
		base.Activate();
		selectedElement	= null;
		// Setting -1 makes Update call OnUpgradeSelectionChanged on the next frame, because no
		// real index equals it.
		previousSelectionIndex						= -1;

		// The upgrade elements need to be Reorderd by name
		if (upgradeElements.Count		== 0 && upgradeSelection != null)
		{
			List<MenuUpgradingUpgradeTypeElement> unordered = upgradeSelection.transform.GetComponentsInChildren<MenuUpgradingUpgradeTypeElement>().ToList();
			upgradeElements 			= unordered.OrderBy(go => go.name).ToList();
		}

		GetActiveBikeInfo();
		UpdateElements();

		// Check if part tutorial is finish and re-enable selection
		for (int i = 0; i < upgradeElements.Count; i++)
		{
			// Until the boost tutorial is done, every tab is made non-clickable and the Boost tab
			// is centred, so the player is held on Boost.
			if (!(TutorialManager.IsTutorialCompleted("BuyBoostTutorial")))
			{
				if (i == 0)
				{
					TutorialManager.ActivateTutorial("THBuyBoost");
				}

				if (upgradeElements[i].partType == "Boost")
				{

					// this is a little hacky, but this is the only way if I want to auto select the boost tab when we are in out tutorial
					UICenterOnClick center = upgradeElements[i].GetComponent<UICenterOnClick>();
					center.Invoke("OnClick", 0.0f);
				}
				
				upgradeElements[i].collider.enabled = false;
			}
			else
			{
				upgradeElements[i].collider.enabled = true;
			}
		}
	}

	public void OnUpgradeSelectionChanged()
	{
		// Stored before anything else so that Update does not call this again for the same index.
		previousSelectionIndex		= upgradeSelection.getSelected();

		selectedElement				= upgradeElements[upgradeSelection.getSelected()];
		selectedPartType			= selectedElement.partType;
		
		// During the tutorial the stats and purchase always use Boost, while the label still shows
		// the tab that was picked.
		if (!TutorialManager.IsTutorialCompleted("BuyBoostTutorial"))
		{
			selectedPartType			= "Boost";
		}
		
		if (selectedPartTypeLabel)
		{
			selectedPartTypeLabel.text	= selectedElement.partType;
		}

		// Update the bike information with the current selection
		if (!string.IsNullOrEmpty(selectedVehicleName))
		{
			OBRIFEN.VehicleDatabase vehicleDatabase	= Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase;
			int currentLevelIndex				= vehicleDatabase.GetVehicleCurrentUpgradeLevel(selectedVehicleName, selectedPartType);
			
			if ( currentLevelIndex == 0)
			{
				// selectedPartTypeLabel is optional, so it is null-checked before each change.
				if (selectedPartTypeLabel)
				{
					selectedPartTypeLabel.text = selectedPartTypeLabel.text + " - STOCK PART";
				}
				if (stageLabel)
				{
					stageLabel.text	= "STOCK";
				}
			}
			else
			{
				if (selectedPartTypeLabel)
				{
					selectedPartTypeLabel.text = selectedPartTypeLabel.text + " - STAGE " + currentLevelIndex;
				}
				if (stageLabel)
				{
					stageLabel.text	= "STAGE " + currentLevelIndex;
				}
				if (currentLevelIndex == Singleton<GameManager>.Instance.playerBikeData.playerBikeSettings.upgradeCount)
				{
					if (selectedPartTypeLabel)
					{
						selectedPartTypeLabel.text = selectedPartTypeLabel.text + " - MAX";
					}
					if (stageLabel)
					{
						stageLabel.text			+=  " - MAX";
					}
				}
			}

			// Must run before RefreshStats, because it fills currentLevelStats and nextLevelStats.
			GetSelectedPartLevelInfo();
			combinedStats						= Singleton<GameManager>.Instance.playerBikeData.GetVehicleStatsFromProfile(selectedVehicleProfile);
			statPanel.RefreshStats(selectedVehicleName, selectedPartType, combinedStats, currentLevelStats, nextLevelStats);

			UpdateElements();
		}
		else // There is no bike at all
		{
			statPanel.gameObject.SetActive(false);
			stageLabel.text							= "NO BIKE";
		}
	}

	private void OnBuy(bool premium)
	{
		// Premium buys are ignored here, so upgrades are bought only with the non-premium
		// currency.
		if (!premium)
		{
			OnUpgradeButtonPressed();
		}
	}

	public void OnUpgradeButtonPressed()
	{
		// Quit if all upgrades have been made
		if (nextLevelIndex > Singleton<GameManager>.Instance.playerBikeData.playerBikeSettings.upgradeCount || (String.IsNullOrEmpty(selectedVehicleName)))
		{
			return;
		}

		// Get the cost
		int price											= (int)nextLevelStats.priceGold;
		bool premium										= false;

		// Determine whether a free upgrade item is used first
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.GetItemCount(OBRIFEN.PlayerInventory.Item.Type.FreeUpgrade) > 0)
		{
			price									= 0; // Due to a Free Upgrade item, the cash needed becomes zero.
		}

		// Check it the player even has the cash for it
		if (!Singleton<MonsterProfileManager>.Instance.activeProfile.economy.canPurchase(price, premium))
		{
			Singleton<MenuMainScript>.Instance.DisplayNotEnoughCashMessage(price, premium);
		}
		else
		{
			// The purchase is kept until the confirmation dialog calls PurchaseConfirmed or
			// PurchaseCanceled.
			queuedPurchase									= new UpgradePurchase(price, premium);
			Singleton<MenuMainScript>.Instance.DisplayPurchaseConfirmation(this, price, premium, "Upgrade");
		}
	}

	void Update()
	{
		if (upgradeSelection != null && isActive)
		{
			if (previousSelectionIndex != upgradeSelection.getSelected())
			{
				OnUpgradeSelectionChanged();
			}
		}
	}

	public void PurchaseConfirmed()
	{
		if (queuedPurchase == null)
		{
			Debug.LogError("Queued upgrade purchase got lost!");
			return;
		}

		ApplyUpgrade();
		queuedPurchase							= null;
	}

	public void PurchaseCanceled()
	{
		queuedPurchase							= null;
	}

	private void ApplyUpgrade()
	{
		// Charging happens only now, after confirmation. A price of 0 stands for a free-upgrade
		// item, which is used up only when the purchase succeeds.
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(queuedPurchase.price, queuedPurchase.premium))
		{
			// Due to a free upgrade, the cash needed becomes zero. Then we can decrement to free upgrade.
			if (queuedPurchase.price == 0)
			{
				Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.UseItem(OBRIFEN.PlayerInventory.Item.Type.FreeUpgrade);
			}

			bool immediateDelivery		= false;

			// Copied before OnUpgradeSelectionChanged, which can change the selection fields.
			string upgradePartType		= selectedPartType;
			string upgradeVehicleName	= selectedVehicleName;
			int upgradeLevel			= nextLevelIndex;
			int deliveryTime			= (int)nextLevelStats.deliveryTime;

			// A delivery time above zero orders the part for later delivery. Zero unlocks and
			// equips it at once.
			if (deliveryTime > 0)
			{
				immediateDelivery		= true;
			}

			if (immediateDelivery)
			{
				Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.OrderVehicleUpgrade(upgradeVehicleName, upgradePartType, upgradeLevel, deliveryTime);
			}
			else
			{
				Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.UnlockVehicleUpgrade(upgradeVehicleName, upgradePartType, upgradeLevel);
				Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.EquipVehicleUpgrade(upgradeVehicleName, upgradePartType, upgradeLevel);

				BikeMenuManager.particlePlay();

			}

			// Refreshes the labels, stats and level indexes for the new level before the profile
			// is saved.
			OnUpgradeSelectionChanged();
			Singleton<MonsterProfileManager>.Instance.SaveProfile();
		}
		else
		{
			Debug.LogError("Purchase failed! " + queuedPurchase.price + "," + queuedPurchase.premium);
		}
	}

	private void UpdateElements()
	{
		foreach (MenuUpgradingUpgradeTypeElement element in upgradeElements)
		{
			// With no bike selected, every element shows level 0.
			int currentLevelIndex				= string.IsNullOrEmpty(selectedVehicleName) ? 0 : Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetVehicleCurrentUpgradeLevel(selectedVehicleName, element.partType);
			element.SetUpgradeLevel(currentLevelIndex);
		}
	}

	/// <summary>
	/// Price and currency kept between the buy press and the player's confirmation.
	/// </summary>
	private class UpgradePurchase
	{
		public int price;
		public bool premium;

		
		public UpgradePurchase(int _price, bool _premium)
		{
			price							= _price;
			premium							= _premium;
		}
	}
}
