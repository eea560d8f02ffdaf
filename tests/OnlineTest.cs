// Online tests: the game against the game-server stand-in, started in-process on a free loopback
// port that the host's server setting points the game at, with the social network signed out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Server;
using UnityEngine;

public abstract class OnlineTest : GameTest
{
    readonly List<string> m_OtherSaves = new List<string>();

    protected OnlineTest()
    {
        UseServer();
    }

    /// <summary>Starts the game on another device: a new, empty save folder.</summary>
    protected void StartOnAnotherDevice()
    {
        m_OtherSaves.Add(settings.savePath);
        settings.savePath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Start();
    }

    protected static TELRONEXManager Session { get { return Singleton<TELRONEXManager>.Instance; } }
    protected static TELRONEXManager.TELRONEXCookie Cookie { get { return Session.m_TELRONEXCookie; } }

    protected static void Wait(float seconds)
    {
        Engine.RunSeconds(seconds);
    }

    /// <summary>A player who registered and confirmed the e-mail earlier (on another device).</summary>
    protected Player AddPlayer(string email, string password, string facebookId = null)
    {
        lock (server.SyncRoot)
        {
            Player p = new Player { Id = Guid.NewGuid().ToString("N"), GameId = GameServer.DefaultGameId, Email = email, Password = password, Confirmed = true, DisplayName = email.Split('@')[0], FacebookId = facebookId };
            server.Players[p.Id] = p;
            return p;
        }
    }

    /// <summary>The start screen's account button, then the e-mail sign-in.</summary>
    protected void SignIn(string email, string password)
    {
        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(0.5f);
        Run("set Game/UI/SignIn01/Email UIInput value " + email, "set Game/UI/SignIn01/Password UIInput value " + password,
            "send Game/UI/SignIn01/SignIn OnClick");
        Wait(2f);
    }

    /// <summary>The text of the message box while it is open, else null.</summary>
    protected static string Message
    {
        get
        {
            MonsterSimpleMessageBox box = Singleton<GameManager>.Instance.simpleMessageBox;
            return box.gameObject.activeSelf ? box.labelText.text : null;
        }
    }

    protected static string Query
    {
        get
        {
            MonsterSimpleQueryMessageBox box = Singleton<GameManager>.Instance.simpleQueryMessageBox;
            return box.gameObject.activeSelf ? box.labelText.text : null;
        }
    }

    /// <summary>What the server keeps for the player as storage object ID, or null.</summary>
    protected string Stored(Player p, string id)
    {
        lock (server.SyncRoot)
        {
            string text;
            return p.Storage.TryGetValue(id, out text) ? text : null;
        }
    }

    /// <summary>Follows a link of a mail the server sent, as the player's mail program would.</summary>
    protected static void Follow(string link)
    {
        using (HttpClient client = new HttpClient())
            client.GetAsync(link).Result.EnsureSuccessStatusCode();
    }

    protected int Requests(string fragment)
    {
        lock (server.SyncRoot) return server.RequestLog.FindAll(l => l.Contains(fragment)).Count;
    }

    public override void Dispose()
    {
        base.Dispose();
        foreach (string dir in m_OtherSaves)
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }
}
