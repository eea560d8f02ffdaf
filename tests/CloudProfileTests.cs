// The cloud profile - uploaded after saves, downloaded at sign-in and on another device,
// the device versions deciding which copy wins, server-issued codes applied once.
using System;
using OBRIFEN;
using Server;
using Xunit;

/// <summary>
/// Each test reads the uploaded profile back from the server player's "cloudprofile" storage entry
/// and compares it with the local Profile, so a test can see what the cloud holds without another
/// sign-in.
/// </summary>
public class CloudProfileTests : OnlineTest
{
    /// <summary>
    /// The server's record of the account, set by SignedIn or directly in
    /// ServerIssuedCodesAreAppliedOnce; Cloud and SetCloud read it, so one of those must run first.
    /// </summary>
    Server.Player p;

    /// <summary>
    /// The account must exist on the server before SignIn finds it, hence AddPlayer, then Start,
    /// then SignIn in this order.
    /// </summary>
    void SignedIn()
    {
        p = AddPlayer("ann@example.com", "secret1");
        Start();
        SignIn("ann@example.com", "secret1");
    }

    /// <summary>Saves as the game does after a race and waits for the upload.</summary>
    void EarnAndSave(int cash)
    {
        Profile.economy.AwardCash(cash);
        Singleton<MonsterProfileManager>.Instance.SaveProfile();
        Wait(1.5f);
    }

    OBRIFEN.PlayerProfile Cloud()
    {
        // Parses the stored text with the game's own deserializer, so a test also fails if the
        // stored copy no longer reads.
        return PlayerProfilerManager.Deserialize(Stored(p, "cloudprofile"));
    }

    void SetCloud(OBRIFEN.PlayerProfile pp)
    {
        // Writes p.Storage while holding server.SyncRoot, replacing whatever the last upload left,
        // to stage a cloud copy for the next Start to find.
        lock (server.SyncRoot) p.Storage["cloudprofile"] = PlayerProfilerManager.Serialize(pp);
    }

    [Fact]
    public void TheProfileFollowsThePlayerToAnotherDevice()
    {
        SignedIn();
        // The first sign-in already uploads a copy, before any save.
        Wait(1.5f);
        Assert.NotNull(Stored(p, "cloudprofile"));
        EarnAndSave(5000);
        long cash = Profile.economy.Cash;
        Assert.Equal(cash, Cloud().economy.Cash);
        // The first device's installation id, kept to look up its counter after the switch.
        string deviceA = Cookie.m_InstallationID;

        // The new device's local profile lacks the earned cash until sign-in downloads it.
        StartOnAnotherDevice();
        Assert.NotEqual(cash, Profile.economy.Cash);
        SignIn("ann@example.com", "secret1");
        Wait(1.5f);
        // No question is asked; the downloaded copy simply replaces the fresh one.
        Assert.Null(Query);
        Assert.Equal(cash, Profile.economy.Cash);
        Assert.NotEqual(deviceA, Cookie.m_InstallationID);
        // The downloaded profile keeps the first device's counter as uploaded, and the upload from
        // this device adds an entry under its own installation id.
        Assert.Equal(Profile.deviceVersions.GetDeviceVersion(deviceA).version, Cloud().deviceVersions.GetDeviceVersion(deviceA).version);
        Assert.NotNull(Cloud().deviceVersions.GetDeviceVersion(Cookie.m_InstallationID));
    }

    [Fact]
    public void TheSameOrAnOlderCloudCopyTakesNoQuestion()
    {
        SignedIn();
        EarnAndSave(100);
        // A cloud copy one save behind the local profile.
        OBRIFEN.PlayerProfile older = Cloud();
        EarnAndSave(200);
        long cash = Profile.economy.Cash;

        // Unchanged since this device's last upload: the cloud copy is the same.
        Start();
        Assert.Null(Query);
        Assert.Equal(cash, Profile.economy.Cash);

        // Only this device's last save is missing from the cloud: this device's copy goes up.
        SetCloud(older);
        Start();
        // The wait lets the replacing upload finish before the cloud copy is read back.
        Wait(1.5f);
        Assert.Null(Query);
        Assert.Equal(cash, Profile.economy.Cash);
        Assert.Equal(cash, Cloud().economy.Cash);
    }

    [Fact]
    public void CopiesChangedOnTwoDevicesAskThePlayer()
    {
        SignedIn();
        EarnAndSave(100);
        string mine = Cookie.m_InstallationID;
        OBRIFEN.PlayerProfile other = Cloud();
        // The other copy gains cash and a counter for a device this one has not seen, so it is
        // ahead on that device.
        other.economy.AwardCash(7000);
        other.deviceVersions.UpdateDeviceVersion("another-device");
        SetCloud(other);
        long otherCash = other.economy.Cash;
        // EarnAndSave(0) bumps this device's counter and uploads; SetCloud then puts the other
        // copy back, so each side is ahead on its own device and neither can win alone.
        EarnAndSave(0);
        SetCloud(other);
        long localCash = Profile.economy.Cash;

        Start();
        Assert.Equal("Your saved game online differs from the one on this device. Load the online one?", Query);
        // Cancel keeps the local copy and uploads it over the cloud copy.
        Run("send Game/UI/QueryBox/Cancel OnClick");
        Wait(1.5f);
        Assert.Equal(localCash, Profile.economy.Cash);
        Assert.Equal(localCash, Cloud().economy.Cash);

        // Stages the other copy again, since the cancel overwrote it.
        SetCloud(other);
        Start();
        Run("send Game/UI/QueryBox/Accept OnClick");
        Wait(1.5f);
        Assert.Equal(otherCash, Profile.economy.Cash);
        Assert.Equal(otherCash, PlayerProfilerManager.Load("default").economy.Cash);
        // After accepting, this device's counter in the cloud is above the one the other copy
        // carried, so the adopted profile was saved and uploaded again from here.
        Assert.True(Cloud().deviceVersions.GetDeviceVersion(mine).version > other.deviceVersions.GetDeviceVersion(mine).version);
    }

    [Fact]
    public void ACloudCopyThatCannotBeReadIsReplaced()
    {
        SignedIn();
        Wait(1.5f);
        // Rewriting profileVersion from 30 to 29 in the stored text makes the game reject the
        // copy; the last check expects the replacement to carry PlayerProfile.version.
        lock (server.SyncRoot) p.Storage["cloudprofile"] = Stored(p, "cloudprofile").Replace("\"profileVersion\":30", "\"profileVersion\":29");
        long cash = Profile.economy.Cash;
        Start();
        Assert.Equal("Your online saved game could not be read. This device's game has been saved online.", Message);
        Wait(1.5f);
        Assert.Equal(cash, Profile.economy.Cash);
        Assert.Equal(PlayerProfile.version, Cloud().profileVersion);
    }

    [Fact]
    public void WithCloudSyncOffNothingGoesToTheCloud()
    {
        Start();
        // cloudSync is switched off after Start but before sign-in, so not even the sign-in may
        // touch the storage objects.
        Profile.gameOptions.cloudSync = false;
        AddPlayer("ann@example.com", "secret1");
        SignIn("ann@example.com", "secret1");
        EarnAndSave(100);
        Assert.True(Cookie.IsLoggedIn());
        Assert.Equal(0, Requests("/storage/object/me/cloudprofile") + Requests("/storage/object/me/ibcodes"));
    }

    [Fact]
    public void ServerIssuedCodesAreAppliedOnce()
    {
        p = AddPlayer("ann@example.com", "secret1");
        // Three codes are issued; only reward is expected to be applied and recorded in
        // m_UsedVoucherCodes.
        string reward = IBBridgeCode.Encode(1, 4711);
        server.IssueCodes(p.Id, IBBridgeCode.Encode(2, 4711), "12345-67890", reward);
        Start();
        long gems = Profile.economy.PremiumCash;
        SignIn("ann@example.com", "secret1");
        Assert.Equal("Code accepted! Your reward has been added.", Message);
        Assert.Equal(gems + 50, Profile.economy.PremiumCash);
        // The download stays marked active while the message box is open and ends once OK is
        // pressed.
        Assert.True(Singleton<TELRONEXPlayerProfilerManager>.Instance.m_DownloadActive);
        Run("send Game/UI/MessageBox/OK OnClick");
        Wait(0.5f);
        Assert.False(Singleton<TELRONEXPlayerProfilerManager>.Instance.m_DownloadActive);
        Assert.Equal(new[] { reward }, Profile.economy.m_UsedVoucherCodes.ToArray());

        // A second start shows no message and pays nothing again; the codes object is still
        // fetched once per start, two fetches in all.
        Start();
        Wait(1f);
        Assert.Null(Message);
        Assert.Equal(gems + 50, Profile.economy.PremiumCash);
        Assert.Equal(2, Requests("GET /rest/api/storage/object/me/ibcodes 200"));
    }

    [Fact]
    public void DeviceVersionsCountSavesPerDevice()
    {
        DeviceVersions local = new DeviceVersions();
        DeviceVersions cloud = new DeviceVersions();
        // An unseen device does not count as the same on two fresh sets.
        Assert.False(DeviceVersions.DeviceVersionInfo.isSame(local.GetDeviceVersion("a"), cloud.GetDeviceVersion("a")));
        local.UpdateDeviceVersion("a");
        // One update puts the local side ahead for "a"; a matching cloud update makes them the
        // same again.
        Assert.True(DeviceVersions.DeviceVersionInfo.isAhead(local.devices, cloud.devices, "a"));
        cloud.UpdateDeviceVersion("a");
        Assert.True(DeviceVersions.DeviceVersionInfo.isSame(local.GetDeviceVersion("a"), cloud.GetDeviceVersion("a")));
        Assert.False(DeviceVersions.DeviceVersionInfo.isAhead(local.devices, cloud.devices, "a"));
        local.UpdateDeviceVersion("a");
        local.UpdateDeviceVersion("b");
        // Each update adds one, so two updates give version 2.
        Assert.Equal(2, local.GetDeviceVersion("a").version);
        Assert.True(DeviceVersions.DeviceVersionInfo.isAhead(local.devices, cloud.devices, "a"));
        // Once the cloud has a device ("c") the local side has not seen, local no longer counts as
        // ahead, even with its higher "a".
        cloud.UpdateDeviceVersion("c");
        Assert.False(DeviceVersions.DeviceVersionInfo.isAhead(local.devices, cloud.devices, "a"));
    }
}
