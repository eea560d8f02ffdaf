/*
 * Drives the race selection screen the way a player does, through RaceTest's boot and click
 * helpers. Each test boots a profile with a chosen level, won tracks and bike, then sends clicks
 * by object path to the tier and race-type buttons and the details panel's race button. It then
 * checks labels and shown objects on the screen, the profile's fuel, tier and race type, and the
 * level the race button loads.
 */
using UnityEngine;
using Xunit;

public class RaceSelectionTests : RaceTest
{
    /// <summary>
    /// Reads the text of a label under the details panel, so each path is relative to Select +
    /// "/Details/".
    /// </summary>
    static string Text(string path) { return Get<UILabel>(Select + "/Details/" + path).text; }
    /// <summary>
    /// GameObject.Find returns only active objects, so Shown is false both for an object that is
    /// hidden and for one that does not exist.
    /// </summary>
    static bool Shown(string path) { return Find(Select + "/" + path) != null; }

    [Fact]
    public void ALeagueRaceIsChosenStartedForItsFuelAndItsTrackLoaded()
    {
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        // Past its special third race, the training is the grindable one, with its difficulty
        // button (selected) and its leaderboard; the other types have neither.
        Profile.gameProgression.playedTracks.Add("TrainingRaceIntro03*");
        // The "*" entry added to playedTracks above moves the training type past its third race.
        // That is what brings up the difficulty button and the leaderboard checked below.
        Run("send " + Select + "/Tiers/Tier01/Training OnClick");
        Assert.Equal("Training", Text("Title"));
        Assert.True(Shown("Details/TrainingDifficulty"));
        Assert.True(Shown("Details/Leaderboard"));
        Assert.Equal("BtnDifficultySelected", Get<UISprite>(Select + "/Details/TrainingDifficulty/Training").spriteName);
        Run("send " + Select + "/Tiers/Tier01/League OnClick");
        Assert.False(Shown("Details/TrainingDifficulty"));
        Assert.False(Shown("Details/Leaderboard"));
        Assert.True(Shown("Tiers/Tier01/League/Arrow"));
        Assert.False(Shown("Tiers/Tier01/Training/Arrow"));
        Assert.Equal("League Race 1", Text("Title"));
        // None of the league's three tracks is won yet, so the progress reads 0 of 3.
        Assert.Equal("0/3", Text("Progress"));
        Assert.Equal("$ 300", Text("Prize"));
        Assert.Equal("1", Text("Fuel/Cost"));
        // Picking a type is stored in the profile straight away, before any race is started.
        Assert.Equal("League", Profile.gameProgression.lastPlayedRaceType);

        // The tank starts full at 10 (see the refusal test) and this race costs 1, so the press
        // leaves 9 and switches the menu to InGame at once, before the track has loaded.
        Run("send " + Select + "/Details/Race OnClick");
        Assert.Equal(MenuMainScript.MenuState.InGame, MenuMainScript.Instance.menuState);
        Assert.Equal(9, Profile.economy.currentFuel);
        Assert.True(RunUntil(() => Race.raceState == RaceManager.RaceState.Intro, 5));
        Assert.Equal("LeagueRaceTier01_01", Application.loadedLevelName);
        // The loaded league track holds four racers in the race manager's list.
        Assert.Equal(4, Race.racerList.Count);
    }

    [Fact]
    public void LockedRaceTypesAndTiersAreNotOffered()
    {
        // A level 4 player with only the first training race won and no bike given.
        BootToRaceSelection(null, 4, "TrainingRaceIntro01");
        // The league needs the second training race won, the second tier level 5.
        Assert.True(Shown("Tiers/Tier01/Training"));
        Assert.False(Shown("Tiers/Tier01/League"));
        Assert.False(Shown("PreTierStillLockedMsg"));
        // Next moves to the second tier, which is still locked at level 4, so the locked message
        // shows in place of its races.
        Run("send " + Select + "/Tier1LabelWithButtons/Next OnClick");
        Assert.True(Shown("PreTierStillLockedMsg"));
        Assert.False(Shown("Tiers/Tier02/Training"));

        // One level up takes the player from 4 to 5. Prev then Next leaves the tier and comes
        // back, so the screen is drawn again with the new level.
        Profile.playerProgression.DoLevelUp(0);
        Run("send " + Select + "/Tier1LabelWithButtons/Prev OnClick", "send " + Select + "/Tier1LabelWithButtons/Next OnClick");
        Assert.False(Shown("PreTierStillLockedMsg"));
        Assert.True(Shown("Tiers/Tier02/League"));
    }

    [Fact]
    public void TierButtonsWrapAroundAndTheTierIsRemembered()
    {
        BootToRaceSelection(null, 0, "TrainingRaceIntro01");
        // Prev from the first tier wraps round to the last (Tier03), and Next from there wraps
        // back to Tier01.
        Run("send " + Select + "/Tier1LabelWithButtons/Prev OnClick");
        Assert.Equal("Tier03", Profile.gameProgression.lastPlayedTier);
        Run("send " + Select + "/Tier1LabelWithButtons/Next OnClick");
        Assert.Equal("Tier01", Profile.gameProgression.lastPlayedTier);
        // Next stores Tier02. Leaving with the back button and reopening the screen shows that
        // tier, not the first one.
        Run("send " + Select + "/Tier1LabelWithButtons/Next OnClick", "send Game/UI/Menu/BackButton OnClick", "wait 0.1",
            "send Game/UI/Menu/RaceButton OnClick");
        Assert.True(Shown("Tiers/Tier02"));
        Assert.False(Shown("Tiers/Tier01"));
    }

    [Fact]
    public void ARaceIsRefusedWithABikeOfAnotherTierOrWithoutFuel()
    {
        // Bike07 is equipped, and the first tier's league refuses it.
        BootToRaceSelection("Bike07", 0, "TrainingRaceIntro01", "TrainingRaceIntro02");
        Run("send " + Select + "/Tiers/Tier01/League OnClick", "send " + Select + "/Details/Race OnClick");
        Assert.True(Find("Game/UI/MessageBox").activeSelf);
        Assert.Equal(MenuMainScript.MenuState.RaceSelection, MenuMainScript.Instance.menuState);
        // A refused race takes no fuel: the tank stays at its full 10.
        Assert.Equal(10, Profile.economy.currentFuel);

        Run("send Game/UI/MessageBox/OK OnClick");
        Profile.vehicleDatabase.UnlockVehicle("Bike01");
        Profile.vehicleDatabase.EquipVehicle("Bike01");
        // With a suitable bike but an empty tank the press does nothing visible here. The menu
        // stays on race selection and the fuel stays 0.
        Profile.economy.UseFuel(10);
        Run("send " + Select + "/Details/Race OnClick");
        Assert.Equal(MenuMainScript.MenuState.RaceSelection, MenuMainScript.Instance.menuState);
        Assert.Equal(0, Profile.economy.currentFuel);
    }

    [Fact]
    public void TheDifficultyComparesTheFastestBotOrTheRatingWithTheBike()
    {
        BootToRaceSelection("Bike01", 2, "TrainingRaceIntro01", "TrainingRaceIntro02");
        // The difficulty is checked through the localization term set on the label, not through
        // its shown text.
        I2.Loc.Localize label = Get<I2.Loc.Localize>(Select + "/Details/Difficulty");
        // The fastest of the league's first three bots (15) against the bike (15).
        Run("send " + Select + "/Tiers/Tier01/League OnClick");
        Assert.Equal("TierMap/loc_difficulty_medium", label.Term);
        // A big jump has no bots: a rating above the bike's speed counts ten times (15.5 - 15).
        Run("send " + Select + "/Tiers/Tier01/BigJump OnClick");
        Assert.Equal("TierMap/loc_difficulty_veryhard", label.Term);
        Profile.vehicleDatabase.UnlockVehicle("Bike05");
        Profile.vehicleDatabase.EquipVehicle("Bike05");
        // With Bike05 equipped, the same rating comes out easy instead of very hard.
        Run("send " + Select + "/Tiers/Tier01/BigJump OnClick");
        Assert.Equal("TierMap/loc_difficulty_easy", label.Term);
    }

    [Fact]
    public void WonTracksMoveTheTypeOnUntilItIsComplete()
    {
        // The league's first track (marked "*") and its second are won, so the next track is the
        // second numbered one.
        BootToRaceSelection("Bike01", 0, "TrainingRaceIntro01", "TrainingRaceIntro02", "LeagueRaceTier01_01*", "LeagueRaceTier01_02");
        Run("send " + Select + "/Tiers/Tier01/League OnClick");
        // The special first track does not count in the title's number.
        Assert.Equal("League Race 2", Text("Title"));
        Assert.Equal("2/3", Text("Progress"));

        // Winning the third league track completes the type. The title loses its number, the race
        // button goes and the tier marks the type as completed.
        Profile.gameProgression.wonTracks.Add("LeagueRaceTier01_03");
        Run("send " + Select + "/Tiers/Tier01/League OnClick");
        Assert.Equal("League", Text("Title"));
        Assert.False(Shown("Details/Race"));
        Assert.True(Shown("Tiers/Tier01/League/Completed"));
    }
}
