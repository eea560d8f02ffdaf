// Pause: the HUD's pause button and the pause screen (resume, retry, quit), the app
// losing focus or going to the background (the host's pause and resume), the come-back reward
// and the local notifications scheduled while the app is away.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PauseTests : RaceTest
{
    const string Pause = "Game/UI/HUD/Pause";
    const string Confirm = "Game/UI/Menu/Popups/Confirmation";

    static AndroidNotificationManager Notifications { get { return SA_Singleton<AndroidNotificationManager>.instance; } }

    void BootToRace()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        StartRace("Training");
        Countdown();
        Engine.RunSeconds(0.5f);
    }

    [Fact]
    public void APausedRaceStandsStillResumesRetriesForFreeAndQuitsWithoutItsPrize()
    {
        BootToRace();
        string track = Application.loadedLevelName;
        int fuel = Profile.economy.currentFuel;
        Run("send Game/UI/HUD/PauseButton OnPress true", "send Game/UI/HUD/PauseButton OnPress false");
        Assert.True(Find(Pause));
        Assert.True(Find(Pause + "/Buttons/Retry") && Find(Pause + "/Buttons/Quit"));
        Assert.False(Find("Game/UI/HUD/PauseButton"));
        float timer = Race.raceTimer;
        Vector3 at = Player.transform.position;
        Engine.RunSeconds(1f);
        Assert.Equal(timer, Race.raceTimer);
        Assert.Equal(at, Player.transform.position);
        Assert.False(Find("Game/UI/HUD/HideableHUDContainer"));

        Run("send " + Pause + "/Buttons/Resume OnClick");
        Assert.False(Find(Pause));
        Engine.RunSeconds(0.5f);
        Assert.True(Race.raceTimer > timer);
        Assert.True(Player.transform.position.z > at.z);
        Assert.True(Find("Game/UI/HUD/PauseButton"));

        // Retry asks first; no leaves the race paused.
        Run("send Game/UI/HUD/PauseButton OnPress true", "send " + Pause + "/Buttons/Retry OnClick");
        Assert.Equal("Quit this race? Your progress in it will be lost.", Get<UILabel>(Confirm + "/Label").text);
        Run("send " + Confirm + "/No OnClick");
        Assert.True(Find(Pause));
        Assert.True(GameManager.Instance.IsGamePaused());
        // A retry in the middle of the race is free: the same track again, the fuel kept.
        Run("send " + Pause + "/Buttons/Retry OnClick", "send " + Confirm + "/Yes OnClick");
        Assert.False(Find(Pause));
        Assert.True(WaitForStart());
        Assert.Equal(track, Application.loadedLevelName);
        Assert.Equal(fuel, Profile.economy.currentFuel);
        Assert.Equal(0f, Race.raceTimer);

        Countdown();
        Engine.RunSeconds(0.5f);
        Run("send Game/UI/HUD/PauseButton OnPress true", "send " + Pause + "/Buttons/Quit OnClick", "send " + Confirm + "/Yes OnClick");
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceSelection, 5));
        Assert.Equal(RaceManager.RaceState.Inactive, Race.raceState);
        Assert.False(GameManager.Instance.IsGamePaused());
        Assert.Equal(fuel, Profile.economy.currentFuel);
        Assert.Equal(0, Profile.economy.Cash);
        Assert.Contains(Stats.raceName, Profile.gameProgression.playedTracks);
        Assert.DoesNotContain(Stats.raceName, Profile.gameProgression.wonTracks);
    }

    [Fact]
    public void ARetryOnceThePlayerIsOverTheLineCostsTheTracksFuel()
    {
        BootToRaceSelection("Bike04", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        Profile.gameProgression.playedTracks.Add("LadderRaceTier01_01*");
        Profile.economy.UseFuel(9);
        StartRace("Ladder");
        Assert.Equal(0, Profile.economy.currentFuel);
        RaceWell();
        // Over the line the pause button is gone; the keyboard's pause key still pauses.
        Assert.True(RunUntil(() => Stats.GetPlayerRaceResult() != null, 30));
        Assert.False(Find("Game/UI/HUD/PauseButton"));
        Run("key Pause");
        Assert.True(Find(Pause));
        // No fuel: the fuel message, and the race stays paused.
        Run("send " + Pause + "/Buttons/Retry OnClick", "send " + Confirm + "/Yes OnClick");
        Assert.True(Find("Game/UI/Menu/FuelPopup"));
        Assert.True(GameManager.Instance.IsGamePaused());
        Assert.Equal(RaceManager.RaceState.FinishLine, Race.raceState);
        // With a unit of fuel the retry takes it.
        Profile.economy.AddFuel(1, 10, false);
        Run("send " + Pause + "/Buttons/Retry OnClick", "send " + Confirm + "/Yes OnClick");
        Assert.True(WaitForStart());
        Assert.Equal(0, Profile.economy.currentFuel);
        Assert.Equal("LadderRaceTier01_02", Stats.raceName);
    }

    [Fact]
    public void TheAppLeavingPausesOnlyARunningRaceAndSchedulesRemindersThatItsReturnCancels()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        // Low on fuel (3 of 10 once the race is paid): the full tank is announced too.
        Profile.economy.UseFuel(6);
        Engine.RunFrames(1);
        StartRace("Training");
        // The countdown goes on through a focus loss.
        Run("touch 320 180", "release", "pause", "resume");
        Assert.False(Find(Pause));
        Assert.Equal(RaceManager.RaceState.Countdown, Race.raceState);
        RunUntil(() => Race.raceState == RaceManager.RaceState.Race, 5);

        Run("pause");
        Assert.True(GameManager.Instance.IsGamePaused());
        var scheduled = Notifications.scheduledNotifications.OrderBy(n => n.fireTime).ToList();
        Assert.Equal(new[] { "Fuel full", "Come back!" }, scheduled.Select(n => n.title));
        Assert.Equal("Your monster truck misses you. Come back and race!", scheduled[1].message);
        Assert.Equal("Your fuel tank is full. Time to race!", scheduled[0].message);
        Assert.InRange((scheduled[1].fireTime - DateTime.Now).TotalHours, 23.9, 24);
        Run("resume");
        Assert.Empty(Notifications.scheduledNotifications);
        Assert.True(Find(Pause));
        Assert.Equal(RaceManager.RaceState.Race, Race.raceState);
        Run("send " + Pause + "/Buttons/Resume OnClick");

        // Back in the menus with a fuller tank, going away schedules the reminder alone.
        Run("send Game/UI/HUD/PauseButton OnPress true", "send " + Pause + "/Buttons/Quit OnClick", "send " + Confirm + "/Yes OnClick");
        Profile.economy.AddFuel(6, 10, false);
        Engine.RunSeconds(2f);
        Run("pause");
        Assert.Equal("Come back!", Notifications.scheduledNotifications.Single().title);
        Assert.False(GameManager.Instance.IsGamePaused());
        Run("resume");
    }

    [Fact]
    public void OnlyAnAbsenceLongerThanADayIsRewardedAndOnlyOnce()
    {
        Boot();
        Run("send Game/UI/MessageBox/OK OnClick");
        Assert.True(GameManager.Instance.m_InitialComeBackChecked);

        // 23 hours away: nothing.
        Run("pause");
        PlayerPrefs.SetString(GameManager.m_LastPauseTickString, DateTime.Now.AddHours(-23).Ticks.ToString());
        Run("resume");
        Assert.Equal(0, Profile.economy.Cash);
        Assert.False(Find("Game/UI/MessageBox"));

        // 25 hours away: the welcome back message and its cash, once.
        Run("pause");
        PlayerPrefs.SetString(GameManager.m_LastPauseTickString, DateTime.Now.AddHours(-25).Ticks.ToString());
        Run("resume");
        Assert.Equal(500, Profile.economy.Cash);
        Assert.Equal("Welcome back! Here is 500 cash for you.", Get<UILabel>("Game/UI/MessageBox/Label").text);
        Run("send Game/UI/MessageBox/OK OnClick", "pause", "resume");
        Assert.Equal(500, Profile.economy.Cash);

        // The next start of the app, two days after the player left it: rewarded at boot.
        Run("pause");
        PlayerPrefs.SetString(GameManager.m_LastPauseTickString, DateTime.Now.AddDays(-2).Ticks.ToString());
        Engine.Reset();
        Boot();
        Assert.Equal(1000, Profile.economy.Cash);
    }

    [Fact]
    public void InTutorialModeAFocusLossPausesTheRaceWithResumeOnly()
    {
        Boot();
        Run("send Game/UI/MessageBox/OK OnClick");
        GameManager.Instance.LoadLevel("TrainingRaceIntro01", false);
        WaitForStart();
        Countdown();
        Assert.False(Find("Game/UI/HUD/PauseButton"));
        Run("pause", "resume");
        Assert.True(Find(Pause + "/Buttons/Resume"));
        Assert.False(Find(Pause + "/Buttons/Retry"));
        Assert.False(Find(Pause + "/Buttons/Quit"));
    }
}
