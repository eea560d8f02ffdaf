// Tutorials: the start screen's Play runs the tutorial: the first two races with their
// windows, the dealer, the tier map, upgrade and customize tutorials that the tutorial races' end
// windows lead to, each step saved on the profile, and their one-time rewards.
using System.Linq;
using OBRIFEN;
using UnityEngine;
using Xunit;

public class TutorialTests : RaceTest
{
    const string Windows = "Game/UI/Tutorials/";

    static bool Shown(string window) { return Find(Windows + window) != null; }
    void Ok(string window) { Run("send " + Windows + window + "/OK OnClick"); }
    static bool Done(string step) { return PlayerProfilerManager.Load("default").tutorialProgression.IsTutorialCompleted(step); }

    /// <summary>A start on time and the jump's win zone, then on until the end window (taps
    /// cut the finish's slow motion and the podium short).</summary>
    void RaceTo(string endWindow, float seconds = 30)
    {
        RaceWell();
        Assert.True(RunUntil(() => Race.raceState == RaceManager.RaceState.FinishLine, seconds));
        Tap();
        Assert.True(RunUntil(() => Race.raceState == RaceManager.RaceState.Outro, 10));
        Tap();
        Assert.True(RunUntil(() => Shown(endWindow), 5));
    }

    /// <summary>A new player with the given steps done (and their races won or played).</summary>
    void BootAt(params string[] steps)
    {
        Boot();
        Run("send Game/UI/MessageBox/OK OnClick");
        foreach (string s in steps) TutorialManager.SetTutorialCompleted(s);
    }

    [Fact]
    public void PlayRunsTheFirstRaceWithItsWindowsAndTheSecondRaceThatLeadsToTheDealer()
    {
        BootAt();
        Run("send Game/UI/Menu/Start/Play OnClick");
        Assert.True(WaitForStart());
        Assert.Equal("TrainingRaceIntro01", Application.loadedLevelName);
        // The start window holds the race; then the finger shows where to hold.
        Assert.True(Shown("THTapToStart"));
        Assert.Equal("Race official", Get<UILabel>(Windows + "THTapToStart/Portrait/Name").text);
        Assert.True(GameManager.Instance.IsGamePaused());
        Ok("THTapToStart");
        Assert.False(GameManager.Instance.IsGamePaused());
        Assert.True(Find("Game/UI/HUD/TutorialFinger"));
        // Holding opens the start timing window, and the countdown waits for it.
        Run("touch 320 180", "release", "wait 1");
        Assert.True(Shown("THStartTiming"));
        Assert.Equal(Race.countdown, Race.countdownCurrent);
        Ok("THStartTiming");
        Run("wait 1.7", "touch 320 180", "release");
        Assert.True(RunUntil(() => Race.raceState == RaceManager.RaceState.Race, 2));
        // The finger over the jump's win zone.
        Assert.True(RunUntil(() => Find("Game/UI/HUD/TutorialFinger"), 10));
        Assert.InRange(Player.transform.position.z, 54.5f, 58f);
        DriveTo(58.8f);
        Tap();
        Assert.True(DriveTo(70));
        Assert.False(Find("Game/UI/HUD/TutorialFinger"));

        // The end window, not the results; its OK pays the race and starts the second one.
        Assert.True(RunUntil(() => Shown("TWFirstRaceCompl"), 20));
        Assert.NotEqual(MenuMainScript.MenuState.RaceDone, MenuMainScript.Instance.menuState);
        int prize = Stats.rewardCashTotal;
        Assert.True(prize >= 600);
        Ok("TWFirstRaceCompl");
        Assert.True(Done("FirstTutorialRace"));
        Assert.Equal(prize, Profile.economy.Cash);
        Assert.True(WaitForStart());
        Assert.Equal("TrainingRaceIntro02", Application.loadedLevelName);
        Assert.Equal(2, Race.racerList.Count);

        // The rival window; no start finger or start timing window any more.
        Assert.True(Shown("THRival"));
        Ok("THRival");
        Assert.False(Find("Game/UI/HUD/TutorialFinger"));
        Run("touch 320 180", "release");
        Assert.False(Shown("THStartTiming"));
        Run("wait 1.7", "touch 320 180", "release");
        DriveTo(58.8f);
        Tap();
        Assert.True(RunUntil(() => Shown("TWSecondRaceWon"), 20));
        Ok("TWSecondRaceWon");
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.BikeDealerStart, 5));
        Assert.True(Done("SecondTutorialRace"));
        Assert.True(Shown("TWMoneyGained"));
        Assert.True(Shown("THBuyBike"));
        Assert.True(Profile.economy.Cash >= 1200);
    }

    [Fact]
    public void TheTierMapAndUpgradeTutorialsFollowTheTutorialsTrainingAndLeagueRaces()
    {
        // The bike bought after the second race: the window that sends the player to the tier map.
        BootAt("FirstTutorialRace", "SecondTutorialRace");
        Profile.gameProgression.wonTracks.AddRange(new[] { "TrainingRaceIntro01", "TrainingRaceIntro02" });
        Profile.vehicleDatabase.UnlockVehicle("Bike01");
        Profile.vehicleDatabase.EquipVehicle("Bike01");
        Engine.RunFrames(1);
        Assert.True(Shown("TWToTheTierMap"));
        Assert.True(Done("BuyBikeTutorial"));
        Ok("TWToTheTierMap");
        Assert.Equal(MenuMainScript.MenuState.RaceSelection, MenuMainScript.Instance.menuState);
        // Only the training can be picked; its hint goes with the race button.
        Assert.True(Shown("THTrainingSelect"));
        Assert.True(Get<BoxCollider>(Select + "/Tiers/Tier01/Training").enabled);
        Assert.False(Get<BoxCollider>(Select + "/Tiers/Tier01/League").enabled);
        Run("send " + Select + "/Details/Race OnClick");
        Assert.False(Shown("THTrainingSelect"));
        Assert.True(WaitForStart());
        Assert.Equal("TrainingRaceIntro03", Application.loadedLevelName);
        RaceTo("TWToTheTierMapRace");
        Ok("TWToTheTierMapRace");
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceSelection, 5));
        Assert.True(Done("TrainingIntroTutorial"));
        Assert.True(Shown("THLeagueSelect"));

        // The league race ends in the upgrade window (its text by the place), which opens the
        // upgrades on the boost part.
        Run("send " + Select + "/Details/Race OnClick");
        Assert.True(WaitForStart());
        Assert.Equal("LeagueRaceTier01_01", Application.loadedLevelName);
        RaceTo("TWUpgradeMenu", 40);
        Assert.Equal(Stats.playerPos == 0 ? "Well done! Win races to earn cash for more upgrades." : "Upgrade your bike's parts here to make it faster.",
            Get<UILabel>(Windows + "TWUpgradeMenu/TutorialText").text);
        Ok("TWUpgradeMenu");
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.MonsterUpgrading, 5));
        Assert.True(Done("LeagueIntroTutorial"));
        Assert.True(Shown("TWBoost") && Shown("THBuyBoost"));
        Ok("TWBoost");
        Run("send Game/UI/Menu/Upgrade/Buy/Single/Buy OnClick", "send Game/UI/Menu/Popups/PurchaseConfirmation/Accept OnClick", "wait 0.1");
        Assert.True(Profile.vehicleDatabase.GetActiveVehicleProfile().GetPartType("Boost").eqIdx > 0);
        Assert.True(Done("BuyBoostTutorial"));
        Assert.True(Shown("TWToTheTierMap"));
        Ok("TWToTheTierMap");
        Assert.True(Shown("THLadderSelect"));
        Assert.False(Shown("THBuyBoost"));
    }

    [Fact]
    public void TheLadderRaceTeachesTheBoostAndTheCustomizeTutorialEndsTheTutorialWithItsGems()
    {
        BootAt("FirstTutorialRace", "SecondTutorialRace", "BuyBikeTutorial", "TrainingIntroTutorial", "LeagueIntroTutorial", "BuyBoostTutorial");
        Profile.gameProgression.wonTracks.AddRange(new[] { "TrainingRaceIntro01", "TrainingRaceIntro02" });
        Profile.gameProgression.playedTracks.AddRange(new[] { "TrainingRaceIntro03*", "LeagueRaceTier01_01*" });
        Profile.vehicleDatabase.UnlockVehicle("Bike01");
        Profile.vehicleDatabase.EquipVehicle("Bike01");
        Profile.vehicleDatabase.UnlockVehicleUpgrade("Bike01", "Boost", 1);
        Profile.vehicleDatabase.EquipVehicleUpgrade("Bike01", "Boost", 1);
        long gems = Profile.economy.PremiumCash;
        // Play goes on with the tutorial: the ladder on the tier map.
        Run("send Game/UI/Menu/Start/Play OnClick");
        Assert.Equal(MenuMainScript.MenuState.RaceSelection, MenuMainScript.Instance.menuState);
        Assert.True(Shown("THLadderSelect"));
        Run("send " + Select + "/Details/Race OnClick");
        Assert.True(WaitForStart());
        Assert.Equal("LadderRaceTier01_01", Application.loadedLevelName);
        RaceWell();
        // The boost window where the meter has filled (Boost 1's charge): its OK boosts.
        Assert.True(RunUntil(() => Shown("THBoost"), 100));
        Assert.True(GameManager.Instance.IsGamePaused());
        Ok("THBoost");
        Assert.True(Player.monsterMovement.boost.isActive());
        Assert.True(RunUntil(() => Find("Game/UI/HUD/TutorialFinger"), 3));

        // The end window: the 2 gems, once, and the customize screen with the last window.
        Assert.True(RunUntil(() => Shown("TWCustomization"), 30));
        Ok("TWCustomization");
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.MonsterCustomizing, 5));
        Assert.Equal(gems + 2, Profile.economy.PremiumCash);
        Assert.True(Done("LadderIntroTutorial") && Done("GemsAward"));
        Assert.True(Shown("TWTutorialDone"));
        Ok("TWTutorialDone");
        Assert.True(Shown("THCustomizeAndroidBack"));
        // Leaving the screen ends the tutorial: its hint goes, the menus are the player's.
        Run("key Escape", "wait 0.5");
        Assert.Equal(MenuMainScript.MenuState.MonsterSelected, MenuMainScript.Instance.menuState);
        Assert.False(Shown("THCustomizeAndroidBack"));
        Assert.True(Done("CustomizeTutorial"));
        Assert.False(PlayerProfilerManager.Load("default").tutorialProgression.tutorialModeActive);
        Assert.Equal(gems + 2, Profile.economy.PremiumCash);
    }

    [Fact]
    public void ACrashInTheFirstRaceOffersAFreeRetry()
    {
        BootAt();
        Run("send Game/UI/Menu/Start/Play OnClick");
        Assert.True(WaitForStart());
        Countdown();
        // No tap at the jump: a crash, and a tap ends the race.
        Assert.True(RunUntil(() => Player.monsterState == MonsterMain.MonsterState.RaceCrashed, 10));
        Tap();
        Assert.True(RunUntil(() => Shown("TWFail"), 2));
        Assert.False(Shown("TWFirstRaceCompl"));
        Ok("TWFail");
        Assert.True(WaitForStart());
        Assert.Equal("TrainingRaceIntro01", Application.loadedLevelName);
        Assert.Equal(10, Profile.economy.currentFuel);
        Assert.Equal(0, Profile.economy.Cash);
        Assert.False(Done("FirstTutorialRace"));
        Assert.True(Shown("THTapToStart"));
    }

    [Fact]
    public void PlayTakesAReturningPlayerToTheirStepAndPaysAStuckPlayerOnce()
    {
        // Gone after the tutorial's training race but before its end window: no cash, the race
        // played. Play pays 2000 once, counts the step done and goes on to the league.
        BootAt("FirstTutorialRace", "SecondTutorialRace", "BuyBikeTutorial");
        Profile.gameProgression.wonTracks.AddRange(new[] { "TrainingRaceIntro01", "TrainingRaceIntro02" });
        Profile.gameProgression.playedTracks.Add("TrainingRaceIntro03*");
        Profile.vehicleDatabase.UnlockVehicle("Bike01");
        Profile.vehicleDatabase.EquipVehicle("Bike01");
        Run("send Game/UI/Menu/Start/Play OnClick");
        Assert.Equal(2000, Profile.economy.Cash);
        Assert.True(Done("TrainingIntroTutorial"));
        Assert.Equal(MenuMainScript.MenuState.RaceSelection, MenuMainScript.Instance.menuState);
        Assert.True(Shown("THLeagueSelect"));
        // Low on fuel on the tier map: the fuel hint, once.
        Profile.economy.UseFuel(7);
        Engine.RunFrames(1);
        Assert.True(Shown("THFuel"));
        Ok("THFuel");
        Assert.True(Done("FriendFuelTutorial"));
        Run("call Game/UI/Menu MenuMainScript SwitchState Start", "send Game/UI/Menu/Start/Play OnClick");
        Assert.Equal(2000, Profile.economy.Cash);
        Assert.False(Shown("THFuel"));

        // At the boost step Play opens the upgrades with the boost window; at the last step, the
        // customize screen with the back hint.
        TutorialManager.SetTutorialCompleted("LeagueIntroTutorial");
        Run("call Game/UI/Menu MenuMainScript SwitchState Start", "send Game/UI/Menu/Start/Play OnClick");
        Assert.Equal(MenuMainScript.MenuState.MonsterUpgrading, MenuMainScript.Instance.menuState);
        Assert.True(Shown("TWBoost"));
        foreach (string step in new[] { "BuyBoostTutorial", "LadderIntroTutorial" }) TutorialManager.SetTutorialCompleted(step);
        Run("call Game/UI/Menu MenuMainScript SwitchState Start", "send Game/UI/Menu/Start/Play OnClick");
        Assert.Equal(MenuMainScript.MenuState.MonsterCustomizing, MenuMainScript.Instance.menuState);
        Assert.True(Shown("THCustomizeAndroidBack"));
    }
}
