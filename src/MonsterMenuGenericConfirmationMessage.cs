/*
 * A single static instance shows a message and holds one pending action. Initialize must run
 * first, or Activate only logs an error. Confirm runs the action and then hides the box. Cancel
 * and Deactivate hide it without running the action.
 */
using UnityEngine;

public class MonsterMenuGenericConfirmationMessage : MonoBehaviour {
	
	public UILabel label;
	public delegate void VoidDelegate();
	
	private static MonsterMenuGenericConfirmationMessage Instance = null;
	private static VoidDelegate actionToExecute;

	public void Initialize(){
		Instance = this;
	}
	
	public static void Activate(VoidDelegate action, string message) {
		if(Instance == null) {
			Debug.LogError("MonsterMenuGenericConfirmationMessage error: no instance found!");
			return;
		}
		actionToExecute = action;
		Instance.gameObject.SetActive(true);
		if( Instance.label ){
			Instance.label.text = message;
		}
	}
	
	public void Confirm() {
		if(actionToExecute != null) {
			actionToExecute();
		}
		Deactivate();
	}
	
	public void Cancel() {
		Deactivate();
	}
	
	public static void Deactivate() {
		// The action is cleared before hiding, so a later Confirm finds nothing left to run.
		actionToExecute = null;
        if( Instance ) {
		    Instance.gameObject.SetActive(false);
        }
	}
}
