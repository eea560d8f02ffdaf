using UnityEngine;

public class MonsterTweenPlayer : MonoBehaviour {

	private void Start () {	
	}
	
	private void Update () {
	}
	
	public void RefreshWidgets() {
		UIWidget root = GetComponent<UIWidget>();
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		
		if(root) {
			root.Update();
			root.MarkAsChanged();
		}
		
		for(int q=0; q<widgets.Length; q++) {
			widgets[q].Update();
			widgets[q].MarkAsChanged();
		}
	}

	/// <summary>
	/// Restarts every tween on this object from the start when it is enabled.
	/// </summary>
	public void OnEnable() {
		UITweener[] tweeners = GetComponents<UITweener>();
		UITweener longest = null;
		
		for(int q=0; q<tweeners.Length; q++) {			
			//locate the longest tween, to register a delegate
			if(longest == null) {
				longest = tweeners[q];
			} else {
				// On a tie the first tween found stays the longest.
				if(longest.duration < tweeners[q].duration) {
					longest = tweeners[q];
				}
			}

			//once we know for sure the tween is going to play forwards, make sure to make it play from the beginning
			tweeners[q].ResetToBeginning();
			tweeners[q].PlayForward();
		}

		if(longest) {
			// Widgets are refreshed once, after the longest tween ends, and the delegate is not
			// added twice when enabled again.
			MonsterUtility.RemoveAllAddDelegateOnce( longest.onFinished , this, "RefreshWidgets" );
		}
	}
}
