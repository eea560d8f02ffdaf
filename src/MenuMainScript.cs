/*
 * Singleton controller for the menus. It maps each MenuState to a state component on the same
 * GameObject and holds the shared popups. Initialize fills the map, initializes and hides every
 * state, finds popups among the children (hiding each one found) and wires the consumable shop and
 * mechanic buttons. SetState deactivates the current state's screen and activates the new one.
 * Each frame, Update turns the Android Escape key into a pending back press, refreshes the back
 * button's visibility, then runs UpdateMenuState. UpdateMenuState leaves Inactive for Start and
 * forwards the pending press to the current state. The buy popups open only after an
 * internet-access validation coroutine succeeds.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuMainScript : Singleton<MenuMainScript>
{
	/// <summary>
	/// The order matters: the loops walk from Start up to but not including Last, so Inactive is
	/// skipped and any new state must sit before Last. Inactive also marks "no back target" in the
	/// back transitions.
	/// </summary>
	[HideInInspector]
	public enum MenuState
	{
		Inactive,
		Start,
		MonsterSelected,
		MonsterChanging,
		MonsterUpgrading,
		MonsterCustomizing,
		Shop,
		RaceSelection,
		InGame,
		RaceDone,
		ZoomBike,
		Mechanic,
		MyProfile, //12
		MyBike,
		Options,
		MenuCash,
		MenuGold,
		MenuGem,
		BikeDealerStart,
		BikeDealer,
		Last,

	};	

	public MenuMainScript.MenuState menuState;
	/// <summary>
	/// Keys are added in Initialize; Inactive and Mechanic get no entry. A value can be null when
	/// its component is missing, which is why the loops check the value as well as the key.
	/// </summary>
	public Dictionary<MenuState, MenuStateBaseScript> menuScript = new Dictionary<MenuState, MenuStateBaseScript>();	
	public MenuLoadingScreen loadingScreen;
	public MenuBarScript statusBar;		

	public GameObject backButton;		
	public bool backFunctionalityEnabled = true;
	public RaceFinishResults raceFinishResults;
	public UIWidget notEnoughCashMessage;	
	public MonsterMenuLevelUpMessage levelUpMessage;
	public MonsterMenuNotEnoughFuelMessage notEnoughFuelMessage;
	public MonsterMenuPurchaseConfirmationMessage purchaseConfirmationMessage;
	public MonsterMenuMechanicScreen mechanicScreen;
	public MonsterMenuDeliveryScreen deliveryScreen;
	public OBRIFEN.MenuConsumableShopPopup m_ConsumableShop;


	[HideInInspector]
	public MonsterMenuOutOfMoneyMessage outOfMoneyMessage;	
	[HideInInspector]
	public MonsterMenuBuyMoneyPopup buyMoneyPopup;	
	[HideInInspector]
	public MonsterMenuBuyCoinsPopup buyCoinsPopup;	
	[HideInInspector]
	public MonsterMenuBuyGemsPopup buyGemsPopup;	
	[HideInInspector]
	public MonsterMenuPhotoAlbumPopup photoAlbumPopup;


	/// <summary>
	/// While true, Escape on Android queues no back press, except in the states that
	/// MustBackBeForceEnabled lists.
	/// </summary>
	public bool m_PopupWindowEnabled = false;
	/// <summary>
	/// Set by the back button or Escape and cleared by UpdateMenuState after one forward, so each
	/// press reaches the current state once.
	/// </summary>
	private bool backPressed;

	public string debugView_menuState
	{
		get
		{
			return menuState.ToString();
		}
	}

	/// <summary>
	/// Searches the children, inactive ones included, and returns the first match after
	/// deactivating it. When there is no match it logs an error and returns null, so callers
	/// null-check the result.
	/// </summary>
	private T MenuFind<T>() where T : MonoBehaviour
	{
		T[] components = this.GetComponentsInChildren<T>(true);
		if(components.Length > 0)
		{
			components[0].gameObject.SetActive(false);
			return components[0];
		}

		Debug.LogError(typeof(T).ToString() + "  Not found!");
		return null;
	}

	public void OnResetProfile()
	{
		// Covers every state from Start up to Last that has a non-null script.
		for(MenuState i = MenuState.Start; i < MenuState.Last; ++i)
		{
			if(menuScript.ContainsKey(i) && menuScript[i] != null)
				menuScript[i].OnResetProfile();
		}
	}

	// Use this for initialization
	public void Initialize () 
	{
		// Dictionary.Add throws on a key that is already present, so Initialize must run only
		// once.
		menuScript.Add(MenuState.Start, GetComponent<MenuStartStateScript>());
		menuScript.Add(MenuState.ZoomBike, GetComponent<MenuStateZoomBike>());
		menuScript.Add(MenuState.MonsterSelected, GetComponent<MenuMonsterSelectedStateScript>());
		menuScript.Add(MenuState.MonsterChanging, GetComponent<MenuMonsterChangingStateScript>());	
		menuScript.Add(MenuState.MonsterUpgrading, GetComponent<MenuMonsterUpgradingStateScript>());
		menuScript.Add(MenuState.MonsterCustomizing, GetComponent<MenuMonsterCustomizingStateScript>());	
		menuScript.Add(MenuState.Shop, GetComponent<MenuShopStateScript>());		
		menuScript.Add(MenuState.RaceSelection, GetComponent<MenuRaceSelectionStateScript>());
		menuScript.Add(MenuState.InGame, GetComponent<MenuInGameStateScript>());
		menuScript.Add(MenuState.RaceDone, GetComponent<MenuRaceDoneStateScript>());		
		menuScript.Add(MenuState.MyProfile, GetComponent<MenuMyProfile>());		
		menuScript.Add(MenuState.MyBike, GetComponent<MenuMyBikes>());	
		menuScript.Add(MenuState.Options, GetComponent<MenuOptions>());
		menuScript.Add(MenuState.MenuCash, GetComponent<MenuCash>());
		menuScript.Add(MenuState.MenuGem, GetComponent<MenuGem>());
		menuScript.Add(MenuState.MenuGold, GetComponent<MenuGold>());
		menuScript.Add(MenuState.BikeDealerStart, GetComponent<MenuBikeDealerStart>());
		menuScript.Add(MenuState.BikeDealer, GetComponent<MenuBikeDealer>());

		// Each state gets its own enum key and is then deactivated, so every screen starts hidden.
		for(MenuState i = MenuState.Start; i < MenuState.Last; ++i)
		{
			if(menuScript.ContainsKey(i) && menuScript[i] != null)
			{
				menuScript[i].Initialize(i);
				menuScript[i].Deactivate();
			}
		}

		if(notEnoughCashMessage != null)
		{			
			notEnoughCashMessage.gameObject.SetActive(false);
		}			
		
		// The children are only searched when no message was assigned; the one found is validated
		// before it is hidden.
		if(purchaseConfirmationMessage == null)
		{
			MonsterMenuPurchaseConfirmationMessage[] pc_m = this.GetComponentsInChildren<MonsterMenuPurchaseConfirmationMessage>(true);
			if(pc_m.Length > 0)
			{
				purchaseConfirmationMessage = pc_m[0];
				purchaseConfirmationMessage.Validate();
				purchaseConfirmationMessage.gameObject.SetActive(false);
			}
		}

		photoAlbumPopup = MenuFind<MonsterMenuPhotoAlbumPopup>();
		outOfMoneyMessage = MenuFind<MonsterMenuOutOfMoneyMessage>();		
		buyMoneyPopup = MenuFind<MonsterMenuBuyMoneyPopup>();
		buyCoinsPopup = MenuFind<MonsterMenuBuyCoinsPopup>();
		buyGemsPopup = MenuFind<MonsterMenuBuyGemsPopup>();
		notEnoughFuelMessage = MenuFind<MonsterMenuNotEnoughFuelMessage>();

		// Only the first generic confirmation message is kept and initialized; any extra copies
		// are destroyed at once, leaving one in the hierarchy.
		MonsterMenuGenericConfirmationMessage[] cm_m = this.GetComponentsInChildren<MonsterMenuGenericConfirmationMessage>(true);		
		for(int i = 0; i < cm_m.Length; ++i )
		{
			if(i == 0)
			{
				cm_m[i].Initialize();
			}
			else
			{
				DestroyImmediate(cm_m[i].gameObject);
			}
		}	


		
		deliveryScreen = MenuFind<MonsterMenuDeliveryScreen>();
		if(deliveryScreen == null)
		{
			Utility.EditorMessage(this.gameObject, "deliveryScreen not found!", "Check delivery screen prefab!", true);
		}
		
		
		m_ConsumableShop = MenuFind<OBRIFEN.MenuConsumableShopPopup>();
		if(m_ConsumableShop != null)
		{
			m_ConsumableShop.Validate();
			m_ConsumableShop.gameObject.SetActive(false);

			OBRIFEN.MenuConsumableShopOpenButton[] m_ConsumableOpen = this.GetComponentsInChildren<OBRIFEN.MenuConsumableShopOpenButton>(true);
			for(int i = 0; i < m_ConsumableOpen.Length; ++i)
			{
				UIButton btn = m_ConsumableOpen[i].GetComponent<UIButton>();
				if(btn != null)
				{
					// Replaces the button's click handlers with one call to
					// ActivateConsumableShop, named by string, and fixes its argument to false.
					// Renaming that method breaks the binding without a compile error.
					EventDelegate ed = MonsterUtility.RemoveAllAddDelegateOnce(btn.onClick, this, "ActivateConsumableShop");
					ed.parameters[0] = new EventDelegate.Parameter(false);
				}
				else
				{
					Utility.EditorMessage(m_ConsumableOpen[i].gameObject, "Button script", "Consumable button - Missing ui button script!", true);
				}
			}
		}
		
		mechanicScreen = MenuFind<MonsterMenuMechanicScreen>();	
		if(mechanicScreen != null)
		{
			mechanicScreen.Validate();
			mechanicScreen.gameObject.SetActive(false);
			
			MonsterMenuMechanicActivateButton[] btns = this.GetComponentsInChildren<MonsterMenuMechanicActivateButton>(true);
			for(int i = 0; i < btns.Length; ++i)
			{
				UIButton btn = btns[i].GetComponent<UIButton>();

				if(btn != null)
				{
					// Same wiring as the shop buttons: ActivateMechanicScreen is bound by name and
					// always receives closerace false.
					EventDelegate ed = MonsterUtility.RemoveAllAddDelegateOnce(btn.onClick, this, "ActivateMechanicScreen");				
					ed.parameters[0] = new EventDelegate.Parameter(false);
				}
				else
				{
					Utility.EditorMessage(btns[i].gameObject, "Button script", "Missing ui button script!", true);
				}
			}
		}		
		
		statusBar = MenuFind<MenuBarScript>();
		// Runs after all state scripts exist, because the visibility check reads their back
		// transitions.
		UpdateBackButtonHide();
	}

	public void OnReadyForRecording()
	{
		if(menuScript.ContainsKey(MenuState.Options))
		{
			MenuOptions options = menuScript[MenuState.Options] as MenuOptions;
			options.UpdateEveryplaySupport();	
		}
	}

	/// <summary>
	/// menuState stays as it was, so a later SetState to that same state returns early and does not
	/// reactivate the screen.
	/// </summary>
	public void DeactivateActiveScreen()
	{
		if(menuScript.ContainsKey(menuState))
		{
			menuScript[menuState].Deactivate();
		}
	}	

	public void ActivatePhotoAlbum()
	{
		if(photoAlbumPopup != null)
		{
			photoAlbumPopup.Open();
		}
	}

	public void ActivateDeliveryScreenDeliveryComplete(OBRIFEN.DeliveryBase db, bool multiple)
	{
		if(deliveryScreen != null)
		{
			deliveryScreen.ActivateAsNotification(db, multiple);
		}	
	}

	public void ActivateDeliveryScreen(OBRIFEN.DeliveryBase db, bool firsttime)
	{
		if(deliveryScreen != null)
		{
			deliveryScreen.Activate(db, firsttime);
		}	
	}

	public void ActivateNotEnoughFuelMessage(int fuelcost)
	{
		if(notEnoughFuelMessage != null)
		{
			notEnoughFuelMessage.Activate(fuelcost);
		}

		MainAnalytics.Log("NotEnoughFuelPrompt", null, false);
	}

	public void ActivateGetFuelPopup()
	{
		if(notEnoughFuelMessage != null)
		{
			notEnoughFuelMessage.ActivateGet();
		}
		
		MainAnalytics.Log("GetFuelPrompt", null, false);
	}

	/// <summary>
	/// Waits for the validation coroutine to finish, then opens the popup only if internet access
	/// is valid; otherwise nothing opens. The coins and gems versions below follow the same steps.
	/// </summary>
	System.Collections.IEnumerator ReallyActivateBuyMoneyPopup()
	{
		yield return Singleton<TELRONEXManager>.Instance.StartCoroutine(Singleton<TELRONEXManager>.Instance.Validate(TELRONEXManager.ValidationAttributes.InternetAccess, false, false, true, "ReallyActivateBuyMoneyPopup"));

		if(Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.InternetAccess))
		{
			if(buyMoneyPopup != null)
			{			
				buyMoneyPopup.Open();	
			}
		}

		yield break;
	}

	public void ActivateBuyMoneyPopup()
	{
		// Started by name, which lets StopCoroutine with the same string cancel it.
		StartCoroutine("ReallyActivateBuyMoneyPopup");
	}

	System.Collections.IEnumerator ReallyActivateBuyCoinsPopup(bool remember)
	{
		yield return Singleton<TELRONEXManager>.Instance.StartCoroutine(Singleton<TELRONEXManager>.Instance.Validate(TELRONEXManager.ValidationAttributes.InternetAccess, false, false, true, "ReallyActivateBuyCoinsPopup"));

		if(Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.InternetAccess))
		{
			if(buyCoinsPopup != null)
			{			
				buyCoinsPopup.Open(remember);	
			}
		}

		yield break;
	}

	public void ActivateBuyCoinsPopup(bool remember)
	{
		StartCoroutine("ReallyActivateBuyCoinsPopup", remember);
	}

	System.Collections.IEnumerator ReallyActivateBuyGemsPopup(bool remember)
	{
		yield return Singleton<TELRONEXManager>.Instance.StartCoroutine(Singleton<TELRONEXManager>.Instance.Validate(TELRONEXManager.ValidationAttributes.InternetAccess, false, false, true, "ReallyActivateBuyGemsPopup"));

		if(Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.InternetAccess))
		{
			if(buyGemsPopup != null)
			{			
				buyGemsPopup.Open(remember);	
			}
		}

		yield break;
	}

	public void ActivateBuyGemsPopup(bool remember)
	{
		StartCoroutine("ReallyActivateBuyGemsPopup", remember);
	}

	public void ActivateLevelUpMessage()
	{
		if(levelUpMessage != null)		
			levelUpMessage.Activate();		
	}

	public void DisplayNotEnoughCashMessage(int price, bool premium)
	{
		if(outOfMoneyMessage != null)
		{						
			outOfMoneyMessage.Open(price, premium);		
		}
	}
	public void DisplayPurchaseConfirmation(MonoBehaviour sender, int price, bool premium, string topic)
	{					
		if(purchaseConfirmationMessage != null)
		{						
			purchaseConfirmationMessage.Activate(sender, price, premium, topic);		
		}
	}

	public void DisplayPurchaseConfirmation(MonoBehaviour sender, int price, bool premium)
	{			
		if(purchaseConfirmationMessage != null)
		{						
			purchaseConfirmationMessage.Activate(sender, price, premium, string.Empty);		
		}
	}

	public void ActivateConsumableShop(bool afterraceactivate)
	{
		if(m_ConsumableShop != null)
		{
			m_ConsumableShop.Activate(afterraceactivate);
		}
	}

	public void ActivateMechanicScreen(bool closerace)
	{
		if(mechanicScreen != null)
		{
			mechanicScreen.Activate(closerace);
		}
	}	


	/// <summary>
	/// FillToggleList runs first so the list is built before the object is added; an object already
	/// in the list is not added twice.
	/// </summary>
	public void AddToToggleList(MenuState ms, GameObject go)
	{
		if(menuScript.ContainsKey(ms))
		{
			MenuStateBaseScript mssc = menuScript[ms];

			mssc.FillToggleList();

			if(!mssc.toggleObjectsList.Contains(go))
				mssc.toggleObjectsList.Add(go);
		}
	}

	public void ActivateLoadingScreen()
	{
		if(loadingScreen != null)
		{
			loadingScreen.Activate();
		}
	}

	public void DeactivateLoadingScreen()
	{
		if(loadingScreen != null)
		{
			loadingScreen.Deactivate();
		}
	}	

	public void OnDailyResets()
	{
		if(menuScript.ContainsKey(MenuState.RaceSelection))
		{
			MenuRaceSelectionStateScript mst = menuScript[MenuState.RaceSelection] as MenuRaceSelectionStateScript;
			mst.OnDailyResets();
		}	
	}

	public void OnDailyAdvances()
	{
		if(menuScript.ContainsKey(MenuState.RaceSelection))
		{
			MenuRaceSelectionStateScript mst = menuScript[MenuState.RaceSelection] as MenuRaceSelectionStateScript;
			mst.OnDailyAdvances();
		}	
	}
	
	public void OnBackButtonPressed()
	{
		backPressed = true;
	}
	
	/// <summary>
	/// Asking for the current state does nothing. An unregistered state is still stored:
	/// SetState(Mechanic) hides the current screen and activates none.
	/// </summary>
	public void SetState(MenuState newstate)
	{	
		if(newstate == menuState)
		{
			return;
		}

		if(menuScript.ContainsKey(menuState))
			menuScript[menuState].Deactivate();

		menuState = newstate;

		if(menuScript.ContainsKey(menuState))	
		{
			menuScript[menuState].Activate();
		}


		
		UpdateBackButtonHide();
	}

	public void SwitchState(MenuState newstate)
	{
		if(newstate == menuState)
		{
			return;
		}
		
		if(menuScript.ContainsKey(menuState))
			menuScript[menuState].Deactivate();

		SetState(newstate);
	}

	public void SwitchState(MenuState newstate, bool remember)
	{
		// Records the current state as the target's temporary back target, but only when the
		// target is registered and differs from the current state. For example, going from Shop to
		// MenuGem with remember sets MenuGem's tempBackTransition to Shop. ClearTempBack resets it
		// to Inactive.
		if(remember && menuScript.ContainsKey(newstate) && newstate != menuState)
		{
			menuScript[newstate].tempBackTransition = menuState;
		}

		SwitchState(newstate);
	}

	public void ClearTempBack(MenuState s)
	{
		if(menuScript.ContainsKey(s))
			menuScript[s].tempBackTransition = MenuState.Inactive;
	}

	void UpdateMenuState()
	{
		// While the game is loading nothing is processed, and a pending back press stays queued.
		if(Singleton<GameManager>.Instance.IsGameLoading())
			return;

		// Leaves Inactive for Start automatically, except in debug mode.
		if(menuState == MenuState.Inactive && !Singleton<GameManager>.Instance.debugMode)
		{
			SetState(MenuState.Start);
		}		
		
		if(backPressed)
		{				
			if(menuScript.ContainsKey(menuState))
				menuScript[menuState].OnBackButtonPressed();
		
			backPressed = false;
		}		
	}

	/// <summary>
	/// In these four states the back button is shown and Escape is accepted, whatever the
	/// functionality and popup flags say.
	/// </summary>
	bool MustBackBeForceEnabled()
	{
		if(this.menuState == MenuState.MenuCash ||
		   this.menuState == MenuState.MenuGem ||
		   this.menuState == MenuState.MenuGold ||
		   this.menuState == MenuState.MyBike)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// On Android the button hides only on Start and RaceDone. Elsewhere it hides when the current
	/// state has neither a back target nor a temporary back target. Disabled back functionality
	/// then hides it, and the forced states override everything: MyBike with
	/// backFunctionalityEnabled false still shows it.
	/// </summary>
	void UpdateBackButtonHide()
	{
		bool hide = false;

		if(Application.platform == RuntimePlatform.Android )
		{
			if(backButton != null)
			{
				if(menuState == MenuState.Start || menuState == MenuState.RaceDone)
					hide = true;
			}
		}
		else
		{
			if(menuScript.ContainsKey(menuState) == false || 
			   (menuScript.ContainsKey(menuState) && menuScript[menuState].backTransition == MenuState.Inactive && menuScript[menuState].tempBackTransition == MenuState.Inactive))
				hide = true;
		}

		if(!backFunctionalityEnabled)
			hide = true;

		if(this.MustBackBeForceEnabled())
		{
			hide = false;
		}


		backButton.SetActive(!hide);

	}

	void Update () 
	{
		// Escape is queued before UpdateMenuState runs, so the press is forwarded in the same
		// frame.
		if(Application.platform == RuntimePlatform.Android)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				if((backFunctionalityEnabled && m_PopupWindowEnabled == false) || this.MustBackBeForceEnabled())
				{					
					backPressed = true;				
				}
			}
		}
		
		UpdateBackButtonHide();
		UpdateMenuState();
	}

}
