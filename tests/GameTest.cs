// Tests run the game as the host does: the same scene files and data, a fresh save folder, and
// frames on the engine's clock. The engine is one per process, so tests run one at a time.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    protected readonly HostSettings settings;
    protected GameHost host;
    /// <summary>The game-server stand-in, once UseServer has started it.</summary>
    protected Server.GameServer server;

    protected GameTest()
    {
        settings = new HostSettings
        {
            dataPath = HostSettings.FindDataPath(),
            savePath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")),
            serverUrl = "http://127.0.0.1:9",
        };
    }

    /// <summary>Starts the game (a new player unless the save folder holds a profile).</summary>
    protected void Boot()
    {
        // The pool registry, the game settings' groups, the time of the last Facebook profile
        // update and the Facebook SDK's session in memory are static (in Unity they last as long as
        // the app); a boot here is a new app.
        ((System.Collections.IDictionary)typeof(PoolManager).GetField("Pools", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        OBRIFEN.GameSettings.registeredSettingsGroups.Clear();
        typeof(FBFriends).GetField("m_UpdateTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
        typeof(FB).GetField("s_UserId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        host = new GameHost(settings, output);
        host.Boot();
        Engine.RunSeconds(1f);
    }

    /// <summary>A device other than Android, at the given quality level, as the player starts
    /// (the host's --platform and --quality).</summary>
    protected void BootOnDevice(int quality)
    {
        settings.platform = RuntimePlatform.IPhonePlayer;
        settings.quality = quality;
        Boot();
    }

    /// <summary>The game-server stand-in in-process on a free loopback port, which the game's server
    /// setting points at, with the social graph empty and signed out.</summary>
    protected void UseServer(bool leaderboards = true)
    {
        server = new Server.GameServer();
        server.AddGame(Server.GameServer.DefaultGameId, Server.GameServer.DefaultApiKey);
        if (leaderboards) server.AddStandardLeaderboards(Server.GameServer.DefaultGameId);
        server.Start();
        settings.serverUrl = server.Url;
        Facebook.SocialGraph.Reset();
    }

    /// <summary>Starts the game as a new process of the app would (no callbacks left from an
    /// earlier start); the save folder, and the cookie in it, are kept.</summary>
    protected void Start()
    {
        TELRONEXManager.m_StateChangeCallbacks.Clear();
        Boot();
    }

    /// <summary>The start screen's "Sign in with Facebook" as the user (null: the sign-in is cancelled).</summary>
    protected void SignIn(string facebookUser)
    {
        Facebook.SocialGraph.LoginUserId = facebookUser;
        Run("send Game/UI/Menu/Start/SignInFacebook OnClick");
        Engine.RunSeconds(2f);
    }

    /// <summary>The options' account button, accepted: the server logout, which signs out of Facebook too.</summary>
    protected void SignOut()
    {
        Run("call Game/UI/Menu MenuOptions OnOBRIFENButtonPress", "send Game/UI/QueryBox/Accept OnClick");
        Engine.RunSeconds(1f);
    }

    static readonly string[] Tutorials = { "FirstTutorialRace", "SecondTutorialRace", "BuyBikeTutorial", "TrainingIntroTutorial", "LeagueIntroTutorial", "BuyBoostTutorial", "LadderIntroTutorial", "CustomizeTutorial" };

    /// <summary>Every tutorial step done and the tutorial mode off.</summary>
    protected static void PastTheTutorials()
    {
        foreach (string t in Tutorials) TutorialManager.SetTutorialCompleted(t);
        Profile.tutorialProgression.tutorialModeActive = false;
    }

    /// <summary>Runs host commands, as a command file would.</summary>
    protected void Run(params string[] commands)
    {
        foreach (string c in commands) host.commands.Execute(c);
    }

    /// <summary>The object at the path, active or not, as the host's commands find it.</summary>
    protected GameObject Obj(string path) { return host.commands.Find(path, false); }

    protected static OBRIFEN.PlayerProfile Profile { get { return Singleton<MonsterProfileManager>.Instance.activeProfile; } }

    /// <summary>How many items of the given types the player holds, all together.</summary>
    protected static int Count(params OBRIFEN.PlayerInventory.Item.Type[] types)
    {
        int count = 0;
        foreach (OBRIFEN.PlayerInventory.Item.Type t in types) count += Profile.playerInventory.GetItemCount(t);
        return count;
    }

    public virtual void Dispose()
    {
        if (server != null)
        {
            server.Stop();
            Facebook.SocialGraph.Reset();
        }
        Engine.Reset();
        // A test on another device (BootOnDevice) leaves the default one: Android at the lowest quality.
        Application.platform = RuntimePlatform.Android;
        QualitySettings.SetQualityLevel(0, true);
        if (Directory.Exists(settings.savePath)) Directory.Delete(settings.savePath, true);
    }
}
