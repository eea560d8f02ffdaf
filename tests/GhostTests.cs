// Ghosts: the Friend race is recorded (RaceRecorder) and its time posted with the
// recording to the tier's Friend board; a friend's challenge (or the friend leaderboard's picks)
// brings the recording back as a racer (RacePlayback) that replays it in a later race, run
// against the social graph and game server stand-ins.
using System.Linq;
using Boomlagoon.JSON;
using Facebook;
using Server;
using UnityEngine;
using Xunit;

public class GhostTests : RaceTest
{
    const string Ann = "1001", Bob = "1002", Cid = "1003";
    const string Leaderboard = "Game/UI/FriendLeaderboard", Challenge = "Game/UI/ChallengeFriends";
    const string Inbox = "Game/UI/LetterBox", ResultBox = "Game/UI/ChallengeResultBox";

    public GhostTests()
    {
        UseServer();
    }

    /// <summary>Friends on the social graph, a player on Bike01 past the first races, signed in
    /// with Facebook as the given user.</summary>
    void StartAs(string user)
    {
        SocialGraph.AddUser(Ann, "Ann Lee");
        SocialGraph.AddUser(Bob, "Bob Stone");
        SocialGraph.AddUser(Cid, "Cid Moreno");
        SocialGraph.AddFriends(Ann, Bob);
        SocialGraph.AddFriends(Ann, Cid);
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        Run("call Game/UI/Menu MenuMainScript SwitchState Start");
        SignIn(user);
    }

    /// <summary>From the start screen, the garage, its race button and the race selection's friend leaderboard button.</summary>
    static readonly string[] ToTheLeaderboard = { "Game/UI/Menu/Start/Play", "Game/UI/Menu/RaceButton", Select + "/FriendLeaderboard" };

    /// <summary>The buttons on the way to a friend screen, tapped in turn; the last one opens it once the account is valid.</summary>
    void Open(params string[] buttons)
    {
        foreach (string b in buttons)
        {
            Run("send " + b + " OnClick");
            Engine.RunSeconds(1f);
        }
    }

    /// <summary>A friend's run on FriendTier01 posted from his own phone, with its recording.</summary>
    void PostRun(string facebookId, float time, string bike, float speed)
    {
        var c = System.Globalization.CultureInfo.InvariantCulture;
        string run = "{\"monstername\":\"Prefabs/Monsters/Bikers/PrePlayerMonster03\",\"bikename\":\"" + bike + "\",\"maxrunspeed\":"
            + speed.ToString(c) + ",\"acceleration\":5,\"bikerating\":150,\"bikedecal\":\"Decal01\",\"colorname\":\"Color03\",\"start\":0.3,\"events\":[],\"finish\":" + time.ToString(c) + "}";
        lock (server.SyncRoot)
        {
            Player p = new Player { Id = "player-" + facebookId, GameId = GameServer.DefaultGameId, FacebookId = facebookId, Confirmed = true };
            server.Players[p.Id] = p;
            server.Games[GameServer.DefaultGameId].Leaderboards.Single(b => b.FriendlyId == "Tier01Friend").Scores
                .Add(new Score { PlayerId = p.Id, Value = (long)(time * 1000000), Data = run });
        }
    }

    Score Posted(string facebookId)
    {
        lock (server.SyncRoot)
        {
            string player = server.Players.Values.Single(p => p.FacebookId == facebookId).Id;
            return server.Games[GameServer.DefaultGameId].Leaderboards.Single(b => b.FriendlyId == "Tier01Friend").Find(player);
        }
    }

    [Fact]
    public void AFriendRaceIsRecordedPostedAndRacedAgainstAsAGhostFromItsChallengeToTheResult()
    {
        // Bob races the tier's Friend track from the friend leaderboard: the race is recorded.
        StartAs(Bob);
        Open(ToTheLeaderboard);
        Run("send " + Leaderboard + "/Play OnClick");
        WaitForStart();
        Assert.Equal("FriendTier01", Application.loadedLevelName);
        Assert.True(RaceRecorder.Instance.enableRecording);
        RaceWell();
        Assert.True(RunUntil(() => Race.raceTimer >= 9f, 10));
        float bobAt9 = Player.transform.position.z;
        Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceDone, 30));
        float bobTime = Stats.GetPlayerRaceResult().finishtime;
        Engine.RunSeconds(1f);

        // His time went to the board with the recording: the start, the jump, the finish.
        Score score = Posted(Bob);
        Assert.Equal(Race.BuildLeaderboardValueFromTime(bobTime), score.Value);
        JSONObject ghost = JSONObject.Parse(score.Data);
        Assert.Equal(bobTime, (float)ghost.GetNumber("finish"), 3);
        JSONObject jump = ghost.GetArray("events").Single().Obj;
        Assert.Equal((double)RaceRecorder.RaceEventType.Jump, jump.GetNumber("id"));
        Assert.True(jump.GetNumber("acc") > 0.3);
        Assert.Equal("Prefabs/Vehicles/PreMotobike01", ghost.GetString("bikename"));
        Run("send Game/UI/Menu/RaceDone/Buttons/Next OnClick", "wait 1");
        Assert.False(RaceRecorder.Instance.enableRecording);

        // He challenges Ann.
        Open(Select + "/FriendLeaderboard", Leaderboard + "/Challenge");
        Run("send " + Challenge + "/View/Wrap/0/Left OnClick", "send " + Challenge + "/Send OnClick");
        Engine.RunSeconds(0.5f);
        SignOut();

        // Ann accepts: FriendTier01 against Bob's ghost in the first bot slot, named after him.
        SignIn(Ann);
        Run("send Game/UI/Menu/StatusBar/Mail OnClick", "wait 1");
        Run("send " + Inbox + "/View/Wrap/Row0/Challenge OnClick", "send " + Inbox + "/Accept OnClick");
        Assert.True(WaitForStart());
        MonsterMain ghostRacer = RacePlayback.Instance.playbackData.Single().monster;
        Assert.Equal(MonsterMain.ControllerType.Playback, ghostRacer.controllerType);
        Assert.Equal(Bob, ghostRacer.UserID);
        Assert.Same(ghostRacer, Race.racerList[1]);
        Assert.Equal("Bob Stone", Get<TextMesh>("Track/Start/Boards/Board2/Name").text);

        // Ann misses her start but makes the jump; the ghost replays Bob's start and jump, as
        // far along the track as Bob was at the same time of his race.
        Countdown(-1);
        DriveTo(58.8f);
        Tap();
        Assert.True(RunUntil(() => Race.raceTimer >= 9f, 10));
        Assert.InRange(ghostRacer.transform.position.z, bobAt9 - 1, bobAt9 + 1);
        Assert.NotEqual(MonsterMain.MonsterState.RaceCrashed, ghostRacer.monsterState);
        Assert.True(RunUntil(() => Find(ResultBox) != null, 30));

        // The ghost's time is Bob's; Ann lost to it, and Bob hears of it.
        RaceManager.RacerResult ghostResult = Stats.resultList.Single(r => r.monster == ghostRacer);
        Assert.Equal(bobTime, ghostResult.finishtime);
        Assert.True(ghostResult.position < Stats.GetPlayerRaceResult().position);
        Assert.Equal("You lost the challenge against Bob Stone. Try again!", Get<UILabel>(ResultBox + "/Body").text);
        Assert.True(JSONObject.Parse(SocialGraph.RequestsTo(Bob).Single().Data).GetBoolean("challengerwon"));
        Assert.False(Race.challengeActive);
        Assert.Empty(RacePlayback.Instance.playbackData);
    }

    [Fact]
    public void PickedRunsRaceInTheBotSlotsARestartKeepsThemAndLeavingTheRaceEndsThem()
    {
        PostRun(Bob, 20.5f, "Prefabs/Vehicles/PreMotobike03", 16);
        PostRun(Cid, 21f, "Prefabs/Vehicles/PreMotobike02", 15.5f);
        StartAs(Ann);
        Open(ToTheLeaderboard);
        Run("send " + Leaderboard + "/View/Wrap/Entry0 OnClick", "send " + Leaderboard + "/View/Wrap/Entry1 OnClick",
            "send " + Leaderboard + "/Play OnClick");
        Assert.True(WaitForStart());

        // Both bot slots are the runs, with the recorded bike, rider and stats, named on the boards.
        for (int lap = 0; lap < 2; lap++)
        {
            MonsterMain[] ghosts = Race.racerList.Skip(1).ToArray();
            Assert.Equal(new[] { Bob, Cid }, ghosts.Select(g => g.UserID));
            Assert.All(ghosts, g => Assert.Equal(MonsterMain.ControllerType.Playback, g.controllerType));
            Assert.Equal(new[] { 16f, 15.5f }, ghosts.Select(g => g.monsterStats.userStats.maxRunSpeed.value));
            Assert.Equal(new[] { "Bob Stone", "Cid Moreno" }, new[] { 2, 3 }.Select(i => Get<TextMesh>("Track/Start/Boards/Board" + i + "/Name").text));
            Assert.True(RaceRecorder.Instance.enableRecording);
            // Ann crashes at the jump: her run posts no time; a crash's restart is free and
            // brings the same runs back.
            Countdown();
            Assert.True(RunUntil(() => Player.monsterState == MonsterMain.MonsterState.RaceCrashed, 10));
            Tap();
            Assert.True(RunUntil(() => MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceDone, 2));
            Assert.True(Stats.hasCrashed);
            if (lap == 0)
            {
                // A moment later (the crash's slow motion over), as a player restarts.
                Run("wait 1", "send Game/UI/Menu/RaceDone/Buttons/Restart OnClick");
                Assert.True(WaitForStart());
            }
        }
        Engine.RunSeconds(1f);
        Assert.Null(Posted(Ann));

        // Back to the menus: the runs and the recording are over; the next race has its bots.
        Run("send Game/UI/Menu/RaceDone/Buttons/Next OnClick", "wait 1");
        Assert.False(RacePlayback.Instance.enablePlayback);
        Assert.Empty(RacePlayback.Instance.playbackData);
        Assert.False(RaceRecorder.Instance.enableRecording);
        Run("call Game/UI/Menu MenuMainScript SwitchState RaceSelection");
        StartRace("Training");
        Assert.All(Race.racerList.Skip(1), r => Assert.Equal(MonsterMain.ControllerType.Bot, r.controllerType));
    }
}
