using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace OBRIFEN {
	/// <summary>
	/// The player's saved state: one object per part, written as JSON by PlayerProfilerManager.
	/// Game, daily and tutorial progression keep the OBRIFEN_Beta classes, which are the only ones.
	/// </summary>
	[System.Serializable]
	public class PlayerProfile {

		/// <summary>
		/// The profile's format; a file or cloud copy of another version is not read.
		/// </summary>
		public const int version = 30;

		[JsonProperty]
		public int profileVersion = version;
		[JsonIgnore]
		public bool loaded;
		[JsonProperty]
		public string fileName;

		[JsonProperty]
		public GameOptions gameOptions = new GameOptions();
		[JsonProperty]
		public EconomySystem economy = new EconomySystem();
		[JsonProperty]
		public Statistics statistics = new Statistics();
		[JsonProperty]
		public OBRIFEN_Beta.GameProgression gameProgression = new OBRIFEN_Beta.GameProgression();
		[JsonProperty]
		public PlayerProgression playerProgression = new PlayerProgression();
		[JsonProperty]
		public DeliveryData delivery = new DeliveryData();
		[JsonProperty]
		public OBRIFEN_Beta.DailyRaceProgress dailyProgression = new OBRIFEN_Beta.DailyRaceProgress();
		[JsonProperty]
		public DriverProfile driverProfile = new DriverProfile();
		[JsonProperty]
		public OBRIFEN_Beta.TutorialProgression tutorialProgression = new OBRIFEN_Beta.TutorialProgression();
		[JsonProperty]
		public VehicleDatabase vehicleDatabase = new VehicleDatabase();
		[JsonProperty]
		public PlayerInventory playerInventory = new PlayerInventory();
		[JsonProperty]
		public SalesAndPromotionsData m_SalesAndPromotionsData = new SalesAndPromotionsData();
		[JsonProperty]
		public DeviceVersions deviceVersions = new DeviceVersions();
		[JsonProperty]
		public RateUsData rateusData = new RateUsData();

		public PlayerProfile(string name) {
			fileName = name;
		}

		public void Reset() {
			gameOptions.Reset();
			economy.Reset();
			statistics.Reset();
			gameProgression = new OBRIFEN_Beta.GameProgression();
			playerProgression.Reset();
			delivery.Reset();
			dailyProgression = new OBRIFEN_Beta.DailyRaceProgress();
			driverProfile.Reset();
			tutorialProgression = new OBRIFEN_Beta.TutorialProgression();
			vehicleDatabase.Reset();
			playerInventory.Reset();
			m_SalesAndPromotionsData.Reset();
		}

		public void Save() {
			PlayerProfilerManager.Save(this);
		}

		/// <summary>
		/// This device's id in the device versions: the server installation once registered, the
		/// device id before that.
		/// </summary>
		public string GetInstallationID() {
			TELRONEXManager server = Singleton<TELRONEXManager>.Instance;
			if (server != null && !string.IsNullOrEmpty(server.m_TELRONEXCookie.m_InstallationID)) {
				return server.m_TELRONEXCookie.m_InstallationID;
			}
			return SystemInfo.deviceUniqueIdentifier;
		}

		public bool isTrackWon(string trackName) {
			return gameProgression.wonTracks.Contains(trackName);
		}

		public bool wasTrackPlayed(string trackName) {
			return gameProgression.wasTrackPlayed(trackName);
		}

		/// <summary>
		/// A track opens at its required player level once its required track is won.
		/// </summary>
		public bool isTrackUnlocked(TrackImporter.Track track) {
			if (playerProgression.level < track.Requirement_Level) {
				return false;
			}
			if (!string.IsNullOrEmpty(track.Requirement_Track) && !isTrackWon(track.Requirement_Track)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// A race type opens with its first track.
		/// </summary>
		public bool isTrackTypeUnlocked(MonsterMenuTrackData.TrackList trackList) {
			return trackList.list.Count > 0 && isTrackUnlocked(trackList.list[0]);
		}

		/// <summary>
		/// Counts the race, marks the track played (and won for a clean first place) and pays the
		/// race's cash, gold and XP.
		/// </summary>
		public void OnRaceFinished(RaceManager.RaceSessionStats stats) {
			statistics.OnRaceFinished(stats);
			if (!string.IsNullOrEmpty(stats.raceName)) {
				if (!gameProgression.playedTracks.Contains(stats.raceName)) {
					gameProgression.playedTracks.Add(stats.raceName);
				}
				if (stats.playerPos == 0 && !stats.hasCrashed && !stats.playerquit && !isTrackWon(stats.raceName)) {
					gameProgression.wonTracks.Add(stats.raceName);
				}
			}
			economy.AwardCash(stats.rewardCashTotal);
			economy.AwardPremiumCash(stats.rewardCashPremium);
			playerProgression.AwardXP(stats.rewardXP);
		}

		#region Beta_Back_Compatibility
		/// <summary>
		/// Takes over an old binary profile; call it on a reset profile. Gold owed for old bikes,
		/// parts, decals and deliveries that could not be kept (30 a bike, 10 a part or decal) is
		/// paid after the balances are copied, and returned.
		/// </summary>
		public int ApplyOldProfile(OBRIFEN_Beta.PlayerProfile old) {
			gameOptions.ApplyOldProfile(this, old.gameOptions);
			economy.ApplyOldProfile(this, old.economy);
			statistics.ApplyOldProfile(this, old.statistics);
			playerProgression.ApplyOldProfile(this, old.playerProgression);
			driverProfile.ApplyOldProfile(this, old.driverProfile);
			int goldOwed = vehicleDatabase.ApplyOldProfile(this, old.vehicleDatabase);
			goldOwed += delivery.ApplyOldProfile(this, old.delivery);
			economy.AwardPremiumCash(goldOwed);
			gameProgression = old.gameProgression;
			dailyProgression = old.dailyProgression;
			tutorialProgression = old.tutorialProgression;
			return goldOwed;
		}
		#endregion
	}

	/// <summary>
	/// The rate-us prompt's counter per device id (see RateUsManager); a device not seen yet
	/// counts 0.
	/// </summary>
	[System.Serializable]
	public class RateUsData {
		[JsonProperty]
		Dictionary<string, long> m_Values = new Dictionary<string, long>();

		public long GetValue(string uuid) {
			long value;
			return m_Values.TryGetValue(uuid, out value) ? value : 0;
		}

		public void AddModifyUUID(string uuid, long value) {
			m_Values[uuid] = value;
		}
	}
}
