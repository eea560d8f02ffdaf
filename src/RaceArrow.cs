/*
 * SetCurrent makes this arrow the active one for its ID. It deactivates whichever arrow was last
 * registered under the same ID, using a static map that all instances share.
 */
using UnityEngine;
using System.Collections.Generic;


public class RaceArrow : MonoBehaviour {
	public string ID = "Default ID";

	private static Dictionary<string,RaceArrow> current = new Dictionary<string,RaceArrow>();

	public void Deactivate( ) {
		this.gameObject.SetActive(false);
	}

	public void SetCurrent() {
		if( current.ContainsKey(ID) && current[ID] != null ) {
			current[ID].gameObject.SetActive(false);
		}
		current[ID] = this;
		current[ID].gameObject.SetActive(true);
	}

	public void OnDisable() {
		Deactivate();
	}
}
