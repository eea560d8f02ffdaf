/*
 * Keeps the game's single active player profile: it loads or creates it on Start, saves it locally
 * on demand, and batches cloud and leaderboard uploads. SaveProfile only raises a pending counter.
 * Update turns any number of pending saves into one upload once m_UploadTime seconds have passed
 * while no upload is running. Loading and resetting both end in OnPlayerProfileLoaded, which hands
 * the fresh profile's state to other systems.
 */
using UnityEngine;

public class MonsterProfileManager : Singleton<MonsterProfileManager> {

	
	public bool resetProfile = false;	
	public OBRIFEN.PlayerProfile activeProfile;
	
	/// <summary>
	/// Number of saves since the last upload; any value above zero means an upload is due.
	/// </summary>
	int m_UploadMarker = 0;
	float m_UploadTimer = 0;
	public float m_UploadTime = 1f;
	
	public void SaveProfile() {
		activeProfile.deviceVersions.UpdateDeviceVersion(activeProfile.GetInstallationID());
		OBRIFEN.PlayerProfilerManager.Save(activeProfile);
		m_UploadMarker += 1;
	}
	
	public void Update() {
		if (m_UploadMarker > 0 && !Singleton<TELRONEXPlayerProfilerManager>.Instance.m_UploadActive) {
			m_UploadTimer += Time.deltaTime;
			if (m_UploadTimer >= m_UploadTime) {
				Debug.Log ("Triggering Upload: "+m_UploadMarker.ToString());
				m_UploadMarker = 0;
				// Subtracting keeps the overshoot: with m_UploadTime 1 and the timer at 1.2, the
				// next wait starts from 0.2.
				m_UploadTimer -= m_UploadTime;
				
				// The marker is already cleared, so if the account check fails the pending saves
				// are dropped, not retried.
				if(Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.PlayerAccount)) {
					Singleton<RaceLeaderboard>.Instance.UploadScore("ProfileTotalCash", activeProfile.economy.lifeTimeCashEarned, null, null);
					Singleton<RaceLeaderboard>.Instance.UploadScore("ProfileTotalGold", activeProfile.economy.lifeTimePremiumCashEarned, null, null);
					Singleton<RaceLeaderboard>.Instance.UploadScore("ProfileTotalWins", activeProfile.statistics.raceWon, null, null);
					Singleton<RaceLeaderboard>.Instance.UploadScore("ProfileTotalDistance", activeProfile.statistics.metersDriven, null, null);
					Singleton<TELRONEXPlayerProfilerManager>.Instance.UploadActiveProfileToCloud();
				}
			}
		}
	}
	
	public void LoadProfile() {
		activeProfile = OBRIFEN.PlayerProfilerManager.Load("default");

		// resetProfile forces a fresh profile even when a saved one exists.
		if (activeProfile == null || resetProfile) {
			ResetProfile();
		}
		else {
			OnPlayerProfileLoaded();
		}
	}
	
	public void Initialize() {
		LoadProfile();
	}
	
	public void ResetProfile() {
		activeProfile = new OBRIFEN.PlayerProfile("default");
		activeProfile.Reset();
		OBRIFEN.PlayerProfilerManager.Save(activeProfile);
		activeProfile.loaded = true;
		OnPlayerProfileLoaded();
	}

	public void OnPlayerProfileLoaded() {
		Singleton<OBRIFEN.DeliveryManager>.Instance.OnPlayerProfileLoaded();
		Singleton<OBRIFEN.SalesAndPromotionsManager>.Instance.OnPlayerProfileLoaded();

		MonsterAudioManager.MuteSFX(activeProfile.gameOptions.muteSFX);
		MonsterAudioManager.MuteMUSIC(activeProfile.gameOptions.muteMusic);
	}

	void Start() {
		Initialize();
	}
	
	public void OnRaceFinished(RaceManager.RaceSessionStats stats) {
		activeProfile.OnRaceFinished(stats);
		SaveProfile();
	}
}
