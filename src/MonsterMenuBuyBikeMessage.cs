using UnityEngine;
 
/// <summary>
/// Carries no behaviour.
/// </summary>
public class MonsterMenuBuyBikeMessage : MonoBehaviour {

	void Start() {

	}

	// Update is called once per frame
	void Update () {
	
	}
}
