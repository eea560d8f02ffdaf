/*
 * Tests the daily challenge: its calendar, which finishes win the day, what each day pays and what
 * happens as days pass. Finish builds the setup and stats a result screen would pass and hands
 * them to the daily manager, and then runs one frame. SetTimestamp sets the day's start time so
 * that Day + 60 seconds count as elapsed, and a frame lets the manager react. DailyRaceTests races
 * a real daily started from the calendar's play button.
 */
using System.Linq;
using OBRIFEN;
using UnityEngine;
using Xunit;

public class DailyTests : ShopTest
{
    /// <summary>
    /// Seconds in a day: 86400.
    /// </summary>
    const int Day = 24 * 3600;
    static MonsterDailyRaceManager Daily { get { return Singleton<MonsterDailyRaceManager>.Instance; } }
    static OBRIFEN_Beta.DailyRaceProgress Progress { get { return Profile.dailyProgression; } }
    static MonsterDailyChallengeReward RewardPopup { get { return Singleton<GameManager>.Instance.dailyChallengeReward; } }
    static MonsterDailyRewardScroll Calendar { get { return Find("Game/UI/Menu/DailyRewards").GetComponent<MonsterDailyRewardScroll>(); } }

    /// <summary>The result screen of a daily (or other) race: what RaceFinishResults hands the manager.</summary>
    static void Finish(string track, int position, bool crashed = false)
    {
        // Only the track, the position and the crash flag are set; position 0 is first place.
        var setup = new RaceManager.RaceSetupData();
        setup.track = Singleton<GameManager>.Instance.trackData.trackDictionary[track];
        var stats = new RaceManager.RaceSessionStats();
        stats.playerPos = position;
        stats.hasCrashed = crashed;
        Daily.OnResultScreenActivate(setup, stats);
        Engine.RunFrames(1);
    }

    /// <summary>The race selection screen's daily rewards button.</summary>
    void OpenCalendar()
    {
        // Switches to race selection only when the menu is elsewhere, so the calendar can be
        // reopened after a result.
        if (Menu.menuState != MenuMainScript.MenuState.RaceSelection) ShowRaceSelection();
        Click("Game/UI/Menu/RaceSelection/DailyRewards");
    }

    static string DayLabel(int item, string label)
    {
        return Find("Game/UI/Menu/DailyRewards/Scroll/Days/Day" + item + "/" + label).GetComponent<UILabel>().text;
    }

    [Fact]
    public void DailyWinsPayTheCalendarsRewardsDayAfterDay()
    {
        Boot();
        OpenCalendar();
        // Day 1 pays 500 coins, day 2 one spin and day 3 five gems.
        Assert.Equal("Day 1", DayLabel(1, "Title"));
        Assert.Equal("500", DayLabel(1, "Coins"));
        Assert.Equal("1", DayLabel(2, "Spins"));
        Assert.Equal("5", DayLabel(3, "Gems"));
        Assert.True(Calendar.m_PlayButton.activeSelf);
        Calendar.m_OpenClose.Close();

        // A clean first place on a daily track wins day one: 500 cash is paid and saved, and the
        // popup shows 0 gems.
        Finish("DailyTier01_01", 0);
        Assert.True(RewardPopup.gameObject.activeSelf);
        Assert.Equal("500", RewardPopup.m_LabelValueCoin.text);
        Assert.Equal("0", RewardPopup.m_LabelValueGems.text);
        Assert.Equal(500, Profile.economy.Cash);
        Assert.True(Progress.dayWon);
        Assert.Equal(500, PlayerProfilerManager.Load("default").economy.Cash);
        Click("Game/UI/Menu/DailyChallengeReward/OK");

        OpenCalendar();
        // After a win the play button stays hidden for the rest of the day.
        Assert.False(Calendar.m_PlayButton.activeSelf);
        Calendar.m_OpenClose.Close();

        // With Day + 60 seconds elapsed, progress moves to day two (index 1) and dayWon resets;
        // the next daily is then Day - 60 seconds away, within a second either way.
        SetTimestamp(Progress, "_dailyStartedTime", Day + 60);
        Engine.RunFrames(1);
        Assert.Equal(1, Progress.progress);
        Assert.False(Progress.dayWon);
        Assert.InRange(Daily.NextDailyInSeconds(), Day - 61, Day - 59);

        Finish("DailyTier01_02", 0);
        // Day two pays 750 coins and one spin: 500 + 750 = 1250 cash.
        Assert.Equal("750", RewardPopup.m_LabelValueCoin.text);
        Assert.Equal("1", RewardPopup.m_LabelValueSpins.text);
        Assert.Equal(1250, Profile.economy.Cash);
        Assert.Equal(1, Profile.economy.slotCoin);
        OpenCalendar();
        // The calendar now starts at Day 2 in its first item.
        Assert.Equal("Day 2", DayLabel(1, "Title"));
    }

    [Fact]
    public void OnlyAFirstPlaceWithoutACrashWinsTheDay()
    {
        Boot();
        // A non-daily track leaves the daily waiting to start.
        Finish("LeagueRaceTier01_02", 0);
        Assert.True(Progress.waitingToStart);

        // Any daily result starts it, but second place does not win, and neither does first place
        // with a crash.
        Finish("DailyTier01_01", 1);
        Assert.False(Progress.waitingToStart);
        Assert.False(Progress.dayWon);
        Finish("DailyTier01_01", 0, true);
        Assert.False(Progress.dayWon);
        Assert.Equal(0, Profile.economy.Cash);
        Assert.False(RewardPopup.gameObject.activeSelf);

        // The first clean win pays 500; a later loss on the same day does not clear dayWon.
        Finish("DailyTier01_01", 0);
        Finish("DailyTier01_01", 2);
        Assert.True(Progress.dayWon);
        Assert.Equal(500, Profile.economy.Cash);
    }

    [Fact]
    public void ADayNotWonWaitsButTwoDaysStartTheDailyAgain()
    {
        Boot();
        // A lost day followed by one day's wait stays on day one (progress 0) but no longer waits
        // to start.
        Finish("DailyTier01_01", 1);
        SetTimestamp(Progress, "_dailyStartedTime", Day + 60);
        Engine.RunFrames(1);
        Assert.Equal(0, Progress.progress);
        Assert.False(Progress.waitingToStart);

        Finish("DailyTier01_01", 0);
        // Even after a win, once two days have passed the daily goes back to day one, waits to
        // start, and has its win cleared.
        SetTimestamp(Progress, "_dailyStartedTime", 2 * Day + 60);
        Engine.RunFrames(1);
        Assert.Equal(0, Progress.progress);
        Assert.True(Progress.waitingToStart);
        Assert.False(Progress.dayWon);
    }

    [Fact]
    public void RewardsArePaidOnTheirDaysOnly()
    {
        Boot();
        Engine.RunFrames(1);
        // Gems are paid only on days 3 and 6, spins on days 2 and 4 (1 and 2), and day 3 pays 1000
        // coins.
        Assert.Equal(new[] { 0, 0, 5, 0, 0, 10 }, new[] { 1, 2, 3, 4, 5, 6 }.Select(Daily.m_RewardGems.GetReward));
        Assert.Equal(new[] { 0, 1, 0, 2 }, new[] { 1, 2, 3, 4 }.Select(Daily.m_RewardSpins.GetReward));
        Assert.Equal(1000, Daily.m_RewardCoins.GetReward(3));
    }
}

/// <summary>The daily challenge raced from the race selection screen: the calendar's play button
/// starts it, and the result screen pays the day's reward.</summary>
public class DailyRaceTests : RaceTest
{
    [Fact]
    public void TheCalendarsPlayButtonStartsTheDailyAndAWinPaysDayOne()
    {
        // This draw gives the daily its fastest bike (Bike05), which wins a clean race.
        UnityEngine.Random.seed = 1;
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        int fuel = Profile.economy.currentFuel;
        // Taps the tier's daily entry, then the calendar button; day one shows 500 coins.
        Run("send " + Select + "/Tiers/Tier01/Daily OnClick", "send " + Select + "/DailyRewards OnClick");
        Assert.Equal("500", Get<UILabel>("Game/UI/Menu/DailyRewards/Scroll/Days/Day1/Coins").text);
        Run("send Game/UI/Menu/DailyRewards/Play OnClick");
        Assert.True(WaitForStart());
        Assert.Equal("Daily", Race.currentRaceSetupData.track.Type);
        // Starting the daily costs one fuel.
        Assert.Equal(fuel - 1, Profile.economy.currentFuel);

        RaceWell();
        // Waits up to 30 seconds for the result screen.
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceDone, 30));
        Assert.Equal(0, Stats.playerPos);
        Assert.True(Find("Game/UI/Menu/DailyChallengeReward"));
        Assert.Equal("500", Get<UILabel>("Game/UI/Menu/DailyChallengeReward/Coins").text);
        Assert.True(Profile.dailyProgression.dayWon);
        Assert.False(Profile.dailyProgression.waitingToStart);
        Assert.Equal(500, Profile.economy.Cash);
    }
}
