// Leaderboards - the profile totals uploaded after saves, race times uploaded as the race
// finish does, the friends' leaderboards opened from My Profile and the race selection, the My
// Profile screen's stats and stunts.
using System;
using Facebook;
using Server;
using Xunit;

/// <summary>
/// Each test seeds the game server's leaderboards and players directly, drives the menus through
/// command strings, and then checks the server's stored values or the labels the screens show.
/// </summary>
public class LeaderboardTests : OnlineTest
{
    /// <summary>
    /// The leaderboard screen that both My Profile and the race selection open; its Title label and
    /// Row0 to Row9 are read by the tests.
    /// </summary>
    const string Board = "Game/UI/ProfileLeaderboard";

    /// <summary>
    /// Appends a score straight to the named board with the server's current time, bypassing any
    /// upload, so a test can set up what other players already posted.
    /// </summary>
    void Score(string board, Player who, long value)
    {
        lock (server.SyncRoot)
            server.Games[GameServer.DefaultGameId].Leaderboards.Find(l => l.FriendlyId == board).Scores.Add(new Score { PlayerId = who.Id, Value = value, Time = server.Now });
    }

    long Best(string board, Player who)
    {
        lock (server.SyncRoot)
            return server.Games[GameServer.DefaultGameId].Leaderboards.Find(l => l.FriendlyId == board).Find(who.Id).Value;
    }

    /// <summary>
    /// Label text at a scene path; the tests compare it with the exact formatted strings the
    /// screens show.
    /// </summary>
    string Text(string path)
    {
        return host.commands.Find(path, false).GetComponent<UILabel>().text;
    }

    /// <summary>Shown rows as "place name value".</summary>
    string Rows()
    {
        string rows = "";
        // At most ten rows are checked, and inactive rows are skipped, so the result lists only
        // the entries on screen, each ending in "; ", which is why the expected strings end that
        // way.
        for (int i = 0; i < 10; i++)
        {
            string row = Board + "/View/Wrap/Row" + i;
            if (!host.commands.Find(row, false).activeSelf) continue;
            rows += Text(row + "/Number") + " " + Text(row + "/Name") + " " + Text(row + "/Value") + "; ";
        }
        return rows;
    }

    /// <summary>Ann on Facebook, with two friends playing the game and a stranger who plays.</summary>
    Player[] SocialPlayers()
    {
        SocialGraph.AddUser("100", "Ann Example");
        SocialGraph.AddUser("200", "Bob Builder");
        SocialGraph.AddUser("300", "Cy Walker");
        SocialGraph.AddUser("400", "Dee Stranger");
        SocialGraph.AddFriends("100", "200");
        SocialGraph.AddFriends("100", "300");
        // The game's Facebook sign-in acts as user 100 (Ann); Bob and Cy are her friends and Dee
        // is not, so Dee's scores must not show on a friends' board.
        settings.facebookUser = "100";
        return new[] { AddPlayer("bob@example.com", "b", "200"), AddPlayer("cy@example.com", "c", "300"), AddPlayer("dee@example.com", "d", "400") };
    }

    void SignInWithFacebook()
    {
        Run("send Game/UI/Menu/Start/SignInFacebook OnClick");
        Wait(2f);
    }

    [Fact]
    public void MyProfileOpensTheFriendsCashLeaderboard()
    {
        // Dee's 999999 is the highest cash, but she is left out of the expected rows because she
        // is not Ann's friend.
        Player[] others = SocialPlayers();
        Score("ProfileTotalCash", others[0], 90000);
        Score("ProfileTotalCash", others[1], 100);
        Score("ProfileTotalCash", others[2], 999999);
        Start();
        SignInWithFacebook();
        Profile.economy.AwardCash(5000);
        // Saving the profile uploads the lifetime cash and distance totals; the wait lets the
        // upload reach the server before they are read back.
        Singleton<MonsterProfileManager>.Instance.SaveProfile();
        Wait(1.5f);
        Player ann = server.Players[Cookie.m_PlayerID];
        Assert.Equal(Profile.economy.lifeTimeCashEarned, Best("ProfileTotalCash", ann));
        Assert.Equal(Profile.statistics.metersDriven, Best("ProfileTotalDistance", ann));

        Run("send Game/UI/Menu/StatusBar/XpBar OnClick");
        Assert.Equal(Profile.economy.lifeTimeCashEarned.ToString(), Text("Game/UI/Menu/MyProfile/Stats/Cash/Value"));
        Run("send Game/UI/Menu/MyProfile/Stats/Cash OnClick");
        Wait(1f);
        Assert.Equal("Cash", Text(Board + "/Title"));
        // Cash is ranked highest first, so Ann's total sits between Bob's 90000 and Cy's 100.
        Assert.Equal("1 Bob Builder 90000; 2 Ann Example " + Profile.economy.lifeTimeCashEarned + "; 3 Cy Walker 100; ", Rows());
    }

    [Fact]
    public void RaceTimesKeepTheBestAndShowAsSeconds()
    {
        Player[] others = SocialPlayers();
        // Times are stored at a million per second: 61500000 is 61.5 s, shown as "61.500".
        Score("Tier01Training", others[0], 61500000);
        Start();
        SignInWithFacebook();
        RaceManager race = Singleton<RaceManager>.Instance;
        Singleton<RaceLeaderboard>.Instance.UploadScore("Tier01Training", race.BuildLeaderboardValueFromTime(63.25f), new Boomlagoon.JSON.JSONObject());
        Wait(0.5f);
        // A slower 70 s upload follows 63.25 s; the board must keep 63250000, the lower time.
        Singleton<RaceLeaderboard>.Instance.UploadScore("Tier01Training", race.BuildLeaderboardValueFromTime(70f), new Boomlagoon.JSON.JSONObject());
        Wait(0.5f);
        Assert.Equal(63250000, Best("Tier01Training", server.Players[Cookie.m_PlayerID]));

        // The race selection's leaderboard button, by the tier's grindable training.
        Profile.gameProgression.wonTracks.AddRange(new[] { "TrainingRaceIntro01", "TrainingRaceIntro02" });
        Profile.gameProgression.playedTracks.Add("TrainingRaceIntro03*");
        PastTheTutorials();
        Run("send Game/UI/Menu/Start/Play OnClick", "send Game/UI/Menu/RaceButton OnClick",
            "send Game/UI/Menu/RaceSelection/Tiers/Tier01/Training OnClick", "send Game/UI/Menu/RaceSelection/Details/Leaderboard OnClick");
        Wait(1f);
        Assert.Equal("Tier 1 training: best times", Text(Board + "/Title"));
        // Times are ranked lowest first, so Bob's 61.500 leads Ann's 63.250.
        Assert.Equal("1 Bob Builder 61.500; 2 Ann Example 63.250; ", Rows());
    }

    [Fact]
    public void WithoutFacebookScoresAreDroppedAndTheLeaderboardStaysShut()
    {
        // This account has no Facebook id, so there is no social graph to rank it against.
        AddPlayer("ann@example.com", "secret1");
        Start();
        SignIn("ann@example.com", "secret1");
        Profile.economy.AwardCash(5000);
        Singleton<MonsterProfileManager>.Instance.SaveProfile();
        Wait(1.5f);
        // No request to /scores means the save uploaded no totals.
        Assert.Equal(0, Requests("/scores"));

        Run("send Game/UI/Menu/StatusBar/XpBar OnClick", "send Game/UI/Menu/MyProfile/Stats/Wins OnClick");
        Wait(1f);
        // Tapping a stat that would open the leaderboard leaves the screen inactive.
        Assert.False(host.commands.Find(Board, false).activeSelf);
    }

    [Fact]
    public void MyProfileShowsTheLifetimeStatsAndWhichStuntsAreUnlocked()
    {
        Start();
        // 2999.4 m is shown as "2 K", so the distance label truncates to whole thousands rather
        // than rounding up to 3.
        Singleton<MonsterProfileManager>.Instance.OnRaceFinished(new RaceManager.RaceSessionStats { raceName = "TrainingRaceIntro01", playerMoveDistance = 2999.4f });
        Run("send Game/UI/Menu/StatusBar/XpBar OnClick");
        Wait(0.5f);
        int unlocked = Singleton<GameManager>.Instance.stuntData.GetUnlockedStuntIndexList().Count;
        Assert.Equal("2 K", Text("Game/UI/Menu/MyProfile/Stats/Distance/Value"));
        Assert.Equal("Distance", Text("Game/UI/Menu/MyProfile/Stats/Distance/Title"));
        Assert.Equal("1", Text("Game/UI/Menu/MyProfile/Stats/Wins/Value"));
        Assert.Equal(unlocked + "/" + Singleton<GameManager>.Instance.stuntData.stuntDictionary.Count, Text("Game/UI/Menu/MyProfile/Stats/Stunts/Value"));
        Assert.True(host.commands.Find("Game/UI/Menu/MyProfile/Stats/Distance/Icons/Distance", false).activeSelf);
        Assert.False(host.commands.Find("Game/UI/Menu/MyProfile/Stats/Distance/Icons/Cash", false).activeSelf);

        // Each stunt element is expected to show either its lock or its icon, so the icon count
        // must equal the unlocked count and the lock count must equal the remaining stunts.
        int locks = 0, icons = 0;
        foreach (MonsterMenuMyProfileStuntElement e in host.commands.Find("Game/UI/Menu/MyProfile/Stunts/Table", false).GetComponentsInChildren<MonsterMenuMyProfileStuntElement>())
        {
            if (e.lockedDisplay.activeSelf) locks++;
            if (e.unlockedSprite.gameObject.activeSelf) icons++;
        }
        Assert.Equal(unlocked, icons);
        Assert.Equal(Singleton<GameManager>.Instance.stuntData.stuntDictionary.Count - unlocked, locks);
    }
}
