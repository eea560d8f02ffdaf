/*
 * Runs the mechanic tune-up panel. Validate wires the exit button and each child
 * MonsterMenuMechanicButton's click to this screen, checks the message objects, and lifts widget
 * depths. Activate shows the panel, picks one message based on the active vehicle's tuneUpCount,
 * the free-tune-up flag and closeRace, and then fills the buttons from
 * MonsterMechanicManager.shopButtonData by index. A free press uses up either the one-time free
 * tune-up or a FreeMechanic item and applies immediately. A paid press stores a MechanicPurchase
 * and waits for PurchaseConfirmed or PurchaseCanceled.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterMenuMechanicScreen : MonoBehaviour 
{

	/// <summary>
	/// Widgets below this depth get it added: with 100, depth 5 becomes 105, while depth 120 is
	/// left alone, so a second Validate does not shift 105 again.
	/// </summary>
	public int depthTarget;

	public GameObject exitButton;

	public GameObject closeRaceMessage;
	public GameObject genericMessage;
	public GameObject firstTimeMessage;

	public GameObject alreadyTunedUp;
	private UILabel alreadyTunedUpLabel;
	private I2.Loc.Localize alreadyTunedUpLocalize;

	private List<MonsterMenuMechanicButton> buttonList = new List<MonsterMenuMechanicButton>();


	[ContextMenu("Validate")]
	public bool Validate()
	{
		bool success = true;

		// A missing exit button is reported but does not make validation fail.
		if (exitButton == null)
		{
			Utility.EditorMessage(gameObject, "Mechanic exit button!", "Link mechanic exit button!", true);		
		}
		else
		{
			MonsterUtility.MenuLinkButtonOnClick(exitButton, this, "OnExitButtonPressed");
		}

		// Cleared first so that calling Validate again, for example from Activate, does not add
		// duplicate entries.
		buttonList.Clear();

		// Passing true includes inactive children, so buttons that SetTuneUpButtonVisibility hid
		// are still collected.
		MonsterMenuMechanicButton[] list = transform.GetComponentsInChildren<MonsterMenuMechanicButton>(true);
		if (list.Length == 0)
		{
			Utility.EditorMessage(gameObject, "Mechanic buttons not found!", "MonsterMenuMechanicButton scripts missing!", true);		
			success = false;
			// Returning here also skips the message checks and the depth pass.
			return success;
		}

		buttonList.AddRange(list);

		for (int i = 0 ; i < buttonList.Count ; i++)
		{
			// Each button's onClick is routed to OnButtonPressed, with the delegate's first
			// parameter built from that button so the handler knows which offer was pressed.
			EventDelegate del = MonsterUtility.RemoveAllAddDelegateOnce(buttonList[i].eventTrigger.onClick, this, "OnButtonPressed");
			del.parameters[0] = new EventDelegate.Parameter(buttonList[i], "button");
		}

		if (closeRaceMessage == null)
		{
			Utility.EditorMessage(gameObject, "Close Race Message!", "Link Close Race Message", true);
			success = false;
		}


		if (genericMessage == null)
		{
			Utility.EditorMessage(gameObject, "Generic Message!", "Link Generic Message", true);
			success = false;
		}


		if (firstTimeMessage == null)
		{
			Utility.EditorMessage(gameObject, "First Time Message!", "Link First Time Message", true);
			success = false;
		}

		if (alreadyTunedUp == null)
		{
			Utility.EditorMessage(gameObject, "alreadyTunedUp", "Link alreadyTunedUp message label!", true);
			success = false;
		}
		else
		{
			// Cached for Activate, which formats the already-tuned-up text through these two
			// components.
			alreadyTunedUpLabel = alreadyTunedUp.GetComponent<UILabel>();
			alreadyTunedUpLocalize = alreadyTunedUp.GetComponent<I2.Loc.Localize>();
		}
		
		if (success)
		{
			Debug.Log("Mechanic screen looks ok");
		}

		// Without the includeInactive argument, widgets on inactive objects are not found and keep
		// their depth.
		UIWidget[] widgets = transform.GetComponentsInChildren<UIWidget>();
		
		for (int i = 0 ; i < widgets.Length ; i ++)
		{
			if (widgets[i].depth < depthTarget)
			{
				widgets[i].depth += depthTarget;
			}
			
		}
		
		return success;
	}

	private void SetTuneUpButtonVisibility(bool enabled)
	{
		for (int i = 0 ; i < buttonList.Count ; i ++)
		{
			buttonList[i].gameObject.SetActive(enabled);
		}
	}

	/// <summary>
	/// Button i always uses shopButtonData[i], so the data list needs at least as many entries as
	/// buttons; Start reports a count mismatch.
	/// </summary>
	private void SetData(bool firsttime, int currenttuneup)
	{

		for (int i = 0 ; i < buttonList.Count ; i++)
		{
			bool freeButton = false;

			// Only the first button can be free: on the first visit, or while the inventory holds
			// at least one FreeMechanic.
			if (i == 0)
			{
				if (firsttime || Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.GetItemCount(OBRIFEN.PlayerInventory.Item.Type.FreeMechanic) > 0)
				{
					freeButton = true;
				}

			}
			if (firsttime && i == 0)
			{
				buttonList[i].SetData(Singleton<MonsterMechanicManager>.Instance.shopButtonData[i], freeButton, currenttuneup);
			}
			else
			{
				buttonList[i].SetData(Singleton<MonsterMechanicManager>.Instance.shopButtonData[i], freeButton, currenttuneup);
			}
		}
	}


	// Use this for initialization
	void Start () 
	{
		if ( ! Validate())
		{
			return;
		}

		if (Singleton<MonsterMechanicManager>.Instance.shopButtonData.Count != buttonList.Count)
		{
			Utility.EditorMessage(gameObject, "Error", "Mechanic shop button data not matching button count!", true);
			return;
		}
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public void Activate(bool closeRace)
	{
		gameObject.SetActive(true);

		// Collects the buttons if Activate runs before any Validate has filled the list.
		if (buttonList.Count == 0)
		{
			Validate();
		}

		// check if first time
		// check if free tuneup for player

		bool firsttime = false;

		// "First time" means the profile's one-time free tune-up has not been used yet.
		firsttime = ! Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.freeTuneUpUsed;

		int currentTuneUp = 0;
		OBRIFEN.VehicleProfile vehicle = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
		if (vehicle != null)
		{
			currentTuneUp = vehicle.tuneUpCount;
		}

		// Every message is hidden first, so at most one of them is visible after the branches
		// below.
		if (closeRaceMessage != null)
		{		
			closeRaceMessage.SetActive(false);
		}

		if (genericMessage != null)
		{		
			genericMessage.SetActive(false);
		}
		
		if (firstTimeMessage != null)
		{
			firstTimeMessage.SetActive(false);
		}

		if (alreadyTunedUp != null)
		{
			alreadyTunedUp.SetActive(false);
		}

		// Once the vehicle is tuned up, the offers are hidden. The localized term is used as a
		// format string with the count as {0}.
		if (currentTuneUp > 0)
		{
			SetTuneUpButtonVisibility(false);
			
			if (alreadyTunedUp != null)
			{
				alreadyTunedUp.SetActive(true);
			}
			
			string msg = MonsterUtility.Localize(alreadyTunedUpLocalize.Term);
			
			msg = string.Format(msg, currentTuneUp);
			alreadyTunedUpLabel.text = msg;		
		}
		else
		{
			SetTuneUpButtonVisibility(true);
			if (firsttime)
			{
				firstTimeMessage.SetActive(true);
			}
			else
			{
				if (closeRace)
				{
					closeRaceMessage.SetActive(true);
				}
				else
				{
					genericMessage.SetActive(true);
				}
			}
		}

		// Runs in both branches, so button states are refreshed even while they are hidden.
		SetData(firsttime, currentTuneUp);

		
	}

	public class MechanicPurchase
	{
		public int price = 0;
		public bool premium = false;
		public int tuneupcount = 0;

		public MechanicPurchase(int _price, bool _premium, int _tuneupcount)
		{
			price = _price;
			premium = _premium;
			tuneupcount = _tuneupcount;
		}
	}

	/// <summary>
	/// Holds the paid offer between OnButtonPressed and the confirmation callback; cancel and
	/// confirm both clear it.
	/// </summary>
	private MechanicPurchase queuedPurchase = null;

	private void ApplyTuneUpToActiveVehicle(int price, int tuneup)
	{
		OBRIFEN.VehicleProfile vehicle = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();

		if (vehicle == null)
		{
			Utility.EditorMessage(gameObject, "No active vehicle!", "tune up not possible without an active vehicle", true);
			return;
		}

		// The tune-up, achievement and save happen only if Purchase succeeds. The free path passes
		// a price of 0.
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(price, true))
		{
			vehicle.SetTuneUp(tuneup);
			Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_QuickFix");
			Singleton<MonsterProfileManager>.Instance.SaveProfile();
			// Refreshes the panel so it shows the new tune-up count; callers then close it through
			// OnExitButtonPressed.
			Activate(false);
		}
	}

	public void PurchaseCanceled()
	{
		queuedPurchase = null;	
	}

	public void PurchaseConfirmed()
	{
		if (queuedPurchase == null)
		{
			Debug.LogError("Queued Mechanic purchase got lost!");
			return;
		}

		ApplyTuneUpToActiveVehicle(queuedPurchase.price, queuedPurchase.tuneupcount);
		queuedPurchase = null;
		OnExitButtonPressed();
	}



	// called from button
	public void OnButtonPressed(MonsterMenuMechanicButton button)
	{
		Debug.Log("Button Pressed ");

		OBRIFEN.VehicleProfile vehicle = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();

		if (vehicle == null)
		{
			Utility.EditorMessage(gameObject, "No active vehicle!", "tune up not possible without an active vehicle", true);
			return;
		}


		// A bought offer ignores presses and leaves the panel open.
		if (button.isBought)
		{
			// already bought! nothing can be done here

			return;
		}

		// The one-time free tune-up is used before any FreeMechanic item, so an item is spent only
		// after the free tune-up is gone.
		if (button.isFree)
		{
			// there should be no purchase required and no price check
			// use free mechanic. first check global free mech - if not there consume item

			if (! Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.freeTuneUpUsed)
			{
				Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.UseFreeTuneUp();
			}
			else
			{
				Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.UseItem(OBRIFEN.PlayerInventory.Item.Type.FreeMechanic);
			}	

			ApplyTuneUpToActiveVehicle(0, button.data.raceCountTuneUp);
			OnExitButtonPressed();

		}
		else
		{
			// button is pay

			if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.canPurchase(button.data.premiumPrice, true))
			{
				// Nothing is charged here; PurchaseConfirmed applies the stored price and count
				// after this screen is handed to the confirmation dialog.
				queuedPurchase = new MechanicPurchase(button.data.premiumPrice, true, button.data.raceCountTuneUp);

				Singleton<MenuMainScript>.Instance.DisplayPurchaseConfirmation(this, button.data.premiumPrice, true, "Mechanic");
			}
			else
			{			
				// If the player cannot afford the offer, nothing is queued.
				Singleton<MenuMainScript>.Instance.DisplayNotEnoughCashMessage(button.data.premiumPrice, true);
			}

		}
		
	}


	public void OnExitButtonPressed()
	{
		Deactivate();
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
