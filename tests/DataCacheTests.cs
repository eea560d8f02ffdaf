// Every data table is written to its cache file (BaseGameData.DumpToDisk) and read back
// (LoadFromDisk) through its importer's Save/Load; at the next start TryLoadLocalCache takes the
// cache over the shipped table.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using OBRIFEN;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots the game, changes or dumps tables, and boots again where needed to see what the
/// next start reads.
/// </summary>
public class DataCacheTests : GameTest
{
    static GameManager Game { get { return Singleton<GameManager>.Instance; } }
    static MonsterMenuGameSettingsData Settings { get { return GameObject.Find("Game/Data").GetComponent<MonsterMenuGameSettingsData>(); } }

    /// <summary>
    /// The eleven cached tables; the first test checks that their file names are distinct, so no
    /// two of them share a cache file.
    /// </summary>
    static List<BaseGameData> Tables()
    {
        return new List<BaseGameData>
        {
            Game.playerBikeData.playerBikeData, Game.playerBikeData.playerBikeUpgradeData, Game.playerBikeData.playerBikeSettings,
            Game.botData.botData, Game.trackData.trackData, Game.colorData.colorData, Game.decalData.decalData,
            Game.costumeData.costumeData, Game.levelUpData.levelUpData, Game.stuntData.stuntData, Settings.gameSettingsData,
        };
    }

    string CacheFile(BaseGameData table) { return Path.Combine(settings.savePath, "data", table.GetFileName() + BaseGameData.fileExtension); }

    /// <summary>A table's contents (its fields, not the asset's name).</summary>
    static string Contents(BaseGameData table)
    {
        // Blanks the asset name during serialization and then restores it, so a copy made by
        // CreateInstance compares equal on its fields alone; ReferenceLoopHandling.Ignore lets
        // tables with reference loops serialize.
        string name = table.name;
        table.name = "";
        string json = JsonConvert.SerializeObject(table, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        table.name = name;
        return json;
    }

    [Fact]
    public void EveryTableRoundTripsThroughItsCacheFile()
    {
        Boot();
        List<BaseGameData> tables = Tables();
        Assert.Equal(11, new HashSet<string>(tables.ConvertAll(t => t.GetFileName())).Count);
        foreach (BaseGameData table in tables)
        {
            table.DumpToDisk();
            Assert.True(File.Exists(CacheFile(table)), table.GetFileName());
            // A fresh instance of the same type, filled only from the file.
            BaseGameData copy = (BaseGameData)ScriptableObject.CreateInstance(table.GetType());
            Assert.True(copy.LoadFromDisk(), table.GetFileName());
            Assert.Equal(Contents(table), Contents(copy));
        }
    }

    [Fact]
    public void TheNextStartTakesTheCacheOverTheShippedTable()
    {
        Boot();
        // Three tables are changed in memory and dumped; the second Boot must read these values
        // back from their caches.
        Game.levelUpData.levelUpData.sheets[0].list[1].Exp = 40;
        Game.playerBikeData.playerBikeData.sheets[0].list[0].Price_Gold = 777;
        Settings.gameSettingsData.sheets[0].settingList.Find(s => s.Setting_name == "Max Value").Numeric_Value = 12;
        Game.levelUpData.levelUpData.DumpToDisk();
        Game.playerBikeData.playerBikeData.DumpToDisk();
        Settings.gameSettingsData.DumpToDisk();

        Boot();
        Assert.Equal(40, Game.levelUpData.GetRequiredXp(1));
        Assert.Equal(777, Game.playerBikeData.GetBikeByName("Bike01").Price_Gold);
        Assert.Equal(12, Singleton<MonsterFuelManager>.Instance.maxFuel);
        // A table without a cache stays the shipped one.
        Assert.Equal(54, Game.trackData.trackDictionary.Count);
    }

    [Fact]
    public void ABrokenCacheLeavesTheShippedTable()
    {
        Boot();
        BaseGameData bikes = Game.playerBikeData.playerBikeData;
        bikes.DumpToDisk();
        byte[] bytes = File.ReadAllBytes(CacheFile(bikes));
        // Cuts the cache file to its first half, so it cannot be read whole.
        File.WriteAllBytes(CacheFile(bikes), bytes[..(bytes.Length / 2)]);

        Boot();
        // The shipped bike table stays: 21 bikes, with Bike01 at its shipped price of 1000.
        Assert.Equal(21, Game.playerBikeData.bikeDictionary.Count);
        Assert.Equal(1000, Game.playerBikeData.GetBikeByName("Bike01").Price_Gold);
    }

    [Fact]
    public void AShorterTableWrittenOverALongerCacheReadsBackWhole()
    {
        Boot();
        MonsterStuntImporter stunts = Game.stuntData.stuntData;
        stunts.DumpToDisk();
        // Keeps the first two stunts and dumps again over the longer file; the copy must equal the
        // short table, with no entries left over from the first write.
        stunts.sheets[0].list.RemoveRange(2, stunts.sheets[0].list.Count - 2);
        stunts.DumpToDisk();

        var copy = (MonsterStuntImporter)ScriptableObject.CreateInstance(typeof(MonsterStuntImporter));
        Assert.True(copy.LoadFromDisk());
        Assert.Equal(Contents(stunts), Contents(copy));
    }
}
