/*
 * Base class for menu screens. Each state is switched on and off through Activate and Deactivate,
 * which show or hide its toggle objects, move the menu camera, log the state by name to analytics
 * and set isActive. Initialize must run first so the inspector array is merged into
 * toggleObjectsList. A back press goes to a one-shot tempBackTransition if one is set, otherwise
 * to backTransition.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuStateBaseScript : MonoBehaviour {

	public bool isActive = false;

    public MonsterMenuCamera.Positions menuCameraPosition = MonsterMenuCamera.Positions.None;

	public MenuMainScript.MenuState backTransition;
	/// <summary>
	/// One-shot override of backTransition; OnBackButtonPressed resets it to Inactive after using
	/// it once.
	/// </summary>
	public MenuMainScript.MenuState tempBackTransition;
	
	public GameObject[] toggleObjects;
	
	public List<GameObject> toggleObjectsList;
	
	public MenuMainScript.MenuState menuState;

	public virtual void Initialize(MenuMainScript.MenuState ms){
		FillToggleList();
		menuState = ms;
	}

	public virtual void OnResetProfile(){
	}
	
	public virtual void Activate() {
		// Repeated Activate calls are ignored, so the analytics log and the camera move happen
		// once per activation.
		if (isActive == true) return;
		
		FlurryLogActivate();
		
		if (toggleObjectsList != null) { 			
			for (int i = 0; i < toggleObjectsList.Count; i++) {  
				if (toggleObjectsList[i] != null) {
					GameObject obj = null;
					// Inactive ancestors are switched on up the chain until one is active in
					// hierarchy. If no ancestor becomes active, the walk stops after the root.
					Transform parent = toggleObjectsList[i].transform.parent;
					while (parent != null && !parent.gameObject.activeInHierarchy) {
						obj = parent.gameObject;
						obj.SetActive(true);
						parent = obj.transform.parent;
					}
					toggleObjectsList[i].SetActive(true);
				}
			}
		}

        // Positions.None leaves the camera where it is.
        MonsterMenuCamera.MoveTo(menuCameraPosition);

		isActive = true;
	}
	
	public virtual void Deactivate () {
        FlurryLogDeactivate();

        for (int i = 0; i < toggleObjectsList.Count; i++) {
            if (toggleObjectsList[i] != null) {
                toggleObjectsList[i].SetActive(false);
            }
        }

        isActive = false;
	}

	public virtual void FlurryLogActivate(){

		MainAnalytics.Log(menuState.ToString(), null, true);
	}


	public virtual void FlurryLogDeactivate(){

		MainAnalytics.EndLog(menuState.ToString());
	}

	public virtual void OnBackButtonPressed(){
		if (tempBackTransition != MenuMainScript.MenuState.Inactive) {
			Singleton <MenuMainScript>.Instance.SwitchState(tempBackTransition);
			tempBackTransition = MenuMainScript.MenuState.Inactive;
		}else if (backTransition != MenuMainScript.MenuState.Inactive) {
			Singleton <MenuMainScript>.Instance.SwitchState(backTransition);
		}
	}

	public virtual void OnButtonPressed(GameObject button) {
		
	}

	public void FillToggleList() {
		if (toggleObjectsList == null) {
			toggleObjectsList = new List<GameObject>();
		}
		
		if (toggleObjects != null && toggleObjects.Length > 0) {
			toggleObjectsList.AddRange(toggleObjects);
			// The array is cleared after merging so that a second call does not add the same
			// objects twice.
			toggleObjects = null;
		}
	}
}
