using UnityEngine;
using Xunit;

public class ObstacleTests : RaceTest
{
    static ChaseObstacle Chaser { get { return Get<ChaseObstacle>("Track/Challenge/Chase"); } }

    void StartChallenge()
    {
        BootToRaceSelection("Bike01", 1, "TrainingRaceIntro01", "TrainingRaceIntro02");
        StartRace("Challenge");
        Countdown();
    }

    [Fact]
    public void TheChaseObstacleFollowsThePlayerJumpsTheRampAndStopsAtItsEnd()
    {
        StartChallenge();
        float start = Chaser.transform.position.z;
        Boost();
        bool chaserJumped = false;
        Assert.True(RunUntil(() =>
        {
            chaserJumped |= Chaser.heightState == ChaseObstacle.EHeightState.jumping;
            return Player.transform.position.z > 57.8f;
        }, 10));
        Tap();
        Assert.True(Chaser.transform.position.z > start + 40);
        Assert.True(RunUntil(() =>
        {
            chaserJumped |= Chaser.heightState == ChaseObstacle.EHeightState.jumping;
            return Chaser.nextState == ChaseObstacle.ChaseObstacleState.Stop;
        }, 20));
        Assert.True(chaserJumped);
        Assert.InRange(Chaser.transform.position.z, 159f, 162f);
        Assert.False(Stats.hasCrashed);
        Run("wait 1");
        Assert.InRange(Chaser.transform.position.z, 159f, 162f);
    }

    [Fact]
    public void TheChaserCrashesARacerHeldUpInTheLoop()
    {
        StartChallenge();
        // No tap in the boost area: too slow for the loop, the racer is held through the loop and
        // its fail state.
        Assert.True(DriveTo(58.8f));
        Tap();
        Assert.True(DriveTo(142.5f, 15));
        Assert.NotNull(Player.monsterLoop.currentLoopSequenceArea);
        Assert.True(RunUntil(() => Player.monsterState == MonsterMain.MonsterState.RaceCrashed, 5));
        // The crash came from behind: the chaser's front is at the racer's back wheel.
        Assert.InRange(Player.monsterVehicle.vehicle.backTireCenterTransform.position.z - Chaser.transform.position.z, 0.5f, 3f);
    }

    [Fact]
    public void ASlowJumpSwingsTheLogDownOntoTheTrackAndDropsThePlank()
    {
        BootToRaceSelection(null);
        StartRace("Training");
        Countdown();
        // A tap as the win zone is reached: little accuracy, a slow jump.
        Assert.True(RunUntil(() => Player.monsterCollision.currentObstacleChild && Player.monsterCollision.currentObstacleChild.name == "Win", 10));
        Tap();
        Assert.InRange(Stats.playerJumpScore, 0, 30);
        Transform hit = Find("Track/Course/Smash/Log/Hit").transform;
        Assert.True(hit.position.y > 5);
        Assert.True(RunUntil(() => Player.monsterState == MonsterMain.MonsterState.RaceCrashed, 10));
        // The log's striking part has come down across the track.
        Assert.True(hit.position.y < 3);
        Assert.InRange(Player.transform.position.z, 100f, 106f);
        Assert.True(RunUntil(() => Find("Track/Course/Bridge/Plank").transform.localPosition.y <= -3f, 3));
    }
}
