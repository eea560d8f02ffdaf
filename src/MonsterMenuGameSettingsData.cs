/*
 * On Start, loads the game settings table from the cache. For each group name listed in a sheet,
 * it registers a settings group and fills it with that sheet's settings whose group matches, then
 * marks the group initialized.
 */
using UnityEngine;

public class MonsterMenuGameSettingsData : MonoBehaviour {
	public MonsterGameSettingsImporter gameSettingsData;
	// Use this for initialization
	void Start () {		
		gameSettingsData = OBRIFEN.BaseGameData.TryLoadLocalCache(gameSettingsData);
		if(gameSettingsData != null){
			for(int i = 0; i < gameSettingsData.sheets.Count; i++){
				MonsterGameSettingsImporter.GameSettingsSheet gameSettingSheet = gameSettingsData.sheets[i];
				for(int j=0; j < gameSettingSheet.groupList.Count; j++){
					string currentGroup = gameSettingSheet.groupList[j];
					OBRIFEN.GameSettings.SettingsGroup newGroup = OBRIFEN.GameSettings.RegisterSettingsGroup(currentGroup);
					// The sheet's whole setting list is scanned once per group, so the cost grows
					// with groups times settings.
					for(int k = 0; k < gameSettingSheet.settingList.Count; k++) {
						MonsterGameSettingsImporter.Setting setting = gameSettingSheet.settingList[k];
						if(setting.SettingsGroup == currentGroup){
							// A repeated setting name within one group is logged and skipped, and
							// the first entry is kept.
							if(newGroup.settings.ContainsKey(setting.Setting_name)){
								Debug.Log(currentGroup + " Already contains setting: " + setting.Setting_name);
								continue;
							}
							OBRIFEN.GameSettings.Setting newSetting = new OBRIFEN.GameSettings.Setting();
							// Both the numeric and the string value are copied into every setting,
							// with the numeric value cast to float.
							newSetting.fvalue = (float)setting.Numeric_Value;
							newSetting.svalue = setting.String_Value;
							newSetting.name = setting.Setting_name;
							newGroup.settings.Add(setting.Setting_name, newSetting);
						}
					}
					newGroup.SetInitialized();
				}
			}	
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
