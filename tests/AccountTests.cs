// The account - registration through the sign-in screens and the birth date picker, the
// confirmation mail, sign-in (a wrong password refused), password recovery, the confirmation mail
// again, log out; the birthday present paid once a year.
using System;
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

public class AccountTests : OnlineTest
{
    /// <summary>
    /// Path of the birth date picker on the second registration screen; Row and the date tests
    /// build list and label paths from it.
    /// </summary>
    const string Picker = "Game/UI/SignIn02/BirthDate";

    string Text(string path)
    {
        return host.commands.Find(path, false).GetComponent<UILabel>().text;
    }

    /// <summary>
    /// activeSelf is the object's own active flag, so this is true even when a parent is inactive.
    /// </summary>
    bool Shown(string path)
    {
        return host.commands.Find(path, false).activeSelf;
    }

    /// <summary>The row of a date list now showing that label.</summary>
    string Row(string list, string label)
    {
        // Only Row0 to Row6 are checked, so a label not on one of those rows now fails the test
        // with the list name and label.
        for (int i = 0; i < 7; i++)
        {
            string row = Picker + "/" + list + "/View/Wrap/Row" + i;
            if (Text(row + "/Label") == label) return row;
        }
        throw new Xunit.Sdk.XunitException(list + " shows no " + label);
    }

    Mail LastMail()
    {
        // Read under the server's SyncRoot so the list is not read while the server changes it;
        // Last throws when no mail has been sent.
        lock (server.SyncRoot) return server.Mails.Last();
    }

    [Fact]
    public void ANewPlayerRegistersConfirmsTheMailAndSignsIn()
    {
        Start();
        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(1f);
        Run("send Game/UI/SignIn01/Register OnClick", "send " + Picker + "/Year OnClick");
        Wait(3f);
        // A year five back from the local clock; its row is picked by its label text, and the same
        // year must come back in the cookie after sign-in.
        int year = DateTime.Now.Year - 5;
        Run("send " + Row("YearList", year.ToString()) + " OnClick", "send Game/UI/SignIn02/Continue OnClick",
            "set Game/UI/SignIn03/Email UIInput value ann@example.com", "set Game/UI/SignIn03/Password UIInput value secret1",
            "send Game/UI/SignIn03/Female OnClick", "send Game/UI/SignIn03/Register OnClick");
        Wait(1f);
        Assert.Equal("We have sent a confirmation e-mail to ann@example.com. Please follow the link in it.", Text("Game/UI/SignIn04/Description"));
        // Single also asserts that registration made exactly one player.
        Player p = server.Players.Values.Single();
        // The display name comes from the address, with "@" and "." both turned into "-".
        Assert.Equal("ann-example-com", p.DisplayName);
        // Matches the stored JSON text exactly, so the key and value must be written without
        // spaces.
        Assert.Contains("\"gender\":\"female\"", Stored(p, "registration-data"));
        Assert.Equal("confirm", LastMail().Kind);
        Run("send Game/UI/SignIn04/OK OnClick");
        // The account is confirmed before the sign-in; an unconfirmed account is refused, as the
        // refusal test shows.
        Follow(LastMail().Link);

        // A wrong password first: the generic failure and no login, then the right password on the
        // same screen succeeds.
        SignIn("ann@example.com", "wrong");
        Assert.Equal("Sign-in failed. Check your e-mail address and password.", Message);
        Assert.False(Cookie.IsLoggedIn());
        Run("send Game/UI/MessageBox/OK OnClick", "set Game/UI/SignIn01/Password UIInput value secret1", "send Game/UI/SignIn01/SignIn OnClick");
        Wait(2f);
        Assert.Equal(p.Id, Cookie.m_PlayerID);
        Assert.Equal("ann-example-com", Cookie.m_DisplayName);
        // The year picked in the picker comes back with the account.
        Assert.Equal(year, Cookie.m_BirthDateYear);
        Assert.False(Shown("Game/UI/SignIn01"));
    }

    /// <summary>On another device the account's birth date and gender come back, also where the
    /// clock is ahead of UTC.</summary>
    [Fact]
    public void TheBirthDateComesBackUnchangedEastOfUtc()
    {
        // TZ is saved and set to a zone ahead of UTC; ClearCachedData makes TimeZoneInfo reread
        // the local zone, and the finally block restores both even when an assertion fails.
        string zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try
        {
            Start();
            Run("send Game/UI/Menu/Start/SignInAccount OnClick");
            Wait(1f);
            // No year row is picked, so the picker's default date is registered.
            Run("send Game/UI/SignIn01/Register OnClick", "send Game/UI/SignIn02/Continue OnClick",
                "set Game/UI/SignIn03/Email UIInput value ann@example.com", "set Game/UI/SignIn03/Password UIInput value secret1",
                "send Game/UI/SignIn03/Male OnClick", "send Game/UI/SignIn03/Register OnClick");
            Wait(1f);
            // The date is captured from the cookie before the round trip, to compare with what a
            // fresh device gets back.
            DateTime born = new DateTime(Cookie.m_BirthDateYear, Cookie.m_BirthDateMonth, Cookie.m_BirthDateDay);
            Follow(LastMail().Link);
            StartOnAnotherDevice();
            SignIn("ann@example.com", "secret1");
            // A zone ahead of UTC must not move the date by a day on the way through the server.
            Assert.Equal(born, new DateTime(Cookie.m_BirthDateYear, Cookie.m_BirthDateMonth, Cookie.m_BirthDateDay));
            Assert.True(Cookie.m_Male);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void SignInIsRefusedForABadAddressAnUnconfirmedOrUnknownAccount()
    {
        Player p = AddPlayer("bob@example.com", "secret2");
        // The account exists but is not confirmed.
        p.Confirmed = false;
        Start();
        // An address without "@" and then an empty password are refused before any request; the
        // zero login count proves both.
        SignIn("bob-example-com", "secret2");
        Assert.Equal("Please enter a valid e-mail address.", Message);
        Run("send Game/UI/MessageBox/OK OnClick", "set Game/UI/SignIn01/Email UIInput value bob@example.com",
            "set Game/UI/SignIn01/Password UIInput value \"\"", "send Game/UI/SignIn01/SignIn OnClick");
        Assert.Equal("Please enter a valid password.", Message);
        Assert.Equal(0, Requests("/players/login"));

        // An unconfirmed and an unknown account get the same message, so neither is told apart.
        foreach (string email in new[] { "bob@example.com", "carl@example.com" })
        {
            Run("send Game/UI/MessageBox/OK OnClick", "set Game/UI/SignIn01/Email UIInput value " + email,
                "set Game/UI/SignIn01/Password UIInput value secret2", "send Game/UI/SignIn01/SignIn OnClick");
            Wait(1f);
            Assert.Equal("Sign-in failed. Check your e-mail address and password.", Message);
            Assert.False(Cookie.IsLoggedIn());
        }
        // The last address tried stays in the cookie although sign-in failed.
        Assert.Equal("carl@example.com", Cookie.m_Username);
    }

    [Fact]
    public void RegisteringAnAddressInUseOrWithoutTheServerFails()
    {
        AddPlayer("ann@example.com", "secret1");
        Start();
        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(1f);
        Run("send Game/UI/SignIn01/Register OnClick", "send Game/UI/SignIn02/Continue OnClick",
            "set Game/UI/SignIn03/Email UIInput value ann@example.com", "set Game/UI/SignIn03/Password UIInput value other",
            "send Game/UI/SignIn03/Register OnClick");
        Wait(1f);
        Assert.Equal("Registration failed. This e-mail address may already be in use.", Message);
        // After the refusal the client does not go on to the confirmation screen.
        Assert.False(Shown("Game/UI/SignIn04"));

        // With the server stopped the message changes to "try again later" and the registration
        // screen stays open for another try.
        server.Stop();
        Run("send Game/UI/MessageBox/OK OnClick", "set Game/UI/SignIn03/Email UIInput value dan@example.com", "send Game/UI/SignIn03/Register OnClick");
        Wait(1f);
        Assert.Equal("Registration failed. Please try again later.", Message);
        Assert.True(Shown("Game/UI/SignIn03"));
    }

    [Fact]
    public void RecoveryAndConfirmationMailsAreSentOnRequest()
    {
        Player ann = AddPlayer("ann@example.com", "secret1");
        Player bob = AddPlayer("bob@example.com", "secret2");
        bob.Confirmed = false;
        Start();
        Run("send Game/UI/Menu/Start/SignInAccount OnClick");
        Wait(1f);
        Run("set Game/UI/SignIn01/Email UIInput value ann@example.com", "send Game/UI/SignIn01/ForgotPassword OnClick");
        // Forgot password asks first; nothing is sent until the query is accepted.
        Assert.Equal("Send an e-mail to reset your password?", Query);
        Run("send Game/UI/QueryBox/Accept OnClick");
        Wait(1f);
        Assert.Equal("We have sent you an e-mail to reset your password.", Message);
        Assert.Equal("recovery", LastMail().Kind);
        Assert.Equal("ann@example.com", LastMail().To);

        Run("send Game/UI/MessageBox/OK OnClick", "set Game/UI/SignIn01/Email UIInput value nobody@example.com",
            "send Game/UI/SignIn01/ForgotPassword OnClick", "send Game/UI/QueryBox/Accept OnClick");
        Wait(1f);
        // An unknown address gets only this message, and no mail.
        Assert.Equal("The password could not be reset. Please try again later.", Message);

        Run("send Game/UI/MessageBox/OK OnClick", "set Game/UI/SignIn01/Email UIInput value bob@example.com",
            "send Game/UI/SignIn01/ResendConfirmation OnClick");
        // Bob is unconfirmed, so the resend is offered.
        Assert.Equal("Your account is not confirmed yet. Send the confirmation e-mail again?", Query);
        Run("send Game/UI/QueryBox/Accept OnClick");
        Wait(1f);
        Assert.Equal("We have sent you the confirmation e-mail again.", Message);
        Assert.Equal("confirm", LastMail().Kind);
        Assert.Equal("bob@example.com", LastMail().To);

        Run("send Game/UI/MessageBox/OK OnClick", "set Game/UI/SignIn01/Email UIInput value ann@example.com",
            "send Game/UI/SignIn01/ResendConfirmation OnClick", "send Game/UI/QueryBox/Accept OnClick");
        Wait(1f);
        // Ann is already confirmed, so the resend fails.
        Assert.Equal("The confirmation e-mail could not be sent. Please try again later.", Message);
        // Two mails in all: Ann's recovery and Bob's confirmation; the failed requests added none.
        Assert.Equal(2, server.Mails.Count);
    }

    [Fact]
    public void LogOutEndsTheSessionAndKeepsTheDeviceRegistered()
    {
        Player p = AddPlayer("ann@example.com", "secret1");
        Start();
        SignIn("ann@example.com", "secret1");
        // Kept to check that logout and the later sign-in reuse the same device record.
        string installation = Cookie.m_InstallationID;

        Run("send Game/UI/Menu/Start/Options OnClick", "send Game/UI/Menu/Options/Right/Account OnClick");
        Assert.Equal("Log out of your account?", Query);
        Run("send Game/UI/QueryBox/Accept OnClick");
        Wait(1f);
        Installation inst = server.Installations[installation];
        // The server keeps the installation but clears its player and its token.
        Assert.Null(inst.PlayerId);
        Assert.Null(inst.AccessToken);
        Assert.False(Cookie.IsLoggedIn());
        // The Account button in Options is hidden once logged out.
        Assert.False(Shown("Game/UI/Menu/Options/Right/Account"));
        Run("send Game/UI/Menu/BackButton OnClick");
        Assert.Equal("Sign in with your account", Text("Game/UI/Menu/Start/SignInAccount/Label"));

        // Cloud sync asks to sign in first: the sign-in box's account button leads to the sign-in.
        Start();
        Assert.False(Cookie.IsLoggedIn());
        // A restart keeps the installation id, so no new device is registered.
        Assert.Equal(installation, Cookie.m_InstallationID);
        Run("send Game/UI/Menu/Start/Options OnClick", "send Game/UI/Menu/Options/Left/CloudSync OnClick");
        // Cloud sync without a login opens the sign-in box instead.
        Assert.True(Shown("Game/UI/SignIn"));
        Run("send Game/UI/SignIn/Account OnClick");
        Wait(1f);
        Assert.False(Shown("Game/UI/SignIn"));
        Run("set Game/UI/SignIn01/Email UIInput value ann@example.com", "set Game/UI/SignIn01/Password UIInput value secret1",
            "send Game/UI/SignIn01/SignIn OnClick");
        Wait(2f);
        Assert.Equal(p.Id, Cookie.m_PlayerID);
        // Signing in again reused the one installation.
        Assert.Single(server.Installations);
        // inst is the server's own record, so it holds the token that the new sign-in issued.
        Assert.Equal(inst.AccessToken, Cookie.m_AccessToken);
    }

    [Fact]
    public void TheDatePickerKeepsTheDayWithinTheChosenMonth()
    {
        Start();
        // The picker is set straight to 31 March 2023 before February is chosen from the month
        // list.
        Run("call Game/UI/SignIn02 OpenClose Open", "set " + Picker + " DatePicker m_Year 2023", "set " + Picker + " DatePicker m_Month 3",
            "set " + Picker + " DatePicker m_Day 31", "send " + Picker + "/Month OnClick");
        Wait(3f);
        Run("send " + Row("MonthList", "February") + " OnClick");
        // 2023 is no leap year, so day 31 is cut to 28.
        Assert.Equal("28", Text(Picker + "/Day"));
        Assert.Equal("February", Text(Picker + "/Month"));
        Assert.False(Shown(Picker + "/MonthList"));

        Run("send " + Picker + "/Day OnClick");
        Wait(3f);
        // 28 days give indexes 0 to 27.
        Assert.Equal(27, host.commands.Find(Picker + "/DayList/View/Wrap", false).GetComponent<UIWrapContent>().maxIndex);
        Run("send " + Row("DayList", "27") + " OnClick", "send Game/UI/SignIn02/Continue OnClick");
        Assert.Equal(new DateTime(2023, 2, 27), new DateTime(Cookie.m_BirthDateYear, Cookie.m_BirthDateMonth, Cookie.m_BirthDateDay));
        Assert.True(Shown("Game/UI/SignIn03"));
    }

    [Fact]
    public void TheBirthdayPresentIsPaidOnceAYear()
    {
        // The quoted slashes are literal, so the birthday reads like "MM/dd/1990" whatever the
        // culture's date separator; today's month and day make the present due now.
        Facebook.SocialGraph.AddUser("100", "Ann Example").Birthday = DateTime.Now.ToString("MM'/'dd'/'") + "1990";
        settings.facebookUser = "100";
        Start();
        Run("send Game/UI/Menu/Start/SignInFacebook OnClick");
        Wait(2f);
        Player p = server.Players.Values.Single();
        // The birthday storage object records the year the present was paid for.
        Assert.Equal(DateTime.Now.Year, (int)Newtonsoft.Json.Linq.JObject.Parse(Stored(p, "birthday"))["value"]);
        Assert.Equal("Happy birthday! Here is a present for you.", Message);
        // Taken after the first present, so the checks below measure only later payments.
        long gems = Profile.economy.PremiumCash;

        Start();
        Wait(1f);
        // Another start in the same year shows no message and pays nothing.
        Assert.Null(Message);
        Assert.Equal(gems, Profile.economy.PremiumCash);

        // Moves the server clock about a year ahead, so the present is due again.
        server.ClockOffset = DateTime.UtcNow.AddYears(1) - DateTime.UtcNow;
        Start();
        Wait(1f);
        Assert.Equal("Happy birthday! Here is a present for you.", Message);
        // The second present is 10 gems, and the stored year moves on by one.
        Assert.Equal(gems + 10, Profile.economy.PremiumCash);
        Assert.Equal(DateTime.Now.Year + 1, (int)Newtonsoft.Json.Linq.JObject.Parse(Stored(p, "birthday"))["value"]);
    }
}
