/*
 * Shows the active profile's fuel as a row of pips and opens the get-fuel popup when pressed.
 * Start collects every widget and tweener under elementsGroup once, including inactive ones.
 * Update then plays each tweener forward or in reverse every frame to match the current fuel.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterMenuFuelBar : MonoBehaviour {

	public AudioEventData sfx;

	public Transform elementsGroup;

	public List<UIWidget> progressBarElements = new List<UIWidget>();
	
	private List<UITweener> progressBarElementsTween = new List<UITweener>();

	private void Start () {
		progressBarElements.AddRange(elementsGroup.GetComponentsInChildren<UIWidget>(true));
		progressBarElementsTween.AddRange(elementsGroup.GetComponentsInChildren<UITweener>(true));
	}

	private void Update() {
		if(Singleton<MonsterProfileManager>.Instance == null || !Singleton<MonsterProfileManager>.Instance.activeProfile.loaded ) {
			return;
		}

		int fuel = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.currentFuel;

		for(int q=0; q<progressBarElementsTween.Count;q++) {
			// Tweener q stands for fuel unit q+1. With fuel 3, tweeners 0–2 play forward and the
			// rest play in reverse.
			if(fuel < q+1){
				progressBarElementsTween[q].PlayReverse();
			} else {
				progressBarElementsTween[q].PlayForward();
			}
		}
	}

	private void OnPress( bool down ) {
		if( down ) {
			// Reacts on press down, not on release, and plays the click sound only if one is
			// assigned.
			Singleton<MenuMainScript>.Instance.ActivateGetFuelPopup();
			//if so configured, play click sound
			if( sfx != null ) {
				AudioManager.PlayAudioEvent( sfx.GetAudioEventData(), gameObject.transform );
			}
		}
	}
}
