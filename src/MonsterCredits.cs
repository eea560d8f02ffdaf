/*
 * Each time the object is enabled, replays every tween under the credits, including those on
 * inactive children, from its start.
 */
using UnityEngine;

public class MonsterCredits : MonoBehaviour {

	public void OnEnable(){
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		foreach(UITweener t in tweens){
			t.ResetToBeginning();
			t.enabled = true;
		}
	}
	
	public void Activate(){
		gameObject.SetActive(true);
	}

	public void Deactivate(){
		gameObject.SetActive(false);
	}
}
