/*
 * Shows the time left until the next daily race as HH:MM:SS, updated every frame once the active
 * profile has loaded.
 */
using UnityEngine;
using System;

public class MonsterMenuDailyTimer : MonoBehaviour {
	
	public UILabel label;
	
	private void Start() {
		if(label == null) {
			label = GetComponent<UILabel>();
		}
	}
	
	private void Update() {
		if(label != null && Singleton<MonsterProfileManager>.Instance && Singleton<MonsterProfileManager>.Instance.activeProfile.loaded){
			long seconds = Singleton<OBRIFEN.MonsterDailyRaceManager>.Instance.NextDailyInSeconds();
			TimeSpan t = TimeSpan.FromSeconds( seconds );
			
			// Days are dropped because TimeSpan.Hours runs 0–23, so 90061 seconds reads 01:01:01.
			string answer = string.Format("{0:D2}:{1:D2}:{2:D2}", 
				t.Hours,
				t.Minutes,
				t.Seconds);
			label.text = answer;
		}
	}
}
