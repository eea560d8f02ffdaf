/*
 * Runs the tutorial popups and the tutorial steps that the menus drive. Start indexes each
 * TutorialInfo by name, and ActivateTutorial and DeactivateTutorial look entries up there, logging
 * an error for an unknown name. While tutorial mode is on, Update watches for the bike and boost
 * purchases, marks those steps complete and opens the next window. It also hides the back-button
 * hint after about six seconds. Completion is stored in the active profile, which is saved each
 * time a step is marked.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager : Singleton<TutorialManager> 
{	
	[System.Serializable]
	public class TutorialInfo
	{
		public GameObject prefab;
		public TutorialWidget tutorialWidget;
		public string name;
		public string textLoc;
		public string titleLoc;
		public string spriteName;
		public MonoBehaviour scriptTarget;
		public string functionName;
		
		/// <summary>
		/// Passes this entry's sprite, texts, callback target and function name to the widget.
		/// </summary>
		public void ActivateTutorialWidget()
		{
			tutorialWidget._Activate(spriteName, textLoc, titleLoc, scriptTarget, functionName);
		}
	}

	public Transform tutorialObjects;
	public string activeTutorialWindow = string.Empty;
	public bool tutorialWindow;
	public List<TutorialInfo> tutorialInfo = new List<TutorialInfo>();
	/// <summary>
	/// Filled once in Start from tutorialInfo. A duplicate name in that list makes Dictionary.Add
	/// throw.
	/// </summary>
	private Dictionary<string, TutorialInfo> tutorialDictionary = new Dictionary<string, TutorialInfo>();
	public bool loadNewState = false;
	public bool startPause = false;
	public bool savedProfile = false;

	public bool isActiveHintBack = false;
	float hideTimer = 0;
	
	void Start ()
	{
		if (tutorialDictionary.Count == 0)
		{
			for (int i = 0; i < tutorialInfo.Count; ++i)
			{
				tutorialDictionary.Add(tutorialInfo[i].name, tutorialInfo[i]);
			}
		}
	}
	
	void Update ()
	{
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive)
		{
			if (RaceManager.RaceState.Inactive == Singleton<RaceManager>.Instance.raceState)
			{
				if (!IsTutorialCompleted("BuyBikeTutorial"))
				{
					OBRIFEN.VehicleProfile vehicleProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
					if (null == vehicleProfile)
					{
						// When no bike is equipped, one is equipped automatically, but only while
						// the bike dealer screen is open and nothing is blurred. The step
						// completes only once a bike is active.
						if (Singleton<GameManager>.Instance.m_BlurRefCount == 0 && 
							Singleton<MenuMainScript>.Instance != null && 
							MenuMainScript.MenuState.BikeDealerStart == Singleton<MenuMainScript>.Instance.menuState)
						{
							OBRIFEN.VehicleProfile tmpVehicleProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetAnyAvailable();
							if (tmpVehicleProfile != null)
							{
								Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.EquipVehicle(tmpVehicleProfile.vehicleName);
								vehicleProfile = tmpVehicleProfile;
							}
						}
					}
					if (null != vehicleProfile )
					{
						_ActivateTutorial("TWToTheTierMap");
						SetTutorialCompleted("BuyBikeTutorial");
					}
				}
				else if (!IsTutorialCompleted("BuyBoostTutorial"))
				{
					var vehicle = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
					// This step completes once the active vehicle's Boost part has an equipped
					// index above zero.
					if (vehicle.GetPartType("Boost").eqIdx > 0)
					{
						_ActivateTutorial("TWToTheTierMap");
						SetTutorialCompleted("BuyBoostTutorial");
					}
				}
			}
			if (isActiveHintBack)
			{
				// hideTimer adds up frame time, so the hint closes on the first frame after six
				// seconds have accumulated.
				if (hideTimer >= 6)
				{
					isActiveHintBack = false;
					hideTimer = 0;
					DeactivateTutorial("THCustomizeBack");
				}
				else
				{
					hideTimer += Time.deltaTime;
				}
			}
		}
		if (RaceManager.RaceState.Intro == Singleton<RaceManager>.Instance.raceState)
		{
			// During the race intro, the tap-to-start text is hidden while a tutorial window is
			// flagged open.
			Singleton<UIManager>.Instance.tapToStartTextLabel.gameObject.SetActive(!tutorialWindow);
		}
	}
	
	private TutorialInfo GetTutorial(string t)
	{
		if (tutorialDictionary.ContainsKey(t))
		{
			return tutorialDictionary[t];
		}
		return null;
	}
	
	private void _ActivateTutorial(string t)
	{
		// A window named in activeTutorialWindow is closed before the next is opened; a window and
		// its hint (TWBoost and THBuyBoost) stay open together.
		if (!string.IsNullOrEmpty(activeTutorialWindow))
		{
			TutorialManager.DeactivateTutorial(activeTutorialWindow);
		}
		TutorialInfo tut = GetTutorial(t);
		if (tut != null)
		{
			tut.prefab.SetActive(true);
			tut.ActivateTutorialWidget();
		}
		else
		{
			Debug.LogError("Tutorial not found! " + t);
		}
	}
	
	private void _DeactivateTutorial(string t)
	{
		TutorialInfo tut = GetTutorial(t);
		if (tut != null)
		{
			tut.prefab.SetActive(false);
		}
		else
		{
			Debug.LogError("Tutorial not found! " + t);
		}
		// Every deactivation resumes the game and clears activeTutorialWindow, even for a name
		// that was not found.
		Singleton<GameManager>.Instance.ResumeGame();
		activeTutorialWindow = string.Empty;
	}

	public void OnLastTutorialDone()
	{
		Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive = false;
		Singleton<MenuMainScript>.Instance.statusBar.SetTutorialMode(false);
	}
	
	public static void ActivateTutorial(string t)
	{
		if (Singleton<TutorialManager>.Instance)
		{
			Singleton<TutorialManager>.Instance._ActivateTutorial(t);
		}
	}
	
	public static void DeactivateTutorial(string t)
	{
		if (Singleton<TutorialManager>.Instance)
		{
			Singleton<TutorialManager>.Instance._DeactivateTutorial(t);
		}
	}

	public static bool IsTutorialCompleted(string t)
	{
		// Outside tutorial mode every step counts as completed, so callers treat all steps as
		// done.
		if (!Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive)
			return true;
		return Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.IsTutorialCompleted(t);
	}
	
	public static void SetTutorialCompleted(string t)
	{
		Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.SetTutorialCompleted(t);
		Singleton<MonsterProfileManager>.Instance.SaveProfile();
	}

	public void THCustomizeBack()
	{
		// Android uses its own hint entry. Either way, isActiveHintBack starts the hide timer in
		// Update.
		if (Application.platform != RuntimePlatform.Android)
		{
			ActivateTutorial("THCustomizeBack");
			isActiveHintBack = true;
		}
		else
		{
			ActivateTutorial("THCustomizeAndroidBack");
			isActiveHintBack = true;
		}
	}
}
