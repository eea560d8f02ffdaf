// Options: the options screen's version label, reset of the progress, the recording
// switches where the device records, the account, Facebook and cloud sync buttons; the quality
// settings by device.
using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
    /// <summary>
    /// The session cookie; setting its player ID and Facebook ID makes the options screen show the
    /// account and Facebook buttons.
    /// </summary>
    static TELRONEXManager.TELRONEXCookie Cookie { get { return Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie; } }

    /// <summary>
    /// Restores Everyplay.recordingSupported, which one test turns off, before the base teardown;
    /// that test also calls Dispose partway through so it can boot a second time.
    /// </summary>
    public override void Dispose()
    {
        Everyplay.recordingSupported = true;
        base.Dispose();
    }

    [Fact]
    public void OptionsShowTheVersionAndResetWipesTheProgress()
    {
        Boot();
        // Cash is awarded first so that the reset has something to wipe.
        Profile.economy.AwardCash(5000);
        Run("send Game/UI/Menu/Start/Options OnClick");
        Assert.Equal(MenuMainScript.MenuState.Options, Singleton<MenuMainScript>.Instance.menuState);
        Assert.Equal("v-G-1.0.0-1", Obj("Game/UI/Menu/Options/Right/Version").GetComponent<UILabel>().text);

        // An Android device records nothing: the switches are hidden and off.
        Assert.False(Obj("Game/UI/Menu/Options/Left/Record/On").activeSelf);
        Assert.False(Obj("Game/UI/Menu/Options/Left/Record/Off").activeSelf);
        // Clicking the hidden switch still leaves recordVideo off.
        Run("send Game/UI/Menu/Options/Left/Record OnClick");
        Assert.False(Profile.gameOptions.recordVideo);

        Run("send Game/UI/Menu/Options/Right/Reset OnClick");
        Assert.Equal("Delete all your progress? This cannot be undone.", Obj("Game/UI/QueryBox/Label").GetComponent<UILabel>().text);
        // Accepting zeroes the cash both in the running profile and in the "default" profile
        // loaded back from the save.
        Run("send Game/UI/QueryBox/Accept OnClick");
        Assert.Equal(0, Profile.economy.Cash);
        Assert.Equal(0, OBRIFEN.PlayerProfilerManager.Load("default").economy.Cash);

        Run("send Game/UI/Menu/BackButton OnClick");
        Assert.Equal(MenuMainScript.MenuState.Start, Singleton<MenuMainScript>.Instance.menuState);
    }

    [Fact]
    public void RecordingSwitchesWorkWhereTheDeviceRecordsAndAreSaved()
    {
        // BootOnDevice(3) runs at quality level 3 with recording supported, so the switches show,
        // with Record on and FaceCam off at first.
        BootOnDevice(3);
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.True(Singleton<MonsterQualitySettingsManager>.Instance.m_EveryPlaySupported);
        Run("send Game/UI/Menu/Start/Options OnClick");
        Assert.True(Obj("Game/UI/Menu/Options/Left/Record/On").activeSelf);
        Assert.True(Obj("Game/UI/Menu/Options/Left/FaceCam/Off").activeSelf);

        // Each click flips its switch; leaving by back is expected to save both settings, as the
        // reloaded profile shows.
        Run("send Game/UI/Menu/Options/Left/Record OnClick", "send Game/UI/Menu/Options/Left/FaceCam OnClick");
        Assert.True(Obj("Game/UI/Menu/Options/Left/Record/Off").activeSelf);
        Assert.True(Obj("Game/UI/Menu/Options/Left/FaceCam/On").activeSelf);
        Run("send Game/UI/Menu/BackButton OnClick");
        OBRIFEN.PlayerProfile saved = OBRIFEN.PlayerProfilerManager.Load("default");
        Assert.False(saved.gameOptions.recordVideo);
        Assert.True(saved.gameOptions.recordFace);
    }

    [Fact]
    public void ADeviceThatCannotRecordOrRunsAtTheLowestQualityGetsNoRecording()
    {
        // With recording unsupported, even level 3 gets no recording.
        Everyplay.recordingSupported = false;
        BootOnDevice(3);
        Assert.False(Singleton<MonsterQualitySettingsManager>.Instance.m_EveryPlaySupported);
        Assert.False(Profile.gameOptions.recordVideo);
        // Dispose tears down the first game so the test can boot again at level 0, the lowest
        // quality, which also turns recording off.
        Dispose();

        BootOnDevice(0);
        Assert.True(Singleton<MonsterQualitySettingsManager>.Instance.IsLowestQuality());
        Assert.False(Singleton<MonsterQualitySettingsManager>.Instance.m_EveryPlaySupported);
        Assert.False(Profile.gameOptions.recordVideo);
    }

    [Fact]
    public void ASignedInPlayerCanLogOutUnlinkFacebookAndSwitchCloudSync()
    {
        Boot();
        Run("send Game/UI/Menu/Start/Options OnClick");
        // Without a player ID, neither the account button nor the Facebook button shows.
        Assert.False(Obj("Game/UI/Menu/Options/Right/Account").activeSelf);
        Assert.False(Obj("Game/UI/Menu/Options/Right/Facebook").activeSelf);

        Cookie.m_PlayerID = "player-1";
        // The wait lets the screen pick up the new player ID and show the Log out button.
        Run("wait 0.1");
        Assert.True(Obj("Game/UI/Menu/Options/Right/Account").activeSelf);
        Assert.Equal("Log out", Obj("Game/UI/Menu/Options/Right/Account/Label").GetComponent<UILabel>().text);
        Run("send Game/UI/Menu/Options/Right/Account OnClick");
        Assert.True(Obj("Game/UI/QueryBox").activeSelf);
        Assert.Equal("Log out of your account?", Obj("Game/UI/QueryBox/Label").GetComponent<UILabel>().text);
        Run("send Game/UI/QueryBox/Cancel OnClick");

        Cookie.m_FacebookID = "fb-1";
        // With a Facebook ID set, the button reads Unlink, and a click asks before unlinking.
        Run("wait 0.1", "send Game/UI/Menu/Options/Right/Facebook OnClick");
        Assert.Equal("Unlink", Obj("Game/UI/Menu/Options/Right/Facebook/Label").GetComponent<UILabel>().text);
        Assert.StartsWith("Unlink your Facebook account?", Obj("Game/UI/QueryBox/Label").GetComponent<UILabel>().text);
        Run("send Game/UI/QueryBox/Cancel OnClick");

        // Cloud sync starts on with its tick shown; each click flips both the option and the tick.
        Assert.True(Obj("Game/UI/Menu/Options/Left/CloudSync/Tick").GetComponent<UISprite>().enabled);
        Run("send Game/UI/Menu/Options/Left/CloudSync OnClick");
        Assert.False(Profile.gameOptions.cloudSync);
        Assert.False(Obj("Game/UI/Menu/Options/Left/CloudSync/Tick").GetComponent<UISprite>().enabled);
        Run("send Game/UI/Menu/Options/Left/CloudSync OnClick");
        Assert.True(Profile.gameOptions.cloudSync);
        // After sync is switched back on, the busy screen is expected to be gone within 3 seconds.
        Run("wait 3");
        Assert.False(Obj("Game/UI/BusyScreen").activeSelf);
    }
}
