/*
 * Each press toggles RaceManager's cheatMode, and outside debug builds the button switches itself
 * off on Start.
 */
using UnityEngine;

public class CameraFlyButton : MonoBehaviour
{
	void OnPress (bool isDown)
	{
		if (isDown) {
			Singleton<RaceManager>.Instance.cheatMode = !Singleton<RaceManager>.Instance.cheatMode;
		}
	}
	
	void Start() {
		if(!Debug.isDebugBuild) {
			gameObject.SetActive(false);
		}	
	}
}
