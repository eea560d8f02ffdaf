/*
 * On Start, loads the level table into one flat list with the sheets joined in order, so a list
 * index is a level number. UpdatePlayerLevelUp moves the active profile up at most one level per
 * call once its XP reaches the next level's requirement. It then awards that level's gem reward
 * and unlocks level achievements.
 */
using UnityEngine;
using OBRIFEN;
using System.Collections.Generic;

public class MonsterMenuPlayerLevelUpData : MonoBehaviour
{
	//List of levelup stuff
	public MonsterPlayerLevelUpImporter levelUpData;
	[HideInInspector]
	public List <MonsterPlayerLevelUpImporter.LevelElement> levelUpList = new List<MonsterPlayerLevelUpImporter.LevelElement>();

	// Use this for initialization
	void Start () {
		levelUpData = OBRIFEN.BaseGameData.TryLoadLocalCache(levelUpData);
		if (levelUpData != null){
			levelUpList.Clear();
			for (int i=0; i < levelUpData.sheets.Count; i++){
				for (int o=0; o < levelUpData.sheets[i].list.Count; o++){
					levelUpList.Add (levelUpData.sheets[i].list[o]);
				}
			}

			if (Singleton<GameManager>.Instance.levelUpData == null) Singleton<GameManager>.Instance.levelUpData = this;
		}
	}

	public int GetRequiredXp(int lvl){
		// -1 means the level is beyond the table. For example, 10 rows cover levels 0 to 9, so
		// asking for level 10 gives -1.
		if (levelUpList.Count <= lvl) return -1;
		return (int)levelUpList[lvl].Exp;
	}

	public int GetGemReward(int lvl){
		if (levelUpList.Count <= lvl) return -1;
		return (int)levelUpList[lvl].GemReward;
	}

	public bool UpdatePlayerLevelUp(){
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.loaded){
			PlayerProgression pp = Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression;
			int currentLevel = pp.level;
			
			// The next level's row holds the XP needed to reach it, so a player at level 3 reads
			// row 4.
			int reqXp = GetRequiredXp(currentLevel+1);
			int gemReward = GetGemReward(currentLevel+1);
			
			// Only one level is handled per call, so a large XP gain needs repeated calls to reach
			// several levels.
			if (reqXp >= 0 && pp.xp >= reqXp){
				pp.DoLevelUp(reqXp);

				Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardPremiumCash(gemReward);

				// These thresholds are checked on every later level-up as well, not only when the
				// level is first reached.
				if (pp.level >= 4)Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_HighFlyer");
				if (pp.level >= 9)Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_NoNet");
				if (pp.level >= 14)Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_LiveDangerous");
				return true;
			}
		}
		return false;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
