/*
 * Section classes of the old binary profile: statistics, owned vehicles, player level and free-use
 * flags, track and tier progress, the daily race, tutorials, options and the driver. Each has a
 * Load that reads its fields from the shared BinaryReader in a fixed order. PlayerProfile calls
 * these one after another, so each must consume exactly its own bytes. Most values are exposed
 * through getter-only properties over private fields. GameProgression and DailyRaceProgress also
 * hold the rules for tier numbers, tier notifications and the daily race day cycle, with Json.NET
 * attributes on some fields.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace OBRIFEN_Beta
{
  public class Statistics
  {
    private long _raceWon;
    private long _raceLost;
    private long _jumpsComplete;
    private long _stuntsComplete;
    private long _metersDriven;
    private long _timesCrashed;

    public long raceWon
    {
      get { return _raceWon; }
    }

    public long raceLost
    {
      get { return _raceLost; }
    }

    public long jumpsComplete
    {
      get { return _jumpsComplete; }
    }

    public long stuntsComplete
    {
      get { return _stuntsComplete; }
    }

    public long metersDriven
    {
      get { return _metersDriven; }
    }

    public long timesCrashed
    {
      get { return _timesCrashed; }
    }

    /// <summary>
    /// Six Int64 counters in this order; nothing else is stored for statistics.
    /// </summary>
    public void Load(BinaryReader br)
    {
      _raceWon = br.ReadInt64();
      _raceLost = br.ReadInt64();
      _jumpsComplete = br.ReadInt64();
      _stuntsComplete = br.ReadInt64();
      _metersDriven = br.ReadInt64();
      _timesCrashed = br.ReadInt64();
    }
  }

  public class VehicleDatabase
  {
    public string selectedVehicleName = string.Empty;
    public List<VehicleProfile> unlockedVehicles = new List<VehicleProfile>();

    /// <summary>
    /// The selected name comes first, then an Int32 vehicle count and that many vehicle records.
    /// Each record is read in full by VehicleProfile.Load before the next one starts. The old list
    /// is cleared, so a count of zero leaves no vehicles.
    /// </summary>
    public void Load(BinaryReader br)
    {
      selectedVehicleName = br.ReadString();

      int count = br.ReadInt32();

      unlockedVehicles.Clear();
      for (int i = 0; i < count; i++)
      {
        VehicleProfile vp = new VehicleProfile();

        vp.Load(br);
        unlockedVehicles.Add(vp);
      }
    }
  }

  public class PlayerProgression
  {
    private int _level;
    private int _xpTotalEarned;
    private int _xpCurrentLevel;
    private bool _freeTuneUpUsed;
    private bool _freeRefuelUsed;
    private bool _freeUpgradeUsed;
    private bool _freeDeliveryUsed;

    private List<string> unlockedStunts = new List<string>();

    public int level
    {
      get { return _level; }
    }

    public int xp
    {
      get { return _xpCurrentLevel; }
    }

    public int xpTotalEarned
    {
      get { return _xpTotalEarned; }
    }

    public bool freeTuneUpUsed
    {
      get { return _freeTuneUpUsed; }
    }

    public bool freeRefuelUsed
    {
      get { return _freeRefuelUsed; }
    }

    public bool freeUpgradeUsed
    {
      get { return _freeUpgradeUsed; }
    }

    public bool freeDeliveryUsed
    {
      get { return _freeDeliveryUsed; }
    }

    /// <summary>
    /// Level and current-level XP as Int32, the four free-use flags as one-byte booleans, then the
    /// stunt names as a string list that replaces the current one.
    /// </summary>
    public void Load(BinaryReader br)
    {
      _level = br.ReadInt32();
      _xpCurrentLevel = br.ReadInt32();
      _freeTuneUpUsed = br.ReadBoolean();
      _freeRefuelUsed = br.ReadBoolean();
      _freeUpgradeUsed = br.ReadBoolean();
      _freeDeliveryUsed = br.ReadBoolean();
      PlayerProfile.ReadStringList(br, unlockedStunts);
    }
  }

  public class GameProgression
  {
    [JsonProperty]
    private string _lastPlayedTier = string.Empty;
    public List<string> wonTracks = new List<string>();
    public List<string> playedTracks = new List<string>();
    public string lastPlayedRaceType = string.Empty;
    public uint trainingDifficulty;
    public List<int> tierCompleteNotificationsShown = new List<int>();

    [JsonIgnore]
    public string lastPlayedTier
    {
      get { return _lastPlayedTier; }
      set { _lastPlayedTier = value; }
    }

    /// <summary>
    /// The number that ends the last played tier's name ("Tier02" gives 2), 0 when there is none.
    /// </summary>
    [JsonIgnore]
    public int lastPlayedTierNum
    {
      get
      {
        int tierNum;
        // Takes the last two characters: "Tier10" gives 10, while "Tier2" gives "r2", which does
        // not parse and so yields 0, as does a name shorter than two characters.
        if (_lastPlayedTier.Length >= 2 && int.TryParse(_lastPlayedTier.Substring(_lastPlayedTier.Length - 2), out tierNum))
          return tierNum;
        return 0;
      }
    }

    public bool wasTrackPlayed(string trackName)
    {
      return playedTracks.Contains(trackName);
    }

    /// <summary>
    /// The highest tier with a race type the active profile has unlocked, 0 when none is.
    /// </summary>
    public int GetMaxUnlockedTierNum()
    {
      // Looks at every race type in every tier group and keeps the largest tier number among the
      // unlocked ones, taking the tier from the first track of each list.
      int maxTier = 0;
      foreach (MonsterMenuTrackData.TrackTierGroup tierGroup in Singleton<GameManager>.Instance.trackData.tierDictionary.Values)
      {
        foreach (MonsterMenuTrackData.TrackList trackList in tierGroup.raceTypes.Values)
        {
          if (Singleton<MonsterProfileManager>.Instance.activeProfile.isTrackTypeUnlocked(trackList))
            maxTier = Mathf.Max(maxTier, trackList.list[0].GetTierInt());
        }
      }
      return maxTier;
    }

    public bool WasTierCompleteNotificationShown(int tier)
    {
      return tierCompleteNotificationsShown.Contains(tier);
    }

    /// <summary>
    /// Adds the tier at most once, so WasTierCompleteNotificationShown stays true after repeated
    /// calls and the list holds no duplicates.
    /// </summary>
    public void OnTierCompleteNotificationShow(int tier)
    {
      if (!tierCompleteNotificationsShown.Contains(tier))
        tierCompleteNotificationsShown.Add(tier);
    }

    /// <summary>
    /// Removes the track only from wonTracks; playedTracks still lists it.
    /// </summary>
    public void DebugRemoveTrack(string trackName)
    {
      wonTracks.Remove(trackName);
    }

    public void DebugClearTierCompleteNotification(int tier)
    {
      tierCompleteNotificationsShown.Remove(tier);
    }

    /// <summary>
    /// Only the last tier and the won and played track lists are in the stream; the race type,
    /// training difficulty and notification list keep their current values.
    /// </summary>
    public void Load(BinaryReader br)
    {
      _lastPlayedTier = br.ReadString();
      PlayerProfile.ReadStringList(br, wonTracks);
      PlayerProfile.ReadStringList(br, playedTracks);
    }
  }

  public class DailyRaceProgress
  {
    [JsonProperty]
    private int _progress;
    [JsonProperty]
    private int _trackIndex;
    [JsonProperty]
    private long _dailyStartedTime;
    [JsonProperty]
    private bool _waitingToStart = true;
    [JsonProperty]
    private bool _dayWon;

    [JsonIgnore]
    public int progress
    {
      get { return _progress; }
    }

    [JsonIgnore]
    public int trackIndex
    {
      get { return _trackIndex; }
    }

    [JsonIgnore]
    public long dailyStartedTime
    {
      get { return _dailyStartedTime; }
    }

    [JsonIgnore]
    public bool waitingToStart
    {
      get { return _waitingToStart; }
    }

    [JsonIgnore]
    public bool dayWon
    {
      get { return _dayWon; }
    }

    /// <summary>
    /// The first daily race played starts the day.
    /// </summary>
    public void StartDailyRaceTimer()
    {
      // DateTime ticks are 100-nanosecond units of local time, the unit that AdvanceDaily adds to
      // through MonsterUtility.SecondsToTicks.
      _dailyStartedTime = System.DateTime.Now.Ticks;
      _waitingToStart = false;
      _dayWon = false;
    }

    /// <summary>
    /// Back to day one, waiting for the first daily race.
    /// </summary>
    public void ResetDaily()
    {
      _progress = 0;
      _dailyStartedTime = 0;
      _waitingToStart = true;
      _dayWon = false;
    }

    /// <summary>
    /// The next day starts one day after the last one started.
    /// </summary>
    public void AdvanceDaily(int dayInSeconds)
    {
      // Moves the start forward by one day length rather than to now, so days stay on a fixed
      // grid. For example, with a start at T and a day of 86400 seconds, the next day starts at T
      // plus 86400 seconds in ticks, however late this is called. The track index is left as it
      // is.
      _progress++;
      _dailyStartedTime += MonsterUtility.SecondsToTicks(dayInSeconds);
      _dayWon = false;
    }

    /// <summary>
    /// A win counts for the day; a later loss does not undo it.
    /// </summary>
    public void DailyPlayed(bool won)
    {
      if (won)
        _dayWon = true;
    }

    public void Load(BinaryReader br)
    {
      // Two Int32s, an Int64 start time and two booleans, in field order.
      _progress = br.ReadInt32();
      _trackIndex = br.ReadInt32();
      _dailyStartedTime = br.ReadInt64();
      _waitingToStart = br.ReadBoolean();
      _dayWon = br.ReadBoolean();
    }
  }

  public class TutorialProgression
  {
    public bool tutorialModeActive = true;
    public List<string> tutorialList = new List<string>();

    public bool IsTutorialCompleted(string tutorial)
    {
      return tutorialList.Contains(tutorial);
    }

    /// <summary>
    /// Records a tutorial once; repeated calls add nothing.
    /// </summary>
    public void SetTutorialCompleted(string tutorial)
    {
      if (!tutorialList.Contains(tutorial))
        tutorialList.Add(tutorial);
    }

    /// <summary>
    /// The mode flag first, then the completed tutorial names, which replace the list.
    /// </summary>
    public void Load(BinaryReader br)
    {
      tutorialModeActive = br.ReadBoolean();
      PlayerProfile.ReadStringList(br, tutorialList);
    }
  }

  public class GameOptions
  {
    public bool recordVideo = true;
    public bool recordFace;
    public bool muteMusic;
    public bool muteSFX;

    /// <summary>
    /// Four flags in this order.
    /// </summary>
    public void Load(BinaryReader br)
    {
      recordVideo = br.ReadBoolean();
      recordFace = br.ReadBoolean();
      muteMusic = br.ReadBoolean();
      muteSFX = br.ReadBoolean();
    }
  }

  public class DriverProfile
  {
    public string driverName = string.Empty;
    public string usedCostumeName = string.Empty;
    public List<string> unlockedCostumes = new List<string>();

    /// <summary>
    /// Two strings, then the unlocked costume list, which replaces the current one.
    /// </summary>
    public void Load(BinaryReader br)
    {
      driverName = br.ReadString();
      usedCostumeName = br.ReadString();
      PlayerProfile.ReadStringList(br, unlockedCostumes);
    }
  }

  /// <summary>
  /// The old item list; the old profile file holds none, so only its shape is kept.
  /// </summary>
  public class PlayerInventory
  {
    public class Item
    {
      public int m_Type;
      public int m_Count;
    }

    public List<Item> m_ItemList = new List<Item>();
  }
}
