using OBRIFEN;
using UnityEngine;
using Xunit;

public class DrivingTests : RaceTest
{
    const string Course = "Track/Course";

    void Restart()
    {
        // A moment after the last race's end (its slow motion is over), as a player restarts.
        Run("wait 1", "call Game GameManager SetRestartLevel false");
        WaitForStart();
        Countdown();
    }

    [Fact]
    public void ATapInTheJumpsWinZoneJumpsAlongTheCurveScoresAndLands()
    {
        BootToRaceSelection(null);
        StartRace("Training");
        Countdown();
        Assert.True(DriveTo(58.8f));
        Tap();
        // The press picks the jump; it takes off from the obstacle's end.
        Assert.True(Player.monsterMovement.jumpSettingsReady);
        Assert.Equal(1, Stats.jumpsComplete);
        Assert.InRange(Stats.playerJumpScore, 75, 100);
        Assert.True(RunUntil(() => Player.monsterMovement.heightState == MonsterMovement.EHeightState.jumping, 1));
        float top = 0, takeoff = Player.transform.position.z;
        Assert.True(RunUntil(() =>
        {
            top = Mathf.Max(top, Player.transform.position.y);
            return Player.monsterMovement.heightState == MonsterMovement.EHeightState.grounded;
        }, 5));
        // The good jump's curve: 20 units long, 4 high.
        Assert.InRange(top, 3.8f, 4.05f);
        Assert.InRange(Player.transform.position.z, 79f, 82f);
        Assert.InRange(takeoff, 58f, 61f);
        Assert.Equal(MonsterMain.MonsterState.RaceRunning, Player.monsterState);
        // Fast enough: the smash obstacle's log stays up and the racer drives under it.
        Assert.True(DriveTo(110));
        Assert.Equal(MonsterMain.MonsterState.RaceRunning, Player.monsterState);
        Assert.False(Stats.hasCrashed);
    }

    [Fact]
    public void ATapBeforeTheWinZoneOrNoneFailsTheJumpAndCrashes()
    {
        BootToRaceSelection(null);
        StartRace("Training");
        Countdown();
        Assert.True(DriveTo(53.5f));
        Tap();
        Assert.True(Player.monsterMovement.wasFailJump());
        Assert.True(RunUntil(() => Player.monsterState == MonsterMain.MonsterState.RaceCrashed, 5));
        Assert.InRange(Player.transform.position.z, 66f, 70f);
        Assert.True(Stats.hasCrashed);
        Assert.Equal(0, Stats.playerJumpScore);

        Restart();
        Assert.True(RunUntil(() => Player.monsterState == MonsterMain.MonsterState.RaceCrashed, 10));
        Assert.InRange(Player.transform.position.z, 66f, 70f);
        Assert.Equal(1, Stats.jumpsComplete);
        Assert.Equal(0, Stats.playerJumpScore);
    }

    [Fact]
    public void AStuntTappedInTheAirIsWonAndAMissedOneFailsWithoutACrash()
    {
        BootToRaceSelection(null);
        StartRace("Training");
        RaceWell();
        Assert.True(DriveTo(67.5f));
        Tap();
        Assert.True(Player.monsterStunt.stuntActive);
        Assert.InRange(Stats.playerStuntScore, 50, 100);
        Assert.True(DriveTo(80));
        Assert.False(Player.monsterStunt.stuntActive);
        Assert.Equal(0, Stats.stuntFail);
        Assert.True(Stats.stuntWin > 0);

        Restart();
        DriveTo(58.8f);
        Tap();
        Assert.True(DriveTo(80));
        Assert.Equal(1, Stats.stuntFail);
        Assert.Equal(0, Stats.playerStuntScore);
        Assert.Equal(MonsterMain.MonsterState.RaceRunning, Player.monsterState);
    }

    [Fact]
    public void ATapInTheBoostAreaAddsTopSpeedByItsAccuracy()
    {
        BootToRaceSelection(null);
        StartRace("Training");
        Countdown();
        float top = Player.monsterStats.combinedStats.maxRunSpeed.value;
        Assert.True(DriveTo(24.8f));
        Tap();
        Assert.InRange(Stats.playerStuntScore, 60, 100);
        float expected = top + Stats.playerStuntScore / 100f * 3f * GameManager.Instance.globalModifiers.speedModifier;
        Assert.Equal(expected, Player.monsterStats.combinedStats.maxRunSpeed.value, 1);

        // Leaving the area without a tap is a miss: no score, no speed.
        Restart();
        Assert.True(DriveTo(30));
        Assert.Equal(0, Stats.playerStuntScore);
        Assert.Equal(top, Player.monsterStats.combinedStats.maxRunSpeed.value, 3);
    }

    [Fact]
    public void TheBoostMeterChargesAndTheBoostButtonSpeedsUpWhenItIsFull()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        // The boost part bought and fitted, and one boost refill.
        Profile.vehicleDatabase.UnlockVehicleUpgrade("Bike01", "Boost", 1);
        Profile.vehicleDatabase.EquipVehicleUpgrade("Bike01", "Boost", 1);
        Profile.playerInventory.AddItem(PlayerInventory.Item.Type.BoostRefill, 1);
        StartRace("League");
        Countdown();
        MonsterBoost boost = Player.monsterMovement.boost;
        Run("wait 2");
        Assert.True(Find("Game/UI/HUD/HideableHUDContainer/Boost") != null);
        Assert.InRange(boost.displayValue, 1f, 99f);
        // Not full: the button does nothing.
        Run("send Game/UI/HUD/HideableHUDContainer/Boost OnPress true", "wait 0.1", "send Game/UI/HUD/HideableHUDContainer/Boost OnPress false");
        Assert.False(boost.isActive());

        // A boost refill (the E key) fills it at once; held, the button boosts.
        Run("key E", "wait 0.1");
        Assert.Equal(0, Profile.playerInventory.GetItemCount(PlayerInventory.Item.Type.BoostRefill));
        Assert.Equal(100f, boost.displayValue);
        Assert.Equal("BtnNitroGlow", Get<UISprite>("Game/UI/HUD/HideableHUDContainer/Boost/Background").spriteName);
        Run("send Game/UI/HUD/HideableHUDContainer/Boost OnPress true", "wait 0.7");
        Assert.True(boost.isActive());
        Assert.True(Player.monsterMovement.finalHorizontalSpeed > Player.monsterStats.combinedStats.maxRunSpeed.value + 1f);
        Run("send Game/UI/HUD/HideableHUDContainer/Boost OnPress false");
        DriveTo(58.8f);
        Tap();
        // It lasts its curve's four seconds and empties the meter.
        Assert.True(RunUntil(() => !boost.isActive(), 5));
        Assert.True(boost.displayValue < 5f);
    }

    [Fact]
    public void MudAndSparksRideOnThePlayersBikeWhileItIsInside()
    {
        BootToRaceSelection(null);
        StartRace("Training");
        Countdown();
        // The first race's bike has no boost part: no boost button.
        Assert.Null(Find("Game/UI/HUD/HideableHUDContainer/Boost"));
        ParticleSystem mud = Get<ParticleSystem>(Course + "/Mud/Back");
        ParticleSystem sparks = Get<ParticleSystem>(Course + "/Sparks/Sparks");
        Assert.True(DriveTo(34));
        Assert.Same(Player.monsterVehicle.vehicle.particleJoint, mud.transform.parent);
        Assert.True(mud.isPlaying);
        Assert.True(DriveTo(46));
        Assert.Equal(Course + "/Mud", Utility.GetGameObjectPath(mud.transform.parent.gameObject).TrimStart('/'));
        Assert.False(mud.isPlaying);
        Assert.Same(Player.monsterVehicle.vehicle.particleJoint, sparks.transform.parent);
        Assert.True(DriveTo(52));
        Assert.False(sparks.isPlaying);
    }

    [Fact]
    public void TheLoopScoresItsTapAndHoldsTheRacerUntilItsEndOrItsFailCrash()
    {
        BootToRaceSelection("Bike01", 1, "TrainingRaceIntro01", "TrainingRaceIntro02");
        StartRace("Challenge");
        Countdown();
        Boost();
        Assert.True(DriveTo(58.8f));
        Tap();
        int jumpScore = Stats.playerJumpScore;
        Assert.True(DriveTo(138.3f, 15));
        Tap();
        Assert.InRange(Stats.playerJumpScore - jumpScore, 80, 100);
        Assert.True(DriveTo(142.5f));
        Assert.NotNull(Player.monsterLoop.currentLoopSequenceArea);
        float z = Player.transform.position.z;
        Run("wait 0.3");
        Assert.Equal(z, Player.transform.position.z);
        // The bike's animator plays the loop to its end state, which lets the racer go.
        Assert.True(RunUntil(() => Player.monsterLoop.currentLoopSequenceArea == null, 5));
        Assert.True(DriveTo(152, 3));

        // No tap in the boost area, slower than the loop's pass speed: the fail state plays through
        // and the racer crashes (the chase obstacle, which would catch a racer held in the loop, is
        // left out).
        Restart();
        Run("call Track/Challenge/Chase GameObject SetActive false");
        DriveTo(58.8f);
        Tap();
        Assert.True(DriveTo(142.5f, 15));
        Run("wait 0.1");
        Animator bike = Player.monsterAnimator.animators[1];
        Assert.True((bool)bike.m_Parameters[Animator.StringToHash("ChallengeLoopFail")]);
        Assert.True(RunUntil(() => Player.monsterState == MonsterMain.MonsterState.RaceCrashed, 8));
        Assert.Null(Player.monsterLoop.currentLoopSequenceArea);
    }
}
