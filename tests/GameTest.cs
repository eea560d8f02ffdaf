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
        // The pool registry is static (in Unity it lasts as long as the app); a boot here is a new app.
        ((System.Collections.IDictionary)typeof(PoolManager).GetField("Pools", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        host = new GameHost(settings, output);
        host.Boot();
        Engine.RunSeconds(1f);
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

    /// <summary>Runs host commands, as a command file would.</summary>
    protected void Run(params string[] commands)
    {
        foreach (string c in commands) host.commands.Execute(c);
    }

    protected static OBRIFEN.PlayerProfile Profile { get { return Singleton<MonsterProfileManager>.Instance.activeProfile; } }

    public virtual void Dispose()
    {
        if (server != null)
        {
            server.Stop();
            Facebook.SocialGraph.Reset();
        }
        Engine.Reset();
        if (Directory.Exists(settings.savePath)) Directory.Delete(settings.savePath, true);
    }
}
