/*
 * Holds per-scene race options and publishes them through Settings.current, which falls back to a
 * default instance until a scene's SceneSettings registers itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneSettings : MonoBehaviour {
	
	public bool reloadOnEnd = false;

	/////////////
	
	public string playerBikeName;
	
	public string playerRiderName;
	
	[HideInInspector]
	public List<int> playerUpgradeLevels;
	
	public List<string> botList;
	
	////////////
	
	public bool challengeTrack = false;
	public bool bigJumpTrack = false;
	
	public bool intro = true;
	public bool countdown = true;
	public bool layerScene = true;
	
	public int maxStuntIndex = 8;
	
	////////////
	
	public MonsterStats GetPlayerUpgradeStats() {
		MonsterStats ms = new MonsterStats();
		
		// Only boostUnlocked is set here.
		ms.boostUnlocked.value = 1;
		
		return ms;
	}
	
	////////////
	
	void Awake() {
		// A scene registers its own settings only when no GameManager instance exists or it runs
		// in debug mode.
		if (Singleton<GameManager>.Instance == null || Singleton<GameManager>.Instance.debugMode) {
			Settings.SetSettings(this);
		}
	}
}

public class Settings {
	static SceneSettings _default = new SceneSettings();
	public static SceneSettings _current = null;
	public static SceneSettings current
	{
		get
		{
			if(_current != null)
				
				return _current;
			return _default;
		}
		set
		{
			_current = value;
		}
	}
	public static void SetSettings(SceneSettings newsettings) {
		current = newsettings;
	}
}
