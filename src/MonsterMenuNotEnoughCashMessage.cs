/*
 * Hides its GameObject after timeToHide seconds of AdvancedTime.dtSystem, then resets the
 * countdown so the next showing waits the full time.
 */
using UnityEngine;

public class MonsterMenuNotEnoughCashMessage : MonoBehaviour {
    public float timeToHide = 2.0f;
    private float timeout = 2.0f;

	private void Start() {
		timeout = timeToHide;
	}
	
	private void Update() {
		timeout -= AdvancedTime.dtSystem;
		if(timeout <=0.0f ) {
			timeout = timeToHide;
			gameObject.SetActive( false );
		}
	}
}
