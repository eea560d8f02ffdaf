using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BotTests : RaceTest
{
    static IEnumerable<MonsterMain> Bots { get { return Race.racerList.Where(m => m.controllerType == MonsterMain.ControllerType.Bot); } }

    [Fact]
    public void BotsDriveTheTrackJumpBoostInTheirAreaAndFinish()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        StartRace("League");
        Countdown();
        var top = new Dictionary<MonsterMain, float>();
        var boosted = new HashSet<MonsterMain>();
        bool tapped = false, playerBoosted = false;
        Assert.True(RunUntil(() =>
        {
            if (!tapped && Player.transform.position.z > 57.8f) { Tap(); tapped = true; }
            foreach (MonsterMain m in Race.racerList)
            {
                float z = m.transform.position.z;
                if (m.monsterMovement.boost.isActive() && z > 20 && z < 30)
                {
                    if (m == Player) playerBoosted = true; else boosted.Add(m);
                }
                top[m] = Mathf.Max(top.ContainsKey(m) ? top[m] : 0, m.transform.position.y);
            }
            return MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceDone;
        }, 40));
        // The AI boost area boosts the bots only; every bot flew the jump and none crashed.
        Assert.Equal(3, boosted.Count);
        Assert.False(playerBoosted);
        Assert.All(Bots, b => Assert.InRange(top[b], 3.5f, 4.1f));
        Assert.Equal(4, Stats.resultList.Count);
        Assert.All(Stats.resultList, r => Assert.False(r.crashed));
        Assert.Equal(new[] { 0, 1, 2, 3 }, Stats.resultList.Select(r => r.position).OrderBy(p => p));
        Assert.Equal(Stats.resultList.OrderBy(r => r.finishtime), Stats.resultList);
    }

    [Fact]
    public void ABotTooFarAheadOfThePlayerFailsItsNextJump()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        MonsterAIManager.Instance.maxLeadOverPlayer = 1;
        StartRace("League");
        // No start boost for the player: the bots lead.
        Countdown(-1);
        Assert.True(RunUntil(() => Bots.All(b => b.monsterState == MonsterMain.MonsterState.RaceCrashed), 10));
        ObstacleChildScript failArea = MonsterAIManager.Instance.selectedFailArea;
        Assert.True(failArea.failJump);
        Assert.Contains(failArea, failArea.obstacleParent.failAreas);
        Assert.All(Bots, b => Assert.True(b.monsterMovement.activeJumpSettings.fail));
        Assert.True(Player.transform.position.z < 60);
    }

    [Fact]
    public void BotsSlowerThanThePlayerArePulledHalfWayUpToItsTopSpeed()
    {
        BootToRaceSelection("Bike03", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        StartRace("League");
        float player = Player.monsterStats.combinedStats.maxRunSpeed.value;
        Assert.Equal(15.6f * 0.9f, player, 3);
        foreach (BotImporter.BotDataElement data in Race.currentRaceSetupData.botList)
        {
            MonsterMain bot = Bots.Single(b => b.UserID == data.Rider_Name);
            float own = (float)data.Base_Speed * 0.9f;
            float expected = own < player ? own + (player - own) * 0.5f : own;
            Assert.Equal(expected, bot.monsterStats.combinedStats.maxRunSpeed.value, 3);
        }
    }
}
