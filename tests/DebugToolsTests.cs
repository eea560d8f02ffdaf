// Debug tools: the money cheat and the cash screen, the time-scale keys, the FPS counter
// and the quality switch it drives, and the debug reload of a level through LoadLevelScene.
using UnityEngine;
using Xunit;

public class DebugToolsTests : GameTest
{
    [Fact]
    public void DebugPanelCheatsScalesTimeCountsFramesAndReloadsTheLevel()
    {
        Boot();
        Assert.Equal("30.00 FPS", Obj("Game/UI/Debug/FPS").GetComponent<GUIText>().text);

        Run("send Game/UI/Debug/GiveMoney OnClick", "send Game/UI/Debug/Cash OnClick");
        Assert.Equal(20000, Profile.economy.Cash);
        Assert.Equal(150, Profile.economy.PremiumCash);
        Assert.Equal(MenuMainScript.MenuState.MenuCash, Singleton<MenuMainScript>.Instance.menuState);

        // A debug start of a shipped track races the level's bike and rider; O+L in the race
        // reloads the track through the placeholder level, which loads it again.
        Run("set Game GameManager debugMode true");
        Application.LoadLevel("TrainingTier01");
        Run("wait 2", "touch 320 180", "release", "wait 3");
        Assert.Equal(RaceManager.RaceState.Race, RaceManager.Instance.raceState);
        Assert.Equal("Prefabs/Vehicles/PreMotobike01", RaceManager.Instance.currentRaceSetupData.playerBikeName);
        Input.Press(KeyCode.O);
        Run("key L");
        Input.Release(KeyCode.O);
        Assert.Equal("TrainingTier01", Singleton<GameManager>.Instance.debugReloadLevelScene);
        Assert.True(Obj("Game/UI/Menu/Loading/Screen").activeSelf);
        Run("wait 2.5");
        Assert.Equal("TrainingTier01", Application.loadedLevelName);
        Assert.False(Obj("Game/UI/Menu/Loading/Screen").activeSelf);
        Assert.Equal(RaceManager.RaceState.WaitingToStart, RaceManager.Instance.raceState);

        Run("key F4");
        Assert.Equal(0.2f, AdvancedTime.globalScaleDebug);
        Run("wait 0.1");
        Assert.Equal(Time.fixedDeltaTime * 0.2f, AdvancedTime.dtGame1, 5);
        Run("key F6");
        Assert.Equal(2f, AdvancedTime.globalScaleDebug);
    }

    [Fact]
    public void TimeScaleKeysStepWithinTheirLimits()
    {
        Boot();
        Run("key F3", "key F7");
        Assert.Equal(0f, AdvancedTime.globalScaleDebug);
        Run("key F7");
        Assert.Equal(0f, AdvancedTime.globalScaleDebug);
        Run("set Game/UI/Debug AdvancedTimeDebugControl globalDebugTimeScale 4.9", "key F8");
        Assert.Equal(5.1f, AdvancedTime.globalScaleDebug, 4);
        Run("key F8");
        Assert.Equal(5f, AdvancedTime.globalScaleDebug);

        // The older tool sets the engine's time scale while a key is held, and keeps it.
        Run("new Test/Slow SlowDownGame", "key F3");
        Assert.Equal(0.1f, Time.timeScale);
        Input.Press(KeyCode.F5);
        Run("wait 0.2");
        Input.Release(KeyCode.F5);
        Run("wait 0.1");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LowFramesLowerTheQualityAfterTheirTime()
    {
        BootOnDevice(3);
        MonsterQualitySettingsManager quality = Singleton<MonsterQualitySettingsManager>.Instance;
        FPSCounterScript counter = Singleton<FPSCounterScript>.Instance;
        Assert.Equal(3, QualitySettings.GetQualityLevel());

        quality.currenttimetonextswitch = 0;
        Run("wait 5");
        Assert.Equal(3, QualitySettings.GetQualityLevel());

        counter.enabled = false;
        counter.fps = 20;
        Run("wait 3");
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Run("wait 1.2");
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(0f, quality.currentLowFPSTime);
        Run("wait 5");
        Assert.Equal(2, QualitySettings.GetQualityLevel());
    }
}
