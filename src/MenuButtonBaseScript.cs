using UnityEngine;

public class MenuButtonBaseScript : MonoBehaviour 
{
	public MenuStateBaseScript parent;
	public MenuMainScript.MenuState transition;
	
	/// <summary>
	/// The state switch runs before the parent is notified, so the parent already sees the new
	/// state; Inactive, the default, means no transition.
	/// </summary>
	public virtual void OnPressed()
	{
		if(transition != MenuMainScript.MenuState.Inactive) {
			Singleton<MenuMainScript>.Instance.SwitchState(transition, true);
		}
		if(parent != null) {
			parent.OnButtonPressed(gameObject);
		}
	}
}
