/*
 * These tests drive races through the game to check the race-done screen and what a finished race
 * writes to the profile. The first wins the ladder race and follows the results, prize, payout,
 * saved profile and level-up message. The second calls SetRewards directly for each finishing
 * place. The third crashes, restarts for free, then finishes and restarts for fuel. Label reads a
 * UILabel under the results panel at Done.
 */
using System.Linq;
using OBRIFEN;
using UnityEngine;
using Xunit;

public class ResultsTests : RaceTest
{
    const string Done = "Game/UI/Menu/RaceDone";

    static string Label(string path) { return Get<UILabel>(Done + "/Results/" + path).text; }

    [Fact]
    public void AWonRaceShowsItsResultsPaysTheProfileOnceAndMovesOnToTheNextTrack()
    {
        BootToRaceSelection("Bike04", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        // Past the tutorial's ladder race (its end is the customize tutorial's window).
        Profile.gameProgression.playedTracks.Add("LadderRaceTier01_01*");
        // These 60 XP plus the win's 60 give the 120 checked at the end: one level of 100, with 20
        // left over.
        Profile.playerProgression.AwardXP(60);
        Run("send " + Select + "/Tiers/Tier01/Ladder OnClick");
        Assert.Equal("Ladder Race 1", Get<UILabel>(Select + "/Details/Title").text);
        StartRace("Ladder");
        RaceWell();
        // A false result means the menu never reached RaceDone within RunUntil's limit.
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceDone, 30));

        // The finishing order with names and times; the player won the track's first prize.
        Assert.Equal(0, Stats.playerPos);
        Assert.Equal("Player", Label("Rows/Row1/Name"));
        Assert.Equal("Spike", Label("Rows/Row2/Name"));
        Assert.Equal(Race.GetFormattedTime(Stats.resultList[1].finishtime), Label("Rows/Row2/Time"));
        Assert.True(Stats.resultList[0].finishtime < Stats.resultList[1].finishtime);
        // Only two rows are shown, the player's and one rival's.
        Assert.False(Find(Done + "/Results/Rows/Row3"));
        Assert.Equal("300", Label("Prize"));
        Assert.Equal(Race.ScoreToGold(Stats.playerStartScore).ToString(), Label("PerfectStart"));
        Assert.Equal(Race.ScoreToGold(Stats.playerJumpScore).ToString(), Label("JumpPerfection"));
        int total = Stats.rewardCashTotal;
        // The total is the 300 prize, plus the gold of the start, jump and stunt scores, plus the
        // setup's customization style bonus.
        Assert.Equal(300 + Race.ScoreToGold(Stats.playerStartScore) + Race.ScoreToGold(Stats.playerJumpScore)
            + Race.ScoreToGold(Stats.playerStuntScore) + Race.currentRaceSetupData.playerCustomizationStyleBonus, total);
        Assert.Equal(total.ToString(), Label("TotalCash"));
        Assert.Equal(60, Stats.rewardXP);
        // A won track that is not grindable is not raced again.
        Assert.False(Find(Done + "/Buttons/Restart"));

        // The wait lets the menu switch and the race's objects go before the state and the profile
        // are read.
        Run("send " + Done + "/Buttons/Next OnClick", "wait 1");
        Assert.Equal(MenuMainScript.MenuState.RaceSelection, MenuMainScript.Instance.menuState);
        // The racers, cleaned up, stop updating before they go.
        Assert.DoesNotContain(Engine.exceptions, e => (e.StackTrace ?? "").Contains("Monster"));
        Assert.Equal(total, Profile.economy.Cash);
        Assert.Contains("LadderRaceTier01_02", Profile.gameProgression.wonTracks);
        Assert.Equal("Ladder Race 2", Get<UILabel>(Select + "/Details/Title").text);
        // Loading the profile again shows that the payout and the win were stored, not only held
        // in memory.
        PlayerProfile saved = PlayerProfilerManager.Load("default");
        Assert.Equal(total, saved.economy.Cash);
        Assert.Contains("LadderRaceTier01_02", saved.gameProgression.wonTracks);

        // 120 XP: the next level (100), with its gems, and the message of the level after it with
        // the stunt that level unlocks.
        Assert.Equal(1, Profile.playerProgression.level);
        Assert.Equal(20, Profile.playerProgression.xp);
        Assert.Equal(5, Profile.economy.PremiumCash);
        Assert.True(Find("Game/UI/Menu/LevelUp"));
        Assert.Equal("2", Get<UILabel>("Game/UI/Menu/LevelUp/Level").text);
        Assert.Equal("Heel Clicker", Get<UILabel>("Game/UI/Menu/LevelUp/Stunt/Title").text);
        Assert.Equal("IcoStuntHeelClicker", Get<UISprite>("Game/UI/Menu/LevelUp/Stunt/Icon").spriteName);
        Run("send Game/UI/Menu/LevelUp/OK OnClick");
        Assert.False(Find("Game/UI/Menu/LevelUp"));
    }

    [Fact]
    public void ThePrizeAndTheXpFollowTheFinishingPlace()
    {
        BootToRaceSelection(null);
        // A bare setup on a league track is all SetRewards needs here; no race is run.
        Race.currentRaceSetupData = new RaceManager.RaceSetupData { track = GameManager.Instance.trackData.trackDictionary["LeagueRaceTier01_02"] };
        Race.currentRaceSetupData.playerCustomizationStyleBonus = 7;
        int[] cash = new int[4];
        int[] xp = new int[4];
        for (int place = 0; place < 4; place++)
        {
            // Reset clears the previous place's figures, so the jump score of 95 is set again
            // after it and each place is measured alone.
            Stats.Reset();
            Stats.playerJumpScore = 95;
            Race.SetRewards(30f, place);
            cash[place] = Stats.rewardCashTotal;
            xp[place] = Stats.rewardXP;
        }
        // First, second, third prizes, then none; the style bonus and the score's gold (95 / 10
        // rounded up) for every place; XP for the winner only.
        Assert.Equal(new[] { 300 + 17, 200 + 17, 100 + 17, 17 }, cash);
        Assert.Equal(new[] { 60, 0, 0, 0 }, xp);
    }

    [Fact]
    public void ACrashPaysNothingAndItsRestartIsFreeButAFinishedGrindableRaceRestartsForFuel()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        Profile.gameProgression.playedTracks.Add("TrainingRaceIntro03*");
        StartRace("Training");
        // After the start 9 fuel is left; the restart after the crash keeps it at 9, and the
        // restart of the finished race brings it to 8.
        Assert.Equal("TrainingTier01", Application.loadedLevelName);
        Assert.Equal(9, Profile.economy.currentFuel);
        Countdown();
        Assert.True(RunUntil(() => Player.monsterState == MonsterMain.MonsterState.RaceCrashed, 10));
        // A tap after the crash goes straight to the results.
        Tap();
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceDone, 2));
        Assert.Equal(0, Stats.rewardCashTotal);
        // The row is found from the player's zero-based position, so it is Row position + 1.
        Assert.Equal("Crashed", Get<UILabel>(Done + "/Results/Rows/Row" + (Stats.GetPlayerRaceResult().position + 1) + "/Time").text);
        Assert.Equal("0", Label("JumpPerfection"));

        Run("send " + Done + "/Buttons/Restart OnClick");
        Assert.True(WaitForStart());
        // The crash restart cost no fuel and paid no cash; the track counts as played but not as
        // won.
        Assert.Equal(9, Profile.economy.currentFuel);
        Assert.Equal(0, Profile.economy.Cash);
        Assert.DoesNotContain("TrainingTier01", Profile.gameProgression.wonTracks);
        Assert.Contains("TrainingTier01", Profile.gameProgression.playedTracks);

        RaceWell();
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceDone, 30));
        // This time the race is finished, and Restart is shown, unlike after the ladder win.
        Assert.True(Find(Done + "/Buttons/Restart"));
        Run("send " + Done + "/Buttons/Restart OnClick");
        // The finished race has been paid by the time Restart is pressed.
        Assert.True(Profile.economy.Cash > 0);
        Assert.True(WaitForStart());
        Assert.Equal("TrainingTier01", Application.loadedLevelName);
        Assert.Equal(8, Profile.economy.currentFuel);
    }
}
