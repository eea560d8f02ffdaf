/*
 * Two tests of a League race set up from race selection with Bike01 and both training intros won.
 * The first matches the player and the three bots against the race's setup data (names, vehicles,
 * lanes, start boards) and times the countdown to the race. The second taps at different moments
 * of the countdown and compares start score, start label and speed. Restarts go through
 * GameManager's SetRestartLevel, then WaitForStart, before the next Countdown.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceSetupTests : RaceTest
{
    [Fact]
    public void ThePlayerAndTheBotsAreBuiltFromTheTablesAndTheCountdownStartsTheRace()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        StartRace("League");
        var bots = Race.currentRaceSetupData.botList;
        Assert.Equal(3, bots.Count);
        Assert.Equal(3, bots.Select(b => b.Bot_Name).Distinct().Count());
        Assert.Equal("Player", Player.UserID);
        Assert.Equal(MonsterMain.ControllerType.Player, Player.controllerType);
        Assert.StartsWith("PreMotobike01", Player.monsterVehicle.vehicle.name);
        // Expected top speed is 13.5, compared to three decimal places.
        Assert.Equal(15f * 0.9f, Player.monsterStats.combinedStats.maxRunSpeed.value, 3);
        for (int i = 0; i < 3; i++)
        {
            // The loop reads racerList indexes 1 to 3 as bots, in the same order as botList.
            MonsterMain bot = Race.racerList[i + 1];
            Assert.Equal(MonsterMain.ControllerType.Bot, bot.controllerType);
            Assert.Equal(bots[i].Rider_Name, bot.UserID);
            Assert.Equal("NPC", bot.tag);
            Assert.StartsWith(bots[i].Vehicle_Prefab.Split('/').Last(), bot.monsterVehicle.vehicle.name);
            // Each racer on its own lane of the start.
            Assert.Equal((i + 1) * 2.5f, bot.transform.position.x, 3);
            // Bot i's name and rating sit on start board i + 2, so Board2 to Board4.
            Assert.Equal(bots[i].Rider_Name, Get<TextMesh>("Track/Start/Boards/Board" + (i + 2) + "/Name").text);
            Assert.Equal(bots[i].Start_Rating.ToString(), Get<TextMesh>("Track/Start/Boards/Board" + (i + 2) + "/Rating").text);
        }

        // Holding the screen starts the countdown; the race starts when it runs out.
        Run("touch 320 180", "release");
        Assert.Equal(RaceManager.RaceState.Countdown, Race.raceState);
        // The two waits bound the countdown's end: still counting at 1.85 seconds after the
        // release, racing by 2.05.
        Run("wait 1.85");
        Assert.Equal(RaceManager.RaceState.Countdown, Race.raceState);
        Assert.Equal(MonsterMain.MonsterState.RaceWait, Player.monsterState);
        Run("wait 0.2");
        Assert.Equal(RaceManager.RaceState.Race, Race.raceState);
        Assert.Equal(MonsterMain.MonsterState.RaceRunning, Player.monsterState);
        Assert.Equal("Countdown00", Get<UISprite>("Game/UI/HUD/HideableHUDContainer/Countdown").spriteName);
    }

    [Fact]
    public void TheStartBoostDependsOnTheTapsTiming()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        StartRace("League");
        // A tap just before "go": a full start score, and a faster start than the bots'.
        Countdown(1.6f);
        Assert.Equal(100, Stats.playerStartScore);
        Assert.Equal("InGame/loc_early", UIManager.Instance.multiplierStartData[0].name);
        Assert.True(Player.monsterMovement.monsterStartRace.Multiplier > 0.9f);
        // The bot's multiplier is compared exactly, with no tolerance.
        Assert.Equal(0.63f, Race.racerList[1].monsterMovement.monsterStartRace.Multiplier);
        Run("wait 1");
        // The position one second after go is the baseline the unboosted run must trail.
        float boosted = Player.transform.position.z;

        // No tap but the hold that starts the countdown (its first tenth is ignored): no start boost.
        Run("call Game GameManager SetRestartLevel false");
        WaitForStart();
        // A negative startTap makes Countdown skip the tap.
        Countdown(-1);
        Assert.Equal(0, Stats.playerStartScore);
        Assert.Equal("InGame/loc_late", UIManager.Instance.multiplierStartData[0].name);
        Assert.Equal("InGame/loc_late", UIManager.Instance.accuracyDisplay.labelLocalization.Term);
        Run("wait 1");
        // Without the boost the player is at least half a unit behind the boosted run.
        Assert.True(Player.transform.position.z < boosted - 0.5f);

        // Too early: a small boost.
        Run("call Game GameManager SetRestartLevel false");
        WaitForStart();
        // The tap comes 0.5 seconds after the hold, well before the 1.6 seconds that scored 100.
        Countdown(0.5f);
        Assert.InRange(Stats.playerStartScore, 1, 60);
    }
}
