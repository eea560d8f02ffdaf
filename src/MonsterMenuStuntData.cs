/*
 * On Start, loads the stunt table, indexes stunts by Name, and registers itself with the
 * GameManager if none is registered. Lookups work by name. The unlock checks compare each stunt's
 * LevelRequirement, minus one, with the active profile's level.
 */
using UnityEngine;
using OBRIFEN;
using System.Collections.Generic;

//Contains a list of available stunts at any level
public class MonsterMenuStuntData : MonoBehaviour {
	public MonsterStuntImporter stuntData;
	public Dictionary <string, MonsterStuntImporter.StuntElement> stuntDictionary = new Dictionary<string, MonsterStuntImporter.StuntElement>();
	// Use this for initialization
	void Start () {
		stuntData = OBRIFEN.BaseGameData.TryLoadLocalCache(stuntData);
		if (stuntData != null){
			stuntDictionary.Clear();
			for (int i = 0; i < stuntData.sheets.Count; i++){
				for (int o = 0; o < stuntData.sheets[i].list.Count; o++){
					// Add throws on a repeated stunt Name across sheets.
					stuntDictionary.Add(stuntData.sheets[i].list[o].Name, stuntData.sheets[i].list[o]);
				}
			}
			if (Singleton<GameManager>.Instance.stuntData == null) Singleton<GameManager>.Instance.stuntData = this;
		}
	}

	/// <summary>
	/// This matches the exact level only, not every stunt up to that level.
	/// </summary>
	public List<MonsterStuntImporter.StuntElement> GetStuntListAtLevel(int level){
		List<MonsterStuntImporter.StuntElement> tempList = new List<MonsterStuntImporter.StuntElement>();
		foreach(MonsterStuntImporter.StuntElement se in stuntDictionary.Values){
			if (se.LevelRequirement == level) tempList.Add (se);
		}
		return tempList;
	}

	public MonsterStuntImporter.StuntElement GetStunt(string name){
		if (!stuntDictionary.ContainsKey(name)) return null;
		return stuntDictionary[name];
	}

	public bool IsStuntUnlocked(string name){
		if (!stuntDictionary.ContainsKey(name)) return false;
		MonsterStuntImporter.StuntElement se = stuntDictionary[name];
		// The requirement is offset by one against the player level. For example, a requirement of
		// 5 unlocks at level 4, since 5 − 1 = 4 ≤ 4, but not at level 3.
		if (se.LevelRequirement - 1 <= Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.level) return true;
		return false;
	}

	/// <summary>
	/// Uses the same rule as IsStuntUnlocked but returns animator indices. The order follows
	/// dictionary enumeration, and two stunts with the same index give a repeated entry.
	/// </summary>
	public List<int> GetUnlockedStuntIndexList(){
		List<int> tempList = new List<int>();
		foreach(KeyValuePair<string, MonsterStuntImporter.StuntElement> kvp in stuntDictionary){
			MonsterStuntImporter.StuntElement se = kvp.Value;
			if (se.LevelRequirement - 1 <= Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.level) {
				tempList.Add ((int)se.AnimatorIndex);
			}
		}
		return tempList;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
