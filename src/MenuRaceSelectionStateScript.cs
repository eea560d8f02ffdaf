/*
 * Runs the race selection menu, where the player picks a tier and a race type, sees the next track
 * due in that race type and starts it. Activate restores the last played tier through
 * ActivateTierGroup and limits tier-0 buttons during intro tutorials. It then calls OnRaceSelect,
 * which chooses the track, fills the labels, calls SetDifficulty and decides whether goRaceButton
 * is shown. OnButtonPressed checks the bike tier and fuel before GameManager.StartTrack. The
 * methods share activeTierGroup, currentlySelectedRaceButton, selectedTrainingType and
 * selectedtieridx, and they read and write the profile's lastPlayedTier, lastPlayedRaceType and
 * trainingDifficulty.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using OBRIFEN;

public class MenuRaceSelectionStateScript : MenuStateBaseScript
{
	/// <summary>
	/// One band of the difficulty scale. SetDifficulty walks the array in order and takes the first
	/// band whose ratingMax is above the computed speed difference, so bands should be listed by
	/// rising ratingMax; the last band catches everything above.
	/// </summary>
	[System.Serializable]
	public class MenuRaceDifficultyData
	{
		public int			ratingMax;
		public string		difficultyName = "Easy";
		public Color		color = Color.green;
	}
	
	/// <summary>
	/// The position of the matching band is also passed to raceDifficultyBar as its bar index.
	/// </summary>
	public MenuRaceDifficultyData[] menuRaceDifficultyDatas;
	
	public GameObject		leaderBoardButton;
	public GameObject		goRaceButton;
	public GameObject		dailyTimer;
	public GameObject		cheatWinButton;
	public GameObject		resetButton;
	
	public GameObject		unlockAllButton;
	
	public GameObject		debugButtons;
	
	public MonsterMenuRaceDifficultyBar		raceDifficultyBar;
	
	/// <summary>
	/// Set by OnRaceSelect and cleared by DeactivateTrackSelected and OnResetProfile.
	/// ReselectDaily, SetRaceCompleted and the reset button read it.
	/// </summary>
	private MonsterMenuRaceSelectButton		currentlySelectedRaceButton;
	
	public Localize			difficultyLabel;
	public UILabel			raceDescription;
	public UILabel			progressLabel;
	public UILabel			prizeLabel;
	public UISlider			trackLengthSlider;
	public UILabel			fuelCostLabel;
	public UIWidget	buyBikeMessage;
	
	/// <summary>
	/// Compared with button types, used as the key into a tier's raceTypes in
	/// IsCurrentTierUnlocked, and used by Activate as the fallback race type.
	/// </summary>
	public string			trainingTypeName			= "Training";
	
	public List<MonsterMenuTierGroup>	tierList;
	
	[HideInInspector]
	public MonsterMenuTierGroup 	activeTierGroup;
	
	/// <summary>
	/// Entry i is the track type for the i-th training difficulty button, and i is the value stored
	/// in the profile's trainingDifficulty.
	/// </summary>
	public List<string>						trainingDifficultyTypeNames = new List<string>();
	/// <summary>
	/// Localization key for a format string; OnButtonPressed fills both {0} and {1} with the
	/// track's required tier.
	/// </summary>
	public string							m_WrongTierBikeLoc = "TierMap/loc_wrongbiketier";
	[HideInInspector]
	public string							selectedTrainingType		= string.Empty;
	public Transform						trainingDifficultyButtonsGroup;
	public Localize							raceDescrLoc;
	public LanguageSource 					languageSource;
	/// <summary>
	/// Stays -1 until ActivateTierGroup finds a matching tier name. The tier buttons cycle it, and
	/// the reset button adds 1 to turn it into a tier number.
	/// </summary>
	private int 							selectedtieridx				= -1;
	/// <summary>
	/// Filled from child objects by FindAndConnectTrainingButtons only while the list is empty.
	/// </summary>
	public List<MonsterMenuTrainingDifficultySelectButton>		trainingDifficultyButtons = new List<MonsterMenuTrainingDifficultySelectButton>();
		
	public GameObject finalScreenTier01;
	public FinalScreen m_FinalScreen;
	public GameObject swipeCollider;
	
	public Transform m_Tier1SwitchTierButtons;
	
	public Transform m_TierLockedMessage;
	
	public Transform m_TierCompleteMessageObject;
	public Localize m_TierCompleteMessageLoc;
	
	public bool m_OpenTierFinishedMessage = false;
	
	/// <summary>
	/// Tutorials are closed only while the state is active. The buy-bike message and the track
	/// selection are cleared every time.
	/// </summary>
	public override void Deactivate()
	{
		if (isActive)
		{
			TutorialManager.DeactivateTutorial("THLeagueSelect");
			TutorialManager.DeactivateTutorial("THLadderSelect");
			TutorialManager.DeactivateTutorial("THTrainingSelect");
		}
		base.Deactivate();
		HideBuyBikeMessage();
		DeactivateTrackSelected();
	}

	public void HideBuyBikeMessage()
	{
		if (buyBikeMessage)
			buyBikeMessage.gameObject.SetActive(false);
	}
	
	public void DisplayBuyBikeMessage()
	{
		if (buyBikeMessage)
			buyBikeMessage.gameObject.SetActive(true);
	}

	/// <summary>
	/// The debug buttons appear only in debug builds.
	/// </summary>
	public void UpdateDebugButtons()
	{
		if (debugButtons){
			debugButtons.SetActive(Debug.isDebugBuild);
		}
	}
	
	/// <summary>
	/// Clears the chosen difficulty and the selected race button, and unmarks every difficulty
	/// button, so nothing from the old profile stays highlighted.
	/// </summary>
	public override void OnResetProfile()
	{
		base.OnResetProfile();
		
		selectedTrainingType = string.Empty;
		currentlySelectedRaceButton = null;
		
		for (int i = 0; i < trainingDifficultyButtons.Count; ++i)
		{
			trainingDifficultyButtons[i].SetSelected(false);	
		}
	}

	/// <summary>
	/// Called by each difficulty button with its index, as wired in FindAndConnectTrainingButtons.
	/// It stores the type name and the index, then runs OnRaceSelect again on the active tier's
	/// training button so the shown track comes from the new difficulty's list. With no active tier
	/// or no training button, the choice is only stored. An index beyond
	/// trainingDifficultyTypeNames throws.
	/// </summary>
	public void OnTrainingDifficultySelect(int index)
	{
		selectedTrainingType = trainingDifficultyTypeNames[index];
		MonsterProfileManager.Instance.activeProfile.gameProgression.trainingDifficulty = (uint)index;
		
		//also reselect the training path
		MonsterMenuRaceSelectButton trainingButton = null;
		
		if (activeTierGroup)
		{
			for (int i = 0; i < activeTierGroup.buttons.Count; ++i)
			{
				if (activeTierGroup.buttons[i].type == trainingTypeName)
				{
					trainingButton = activeTierGroup.buttons[i];
					break;
				}
			}
		}
		
		if (trainingButton != null)
		{
			OnRaceSelect(trainingButton);
		}
	}
	
	/// <summary>
	/// If the list already has entries, nothing is wired here.
	/// </summary>
	public void FindAndConnectTrainingButtons()
	{
		//find all training difficulty select buttons
		if (trainingDifficultyButtons.Count == 0)
		{
			// Passing true also finds inactive children, so buttons hidden at the time are still
			// found.
			var selectButtons = GetComponentsInChildren<MonsterMenuTrainingDifficultySelectButton>(true);
			
			trainingDifficultyButtons.AddRange(selectButtons);
			
			// A mismatch is only reported. The loop below still reads names[i] for each button, so
			// it needs at least as many names as buttons.
			if (trainingDifficultyButtons.Count != trainingDifficultyTypeNames.Count)
			{
				Utility.EditorMessage(this.gameObject, "Training buttons and names missmatch!", "Make sure button count for training difficulty and training difficulty type names match", true);
			}
			
			for (int i = 0; i < trainingDifficultyButtons.Count; ++i)
			{
				trainingDifficultyButtons[i].trackType = trainingDifficultyTypeNames[i];
				UIEventTrigger trigger = trainingDifficultyButtons[i].GetComponent<UIEventTrigger>();
				
				if (trigger)
				{
					// The first parameter of the returned delegate is set to i, so a press passes
					// that button's index to OnTrainingDifficultySelect.
					EventDelegate d = MonsterUtility.RemoveAllAddDelegateOnce(trigger.onPress, this, "OnTrainingDifficultySelect");
					d.parameters[0] = new EventDelegate.Parameter(i);
				}
				else
				{
					Utility.EditorMessage(this.gameObject, "No UIEventTrigger", "Difficulty select button has no UIEventTrigger!", true);
				}
			}
		}
	}
	
	/// <summary>
	/// Acts only when the daily race is the current selection. Running OnRaceSelect again draws a
	/// new random daily track and refreshes the daily timer and race button.
	/// </summary>
	private void ReselectDaily()
	{
		if (currentlySelectedRaceButton && currentlySelectedRaceButton.type == MonsterDailyRaceManager.Instance.dailyTrackType)
		{
			OnRaceSelect(currentlySelectedRaceButton);
		}
	}
	
	public void OnDailyResets()
	{
		ReselectDaily();
	}

	public void OnDailyAdvances()
	{
		ReselectDaily();
	}

	/// <summary>
	/// A tier counts as unlocked when its training entry is a TrackList and the profile reports
	/// that track type as unlocked. With no active tier, or when the as-cast yields null, it
	/// returns false.
	/// </summary>
	public bool IsCurrentTierUnlocked()
	{
		if (activeTierGroup != null)
		{
			MonsterMenuTrackData.TrackList trackListWhichIsFirstOnTheTier = activeTierGroup.tierGroup.raceTypes[trainingTypeName] as MonsterMenuTrackData.TrackList;
			if (trackListWhichIsFirstOnTheTier != null && MonsterProfileManager.Instance.activeProfile.isTrackTypeUnlocked(trackListWhichIsFirstOnTheTier))
			{
				return true;
			}
		}
		return false;
	}
	
	public override void Activate()
	{
		base.Activate();
		
		// Each child reference left empty in the inspector is looked up on every activation until
		// one is found.
		if (raceDifficultyBar == null)
		{
			raceDifficultyBar	= GetComponentInChildren<MonsterMenuRaceDifficultyBar>();
		}
		
		if (m_TierLockedMessage == null)
		{
			m_TierLockedMessage = Utility.FindChild(transform, "PreTierStillLockedMsg");
		}

		if (m_Tier1SwitchTierButtons == null)
		{
			m_Tier1SwitchTierButtons = Utility.FindChild(transform, "Tier1LabelWithButtons");
		}

		// The tier-1 switch buttons are hidden while tutorial mode is active.
		if (m_Tier1SwitchTierButtons)
		{
			//can't switch to tier1 when tutorial
			if (MonsterProfileManager.Instance.activeProfile.tutorialProgression.tutorialModeActive)
				m_Tier1SwitchTierButtons.gameObject.SetActive(false);
			else
				m_Tier1SwitchTierButtons.gameObject.SetActive(true);
		}
		
		
		
		FindAndConnectTrainingButtons();
		HideBuyBikeMessage();
		UpdateDebugButtons();
		// Kept hidden until OnRaceSelect decides whether a track can be raced.
		goRaceButton.SetActive(false);
		
		
		//get the last played race
		string		lastPlayedTier = MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedTier;
		string		lastPlayedRaceType = MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedRaceType;
		
		//search the values for a match to the tiers
		bool		foundTierInList = false;
		
		// An empty tier name, or one that matches no entry, falls back to the first tier, so
		// tierList must have at least one entry.
		if (lastPlayedTier == null || lastPlayedTier.Length == 0)
		{
		}
		else
		{
			//search for the tier name in the tier list
			for (int i = 0; i < tierList.Count; ++i)
			{
				if (tierList[i].name == lastPlayedTier)
				{
					foundTierInList = true;
					break;
				}
			}
		}
		
		if (!foundTierInList)
		{
			lastPlayedTier = tierList[0].name;
		}
		
		ActivateTierGroup(lastPlayedTier);

		if (dailyTimer)		dailyTimer.SetActive(false);
		
		MonsterMechanicManager.Instance.UpdateShowPopup();//always show popup when entering

		// Picks the first intro tutorial not yet finished, in the order Training, League, Ladder.
		// Its race type then becomes the forced selection, and swiping is turned off.
		string tutorialRaceName = string.Empty;
		
		if(TutorialManager.IsTutorialCompleted("TrainingIntroTutorial") == false)
		{	
			tutorialRaceName = "Training";
			TutorialManager.ActivateTutorial("THTrainingSelect");
			if(swipeCollider){	swipeCollider.SetActive(false); }
		}
		else
			if(TutorialManager.IsTutorialCompleted("LeagueIntroTutorial") == false)
			{	
				tutorialRaceName = "League";
				TutorialManager.ActivateTutorial("THLeagueSelect");
				if(swipeCollider){	swipeCollider.SetActive(false); }
			}
			else
				if(TutorialManager.IsTutorialCompleted("LadderIntroTutorial") == false)
				{	
					tutorialRaceName = "Ladder";
					TutorialManager.ActivateTutorial("THLadderSelect");
					if(swipeCollider){	swipeCollider.SetActive(false); }
				}
				else // if we've completed the tutorials
				{		
					if ( swipeCollider && !swipeCollider.activeInHierarchy )
					{
							swipeCollider.SetActive(true);
					}		
				}
			
		// Only tierList[0]'s buttons are gated. With no tutorial every collider is enabled; during
		// a tutorial only the button of that race type stays clickable.
		for (int i = 0; i < tierList[0].buttons.Count; ++i)
		{
			MonsterMenuRaceSelectButton tierButton = tierList[0].buttons[i];
			if ( tutorialRaceName == string.Empty )
			{
				tierList[0].buttons[i].collider.enabled = true;	
			}
			else if ( tierButton.type == tutorialRaceName )
			{
				tierList[0].buttons[i].collider.enabled = true;	
			}
			else
			{
				tierList[0].buttons[i].collider.enabled = false;	
			}
		}
		
		// A pending tutorial overrides the last played race type, and an empty type falls back to
		// training.
		if ( tutorialRaceName != string.Empty )
		{
			lastPlayedRaceType = tutorialRaceName;
		}
	
		if (string.IsNullOrEmpty(lastPlayedRaceType))
		{
			lastPlayedRaceType = trainingTypeName;
		}

		// If the tier has no button of that type, nothing is selected and goRaceButton stays
		// hidden.
		MonsterMenuRaceSelectButton button = activeTierGroup.GetButton(lastPlayedRaceType);
			
		if (button != null)
		{
			OnRaceSelect(button);
		}

		// Tiers are numbered from 1 here. Tier 3 names no reward bike, so only its notification is
		// handled.
		CheckTierComplete(1, "BigJumpTier01_05", "BikeTier01Reward");
		CheckTierComplete(2, "BigJumpTier02_05", "BikeTier02Reward");
		CheckTierComplete(3, "BigJumpTier03_05", string.Empty);
		
		AddsManager.Instance.ShowAddObeyTimer("RaceSelectionScreen");
	}
	
	/// <summary>
	/// When the given track is won, the reward bike is unlocked and the profile saved, but only if
	/// the bike was still locked. The final screen then opens once per tier. The second argument is
	/// true for the last tier; with 3 tiers, tier 3 passes true. The notification is marked as
	/// shown even when no FinalScreen is found.
	/// </summary>
	private void CheckTierComplete(int tier, string trackname, string bikereward)
	{
		int	numTiers = tierList.Count;
		if ( MonsterProfileManager.Instance.activeProfile.isTrackWon(trackname) )
		{
			if ( string.IsNullOrEmpty(bikereward) == false )
			{
				if ( MonsterProfileManager.Instance.activeProfile.vehicleDatabase.IsVehicleUnlocked(bikereward) == false )
				{
					MonsterProfileManager.Instance.activeProfile.vehicleDatabase.UnlockVehicle(bikereward);
					MonsterProfileManager.Instance.SaveProfile();
				}
			}
			
			if (MonsterProfileManager.Instance.activeProfile.gameProgression.WasTierCompleteNotificationShown(tier) == false)
			{
				if (m_FinalScreen == null){
					m_FinalScreen = Utility.FindObject<FinalScreen>(transform);
				}
				if (m_FinalScreen){
					m_FinalScreen.Activate(tier, tier == numTiers);
				}
				MonsterProfileManager.Instance.activeProfile.gameProgression.OnTierCompleteNotificationShow(tier);
			}
		}
	}
	
	/// <summary>
	/// Hides the race button and forgets the selected race button.
	/// </summary>
	public void DeactivateTrackSelected()
	{
		goRaceButton.SetActive(false);
	
		currentlySelectedRaceButton = null;
	}
	
	/// <summary>
	/// Activates the tier whose name matches and deactivates every other tier. If no name matches,
	/// every tier is deactivated while activeTierGroup and selectedtieridx keep their old values.
	/// The name is written to the profile either way.
	/// </summary>
	public void ActivateTierGroup(string tier)
	{
		DeactivateTrackSelected();
		
		for (int i = 0; i < tierList.Count; ++i)
		{
			if (tierList[i].name == tier)
			{
				selectedtieridx = i;
				tierList[i].Activate();
				activeTierGroup = tierList[i];
			}
			else
			{
				tierList[i].Deactivate();
			}
		}
		
		MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedTier = tier;
		
		// Mechanic buttons need the mechanic unlocked and the tier unlocked. Shop buttons need
		// tutorial mode off and the tier unlocked. Inactive children are included so they can be
		// switched back on.
		bool enableMechanic = MonsterMechanicManager.Instance.IsMechanicUnlocked() && IsCurrentTierUnlocked();
		
		MonsterMenuMechanicActivateButton[] mechanicButtons = GetComponentsInChildren<MonsterMenuMechanicActivateButton>(true);
		
		for (int i = 0; i < mechanicButtons.Length; ++i)
		{
			mechanicButtons[i].gameObject.SetActive(enableMechanic);
		}
		
		
		bool enableShopButton = !MonsterProfileManager.Instance.activeProfile.tutorialProgression.tutorialModeActive && IsCurrentTierUnlocked();
		
		
		
		MenuConsumableShopOpenButton[] shopButtons = GetComponentsInChildren<MenuConsumableShopOpenButton>(true);
		
		for (int i = 0; i < shopButtons.Length; ++i)
		{
			shopButtons[i].gameObject.SetActive(enableShopButton);
		}
		
		// The locked message is the inverse of the unlock check.
		if (m_TierLockedMessage)
		{
			m_TierLockedMessage.gameObject.SetActive(!IsCurrentTierUnlocked());
		}
		
	}
	
	
	
	/// <summary>
	/// Central refresh for one race button. It sets the description, resolves the training
	/// difficulty, picks the track to play, fills the labels and decides whether the race and
	/// leaderboard buttons show. Activate, OnTrainingDifficultySelect and ReselectDaily all go
	/// through here.
	/// </summary>
	public void OnRaceSelect(MonsterMenuRaceSelectButton selectedbutton)
	{
		currentlySelectedRaceButton = selectedbutton;
		
		if (selectedbutton.arrow != null)
		{
			selectedbutton.arrow.SetCurrent();
		}
		
		string			activetrackType = selectedbutton.type;
		TermData		descriptionTerm = null;
		
		// A race type with no case here leaves the previous description term in place.
		switch (activetrackType)
		{
		case "Ladder":
			descriptionTerm = languageSource.GetTermData("TierMap/lod_ladder_desc");
			break;
		case "League":
			descriptionTerm = languageSource.GetTermData("TierMap/loc_league_desc");
			break;
		case "Training":
			descriptionTerm = languageSource.GetTermData("TierMap/loc_training_desc");
			break;
		case "Challenge":
			descriptionTerm = languageSource.GetTermData("TierMap/loc_challenge_desc");
			break;
		case "BigJump":
			descriptionTerm = languageSource.GetTermData("TierMap/loc_bigjump_desc");
			break;
		case "Daily":
			descriptionTerm = languageSource.GetTermData("TierMap/loc_daily_battle_desc");
			break;
		case "Bonus":
			descriptionTerm = languageSource.GetTermData("TierMap/loc_bonus_desc");
			break;
		}
		
		if (descriptionTerm != null)
		{
			raceDescrLoc.SetTerm(descriptionTerm.Term, string.Empty);
		}
		
		//if it is training, activate the difficulty selection buttons
		bool			showCompetitorsButton = false;
		
		// For training, the stored difficulty index picks the type name, and activetrackType
		// becomes that name. The track list below is then that difficulty's list rather than the
		// Training list. An index out of range keeps the previous selectedTrainingType.
		if (selectedbutton.type == trainingTypeName)
		{
			int index = (int)MonsterProfileManager.Instance.activeProfile.gameProgression.trainingDifficulty;
			
			if (trainingDifficultyTypeNames.Count > index)
			{
				selectedTrainingType = trainingDifficultyTypeNames[index];
			}
			
			showCompetitorsButton = true;
			
			if ( trainingDifficultyButtonsGroup ){
					trainingDifficultyButtonsGroup.gameObject.SetActive(true);
			}
			
			//select the current button
			if ( selectedTrainingType != string.Empty )
			{
				activetrackType = selectedTrainingType;
			}
			
			for (int i = 0; i < trainingDifficultyButtons.Count; ++i)
			{
				MonsterMenuTrainingDifficultySelectButton btn = trainingDifficultyButtons[i];
				// The button whose trackType matches is selected; with no choice made, button 0 is
				// selected instead.
				if (btn.trackType == selectedTrainingType || (selectedTrainingType == string.Empty && i == 0))
				{
					btn.SetSelected(true);
				}
				else
				{
					btn.SetSelected(false);
				}
			}
		}
		else
		{
			if (trainingDifficultyButtonsGroup)
			{
				trainingDifficultyButtonsGroup.gameObject.SetActive(false);
			}
		}
		
		
		//get the unplayed race tracks for this tier
		
		List<TrackImporter.Track>			trackList = activeTierGroup.tierGroup.raceTypes[activetrackType].list;
		// The track list is looked up by activetrackType and needs that key in raceTypes.
		// tracktoplay stays null when no track qualifies.
		TrackImporter.Track					tracktoplay = null;
		
		// Example: 5 tracks where the first 2 are won without "*" and the third is not won. The
		// third is chosen, playedTracks is 2, unplayedTracks is 2, the title reads "Name 3" and
		// the progress reads "2/5".
		int					totalTracks		= trackList.Count;
		int					unplayedTracks	= 0;
		int					playedTracks	= 0;
		
		// Set when the chosen track is still locked. The track is still shown, but its race button
		// is hidden further down.
		bool				lockedUntilAfterDaily = false;
		
		
		//if daily, select a random track from the bag every time
		if (activetrackType == MonsterDailyRaceManager.Instance.dailyTrackType)
		{
			// The daily type draws a fresh random track on every call; Random.Range with ints
			// excludes the upper bound. An empty list leaves tracktoplay null.
			if (trackList.Count > 0)
			{
				tracktoplay = trackList[Random.Range(0, trackList.Count)];
			}
		}
		else
		{
			
			// Walks the list in order and stops at the first track that is not won, or at the
			// first grindable track even if won. A track with a special requirement counts as won
			// once it has been played.
			for (int i = 0; i < trackList.Count; ++i)
			{
				bool		isSpecialUnlockTrack = false;
				
				if (trackList[i].Name_of_the_track.Contains("*"))
				{
					isSpecialUnlockTrack = true;
				}
				
				bool		trackWon	= MonsterProfileManager.Instance.activeProfile.isTrackWon(trackList[i].Name_of_the_track);
				
				if (!trackWon)
				{
					if (trackList[i].Requirement_Special != null && trackList[i].Requirement_Special.Length > 0)
					{
						trackWon = MonsterProfileManager.Instance.activeProfile.gameProgression.wasTrackPlayed(trackList[i].Name_of_the_track);
					}
				}
				
				if (!trackWon || trackList[i].Grindable)
				{
					bool	trackUnlocked = MonsterProfileManager.Instance.activeProfile.isTrackUnlocked(trackList[i]);
					if (trackUnlocked)
					{
						tracktoplay = trackList[i];
					}
					else
					{
						tracktoplay = trackList[i];
						lockedUntilAfterDaily = true;
					}
					break;
				}
				else
				{
					//track is won, count it as a played track
					playedTracks++;
					// unplayedTracks counts won tracks whose names lack "*", and it is used only
					// to number the next title.
					if (!isSpecialUnlockTrack)
						unplayedTracks++; //special unlock tracks don't count when saying S/Q
				}
			}
		}
		
		
		// Nothing left to play, so the race type is shown as completed and the description shows
		// the type's completed text.
		if (tracktoplay == null)
		{
			SetRaceCompleted(true);
			switch (activetrackType)
			{
			case "Ladder":
				raceDescription.text = MonsterUtility.Localize("TierMap/loc_ladder_icon");
				break;
			case "League":
				raceDescription.text = MonsterUtility.Localize("TierMap/loc_league_icon");
				break;
			case "Training":
				raceDescription.text = MonsterUtility.Localize("TierMap/loc_training_icon");
				break;
			case "Challenge":
				raceDescription.text = MonsterUtility.Localize("TierMap/loc_challenge_icon");
				break;
			case "BigJump":
				raceDescription.text = MonsterUtility.Localize("TierMap/loc_bigjump_icon");
				break;
			case "Daily":
				raceDescription.text = MonsterUtility.Localize("TierMap/loc_daily_battle_icon");
				break;
			case "Bonus":
				raceDescription.text = MonsterUtility.Localize("TierMap/loc_bonus_icon");
				break;
			}
		}
		else
		{
			// The track must be set in GameManager before SetDifficulty, because SetDifficulty
			// reads GameManager.Instance.selectedTrackData.
			SetRaceCompleted(false);
			
			GameManager.Instance.SetSelectedTrack(tracktoplay);
			
			//update UI with track data
			SetDifficulty();
			
			if (tracktoplay.Menu_Title.Length == 0)
			{
				raceDescription.text = "NAME NOT SET";
			}
			else
			{
				string			nametodisplay	= MonsterUtility.Localize(tracktoplay.Menu_Title);
				
				// Grindable and training tracks show the plain title; other tracks get their
				// position appended.
				if (tracktoplay.Grindable == false && tracktoplay.Type != trainingTypeName)
				{
					nametodisplay = nametodisplay + " " + (unplayedTracks + 1);
				}
				
				raceDescription.text = nametodisplay;
			}
			
			progressLabel.text = playedTracks + "/" + totalTracks.ToString();
			prizeLabel.text = "$ " + tracktoplay.Reward_First;
			
			if (trackLengthSlider)
				trackLengthSlider.value = tracktoplay.Track_Length;
			
			// The fuel cost is shown truncated to an int, the same value the fuel checks use.
			fuelCostLabel.text = ((int)tracktoplay.Fuel_Cost).ToString();
			
			bool showRaceButton = true;
			bool dailyMessage = false;
			
			//if daily, tell the user they can race again
			if (activetrackType == MonsterDailyRaceManager.Instance.dailyTrackType)
			{
				// Once the day's race is won and no new day is waiting to start, the race button
				// is hidden and the daily timer is shown.
				if (!MonsterProfileManager.Instance.activeProfile.dailyProgression.waitingToStart && MonsterProfileManager.Instance.activeProfile.dailyProgression.dayWon)
				{
					showRaceButton = false;
					dailyMessage = true;
				}
				else
				{
					showRaceButton = true;
				}
			}
			
			if (showRaceButton)
			{
				// Racing needs either a bike predefined by the track or an active vehicle; without
				// either, the buy-bike message appears.
				if (tracktoplay.Predefined_Bike.Length > 0 || MonsterProfileManager.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile() != null)
				{
					showRaceButton = true;
				}
				else
				{
					showRaceButton = false;
					DisplayBuyBikeMessage();
				}
			}
			
			if (dailyTimer)
			{
				dailyTimer.SetActive(dailyMessage);
			}
			
			// A locked track hides the race button after all the other checks.
			if (lockedUntilAfterDaily)
			{
				showRaceButton = false;
			}
			
			// The button's type is stored, not the difficulty name, so Activate can find the
			// button again with GetButton.
			MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedRaceType = selectedbutton.type;
			goRaceButton.SetActive(showRaceButton);
		}
		
		//a training track that is not grindable hides the difficulty buttons and the leaderboard button
		if ( selectedbutton.type == trainingTypeName && tracktoplay != null && tracktoplay.Grindable == false )
		{
			if (trainingDifficultyButtonsGroup)
			{
				trainingDifficultyButtonsGroup.gameObject.SetActive(false);
			}
			showCompetitorsButton = false;
		}
		
		// The leaderboard button shows only for a training selection whose chosen track is
		// grindable.
		if (leaderBoardButton)
		{
			leaderBoardButton.SetActive(showCompetitorsButton);
		}
	}
	
	/// <summary>
	/// Hides the difficulty bar, the fuel cost's parent, the length slider and the prize label when
	/// completed. raceDifficultyBar and trackLengthSlider are used here without null checks. The
	/// race button is forced off only when completed; otherwise the caller decides.
	/// </summary>
	public void SetRaceCompleted(bool completed)
	{
		if (currentlySelectedRaceButton)
		{
			currentlySelectedRaceButton.SetCompleted(completed);
		}
		
		raceDifficultyBar.gameObject.SetActive(!completed);
		
		fuelCostLabel.transform.parent.gameObject.SetActive(!completed);
		trackLengthSlider.gameObject.SetActive(!completed);
		prizeLabel.gameObject.SetActive(!completed);
		
		if (completed)
		{
			goRaceButton.SetActive(!completed);
		}
	}
	
	/// <summary>
	/// Returns the highest Base_Speed among the first Bot_Count names of GetBotList, which needs at
	/// least that many names. A missing bot is logged and skipped, and -1 is returned if no bot is
	/// found.
	/// </summary>
	private float GetFastestBotSpeed(TrackImporter.Track trackdata)
	{
		int botcount = (int)trackdata.Bot_Count;
		
		//gets the list of bots
		List<string> botList = trackdata.GetBotList();
		
		float			fastestbot = -1;
		for (int i = 0; i < botcount; ++i)
		{
			BotImporter.BotDataElement bot = GameManager.Instance.botData.getBot(botList[i]);
			if (bot == null) {
				Debug.LogError("Bot not found! check excel then .asset file, bot: " + botList[i]);
				continue;
			}
			float botspeed = (float)bot.Base_Speed;
			if (botspeed > fastestbot)
			{
				fastestbot = botspeed;
			}
		}
		
		return fastestbot;
	}
	
	/// <summary>
	/// Puts the selected track into a difficulty band by comparing its challenge with the active
	/// bike's speed. The bike speed is 0 without an active vehicle and is scaled by the tune-up
	/// modifier once tuneUpCount is above 0.
	/// </summary>
	public void SetDifficulty()
	{
		if (raceDifficultyBar == null) {
			return;
		}
		
		VehicleProfile vehicleProfile = MonsterProfileManager.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
		
		float bikespeed = 0f;
		
		int difficultyBarIndex = 0;
		
		if (vehicleProfile!= null){
			//stat load to speed
			CalculatedBikeUpgradeMatrix.Level playerbikedata = GameManager.Instance.playerBikeData.GetVehicleStatsFromProfile(vehicleProfile);
			bikespeed = (float)playerbikedata.speed;
			if (vehicleProfile.tuneUpCount > 0)
			{
				bikespeed *= MonsterMechanicManager.Instance.tuneUpModifiers.maxRunSpeed.value;
			}
		}
		
		float			speeddiff			= 0;
		string		difficultyName	= string.Empty;
		
		// With bots, the difference is the fastest bot speed minus the bike speed. Without bots, a
		// rating of 0 or less gives 0. A rating above the bike speed gives ten times the gap, so
		// rating 12 against speed 10 gives 20; otherwise the difference is -10.
		int			botcount = (int)GameManager.Instance.selectedTrackData.Bot_Count;
		if (botcount > 0)
		{
			float fastestbotspeed = GetFastestBotSpeed(GameManager.Instance.selectedTrackData);
			speeddiff = fastestbotspeed - bikespeed;
		}
		else //rating
		{
			if (GameManager.Instance.selectedTrackData.Rating <= 0)
			{
				speeddiff = 0;
			}
			else
			{
				speeddiff = (float)GameManager.Instance.selectedTrackData.Rating - bikespeed;
				if (speeddiff > 0)
				{
					speeddiff *= 10;
				}
				else
				{
						speeddiff = -10;
				}
			}
		}
		
		
		// The daily race always falls into the band that a difference of 0 selects.
		if (GameManager.Instance.selectedTrackData.Type == MonsterDailyRaceManager.Instance.dailyTrackType)
		{
			speeddiff = 0;
		}
		
		// Example with ratingMax 5, 15 and 25: a difference of 20 picks index 2, and -10 picks
		// index 0. A difference of 40 also lands on index 2 through the last-entry fallback. With
		// an empty array, index 0 and an empty name are passed.
		for (int i = 0; i < menuRaceDifficultyDatas.Length; ++i)
		{
			if (speeddiff < menuRaceDifficultyDatas[i].ratingMax || i == menuRaceDifficultyDatas.Length-1) //last attempt at a match
			{
				difficultyName = menuRaceDifficultyDatas[i].difficultyName;
				difficultyBarIndex = i;
				break;
			}
		}
		
		raceDifficultyBar.SetDifficulty(difficultyBarIndex, difficultyName);
	}
	
	/// <summary>
	/// The race button runs a bike tier check and then a fuel check. The reset and cheat-win
	/// buttons change progression directly and then rerun Activate to refresh the screen.
	/// </summary>
	public override void OnButtonPressed(GameObject button)
	{
		base.OnButtonPressed(button);
		
		if (button == goRaceButton)
		{
			TutorialManager.DeactivateTutorial("THLeagueSelect");
			TutorialManager.DeactivateTutorial("THLadderSelect");
			TutorialManager.DeactivateTutorial("THTrainingSelect");

			//first see if the bike is the correct bike for the race
			int minimumTierToRace = 1;
			// Both tiers default to 1, so tracks that allow any tier or that predefine a bike
			// always pass. Otherwise the active bike's tier must equal the track's tier exactly. A
			// missing vehicle or an unknown bike keeps bikeTier at 1.
			int bikeTier = 1;

			// Use minimumTierToRace for races that are using normal tiers (i.e. 2, 3 or 4).
			if (GameManager.Instance.selectedTrackData.AnyTierBikeAllowed == false &&
				GameManager.Instance.selectedTrackData.Predefined_Bike.Length == 0){

				VehicleProfile vehicleProfile = MonsterProfileManager.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
				if (vehicleProfile != null){
					Entity_Bike_Basic_Info.BikeElement bikeElement = GameManager.Instance.playerBikeData.GetBikeByName(vehicleProfile.vehicleName);
					if (bikeElement != null){
						bikeTier = (int) bikeElement.Tier;
					}
				}
				minimumTierToRace = GameManager.Instance.selectedTrackData.GetTierInt();
			}

			if (minimumTierToRace != bikeTier)
			{
				string msg = string.Format(MonsterUtility.Localize(m_WrongTierBikeLoc), minimumTierToRace, minimumTierToRace);
				GameManager.ShowMessageBox(msg, false);
			}
			else
			{
				// The track starts only when the profile has the truncated fuel cost; otherwise
				// the not-enough-fuel message shows that amount.
				if (MonsterProfileManager.Instance.activeProfile.economy.HasEnoughFuel((int)GameManager.Instance.selectedTrackData.Fuel_Cost))
				{
					GameManager.Instance.StartTrack(true);
				}
				else
				{
					MenuMainScript.Instance.ActivateNotEnoughFuelMessage((int)GameManager.Instance.selectedTrackData.Fuel_Cost);
				}
			}
		}
	
		else if (button == resetButton)
		{
				// Clears every track of the selected race type in the active tier from
				// progression. For BigJump it also clears that tier's complete notification,
				// numbered from 1 as in CheckTierComplete, so Activate can show it again.
				if (currentlySelectedRaceButton) {

					string racetype = currentlySelectedRaceButton.type;

					List<TrackImporter.Track> trackList = activeTierGroup.tierGroup.raceTypes[racetype].list;
					
					for (int i = 0; i < trackList.Count; ++i) {
						
						MonsterProfileManager.Instance.activeProfile.gameProgression.DebugRemoveTrack(trackList[i].Name_of_the_track);
					}
					
					if (racetype == "BigJump") {
						MonsterProfileManager.Instance.activeProfile.gameProgression.DebugClearTierCompleteNotification(selectedtieridx+1);
					}
					
					Activate();
				}
		}
		else if (button == cheatWinButton)
		{
			
			// Acts only with a selected track, enough fuel and the race button showing. It spends
			// the fuel, records first place for the track, runs the normal finish callbacks and
			// rewards, and then clears the setup data again.
			if (GameManager.Instance.selectedTrackData != null) {
				if (MonsterProfileManager.Instance.activeProfile.economy.HasEnoughFuel((int)GameManager.Instance.selectedTrackData.Fuel_Cost))
				{
					if ( goRaceButton.gameObject.activeSelf )
					{
						MonsterProfileManager.Instance.activeProfile.economy.UseFuel((int)GameManager.Instance.selectedTrackData.Fuel_Cost);
						//create some dummy data
						RaceManager.RaceSessionStats stats = new RaceManager.RaceSessionStats();
						stats.playerPos = 0; //1st place
						stats.raceName = GameManager.Instance.selectedTrackData.Name_of_the_track;
						RaceManager.Instance.raceSessionStats = stats;
						
						RaceManager.Instance.currentRaceSetupData = new RaceManager.RaceSetupData();
						RaceManager.Instance.currentRaceSetupData.track = GameManager.Instance.selectedTrackData;
						
						RaceManager.Instance.SetRewards(1f, 0);
						
						RaceManager.Instance.OnRaceFinishedCallbacks();
						
						RaceManager.Instance.currentRaceSetupData = null;
							
							TutorialManager.Instance.OnLastTutorialDone();
						
						//enable the back button if we were disabled by the Tutorial
						MenuMainScript.Instance.backFunctionalityEnabled = true;
						
						Activate();
					}
				}
				else
				{
					MenuMainScript.Instance.ActivateNotEnoughFuelMessage((int)GameManager.Instance.selectedTrackData.Fuel_Cost);
				}
			}
			
		}
	}
	
	/// <summary>
	/// Wraps around: with 3 tiers, index 2 moves to 0, and -1 moves to 0. With a single tier the
	/// index does not change and nothing is reactivated.
	/// </summary>
	public void NextTierButton()
	{
		int previouslySelected = selectedtieridx;
		
		selectedtieridx = (selectedtieridx + 1) % tierList.Count;
		
		if (previouslySelected != selectedtieridx)
		{			
			ActivateTierGroup(tierList[selectedtieridx].name);
		}
	}
	
	public void PrevTierButton()
	{
		int previouslySelected = selectedtieridx;

		// Adding Count before the modulo keeps the result non-negative: with 3 tiers, index 0
		// moves to 2 and -1 moves to 1.
		selectedtieridx = (selectedtieridx - 1 + tierList.Count) % tierList.Count;
		if (previouslySelected != selectedtieridx)
		{			
			ActivateTierGroup(tierList[selectedtieridx].name);
		}
	}
	
	/// <summary>
	/// The key joins the last played tier name with the selected track's type. The same key,
	/// prefixed with "TierMap/", is passed as the second argument.
	/// </summary>
	public void ShowTrainingLeaderboard()
	{
		string key = MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedTier + GameManager.Instance.selectedTrackData.Type;
		RaceLeaderboard.Instance.profileLeaderboardScreen.Prepare(key, "TierMap/" + key, true);
		TELRONEXManager.Instance.TriggerValidateAndOpen(RaceLeaderboard.Instance.profileLeaderboardScreen.openClose);
	}
}
