// Races run as the player runs them: the race selection screen, the race button, the level's track,
// taps on the screen (away from any widget: the UI root takes them) and the HUD's boost button.
using System;
using UnityEngine;

public abstract class RaceTest : GameTest
{
    protected const string Select = "Game/UI/Menu/RaceSelection";

    protected static RaceManager Race { get { return RaceManager.Instance; } }
    protected static MonsterMain Player { get { return RaceManager.Instance.GetPlayerRacer(); } }
    protected static RaceManager.RaceSessionStats Stats { get { return RaceManager.Instance.raceSessionStats; } }

    /// <summary>Boots a player of the given level who has won the given tracks (and so is past the
    /// race tutorials) and owns the given bike, and opens the race selection screen.</summary>
    protected void BootToRaceSelection(string bike, int level = 0, params string[] wonTracks)
    {
        Boot();
        while (Profile.playerProgression.level < level) Profile.playerProgression.DoLevelUp(0);
        foreach (string t in wonTracks) Profile.gameProgression.wonTracks.Add(t);
        if (wonTracks.Length > 0)
        {
            foreach (string t in new[] { "TrainingIntroTutorial", "LeagueIntroTutorial", "LadderIntroTutorial" }) TutorialManager.SetTutorialCompleted(t);
            Profile.tutorialProgression.tutorialModeActive = false;
        }
        if (bike != null)
        {
            Profile.vehicleDatabase.UnlockVehicle(bike);
            Profile.vehicleDatabase.EquipVehicle(bike);
        }
        // The server is not there: its error message is closed first.
        Run("send Game/UI/MessageBox/OK OnClick", "call Game/UI/Menu MenuMainScript SwitchState MonsterSelected");
        OpenRaceSelection();
    }

    /// <summary>The garage screen's race button.</summary>
    protected void OpenRaceSelection() { Run("send Game/UI/Menu/RaceButton OnClick"); }

    /// <summary>Picks a race type on the shown tier and presses the race button.</summary>
    protected void StartRace(string type)
    {
        Run("send " + Select + "/Tiers/" + Profile.gameProgression.lastPlayedTier + "/" + type + " OnClick",
            "send " + Select + "/Details/Race OnClick");
        WaitForStart();
    }

    /// <summary>Runs until the race waits for its start (false after 10 seconds).</summary>
    protected static bool WaitForStart()
    {
        return RunUntil(() => Race.raceState == RaceManager.RaceState.WaitingToStart, 10);
    }

    /// <summary>Holds the screen to start the countdown, then taps startTap seconds later (a
    /// negative value: no tap), and runs until the race is on.</summary>
    protected void Countdown(float startTap = 1.7f)
    {
        CloseTutorialWindow();
        Run("touch 320 180", "release");
        CloseTutorialWindow();
        if (startTap >= 0) Run("wait " + startTap.ToString(System.Globalization.CultureInfo.InvariantCulture), "touch 320 180", "release");
        RunUntil(() => Race.raceState == RaceManager.RaceState.Race, 5);
    }

    protected void Tap() { Run("touch 320 180", "release"); }

    /// <summary>A tap in the boost area's win zone: the top speed the challenge loop needs.</summary>
    protected void Boost() { DriveTo(24.8f); Tap(); }

    /// <summary>Races cleanly: a start on time, the jump's win zone.</summary>
    protected void RaceWell()
    {
        Countdown();
        DriveTo(58.8f);
        Tap();
    }

    /// <summary>In a tutorial race: OK on the window that holds the race (the start windows).</summary>
    protected void CloseTutorialWindow()
    {
        if (!TutorialManager.Instance.tutorialWindow) return;
        foreach (TutorialWidget w in Find("Game/UI/Tutorials").GetComponentsInChildren<TutorialWidget>())
            Run("send Game/UI/Tutorials/" + w.name + "/OK OnClick");
    }

    /// <summary>Runs frames until the condition holds (false after the time given).</summary>
    protected static bool RunUntil(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds / Engine.frameTime; i++)
        {
            if (done()) return true;
            Engine.RunFrames(1);
        }
        return done();
    }

    /// <summary>Runs until the player's front (its body is two units long) is past z.</summary>
    protected static bool DriveTo(float z, float seconds = 10) { return RunUntil(() => Player.transform.position.z + 1f > z, seconds); }

    protected static GameObject Find(string path) { return GameObject.Find(path); }
    protected static T Get<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }
}
