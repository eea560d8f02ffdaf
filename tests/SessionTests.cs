// The server session - device registration signed with the HMAC checksum, the access
// token renewed when expired or refused, the server's time, the cookie kept across starts.
using System;
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests go through the game's own UI paths with Run and Wait, then check both the server's
/// records and what the client kept in Cookie and Session.
/// </summary>
public class SessionTests : OnlineTest
{
    /// <summary>
    /// Single throws unless the server holds exactly one installation, so each call also checks
    /// that no second registration was made. It reads under server.SyncRoot, the lock the tests
    /// also take when they change server state.
    /// </summary>
    Installation OnlyInstallation()
    {
        lock (server.SyncRoot) return server.Installations.Values.Single();
    }

    [Fact]
    public void SignInRegistersTheDeviceOnceAndTheCookieKeepsTheSession()
    {
        Player p = AddPlayer("ann@example.com", "secret1");
        Start();
        // Starting alone sends no registration; the device is registered only by the sign-in
        // below.
        Assert.Empty(server.Installations);

        SignIn("ann@example.com", "secret1");
        Installation inst = OnlyInstallation();
        Assert.Equal(inst.Id, Cookie.m_InstallationID);
        Assert.Equal(inst.AccessToken, Cookie.m_AccessToken);
        Assert.Equal(p.Id, inst.PlayerId);
        Assert.Equal(TELRONEXManager.TELRONEXRegistration.Active, Session.m_TELRONEXRegistration);

        // A second Start behaves like a relaunch: the installation and player come back from the
        // cookie, and the account label is filled without a new sign-in.
        Start();
        Assert.Equal(inst.Id, Cookie.m_InstallationID);
        Assert.Equal(p.Id, Cookie.m_PlayerID);
        Assert.True(Session.IsValid(TELRONEXManager.ValidationAttributes.PlayerAccount));
        Assert.Equal("ann", host.commands.Find("Game/UI/Menu/Start/SignInAccount/Label", false).GetComponent<UILabel>().text);
        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(1f);
        Assert.Same(inst, OnlyInstallation());
        // A count of 1 means the click after the relaunch reused the stored installation rather
        // than registering again.
        Assert.Equal(1, Requests("/installations?checksum="));
        Assert.False(Singleton<GameManager>.Instance.m_SignInScreen01.gameObject.activeSelf);
    }

    [Fact]
    public void ServerTimeComesFromTheTimestampAndNoAnswerMeansNoInternet()
    {
        Start();
        // The server clock runs three days ahead, so a session time within a minute of now plus
        // three days can only come from the server's timestamp, not the device clock.
        server.ClockOffset = TimeSpan.FromDays(3);
        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(1f);
        Assert.InRange((Session.m_ServerDateTime - DateTime.Now.AddDays(3)).TotalMinutes, -1, 1);
        Assert.True(Session.m_HasInternetConnection);

        Run("send Game/UI/SignIn01/Close OnClick");
        server.Stop();
        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(1f);
        Assert.False(Session.m_HasInternetConnection);
        // Year 1 is DateTime's default value, so the unanswered request leaves no server time
        // behind.
        Assert.Equal(1, Session.m_ServerDateTime.Year);
        Assert.Equal("No internet connection. Please check your connection.", Message);
        Assert.False(Singleton<GameManager>.Instance.m_SignInScreen01.gameObject.activeSelf);
    }

    [Fact]
    public void ATokenExpiredOrRefusedIsRenewedForTheRequestThatNeedsIt()
    {
        AddPlayer("ann@example.com", "secret1");
        Start();
        SignIn("ann@example.com", "secret1");
        string first = Cookie.m_AccessToken;

        // Two hours later the token has run out on both sides; coming back from the background
        // syncs the cloud profile.
        server.ClockOffset = TimeSpan.FromHours(2);
        // The expiry is moved into the past on the client too, so the token counts as expired
        // before the profile request is sent.
        Cookie.m_AccessTokenExpiryDate = DateTime.Now.AddMinutes(-1);
        Run("send Game/Managers OnApplicationPause false");
        Wait(2f);
        Assert.Equal(1, Requests("/renew?checksum="));
        Assert.NotEqual(first, Cookie.m_AccessToken);
        Assert.Equal(OnlyInstallation().AccessToken, Cookie.m_AccessToken);
        // No refused cloudprofile request is logged, because the renewal came before the request
        // rather than after a refusal.
        Assert.Equal(0, Requests("cloudprofile 401"));
        Assert.Equal(1, Requests("GET /rest/api/storage/object/me/cloudprofile 200"));

        // A token the server no longer takes, though not expired here, is renewed too (the
        // upload after the profile was taken over has gone by then: two requests renewing at
        // once can void each other's tokens).
        lock (server.SyncRoot) OnlyInstallation().AccessToken = "revoked";
        // The local expiry is now in the future, so this second renewal (count 2) can only follow
        // the server refusing the revoked token. The profile request then succeeds with the new
        // token.
        Run("send Game/Managers OnApplicationPause false");
        Wait(1f);
        Assert.Equal(2, Requests("/renew?checksum="));
        Assert.Equal(OnlyInstallation().AccessToken, Cookie.m_AccessToken);
        Assert.Equal(2, Requests("GET /rest/api/storage/object/me/cloudprofile 200"));

        // After a relaunch the client still uses the renewed token it saved in the cookie.
        Start();
        Assert.Equal(OnlyInstallation().AccessToken, Cookie.m_AccessToken);
    }

    [Fact]
    public void AnInstallationTheServerLostIsRegisteredAgain()
    {
        AddPlayer("ann@example.com", "secret1");
        Start();
        SignIn("ann@example.com", "secret1");
        string lost = Cookie.m_InstallationID;
        // The cookie keeps an installation id that the server no longer knows, so the next request
        // fails and the device is registered again.
        lock (server.SyncRoot) server.Installations.Clear();

        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(1f);
        Installation inst = OnlyInstallation();
        Assert.NotEqual(lost, inst.Id);
        Assert.Equal(inst.Id, Cookie.m_InstallationID);
        Assert.Equal(TELRONEXManager.TELRONEXRegistration.Active, Session.m_TELRONEXRegistration);
        // The new installation is not linked to the player yet, so the player is signed out and
        // the sign-in screen opens.
        Assert.False(Cookie.IsLoggedIn());
        Assert.True(Singleton<GameManager>.Instance.m_SignInScreen01.gameObject.activeSelf);
    }

    [Fact]
    public void ARegistrationWithAWrongChecksumIsRefused()
    {
        // With a different API key on the server, the checksum the client sends no longer matches,
        // and the registration is refused.
        lock (server.SyncRoot) server.Games[GameServer.DefaultGameId].ApiKey = "another key";
        Start();
        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(1f);
        Assert.Empty(server.Installations);
        // A count of 1 shows that a refusal is not retried.
        Assert.Equal(1, Requests("/installations?checksum="));
        Assert.Equal(TELRONEXManager.TELRONEXRegistration.None, Session.m_TELRONEXRegistration);
        Assert.Equal("There was a problem talking to the server. Please try again later.", Message);
        Assert.False(Singleton<GameManager>.Instance.m_SignInScreen01.gameObject.activeSelf);

        // A network too slow for the answers (each outlasts the timeout): the registration is sent
        // once more, then given up with the same message.
        Run("send Game/UI/MessageBox/OK OnClick");
        // With a zero timeout every answer arrives late. Counting the earlier request, 3 means
        // this attempt sent the registration twice: 1 + 2 = 3.
        Session.m_NetworkTimeout = 0;
        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(1f);
        Assert.Equal(3, Requests("/installations?checksum="));
        Assert.Equal(TELRONEXManager.TELRONEXRegistration.None, Session.m_TELRONEXRegistration);
        Assert.Equal("There was a problem talking to the server. Please try again later.", Message);
        // The timed-out requests must not leave exceptions in Engine.exceptions whose stack trace
        // passes through UpdateRequests.
        Assert.DoesNotContain(Engine.exceptions, e => (e.StackTrace ?? "").Contains("UpdateRequests"));
    }
}
