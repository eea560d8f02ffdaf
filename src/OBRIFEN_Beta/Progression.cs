using System.Collections.Generic;
using System.IO;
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
    /// Six Int64 counters in a fixed order; reordering shifts every later block in the profile.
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
    /// Replaces the current list rather than appending, so loading twice leaves no duplicates. A
    /// count of zero or less yields an empty list.
    /// </summary>
    public void Load(BinaryReader br)
    {
      selectedVehicleName = br.ReadString();

      int count = br.ReadInt32();

      unlockedVehicles.Clear();
      for (int i = 0; i < count; i++)
      {
        VehicleProfile vp = new VehicleProfile();

        // Each vehicle record has a variable length, so records must be read one after another in
        // file order.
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
    /// Only level and the current-level XP are read; xpTotalEarned stays at its default.
    /// </summary>
    public void Load(BinaryReader br)
    {
      _level = br.ReadInt32();
      _xpCurrentLevel = br.ReadInt32();
      _freeTuneUpUsed = br.ReadBoolean();
      _freeRefuelUsed = br.ReadBoolean();
      _freeUpgradeUsed = br.ReadBoolean();
      _freeDeliveryUsed = br.ReadBoolean();
      // The stunt list is written as an Int32 count followed by that many strings.
      PlayerProfile.ReadStringList(br, unlockedStunts);
    }
  }

  public class GameProgression
  {
    private string _lastPlayedTier = string.Empty;
    public List<string> wonTracks = new List<string>();
    public List<string> playedTracks = new List<string>();

    public string lastPlayedTier
    {
      get { return _lastPlayedTier; }
      set { _lastPlayedTier = value; }
    }

    /// <summary>
    /// Both track lists are cleared before reading, so lists from a previous load never carry over.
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
    private int _progress;
    private int _trackIndex;
    private long _dailyStartedTime;
    /// <summary>
    /// Defaults to true until a load overwrites it.
    /// </summary>
    private bool _waitingToStart = true;
    private bool _dayWon;

    public int progress
    {
      get { return _progress; }
    }

    public int trackIndex
    {
      get { return _trackIndex; }
    }

    public long dailyStartedTime
    {
      get { return _dailyStartedTime; }
    }

    public bool waitingToStart
    {
      get { return _waitingToStart; }
    }

    public bool dayWon
    {
      get { return _dayWon; }
    }

    /// <summary>
    /// Progress and trackIndex are taken as stored; no range check is applied here.
    /// </summary>
    public void Load(BinaryReader br)
    {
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

    public void Load(BinaryReader br)
    {
      // The flag is read before the list, so it must be written first.
      tutorialModeActive = br.ReadBoolean();
      PlayerProfile.ReadStringList(br, tutorialList);
    }
  }
}
