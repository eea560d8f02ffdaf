/*
 * Keeps one persistent scene object that holds the game's data assets, shared UI references and
 * global tuning, and drives the flow between menu and race scenes. A race starts with LoadLevel or
 * StartTrack, which fill a RaceSetupData snapshot with FillRaceSetupData and then load the track
 * scene through the LoadSelectedTrack coroutine. RaceOver returns to the menu through
 * LoadMainMenu, which applies any menu state stored by QueueMenuState. A restart goes through
 * SetRestartLevel and the placeholder scene, then Update calls UpdateRestartLevel, which reloads
 * the track once the loadingLevel and loadingMainMenu flags are clear. Pausing and resuming the
 * app schedule or cancel local push notifications and check the come-back reward, using a tick
 * timestamp stored in PlayerPrefs.
 */
using OBRIFEN;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the core class of the game, holds reference to everything and manages a lot of stuff.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// Selects the "v-A-" prefix instead of "v-G-" in GetVersionStringFull.
	/// </summary>
	public Boolean m_AmazonBuild = false;

    [HideInInspector]
    public bool reflectionHack = false; //forces CMRsettings asset to be updated when clicking play in menu

    [HideInInspector]
    public string debugReloadLevelScene = "";

    [HideInInspector]
    public UIRoot uiroot;
    public Camera menuCamera;

    public MonsterMenuPlayerBikeData playerBikeData;
    public MonsterMenuBotDataDatabase botData;
    public MonsterMenuTrackData trackData;
    public MonsterMenuColorCustomizationData colorData;
    public MonsterMenuDecalCustomizationData decalData;
    public MonsterMenuPlayerCostumeData costumeData;
    public MonsterMenuPlayerLevelUpData levelUpData;
    public MonsterMenuStuntData stuntData;

    public string m_VersionString = string.Empty;
    public string m_BundleString = string.Empty;

    /// <summary>
    /// Counts the open requests for menu blur; SwitchBlurMenuCamera raises and lowers it and keeps
    /// it at zero or above, and blur stays on while it is above zero.
    /// </summary>
    public int m_BlurRefCount = 0;

    [Serializable] public class BotIcon
    {
        public string id;
        public UITexture texture;
    }

    /// <summary>
    /// Searched in order by GetBotIcon; when two entries share an id, the first one wins.
    /// </summary>
    public List<BotIcon> botIcons = new List<BotIcon>();

    /// <summary>
    /// Set by SetSelectedTrack from LoadLevel; FillRaceSetupData, the track scene load and
    /// UpdateRestartLevel all read it.
    /// </summary>
    public TrackImporter.Track selectedTrackData;
    /// <summary>
    /// Rebuilt from scratch by FillRaceSetupData on each StartTrack, before the scene loads, so the
    /// player, stats and bot picks do not change while the track is loading.
    /// </summary>
    public RaceManager.RaceSetupData currentRaceSetupData;

    /// <summary>
    /// True while LoadMainMenu or LoadPlaceholderScene runs; UpdateRestartLevel, the first-start
    /// menu load and IsGameLoading read it.
    /// </summary>
    public bool loadingMainMenu = false;
    public bool loadingLevel = false;

    public bool debugMode = true;
    public bool obstacleIndicator2D = true;

    public string mainMenuSceneString = "Mainmenu";

    /// <summary>
    /// Holds the track scene load while LoadSelectedTrack waits on it, and is null at other times.
    /// </summary>
    AsyncOperation trackloadasync = null;

    public bool levelDebugButtons = true;

    /// <summary>
    /// Set on the first Update and not read anywhere else in this class.
    /// </summary>
    bool initialized = false;

    public MonsterGameCallbackScript monsterGameCallbackScript;

    //global references to particular ui elements, so these can be called from anywhere quickly;
    public MonsterSimpleMessageBox simpleMessageBox;
    public OpenClose simpleBusyScreen;
    public FriendChallengeMessageBox friendChallengeMessageBox;
    public GameObject blockInputOverlay;
    public MonsterSimpleQueryMessageBox simpleQueryMessageBox;
    public OBRIFEN.MonsterDailyChallengeReward dailyChallengeReward;

    public SignInBox m_SignInPrefab;
    public OBRIFENSigninScreen01 m_SignInScreen01;

    public MainSlotMachine m_SlotMachine;
    public GameObject m_SlotMachine3D;

    [HideInInspector]
    public bool restartLevel = false;
    [HideInInspector]
    public bool restartTakesFuel = true;

    public bool backButtonEnabled = true;

    /// <summary>
    /// Stays false until CheckPlayerComeBack gets a valid LocalPushNotifications settings group, so
    /// Update keeps calling the check every frame until then.
    /// </summary>
    public bool m_InitialComeBackChecked = false;

    /// <summary>
    /// Set true when the time away went past the come-back threshold, for the main menu to handle
    /// later; set false otherwise.
    /// </summary>
    public bool m_GivePlayerComeBackReward = false;
    /// <summary>
    /// PlayerPrefs key for the last pause time, stored as a DateTime.Now.Ticks string.
    /// </summary>
    public static string m_LastPauseTickString = "LastPauseTick";
    
    public GlobalModifiers globalModifiers;
    /// <summary>
    /// Serializable so that these race-wide tuning values can be edited in the inspector; the class
    /// only holds default values.
    /// </summary>
    [Serializable]
    public class GlobalModifiers {
       public float aiSpeedAdjust = 0;
        /// <summary>
        /// Overall Racer Speed modifier
        /// </summary>
        public float speedModifier = 0.9f;
        /// <summary>
        /// Overall Racer Acceleration modifier
        /// </summary>
        public float accelerationModifier = 0.9f;
        /// <summary>
        /// Overall Racer Boost Charge modifier
        /// </summary>
        public float boostChargeModifier = 1;
    }

    /// <summary>
    /// Builds the full version label, for example m_AmazonBuild false, version "1.2" and bundle
    /// "45" give "v-G-1.2-45".
    /// </summary>
    public string GetVersionStringFull()
    {
        string prefix = "";
        if( m_AmazonBuild )
        {
            prefix = "v-A-";
        }
        else
        {
            prefix = "v-G-";
        }
        return prefix + m_VersionString + "-" + m_BundleString;
    }

    /// <summary>
    /// Clears every outstanding blur request at once. Calling SwitchBlurMenuCamera(false) at count
    /// zero drops the count to -1, and the clamp in that method sets it back to 0.
    /// </summary>
    public void ResetBlur()
    {
        m_BlurRefCount = 0;

        SwitchBlurMenuCamera( false );
        Singleton<MonsterCameraManager>.Instance.SwitchBlur( false );
    }

    /// <summary>
    /// Reference-counted blur toggle: each true call must be matched by a false call. For example,
    /// two opens and one close leave the count at 1, so the menu camera stays blurred.
    /// </summary>
    public void SwitchBlurMenuCamera(bool e)
    {
        bool blur = false;
        if (e)
        {
            m_BlurRefCount++;
        }
        else
        {
            m_BlurRefCount--;

        }

        // The blur state is decided before the clamp below, so a count of -1 still gives blur off.
        if (m_BlurRefCount > 0)
        {
            blur = true;
        }
        else
        {
            blur = false;
        }

        if (menuCamera)
        {
            Blur bbb = menuCamera.GetComponent<Blur>();
            if (bbb != null)
            {
                bbb.enabled = blur;
            }
        }

        // Keeps an extra close from leaving the count negative; without the clamp, the next open
        // would not turn blur back on.
        if( m_BlurRefCount < 0)
        {
            m_BlurRefCount = 0;
        }

        if (Singleton<MonsterCameraManager>.Instance)
        {
            Singleton<MonsterCameraManager>.Instance.SwitchBlur(blur);
        }

        // The popup-enabled flag on the menu script follows the blur state, so both the menu
        // script and the camera manager are updated on every call.
        if (Singleton<MenuMainScript>.Instance)
        {
            Singleton<MenuMainScript>.Instance.m_PopupWindowEnabled = blur;
        }

    }

    /// <summary>
    /// MenuState.Last means nothing is queued. LoadMainMenu uses the queued state and then resets
    /// it to Last.
    /// </summary>
    [HideInInspector]
    MenuMainScript.MenuState queuedMenuState = MenuMainScript.MenuState.Last;

    /// <summary>
    /// Keeps the first state queued; a later request replaces it only when force is true, so a
    /// non-forced RaceSelection from RaceOver does not overwrite an earlier queued state.
    /// </summary>
    public void QueueMenuState(MenuMainScript.MenuState newstate, bool force)
    {
        if (queuedMenuState == MenuMainScript.MenuState.Last || force == true)
        {
            queuedMenuState = newstate;
        }
    }

    /// <summary>
    /// Intermediate scene loaded by LoadPlaceholderScene on restart, before UpdateRestartLevel
    /// reloads the track.
    /// </summary>
    public string placeholderLevelScene = "LoadLevelScene";

    /// <summary>
    /// Runs once from Start and enables emission on this object's particleSystem when
    /// reflectionHack is set.
    /// </summary>
    void ReflectionHack()
    {
        if (reflectionHack == true)
        {
            particleSystem.enableEmission = true;
        }
    }

	/// <summary>
	/// All come-back, fuel and daily-race notification timings below come from this settings group;
	/// each user first checks it with GameSettings.Check and skips the work if the check fails.
	/// </summary>
	OBRIFEN.GameSettings.SettingsGroup lpnSettings = new OBRIFEN.GameSettings.SettingsGroup(
		"LocalPushNotifications");
    OBRIFEN.GameSettings.Alias lpnComeBackInHours = new OBRIFEN.GameSettings.Alias("ComeBackAndPlayTimeInHours");
    OBRIFEN.GameSettings.Alias lpnComeBackReward = new OBRIFEN.GameSettings.Alias("ComeBackReward");
    OBRIFEN.GameSettings.Alias lpnFuelRechargeMin = new OBRIFEN.GameSettings.Alias("FuelRechargeMin");
    OBRIFEN.GameSettings.Alias lpnDailyRaceMinTimeInMinutes = new OBRIFEN.GameSettings.Alias("DailyRaceMinTimeInMinutes");

    public string FacebookObjectGas = "FACEBOOK_GAS_OBJECT_ID";
    public string FacebookObjectChallenge = "FACEBOOK_CHALLENGE_OBJECT_ID";

    public string localPushNotificationComeBack = "comeback";

    /// <summary>
    /// Everyplay callback: recording support is on only when Everyplay reports ready and the
    /// quality setting is not the lowest one.
    /// </summary>
    public void OnReadyForRecording(Boolean enabled)
    {
        Singleton<MonsterQualitySettingsManager>.Instance.m_EveryPlaySupported = enabled && !Singleton<MonsterQualitySettingsManager>.Instance.IsLowestQuality();
        Singleton<MenuMainScript>.Instance.OnReadyForRecording();
    }


    /// <summary>
    /// Startup order: Everyplay setup and its event handler come first, then the UI root lookup and
    /// persistence, then initialization of the menu and UI managers, then the debug shortcut and
    /// the notification callback.
    /// </summary>
    void Start ()
    {
        // This call copies video-related settings from MonoBehaviour to Everyplay instance
        Everyplay.Initialize();

		// Report low memory device
		Everyplay.SetLowMemoryDevice(true);

		// Register listeners to some useful events
		Everyplay.ReadyForRecording += OnReadyForRecording;

		ReflectionHack();

        // Falls back to finding a UIRoot in the scene when none was assigned in the inspector.
        if (uiroot == null)
        {
            uiroot = FindObjectOfType<UIRoot>();
        }

        SetPersistent();

        // Detaches the object so it becomes a root object in the scene hierarchy.
        if (transform.parent)
        {
            transform.parent = null;
        }

        Singleton<MenuMainScript>.Instance.Initialize();
        Singleton<UIManager>.Instance.Initialize();
        
        if (debugMode == true)
        {
            DebugMenu();
        }

        // Tracks notifications by the localPushNotificationComeBack id, the same id used when the
        // come-back notification is created on pause.
        Singleton<LocalPushNotificationManager>.Instance.RegisterUserCallback(localPushNotificationComeBack, LocalNotificationCallback);
    }

    /// <summary>
    /// Pauses the race when the app loses focus, but only for race states strictly between
    /// Countdown and FinishLine and never during RacePlayerCrash; the check relies on the order of
    /// the RaceState enum values.
    /// </summary>
    public void OnApplicationFocus(bool focusstate)
    {
        if(Singleton<RaceManager>.Instance.raceState != RaceManager.RaceState.RacePlayerCrash)
        { 
            if(Singleton<RaceManager>.Instance.raceState > RaceManager.RaceState.Countdown && Singleton<RaceManager>.Instance.raceState < RaceManager.RaceState.FinishLine)
            {
                if(focusstate == false)
                {
					if(Singleton<UIManager>.Instance != null)
					{
			            if(Singleton<UIManager>.Instance.pauseScreen != null)
			            {
			                Singleton<UIManager>.Instance.pauseScreen.Pause();
			            }
					}
                }
            }
        }

    }
    /// <summary>
    /// Static helper that fills and opens the shared message box on the GameManager instance;
    /// localize chooses between a localization key and literal text.
    /// </summary>
    public static void ShowMessageBox(string txt, bool localize)
    {
        if(localize == true)
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize(txt);
        }
        else
        {
        	Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = txt;
        }
        Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
    }

    /// <summary>
    /// On pause, records the pause time, pauses a running race and schedules notifications; on
    /// resume, runs the come-back check and cancels all pending notifications.
    /// </summary>
    void OnApplicationPause(bool pauseState)
    {
        Debug.Log("OnApplicationPause pauseState: " + pauseState);
        
        //if you jump out of the game
        if (pauseState == true)
        {
            // Before the first come-back check has succeeded, CheckPlayerComeBack both evaluates
            // the reward and writes the timestamp; after that, only the timestamp is written.
            if (m_InitialComeBackChecked == false)
            {
                CheckPlayerComeBack();
            }
            else
            {
                PlayerPrefs.SetString(m_LastPauseTickString, System.DateTime.Now.Ticks.ToString());
            }

            if(Singleton<RaceManager>.Instance.IsRaceInProgress() == true)
            {
                Singleton<UIManager>.Instance.pauseScreen.Pause();
            }

            // Every notification below is skipped when the LocalPushNotifications settings group
            // fails its check.
            if (OBRIFEN.GameSettings.Check(lpnSettings))
            {
                // Come Back in a few hours
                int comeBackTimeFromHourToSeconds = lpnSettings.GetInt(lpnComeBackInHours) * 3600;
                // Hours are converted to seconds, for example a setting of 12 gives 43200; a value
                // of zero or less schedules no come-back notification.
                if (comeBackTimeFromHourToSeconds > 0)
                {
                    Singleton<LocalPushNotificationManager>.Instance.CreateNotification(
                        MonsterUtility.Localize("LPN/loc_lpn_comeback_title"),
                        MonsterUtility.Localize("LPN/loc_lpn_comeback_desc"),
                        comeBackTimeFromHourToSeconds,
                        localPushNotificationComeBack);
                }
                // Fuel Tank
                int comeBackTimeFromMinuteToSeconds = lpnSettings.GetInt(lpnFuelRechargeMin);
                // The fuel notification fires after the fuel manager's time-to-full, rounded to
                // whole seconds.
                int fuelTime = Mathf.RoundToInt(Singleton<MonsterFuelManager>.Instance.WhenWillItBeFullInSeconds());
                // The fuel notification is created only when currentFuel is at or below the
                // FuelRechargeMin setting value.
                if (Singleton<MonsterFuelManager>.Instance.currentFuel <= comeBackTimeFromMinuteToSeconds)
                {
                    Singleton<LocalPushNotificationManager>.Instance.CreateNotification(
					MonsterUtility.Localize ("LPN/loc_lpn_fueltank_title"),MonsterUtility.Localize("LPN/loc_lpn_fueltank_desc"),
                        fuelTime);
                }
                // Daily Race
                long dailyRace = Singleton<OBRIFEN.MonsterDailyRaceManager>.Instance.NextDailyInSeconds();
                long comeBackTimeFromMinuteToSeconds2 = lpnSettings.GetInt(lpnDailyRaceMinTimeInMinutes);
                // The daily race notification needs a positive NextDailyInSeconds and needs that
                // value times 60 to exceed the DailyRaceMinTimeInMinutes setting; it fires after
                // dailyRace, cast to int.
                if (dailyRace > 0 && (dailyRace * 60) > comeBackTimeFromMinuteToSeconds2)
                {
                    Singleton<LocalPushNotificationManager>.Instance.CreateNotification(MonsterUtility.Localize("LPN/loc_lpn_dailyrace_title"),MonsterUtility.Localize("LPN/loc_lpn_dailyrace_desc"),
                        (int)dailyRace);
                }
                // Delivery

                for (int i = 0; i < Singleton<OBRIFEN.DeliveryManager>.Instance.deliveryData.deliveryList.Count; i++)
                {
                    // One notification per pending delivery. The remaining time is converted from
                    // ticks to whole seconds, and "[item]" in the localized text is replaced with
                    // the item name.
                    var delivery = Singleton<OBRIFEN.DeliveryManager>.Instance.deliveryData.deliveryList[i];
                    var remainingTime = delivery.GetRemainingTime() / TimeSpan.TicksPerSecond;
                    var tempString = MonsterUtility.Localize("LPN/loc_lpn_delivery_desc");
                    tempString = tempString.Replace("[item]", delivery.GetItemName());

                    Singleton<LocalPushNotificationManager>.Instance.CreateNotification(
                        MonsterUtility.Localize("LPN/loc_lpn_delivery_title"),
                        tempString,
                        (int)remainingTime);
                }
            }
        }
        else //if you run back into the game
        {
            // On resume, the time since the stored pause tick decides whether the welcome-back
            // cash is granted.
            CheckPlayerComeBack();

            //kill all outstanding alarms
            if (Singleton<LocalPushNotificationManager>.Instance != null)
            {
                Singleton<LocalPushNotificationManager>.Instance.CancelAllNotification();
            }
        }
    }

    /// <summary>
    /// Compares the time since the stored pause tick with the ComeBackAndPlayTimeInHours setting.
    /// For example, a setting of 24 gives 86400 seconds, so 90000 seconds away triggers the reward.
    /// </summary>
    public void CheckPlayerComeBack()
    {
        string stringTime = "0";

        // With no stored key, the current time is written and used, so the elapsed time is about
        // zero and a first launch never earns the reward.
        if (PlayerPrefs.HasKey(m_LastPauseTickString))
        {
            stringTime = PlayerPrefs.GetString(m_LastPauseTickString, System.DateTime.Now.Ticks.ToString());
        }
        else
        {
            stringTime = System.DateTime.Now.Ticks.ToString();
            PlayerPrefs.SetString(m_LastPauseTickString, stringTime);
        }


        // Int64.Parse throws a FormatException if the stored PlayerPrefs value is not a number.
        long time = Int64.Parse(stringTime);
        long remainingTime = System.DateTime.Now.Ticks - time;
        long comeBackTimeInSeconds = MonsterUtility.TicksToSeconds(remainingTime);

        // If the settings check fails, neither the flags nor the timestamp change, and Update runs
        // this check again on the next frame.
        if (OBRIFEN.GameSettings.Check(lpnSettings))
        {
            int comeBackTimeFromHourToSeconds = lpnSettings.GetInt(lpnComeBackInHours) * 3600;
            //How log since last pause game - time - is greater than each timeout of local push notification
            if (comeBackTimeInSeconds > comeBackTimeFromHourToSeconds)
            {
                //Bonus that is given to player when he jumps onto the game
                OnPlayerComesBack();
                m_GivePlayerComeBackReward = true; //we need to inform the main menu that we got back, in order to process it there
            }
            else
            {
                m_GivePlayerComeBackReward = false;
            }

            // Stops the per-frame check in Update and switches OnApplicationPause to writing the
            // timestamp only.
            m_InitialComeBackChecked = true;
            
            PlayerPrefs.SetString(m_LastPauseTickString, System.DateTime.Now.Ticks.ToString());
        }
    }

    /// <summary>
    /// Grants the ComeBackReward cash and shows a message box for it; a reward of zero or less does
    /// nothing.
    /// </summary>
    public void OnPlayerComesBack()
    {
        if (OBRIFEN.GameSettings.Check(lpnSettings))
        {
            int comeBackReward = lpnSettings.GetInt(lpnComeBackReward);
            if (comeBackReward > 0)
            {
            	string welcomeBackCash =MonsterUtility.Localize("LPN/loc_lpn_msg_welocomeback");
                // The reward amount fills the format placeholder of the localized message.
                welcomeBackCash = String.Format(welcomeBackCash,comeBackReward);
                // Message box
                ShowMessageBox(welcomeBackCash, false);
                Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardCash(comeBackReward);
            }
        }
    }

    /// <summary>
    /// Handler registered in Start for notifications with this tracking id; the come-back id leads
    /// to no action here.
    /// </summary>
    void LocalNotificationCallback(string trackingid)
    {
        if (trackingid == localPushNotificationComeBack)
        {
            //at this time we don't want to give the comeback bonous when the player comes back
        }
    }

    /// <summary>
    /// A null camera is ignored. Otherwise the current menu camera is disabled before the swap and
    /// the new one is enabled.
    /// </summary>
    public void SetActiveMenuCamera(Camera newCamera)
    {
        if (newCamera)
        {
            if (menuCamera)
            {
                menuCamera.gameObject.SetActive(false);
            }
            menuCamera = newCamera;
            ActivateMenuCamera();
        }
    }

    void DeactivateMenuCamera()
    {
        if (menuCamera)
        {
            menuCamera.gameObject.SetActive(false);
        }
    }

    void ActivateMenuCamera()
    {
        if (menuCamera)
        {
            menuCamera.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only stores the track; the race data is built later, in StartTrack.
    /// </summary>
    public void SetSelectedTrack(TrackImporter.Track track)
    {
        selectedTrackData = track;
    }

    //just jumps to the level selection screen and kills the race
    public void SetRestartLevel(bool takefuel)
    {
        // The race ends as a player quit before the restart flags are set, so FinalizeRace treats
        // this as a quit.
        Singleton<RaceManager>.Instance.raceSessionStats.playerquit = true;

        Singleton<RaceManager>.Instance.FinalizeRace(false);
        restartLevel = true;
        restartTakesFuel = takefuel;

        Singleton<MonsterCameraManager>.Instance.DeactivateAll();

        Singleton<RaceManager>.Instance.DestroyRacers();
        // StartCoroutine runs LoadPlaceholderScene up to its first yield right away, so
        // loadingMainMenu is already true when this returns, and UpdateRestartLevel waits until
        // the placeholder scene has finished loading.
        StartCoroutine("LoadPlaceholderScene");
    }

    /// <summary>
    /// Builds the race snapshot in stages: player model, bike, paint and style bonus, stats with
    /// tune-ups, then the bot list. It requires selectedTrackData to be set.
    /// </summary>
    void FillRaceSetupData()
    {
        currentRaceSetupData = new RaceManager.RaceSetupData();
        currentRaceSetupData.track = selectedTrackData;

        //-----------------------------------------------------------------
        // is used costume
        if(Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile.usedCostumePrefabPath.Length > 0)
        {
            // A costume prefab path overrides the default biker. playerIcon is set only by the
            // default branch or by a known costume further down.
            currentRaceSetupData.playerMonsterName = Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile.usedCostumePrefabPath;
        }
        else
        {
            currentRaceSetupData.playerMonsterName = "Prefabs/Monsters/Bikers/PreBikerMonster01";
            currentRaceSetupData.playerIcon = "IcoMonster01-1";
        }

        //-----------------------------------------------------------------
        // bike setup
        bool predefinedbike = false;
        // Tracks with Predefined_Bike force a random bike from their list and ignore the player's
        // selected vehicle.
        if(currentRaceSetupData.track.Predefined_Bike.Length > 0)
        {
            predefinedbike = true;
            List<string> bikelist = currentRaceSetupData.track.GetPredefinedBikeList();
            // Unity's integer Random.Range excludes the maximum, so any index in the list can be
            // picked.
            currentRaceSetupData.predefinedBikeName = bikelist[UnityEngine.Random.Range(0, bikelist.Count)];
            currentRaceSetupData.playerBikeName = currentRaceSetupData.predefinedBikeName;
        }
        else
        {
            currentRaceSetupData.playerBikeName = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.selectedVehicleName;
        }

        // From here on playerBikeName holds the Vehicle_Model of the chosen bike, while
        // predefinedBikeName keeps the bike name for the stat and color lookups below.
        currentRaceSetupData.playerBikeName = playerBikeData.GetBikeByName(currentRaceSetupData.playerBikeName).Vehicle_Model; 

        //-----------------------------------------------------------------
        //apply paint
        currentRaceSetupData.playerCustomization = new VehicleCustomization();

        VehicleProfile currentvp = null;
        CalculatedBikeUpgradeMatrix.Level level;
        bool boostunlocked = false;

        currentRaceSetupData.playerCustomizationStyleBonus = 0;
        currentRaceSetupData.predefinedBike = predefinedbike;
        // A predefined bike uses base stats and its own color name, and gives no paint or decal
        // style bonus; boost is unlocked only on the daily track type.
        if( predefinedbike )
        {
            level = playerBikeData.GetVehicleBaseStats(currentRaceSetupData.predefinedBikeName);
            Entity_Bike_Basic_Info.BikeElement bei = playerBikeData.GetBikeByName(currentRaceSetupData.predefinedBikeName);
            currentRaceSetupData.playerCustomization.paint = GameManager.GetColor(bei.Color_Name);

            if(currentRaceSetupData.track.Type == Singleton<MonsterDailyRaceManager>.Instance.dailyTrackType)
            {
                boostunlocked = true;
            }
        }
        else
        {
            currentvp = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
            level = playerBikeData.GetVehicleStatsFromProfile(currentvp);
            OBRIFEN.VehicleProfile.PartType pt = currentvp.GetPartType("Boost");
            // On the player's own bike, boost is unlocked when a Boost part exists with an
            // equipped index above zero.
            if(pt!=null && pt.eqIdx>0)
            {
                boostunlocked = true;
            }

            currentRaceSetupData.playerCustomization.colorName = currentvp.colorName;
            currentRaceSetupData.playerCustomization.paint = currentvp.colorRed;
            currentRaceSetupData.playerCustomization.decalName = currentvp.usedDecal;

            int stylebonus = 0;
            // The decal bonus counts only when the decal name is present in the decal dictionary.
            if( currentvp.usedDecal.Length > 0 && Singleton<GameManager>.Instance.decalData.decalDictionary.ContainsKey(currentvp.usedDecal))
            {
                stylebonus += (int)Singleton<GameManager>.Instance.decalData.decalDictionary[currentvp.usedDecal].Stye_bonus;
            }

            // The color bonus applies to any color name except an empty one and "Color00". For
            // example, a decal bonus of 5 plus colorData.styleBonus gives the bike's style bonus
            // before the costume is added.
            if( currentvp.colorName.Length > 0 && currentvp.colorName != "Color00")
            {
                stylebonus += colorData.styleBonus;
            }

            currentRaceSetupData.playerCustomizationStyleBonus = stylebonus;
         }
        
        // The costume bonus is added to the bike bonus for either kind of bike, and a known
        // costume also supplies the end-of-race icon.
        if(Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile.usedCostumeName.Length > 0)
        {
            string costumename = Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile.usedCostumeName;
            if(costumeData.costumeDictionary.ContainsKey(costumename))
            {
                currentRaceSetupData.playerCustomizationStyleBonus += (int)Singleton<GameManager>.Instance.costumeData.costumeDictionary[costumename].Stye_bonus;
                currentRaceSetupData.playerIcon = costumeData.costumeDictionary[costumename].UI_Icon_Endrace;
            }
        }
        // Unlocked stunts are copied into the race snapshot.
        currentRaceSetupData.playerCustomization.availableStuntList = stuntData.GetUnlockedStuntIndexList();

        //-----------------------------------------------------------------
        // stats
        MonsterStats playerStats = new MonsterStats();

        playerStats.acceleration.value = level.acceleration;
        playerStats.maxRunSpeed.value = level.speed;
        playerStats.boostChargeRate.value = level.boostChargeRate;

        // Boost unlock is stored in the stats as 1 or 0.
        if (boostunlocked)
        {
            playerStats.boostUnlocked.value = 1;
        }
        else
        {
            playerStats.boostUnlocked.value =0;
        }

        // Tune-ups apply only to the player's own bike. The mechanic tune-up goes first and the
        // real-money modifiers are applied on top of its output, so the order of the two affects
        // the final stats.
        if ( currentRaceSetupData.predefinedBike == false )
        {
            bool usetuneup = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.UseActiveVehicleInRace();
            
            if (usetuneup)
            {
                currentRaceSetupData.usingMechanicTuneUp = true;
                playerStats = Singleton<MonsterMechanicManager>.Instance.ApplyTuneUpModifiers(playerStats);
            }
            
            bool useRMP = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.UseRMPTuneUp();
            
            if (useRMP)
            {
                currentRaceSetupData.usingRMPTuneUp = true;
                playerStats = Singleton<MonsterMechanicManager>.Instance.ApplyRealMoneyPurchaseModifiers(playerStats);
            }
        }

		currentRaceSetupData.playerStats = playerStats;

        //-----------------------------------------------------------------
        // opponent/middle content setup

        //get the data from the track
        int botcount = (int)selectedTrackData.Bot_Count; 
        // Clears the list on the new setup object before it is filled with bots.
        currentRaceSetupData.botList.Clear();

        //Randomly pick from the list to get different bots each race
        List<string> bots = selectedTrackData.GetBotList();
        // Caps the bot count at the number of bots available, for example Bot_Count 5 with 3
        // listed bots gives 3 bots.
        botcount = Mathf.Min(botcount, bots.Count);
        for ( int i = 0; i < botcount; i ++ )
        {
            // Picks a random remaining bot and removes it from the list, so no bot is picked twice
            // in one race.
            int index = UnityEngine.Random.Range(0, bots.Count );
            BotImporter.BotDataElement newbot = new BotImporter.BotDataElement(botData.getBot(bots[index]));

            if (newbot == null)
            {
                Debug.LogError("Bot not found! check excel then .asset file, bot: " + bots[index]);
            }

            bots.RemoveAt(index);
            currentRaceSetupData.botList.Add(newbot);
        }
    }
    

    //level name of a track or "Mainmenu"
    public void LoadLevel(string level, bool usesfuel)
    {
        // Loads a track by its dictionary key and logs an error, changing nothing, when the key is
        // unknown. "Friend" tracks also reset the friend challenge leaderboard play first.
        if (trackData.trackDictionary.ContainsKey(level))
        {
            TrackImporter.Track t = trackData.trackDictionary[level] as TrackImporter.Track;
            SetSelectedTrack(t);
            switch (t.Type)
            {
	            case "Friend":
	            	Singleton<FriendChallengeLeaderboardScreenScript>.Instance.ResetPlay();
	            	break;

	            default:
	            	break;
            }

            StartTrack(usesfuel);
		}
        else
        {
			Debug.LogError("Track not found! " + level);
        }
    }

    //this loads the scene of the currently selected track
    IEnumerator LoadSelectedTrack()
    {
        // Marks the load as running so that UpdateRestartLevel and IsGameLoading wait until the
        // track scene is ready.
        loadingLevel = true;

        //this piece of the code performs the track load itself
        Singleton<MenuMainScript>.Instance.ActivateLoadingScreen();
        // Waiting one frame lets the loading screen take effect before the menu camera is turned
        // off and the load starts.
        yield return null;

        DeactivateMenuCamera();

        // Makes sure the UI camera has an enabled AudioListener during the load, adding one if it
        // has none; it is disabled again after the load.
        if (UICamera.mainCamera)
        {
            AudioListener listener = UICamera.mainCamera.GetComponent<UnityEngine.AudioListener>();
            if (listener)
            {
                listener.enabled = true;
            }
            else
            {
                UICamera.mainCamera.gameObject.AddComponent<AudioListener>();
            }
        }
        
        //if there are multiple levels scenes associated with the currently selected track, pick a random one from the list for replay factor
        List<string> listofscenes = selectedTrackData.GetSceneList();
        // Tracks with several scenes get a random one, so replays can use a different scene.
        string selectedlevelscene = listofscenes[UnityEngine.Random.Range(0, listofscenes.Count)];

        trackloadasync = Application.LoadLevelAsync(selectedlevelscene);

        yield return trackloadasync;

        //to prevent runtime shader warm up
        Shader.WarmupAllShaders();

        // Shaders are warmed up right after the load finishes and before the loading screen is
        // removed.
        if (UICamera.mainCamera)
        {
            AudioListener listener = UICamera.mainCamera.GetComponent<UnityEngine.AudioListener>();
            if (listener)
            {
                listener.enabled = false;
            }
        }

        // The track length is chosen only after the new scene has loaded, because the TrackData
        // object it searches for lives in that scene.
        Singleton<MenuMainScript>.Instance.DeactivateLoadingScreen();

        //this piece of the code selects the proper length configuration from the scene
        SelectTrackLengthByName();

        trackloadasync = null;


        loadingLevel = false;
    }

    //used by the level selection menu buttons, level selection buttons or on retry
    public void StartTrack(bool usesfuel)
    {
        //setup racerdata for while the scene loads to verify data is always the same during the entire session
        FillRaceSetupData();

        // Fuel is taken before loading starts, at the track's Fuel_Cost; tutorial and debug loads
        // pass false.
        if (usesfuel == true)
        {
            Singleton<MonsterProfileManager>.Instance.activeProfile.economy.UseFuel((int)selectedTrackData.Fuel_Cost);
        }

        // The coroutine runs up to its first yield immediately, so loadingLevel is true and the
        // loading screen is active before the menu state switches to InGame.
        StartCoroutine("LoadSelectedTrack");

        Singleton<MenuMainScript>.Instance.SwitchState(MenuMainScript.MenuState.InGame);
    }

    /// <summary>
    /// Needs a TrackData object in the loaded scene. It enables the child whose name matches a
    /// random entry from the track's length list and disables all the others, so if no name
    /// matches, every one ends up disabled.
    /// </summary>
    public void SelectTrackLengthByName()
    {
        TrackData data = FindObjectOfType(typeof(TrackData)) as TrackData;

        List<string> trackLengthSelector = selectedTrackData.GetTrackLengthList();
        string chosenmap = trackLengthSelector[UnityEngine.Random.Range(0,trackLengthSelector.Count)];

        for (int i = 0; i < data.trackLengthNames.Length; i++)
        {
            GameObject g = data.trackLengthNames[i];

            if (chosenmap == g.name)
            {
                g.SetActive(true);
            }
            else
            {
                g.SetActive(false);
            }
        }
    }

    //this is for debugging - it skips over the menu directly
    public void DebugMenu()
    {
        // Debug shortcut that turns off the menu camera and goes straight to the in-game state
        // without loading a track.
        if (debugMode)
        {
            DeactivateMenuCamera();
            Singleton<MenuMainScript>.Instance.SwitchState(MenuMainScript.MenuState.InGame);
        }
    }



    /// <summary>
    /// First half of a restart: shows the loading screen, turns off the player camera and loads the
    /// placeholder scene, with the same AudioListener handling on the UI camera as the track load.
    /// </summary>
    public IEnumerator LoadPlaceholderScene()
    {
        loadingMainMenu = true;

        Singleton<MenuMainScript>.Instance.ActivateLoadingScreen();
        yield return null;

        Singleton<MonsterCameraManager>.Instance.DeactivateMainPlayerCamera();

        if (UICamera.mainCamera)
        {
            AudioListener listener = UICamera.mainCamera.GetComponent<UnityEngine.AudioListener>();
            if (listener)
            {
                listener.enabled = true;
            }
            else
            {
                UICamera.mainCamera.gameObject.AddComponent<AudioListener>();
            }
        }

        // loadingMainMenu stays true until this load completes, which holds off
        // UpdateRestartLevel.
        AsyncOperation async = Application.LoadLevelAsync(placeholderLevelScene);
        yield return async;

        if (UICamera.mainCamera)
        {
            AudioListener listener = UICamera.mainCamera.GetComponent<UnityEngine.AudioListener>();
            if (listener)
            {
                listener.enabled = false;
            }
        }

        loadingMainMenu = false;

    }

    /// <summary>
    /// Loads the menu scene, then restores the loading screen, menu camera, menu state and music in
    /// that order.
    /// </summary>
    public IEnumerator LoadMainMenu()
    {
        loadingMainMenu = true;

        Singleton<MenuMainScript>.Instance.ActivateLoadingScreen();
        yield return null;

        Singleton<MonsterCameraManager>.Instance.DeactivateMainPlayerCamera();

        AsyncOperation async = Application.LoadLevelAsync(mainMenuSceneString);
        yield return async;



        Singleton<MenuMainScript>.Instance.DeactivateLoadingScreen();
        ActivateMenuCamera();

        // Uses the queued state once and then clears it; with nothing queued the menu opens at
        // Start.
        if (queuedMenuState != MenuMainScript.MenuState.Last)
        {
            Singleton<MenuMainScript>.Instance.SetState(queuedMenuState);
            queuedMenuState = MenuMainScript.MenuState.Last;
        }

        else
        {
            Singleton<MenuMainScript>.Instance.SetState(MenuMainScript.MenuState.Start);
        }
        
        // The temporary back entry is cleared for whichever state was just set.
        Singleton<MenuMainScript>.Instance.ClearTempBack(Singleton<MenuMainScript>.Instance.menuState);

        loadingMainMenu = false;

        MonsterAudioManager.PlayMusic(Singleton<RaceManager>.Instance.commonRaceAudio.MusicMenu, false);
    }


    /// <summary>
    /// Racers are destroyed before the scene change; RaceSelection is queued without force, so a
    /// state queued earlier wins.
    /// </summary>
    public void RaceOver()
    {
        Singleton<RaceManager>.Instance.DestroyRacers();

        QueueMenuState(MenuMainScript.MenuState.RaceSelection, false);

        StartCoroutine("LoadMainMenu");
    }

    //kinda self-explanatory, lol
    public bool IsGamePaused()
    {
        // Pause state is read only from AdvancedTime.globalScale, and only an exact 0 counts as
        // paused.
        return AdvancedTime.globalScale == 0;
    }

    public void PauseGame()
    {
        AdvancedTime.globalScale = 0;
    }

    public void ResumeGame()
    {
        AdvancedTime.globalScale = 1;
    }



    /// <summary>
    /// Loads the first tutorial track not yet won, in the order Intro01 then Intro02, without using
    /// fuel, and returns true only if it started a load.
    /// </summary>
    public bool UpdateTutorialLoad()
    {
        string trackname1 = "TrainingRaceIntro01";
        string trackname2 = "TrainingRaceIntro02";

        string loadtrack = string.Empty;
        

        if (Singleton<MonsterProfileManager>.Instance.activeProfile.isTrackWon(trackname1) == false)
        {
            loadtrack = trackname1;
        }
        else if (Singleton<MonsterProfileManager>.Instance.activeProfile.isTrackWon(trackname2) == false)
        {
            loadtrack = trackname2;
        }
        else
        {
            loadtrack = string.Empty;
        }

        if (loadtrack != string.Empty)
        {
            LoadLevel(loadtrack, false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs every frame from Update and acts only when no scene load is running, so the restart
    /// reload starts after the placeholder scene has finished loading.
    /// </summary>
    public void UpdateRestartLevel()
    {
        if (loadingLevel || loadingMainMenu)
        {
            return;
        }

        // The flag is cleared before LoadLevel, so the reload happens once per SetRestartLevel
        // call.
        if (restartLevel == true)
        {
            restartLevel = false;
            LoadLevel(selectedTrackData.Name_of_the_track, restartTakesFuel);
        }
    }

    /// <summary>
    /// this needs to be called only when there is no cash from the player, so he doesn't get stuck
    /// </summary>
    void FixStuckTutorial()
    {
        // Marks tutorial steps complete based on tracks already played, so a profile that played
        // those tracks does not stay stuck in their tutorial step.
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.wasTrackPlayed("TrainingRaceIntro01") == true)
        {
            TutorialManager.SetTutorialCompleted("FirstTutorialRace");
        }

        if (Singleton<MonsterProfileManager>.Instance.activeProfile.wasTrackPlayed("TrainingRaceIntro02") == true)
        {
            TutorialManager.SetTutorialCompleted("SecondTutorialRace");
        }

		// The 2000 cash is granted only while TrainingIntroTutorial is still incomplete, and the
		// step is marked complete right after, so it is paid once.
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.wasTrackPlayed("TrainingRaceIntro03*") == true && !TutorialManager.IsTutorialCompleted("TrainingIntroTutorial"))
		{
			Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardCash(2000);
			TutorialManager.SetTutorialCompleted("TrainingIntroTutorial");
		}

		if (Singleton<MonsterProfileManager>.Instance.activeProfile.wasTrackPlayed("LeagueRaceTier01_01*") == true)
		{
			TutorialManager.SetTutorialCompleted("LeagueIntroTutorial");
		}

        if (Singleton<MonsterProfileManager>.Instance.activeProfile.wasTrackPlayed("LadderRaceTier01_01*") == true)
        {
            TutorialManager.SetTutorialCompleted("LadderIntroTutorial");
        }
    }

    /// <summary>
    /// Runs only in tutorial mode. It may load a tutorial track, updates completed steps, then
    /// opens the menu state for the first incomplete step.
    /// </summary>
    public void StartTutorial()
    {
        if (!Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive)
        {
            return; //we don't start a tutorial if tutorial mode is off
        }

        bool trackloadnotcomplete = UpdateTutorialLoad();

        bool tutorialportionincomplete = true;

        // Runs after UpdateTutorialLoad, so the track choice above depends only on tracks won, and
        // the branch chain below sees the updated completion flags.
        FixStuckTutorial();

        // The first two steps open no menu state here, because UpdateTutorialLoad already started
        // their tracks.
        if (TutorialManager.IsTutorialCompleted("FirstTutorialRace") == false)
        {
        }
        else if (TutorialManager.IsTutorialCompleted("SecondTutorialRace") == false)
        {
        }
        else if (TutorialManager.IsTutorialCompleted("BuyBikeTutorial") == false)
        {
            TutorialManager.ActivateTutorial("TWMoneyGained");
            Singleton<MenuMainScript>.Instance.SetState(MenuMainScript.MenuState.BikeDealerStart);
        }
		else if (TutorialManager.IsTutorialCompleted("TrainingIntroTutorial") == false)
		{
			Singleton<MenuMainScript>.Instance.SetState(MenuMainScript.MenuState.RaceSelection);
		}
        else if (TutorialManager.IsTutorialCompleted("LeagueIntroTutorial") == false)
        {
            Singleton<MenuMainScript>.Instance.SetState(MenuMainScript.MenuState.RaceSelection);
        }
        else if (TutorialManager.IsTutorialCompleted("BuyBoostTutorial") == false)
        {
            TutorialManager.ActivateTutorial("TWBoost");
            Singleton<MenuMainScript>.Instance.SetState(MenuMainScript.MenuState.MonsterUpgrading);
        }
        else if (TutorialManager.IsTutorialCompleted("LadderIntroTutorial") == false)
        {
            Singleton<MenuMainScript>.Instance.SetState(MenuMainScript.MenuState.RaceSelection);
        }
        else if (TutorialManager.IsTutorialCompleted("CustomizeTutorial") == false)
        {
            TutorialManager.ActivateTutorial("THCustomizeAndroidBack");
            Singleton<MenuMainScript>.Instance.SetState(MenuMainScript.MenuState.MonsterCustomizing);
            // Only the customize step clears this flag; every other outcome, including having all
            // steps complete, leaves tutorial mode on and the back button off below.
            tutorialportionincomplete = false;
        }

        if (tutorialportionincomplete)
        {
			Singleton<MenuMainScript>.Instance.statusBar.SetTutorialMode(true);
			Singleton<MenuMainScript>.Instance.backFunctionalityEnabled = false;
        }
    }

    /// <summary>
    /// Also checks Unity's own isLoadingLevel, so scene loads started outside this class count too.
    /// </summary>
    public bool IsGameLoading()
    {
        return ( loadingLevel || loadingMainMenu || Application.isLoadingLevel );
    }

    /// <summary>
    /// Each frame, in order: editor pause in debug builds, restart handling, a level-up check, the
    /// one-time first menu load and the come-back check until it succeeds.
    /// </summary>
    void Update()
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            Utility.UpdateEditorPause();
        }        

        if (initialized == false)
        {
            initialized = true;
        }

        UpdateRestartLevel();

        // Level-ups are checked only while the level-up message exists and is hidden, so at most
        // one level-up is shown at a time; each one is saved and logged.
        if (levelUpData && Singleton<MenuMainScript>.Instance.levelUpMessage 
                        && !Singleton<MenuMainScript>.Instance.levelUpMessage.gameObject.activeSelf)
        {
            if (levelUpData.UpdatePlayerLevelUp() == true)
            {
                Singleton<MenuMainScript>.Instance.ActivateLevelUpMessage();
                Singleton<MonsterProfileManager>.Instance.SaveProfile();

                MainAnalytics.Log("PlayerLevelUp");
            }
        }

        // firstStart is cleared even when a load is already running, in which case the first menu
        // load is skipped for good; in debug mode, DebugMenu runs from Start instead.
        if (firstStart == true && debugMode == false)
        {
            firstStart = false;
            if (!loadingLevel && !loadingMainMenu)
            {
                QueueMenuState(MenuMainScript.MenuState.Start, false);
                StartCoroutine("LoadMainMenu");
            }
        }

        if (m_InitialComeBackChecked == false)
        {
            CheckPlayerComeBack();
        }
    }
    
    /// <summary>
    /// Cleared by the first Update that runs with debugMode off.
    /// </summary>
    public bool firstStart = true;

    public override void Awake()
    {
        // Calls the Singleton base Awake first, then registers the log callback so that exceptions
        // are re-logged as errors.
        base.Awake();

        // catch exception and log crash event
        Application.RegisterLogCallback(HandleException);

		//Force to play back over the speaker on iphone 6
		iPhoneSpeaker.ForceToSpeaker();
    }

    /// <summary>
    /// Only entries of type Exception are re-logged, with their stack trace; other log types pass
    /// through unchanged.
    /// </summary>
    void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            Debug.LogError("condition: " + condition + "; stackTrace: " + stackTrace);
        }
    }

    /// <summary>
    /// Resets the stored profile first, then lets the menu react to the reset.
    /// </summary>
    public void ResetProgress()
    {
        Singleton<MonsterProfileManager>.Instance.ResetProfile();
        Singleton<MenuMainScript>.Instance.OnResetProfile();
    }

    /// <summary>
    /// Looks up paint by color name. An unknown name falls back to "Color00", and then to white if
    /// that is also missing; white is also returned when there is no GameManager instance.
    /// </summary>
    public static Color GetColor( string colorName )
    {
        if (Singleton<GameManager>.Instance)
        {
            if ( Singleton<GameManager>.Instance.colorData.colorDictionary.ContainsKey(colorName)== false )
            {
                if (Singleton<GameManager>.Instance.colorData.colorDictionary.ContainsKey("Color00"))
                {
                    return Singleton<GameManager>.Instance.colorData.colorDictionary["Color00"].Paint;
                }
                else
                {
                    return Color.white;
                }
            }
            else
            {
                return Singleton<GameManager>.Instance.colorData.colorDictionary[colorName].Paint;
            }
        }
        return Color.white;
    }

    /// <summary>
    /// Linear search through the instance's botIcons that returns the main texture of the first
    /// matching id, or null when no entry matches.
    /// </summary>
    public Texture GetBotIcon(string id)
    {
        foreach (BotIcon b in Singleton<GameManager>.Instance.botIcons)
        {
            if (b.id == id)
            {
                return b.texture.mainTexture;
            }
        }
        return null;
    }
}
