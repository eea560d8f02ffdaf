// The game starts (GameManager, the managers, the data tables, the profile), the menu enters
// its start state and the status bar shows the profile.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    /// <summary>
    /// Text of a status bar label; the path is relative to the status bar.
    /// </summary>
    static string Label(string path) { return GameObject.Find("Game/UI/Menu/StatusBar/" + path).GetComponent<UILabel>().text; }

    /// <summary>The game's classes whose code runs on every boot (the core this job stands on).</summary>
    static readonly Type[] s_Core = { typeof(GameManager), typeof(MonsterProfileManager), typeof(MenuMainScript), typeof(MenuStateBaseScript),
        typeof(MenuStartStateScript), typeof(MenuBarScript), typeof(MenuLoadingScreen), typeof(MonsterMenuFuelBar), typeof(MenuTutorial),
        typeof(MonsterMenuPlayerBikeData), typeof(MonsterMenuTrackData), typeof(MonsterMenuGameSettingsData), typeof(MonsterMenuPlayerLevelUpData),
        typeof(OBRIFEN.PlayerProfilerManager), typeof(OBRIFEN.BaseGameData) };

    /// <summary>
    /// Walks the exception's stack trace to its first frame in a method of the game's own assembly
    /// and returns that method's class, or null when no frame is from it.
    /// </summary>
    static Type ThrownIn(Exception e)
    {
        StackFrame frame = new StackTrace(e).GetFrames().FirstOrDefault(f => f.GetMethod() != null && f.GetMethod().DeclaringType.Assembly == typeof(GameManager).Assembly);
        return frame == null ? null : frame.GetMethod().DeclaringType;
    }

    [Fact]
    public void BootCreatesAProfileAndShowsItOnTheStartScreen()
    {
        Boot();
        Assert.True(Profile.loaded);
        // Boot writes the profile named "default" to disk.
        Assert.True(File.Exists(OBRIFEN.PlayerProfilerManager.GetPath("default")));
        Assert.Equal(MenuMainScript.MenuState.Start, Singleton<MenuMainScript>.Instance.menuState);
        // The data tables loaded: 21 bikes, and 10 units of fuel at most.
        Assert.Equal(21, Singleton<GameManager>.Instance.playerBikeData.bikeDictionary.Count);
        Assert.Equal(10, Singleton<MonsterFuelManager>.Instance.maxFuel);
        Assert.True(GameObject.Find("Game/UI/Menu/StatusBar").activeInHierarchy);
        Assert.Equal("0", Label("Cash"));
        Assert.Equal("0", Label("Gold"));
        Assert.Equal("1", Label("Level"));
        Assert.Equal(Profile.economy.currentFuel.ToString(), Label("Fuel"));
        // Unity's bool conversion of the Find result: the loading screen must be gone.
        Assert.False(GameObject.Find("Game/UI/Menu/Loading/Screen"));
        // Only exceptions first raised inside a core class fail the test; exceptions from other
        // game classes are let through.
        Assert.DoesNotContain(Engine.exceptions, e => s_Core.Contains(ThrownIn(e)));
    }

    [Fact]
    public void TheNextStartShowsTheSavedProfile()
    {
        Boot();
        Profile.economy.AwardCash(1234);
        Profile.economy.AwardPremiumCash(56);
        Profile.playerProgression.AwardXP(50);
        Profile.vehicleDatabase.UnlockVehicle("Bike01");
        Profile.vehicleDatabase.EquipVehicle("Bike01");
        // Uses all fuel but 7, so the gauge below lights 7 elements.
        Profile.economy.UseFuel(Profile.economy.currentFuel - 7);
        // Saved explicitly; the second Boot must read these values back from disk.
        Singleton<MonsterProfileManager>.Instance.SaveProfile();

        Boot();
        Assert.Equal("1234", Label("Cash"));
        Assert.Equal("56", Label("Gold"));
        Assert.Equal("7", Label("Fuel"));
        // 50 XP fills half the bar at level 1.
        Assert.Equal(0.5f, GameObject.Find("Game/UI/Menu/StatusBar/XpBar").GetComponent<UIProgressBar>().value);
        Assert.Equal("Bike01", Profile.vehicleDatabase.selectedVehicleName);
        Assert.Equal(Singleton<GameManager>.Instance.playerBikeData.GetBikeByName("Bike01").Bike_Name_UI, Label("BikeName"));
        Assert.StartsWith("T1 - ", Label("BikeRating"));
        Assert.True(GameObject.Find("Game/UI/Menu/StatusBar/MyBikes"));
        // The fuel gauge lights one element per unit of fuel.
        float[] alphas = Enumerable.Range(1, 10).Select(i => GameObject.Find("Game/UI/Menu/StatusBar/FuelBar/Elements/" + i).GetComponent<UIWidget>().alpha).ToArray();
        // Elements 1 to 7 are fully lit, 8 to 10 dimmed to 0.25.
        Assert.All(alphas.Take(7), a => Assert.Equal(1f, a));
        Assert.All(alphas.Skip(7), a => Assert.Equal(0.25f, a));
    }

    [Fact]
    public void TheXpBarIsFullPastTheLastLevel()
    {
        Boot();
        OBRIFEN.PlayerProgression progression = Profile.playerProgression;
        // last is the index of the final level; the loop awards and spends each level's required
        // XP until that level is reached.
        int last = Singleton<GameManager>.Instance.levelUpData.levelUpList.Count - 1;
        for (int level = 0; level < last; level++)
        {
            progression.AwardXP(Singleton<GameManager>.Instance.levelUpData.GetRequiredXp(level + 1));
            progression.DoLevelUp(Singleton<GameManager>.Instance.levelUpData.GetRequiredXp(level + 1));
        }
        // One frame lets the status bar refresh before it is read.
        Engine.RunFrames(1);
        // Levels show one-based, so index last is displayed as last + 1.
        Assert.Equal((last + 1).ToString(), Label("Level"));
        Assert.Equal(1f, GameObject.Find("Game/UI/Menu/StatusBar/XpBar").GetComponent<UIProgressBar>().value);
    }
}
