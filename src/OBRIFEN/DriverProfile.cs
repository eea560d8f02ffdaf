/*
 * Stores the player's driver name, current costume (name plus prefab path) and unlocked costume
 * names as JSON properties. Reset restores the defaults, isCostumeUnlocked looks a name up in the
 * list, and ApplyOldProfile converts a beta-format profile, keeping only costumes that exist in
 * the game manager's costume dictionary.
 */
using UnityEngine;

using System;
using System.IO;
using System.CodeDom;
using System.Collections.Generic;

using ProtoBuf;

using Newtonsoft.Json;

namespace OBRIFEN
{
    [System.Serializable]
    public class DriverProfile
    {
        [Newtonsoft.Json.JsonProperty]
        public string driverName;
        [Newtonsoft.Json.JsonProperty]
        public string usedCostumeName;
        [Newtonsoft.Json.JsonProperty]
        public string usedCostumePrefabPath;

        [Newtonsoft.Json.JsonProperty]
        public List<string> unlockedCostumes = new List<string>();

        /// <summary>
        /// The prefab path here is the same fallback that ApplyOldProfile uses, so a reset profile
        /// and one with an unknown costume get the same model.
        /// </summary>
        public void Reset()
        {
            driverName = "Player";
            usedCostumeName = string.Empty;
            usedCostumePrefabPath = "Prefabs/Monsters/Bikers/PrePlayerMonster02";
            unlockedCostumes.Clear();
        }

        public bool isCostumeUnlocked(string c)
        {
            return unlockedCostumes.Contains(c);
        }

        /// <summary>
        /// Entries are appended to unlockedCostumes without clearing it first, so calling this on a
        /// non-empty profile keeps its existing unlocks and can repeat names.
        /// </summary>
        public int ApplyOldProfile(PlayerProfile pp, OBRIFEN_Beta.DriverProfile dp)
        {
            int profileLoadingError = 0;

            driverName = dp.driverName;

            MonsterPlayerCostumeListImporter.CostumeElement costumeElem = null;

            // A costume is kept only if its name is non-empty and found in the dictionary; its
            // prefab path then comes from the dictionary entry, not from the old profile.
            if (!string.IsNullOrEmpty(dp.usedCostumeName) && Singleton<GameManager>.Instance.costumeData.costumeDictionary.TryGetValue(dp.usedCostumeName, out costumeElem))
            {
                usedCostumeName = dp.usedCostumeName;
                usedCostumePrefabPath = costumeElem.Path; 
            }
            else
            {
                usedCostumeName = string.Empty;
                usedCostumePrefabPath = "Prefabs/Monsters/Bikers/PrePlayerMonster02";
            }

            foreach (string costumeName in dp.unlockedCostumes)
            {
                bool foundCostume = Singleton<GameManager>.Instance.costumeData.costumeDictionary.ContainsKey(costumeName);

                if (!foundCostume)
                {
                    // Each unknown unlocked costume adds 10 to this count and is left out of the
                    // new list.
                    profileLoadingError += 10;
                    continue;
                }

                unlockedCostumes.Add(costumeName);
            }

            return 0;
        }
    }
}
