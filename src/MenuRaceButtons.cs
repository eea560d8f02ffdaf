/*
 * A race button that hides all its child race arrows when it wakes. When clicked, it calls
 * SetCurrent on every child arrow, inactive ones included.
 */
using UnityEngine;

public class MenuRaceButtons : MonoBehaviour {

	public int raceIdx = 0;
	RaceArrow[] arrows;

	void Awake()
	{
		arrows = GetComponentsInChildren<RaceArrow>(true);
		Reset ();
	}

	public void Reset()
	{

		for (int i = 0; i < arrows.Length; i++) 
		{
			arrows[i].gameObject.SetActive(false);
		}
	}
	
	void OnClick()
	{
		RaceArrow[] arrows = GetComponentsInChildren<RaceArrow>(true);
		for (int i = 0; i < arrows.Length; i++) 
		{
			arrows[i].SetCurrent();
		}
	}
}
