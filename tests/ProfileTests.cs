// The profile is saved, loaded at the next start and reset through MonsterProfileManager and
// PlayerProfilerManager; a file of another version is refused; an old (OBRIFEN_Beta, version 29)
// binary profile is read and migrated.
using System;
using System.Collections.Generic;
using System.IO;
using OBRIFEN;
using Xunit;

public class ProfileTests : GameTest
{
    /// <summary>
    /// The profile file the game saves to, under the save path in its "profile" folder.
    /// </summary>
    string ProfileFile { get { return Path.Combine(settings.savePath, "profile", "default"); } }

    /// <summary>The version number after the "MP" at the start of the profile file.</summary>
    int FileVersion()
    {
        // BinaryReader.ReadString reads the length-prefixed string that BinaryWriter.Write(string)
        // writes, so the header reads back as "MP" followed by an Int32.
        using (var br = new BinaryReader(File.OpenRead(ProfileFile)))
        {
            Assert.Equal("MP", br.ReadString());
            return br.ReadInt32();
        }
    }

    [Fact]
    public void TheSavedProfileComesBackOnTheNextStart()
    {
        Boot();
        Profile.economy.AwardCash(700);
        Profile.economy.AwardPremiumCash(30);
        Profile.vehicleDatabase.UnlockVehicle("Bike02");
        Profile.vehicleDatabase.EquipVehicle("Bike02");
        Profile.gameOptions.muteMusic = true;
        Profile.tutorialProgression.SetTutorialCompleted("FirstTutorialRace");
        Profile.gameProgression.wonTracks.Add("TrainingRaceIntro01");
        string device = Profile.GetInstallationID();
        // The device's save counter before this save; the reload must show it has gone up.
        long saves = Profile.deviceVersions.GetDeviceVersion(device).version;
        Singleton<MonsterProfileManager>.Instance.SaveProfile();

        // A second Boot reloads everything from the saved file, so each check below proves that
        // field was written and read back.
        Boot();
        Assert.True(Profile.loaded);
        Assert.Equal(PlayerProfile.version, FileVersion());
        Assert.Equal(700, Profile.economy.Cash);
        Assert.Equal(30, Profile.economy.PremiumCash);
        Assert.Equal(VehicleProfile.eStatus.eEquipped, Profile.vehicleDatabase.GetVehicleStatus("Bike02"));
        Assert.True(Profile.gameOptions.muteMusic);
        Assert.True(Profile.tutorialProgression.IsTutorialCompleted("FirstTutorialRace"));
        Assert.True(Profile.isTrackWon("TrainingRaceIntro01"));
        Assert.True(Profile.deviceVersions.GetDeviceVersion(device).version > saves);
    }

    [Fact]
    public void ResetProgressStartsANewProfileAndSavesIt()
    {
        Boot();
        Profile.economy.AwardCash(700);
        Singleton<MonsterProfileManager>.Instance.SaveProfile();
        PlayerProfile before = Profile;

        // The reset replaces the profile object instead of clearing it. The delivery manager is
        // then pointed at the new profile's delivery data, not left on the old one.
        Singleton<GameManager>.Instance.ResetProgress();
        Assert.NotSame(before, Profile);
        Assert.True(Profile.loaded);
        Assert.Equal(0, Profile.economy.Cash);
        Assert.Same(Profile.delivery, Singleton<DeliveryManager>.Instance.deliveryData);

        // Booting again still shows 0 cash, so the reset profile was saved over the one with 700.
        Boot();
        Assert.Equal(0, Profile.economy.Cash);
    }

    [Fact]
    public void AProfileOfAnotherVersionIsRefused()
    {
        Boot();
        Profile.economy.AwardCash(700);
        string json = PlayerProfilerManager.Serialize(Profile);
        // The serialized JSON with its profileVersion changed from 30 to 31 is refused, and
        // Deserialize gives null.
        Assert.Null(PlayerProfilerManager.Deserialize(json.Replace("\"profileVersion\":30", "\"profileVersion\":31")));
        // Writes the same header layout FileVersion reads, with the version 31 JSON as the body.
        using (var bw = new BinaryWriter(File.Create(ProfileFile)))
        {
            bw.Write("MP");
            bw.Write(31);
            bw.Write(json);
        }

        // The refused file gives a fresh profile with 0 cash, which is saved back in the current
        // version.
        Boot();
        Assert.True(Profile.loaded);
        Assert.Equal(0, Profile.economy.Cash);
        Assert.Equal(PlayerProfile.version, FileVersion());
    }

    /// <summary>
    /// Version 30 matches the JSON's profileVersion, and 29 is the version WriteBetaProfile writes
    /// for the old binary format. An unreadable body under either header gives a new profile.
    /// </summary>
    [Theory]
    [InlineData(30)]
    [InlineData(29)]
    public void AnUnreadableProfileGivesANewOne(int version)
    {
        // No Boot has run yet, so the profile folder may not exist; without it File.Create would
        // fail.
        Directory.CreateDirectory(Path.GetDirectoryName(ProfileFile));
        using (var bw = new BinaryWriter(File.Create(ProfileFile)))
        {
            bw.Write("MP");
            bw.Write(version);
            bw.Write("{ not a profile");
        }

        Boot();
        Assert.True(Profile.loaded);
        Assert.Equal(0, Profile.economy.Cash);
        Assert.Equal(PlayerProfile.version, FileVersion());
    }

    [Fact]
    public void AnOldBetaProfileIsMigratedWithItsCurrenciesAndBikes()
    {
        // Current ticks and one day in ticks, written as the two time fields of each delivery.
        long now = DateTime.Now.Ticks, day = TimeSpan.TicksPerDay;
        // The body is written field by field in the old format's read order, so a single misplaced
        // write shifts every field after it.
        WriteBetaProfile(bw =>
        {
            Bools(bw, true, false, true, false);                                    // options: video, face, music muted, sfx
            bw.Write(2);                                                           // deliveries
            bw.Write(1); bw.Write(now); bw.Write(day); bw.Write("Bike03");         //   a bike still in the tables
            bw.Write(1); bw.Write(now); bw.Write(day); bw.Write("OldBike");        //   one no longer in them: 30 gold
            // Economy: 5000 cash, 9000 lifetime cash and 42 premium cash, followed by the other
            // fields of the old format.
            bw.Write(7); bw.Write(5000L); bw.Write(9000L); bw.Write(42L); bw.Write(60L); bw.Write(now); bw.Write(1); // economy
            bw.Write(3); bw.Write(20); Bools(bw, true, false, false, true); Strings(bw, "Superman"); // level 3, xp 20
            bw.Write("Tier01"); Strings(bw, "TrainingRaceIntro01"); Strings(bw, "TrainingRaceIntro01", "TrainingRaceIntro02");
            bw.Write(2); bw.Write(1); bw.Write(now); bw.Write(false); bw.Write(true); // daily
            bw.Write("Old Rider"); bw.Write("Costume01"); Strings(bw, "Costume01", "CostumeGone");
            bw.Write("Bike02"); bw.Write(2);                                       // vehicles: selected, count
            Vehicle(bw, "Bike02", 2, "Color01", "Decal01", "Decal01", "DecalGone"); //   kept; its lost decal: 10 gold
            Vehicle(bw, "OldBike", 1, "Color00", "Decal00", "Decal02");            //   dropped: 30 + 2 part levels + 1 decal = 60 gold
            for (long i = 1; i <= 6; i++) bw.Write(i * 10);                         // statistics
            bw.Write(false); Strings(bw, "FirstTutorialRace");                     // tutorials
            bw.Write("player"); bw.Write("installation"); bw.Write(1990);
        });

        Boot();
        Assert.True(Profile.loaded);
        Assert.Equal(PlayerProfile.version, FileVersion());
        Assert.Equal(5000, Profile.economy.Cash);
        Assert.Equal(9000, Profile.economy.lifeTimeCashEarned);
        // The 100 extra premium cash is the sum of the refunds marked above: 30 for OldBike's
        // delivery, 10 for Bike02's lost decal and 60 for the dropped OldBike.
        Assert.Equal(42 + 100, Profile.economy.PremiumCash);
        Assert.True(Profile.gameOptions.muteMusic);
        Assert.Equal(3, Profile.playerProgression.level);
        Assert.Equal(20, Profile.playerProgression.xp);
        // The statistics were written as 10, 20, and so on up to 60; the first of them, 10, lands
        // in raceWon.
        Assert.Equal(10, Profile.statistics.raceWon);
        Assert.True(Profile.isTrackWon("TrainingRaceIntro01"));
        Assert.False(Profile.tutorialProgression.tutorialModeActive);
        // CostumeGone is dropped from the unlocked costumes, leaving only Costume01.
        Assert.Equal(new List<string> { "Costume01" }, Profile.driverProfile.unlockedCostumes);
        Assert.Equal("Costume01", Profile.driverProfile.usedCostumeName);

        Assert.Equal("Bike02", Profile.vehicleDatabase.selectedVehicleName);
        // Only Bike02 is left unlocked, because OldBike has been dropped.
        VehicleProfile bike = Assert.Single(Profile.vehicleDatabase.unlockedVehicles);
        Assert.Equal(VehicleProfile.eStatus.eEquipped, bike.status);
        // Index 1 is the Speed part's second upgrade level, the one Vehicle writes as equipped.
        Assert.Equal(1, bike.GetPartType("Speed").eqIdx);
        Assert.Equal(VehicleProfile.eStatus.eEquipped, bike.GetPartType("Speed").upgradeStatus[1].status);
        Assert.Equal("Color01", bike.colorName);
        // Bike02's decal list of Decal01, Decal01 and DecalGone comes out as a single Decal01: the
        // duplicate is merged and the lost decal dropped.
        Assert.Equal(new List<string> { "Decal01" }, bike.unlockedDecals);
        Assert.Equal("Decal01", bike.usedDecal);
        // OldBike's delivery is dropped (and refunded), so only Bike03's delivery remains.
        Assert.Equal("Bike03", Assert.Single(Profile.delivery.deliveryList).vehicle);

        // Saved in the new format: the next start loads it as it is.
        Boot();
        // Still 142 after a reload in the new format, so the migration refund is not paid a second
        // time.
        Assert.Equal(42 + 100, Profile.economy.PremiumCash);
        Assert.Equal("Decal01", Profile.vehicleDatabase.GetActiveVehicleProfile().usedDecal);
    }

    // ------------------------------------------------------------------ the old binary format
    // (the read order of OBRIFEN_Beta.PlayerProfile.Load and its parts)

    void WriteBetaProfile(Action<BinaryWriter> body)
    {
        // The folder may not exist yet, since these tests write the file before any Boot.
        Directory.CreateDirectory(Path.GetDirectoryName(ProfileFile));
        using (var bw = new BinaryWriter(File.Create(ProfileFile)))
        {
            bw.Write("MP");
            // Version 29 makes the loader take the old binary path instead of the JSON one.
            bw.Write(29);
            body(bw);
        }
    }

    static void Bools(BinaryWriter bw, params bool[] values) { foreach (bool b in values) bw.Write(b); }

    /// <summary>
    /// A list is written as its count followed by each string, so Strings(bw) with no values writes
    /// just a count of 0.
    /// </summary>
    static void Strings(BinaryWriter bw, params string[] values)
    {
        bw.Write(values.Length);
        foreach (string s in values) bw.Write(s);
    }

    /// <summary>A bike with the given status and a Speed part bought to level 1 (equipped).</summary>
    static void Vehicle(BinaryWriter bw, string name, int status, string color, string usedDecal, params string[] decals)
    {
        bw.Write(name);
        bw.Write(status);
        // One part type follows: "Speed" with its equipped index of 1.
        bw.Write(1);
        bw.Write("Speed"); bw.Write(1);
        // Two upgrade levels, each written as a status and a float. Level 0 is available and level
        // 1 is equipped.
        bw.Write(2);
        bw.Write((int)VehicleProfile.eStatus.eAvailable); bw.Write(0f);
        bw.Write((int)VehicleProfile.eStatus.eEquipped); bw.Write(0f);
        bw.Write(color);
        // Twelve float fields come next in the read order, all written as 1.
        for (int i = 0; i < 12; i++) bw.Write(1f);
        bw.Write(usedDecal);
        Strings(bw, decals);
        // An empty string list and a final int 0 close the vehicle record.
        Strings(bw);
        bw.Write(0);
    }
}
