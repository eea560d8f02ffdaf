/*
 * Shows a race difficulty as a row of tweened elements plus a localized label. Validate collects
 * one tween from each child of elementsGroup, finds the label and reports any missing link.
 * SetDifficulty plays the first diff tweens in reverse and the rest forward; e.g. diff 3 of 5
 * reverses elements 0–2.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterMenuRaceDifficultyBar : MonoBehaviour {

	public Transform elementsGroup;
	public I2.Loc.Localize label;

	[HideInInspector]
	public List<UITweener> elementsList = new List<UITweener>();

	[ContextMenu("Validate")]
	public bool Validate(){

		bool ret = true;

		if (elementsGroup == null) {
			Utility.EditorMessage(gameObject, "Elements Group!", "Link elements group!", true);
			ret = false;
		}else{

			elementsList.Clear();

			for(int n =0; n< elementsGroup.childCount; n++){
				elementsList.Add(elementsGroup.GetChild(n).GetComponentInChildren<UITweener>());
			}
		}

		label = GetComponent<I2.Loc.Localize>();

		if (label == null) {
			Utility.EditorMessage(gameObject, "Label!", "Label for race difficulty not found!", true);
			ret = false;
		} 

		return ret;
	}

	public void SetDifficulty(int diff, string labelloc){

		// An empty list means Validate has not filled it yet, so Validate runs here before the
		// list is used.
		if (elementsList.Count == 0) {
			Validate();
		}

		label.Term = labelloc;

		for(int n=0; n< elementsList.Count; n++){

			if(n < diff){
				elementsList[n].PlayReverse();
			} else {
				elementsList[n].PlayForward();
			}
		}
	}


	// Use this for initialization
	void Start () {
		Validate();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
