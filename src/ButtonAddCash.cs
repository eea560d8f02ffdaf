/*
 * Forwards a button press to the main menu's money-purchase popup.
 */
using UnityEngine;

public class ButtonAddCash : MonoBehaviour {
	
	public void OnPressed()
	{
		Singleton<MenuMainScript>.Instance.ActivateBuyMoneyPopup();
	}

}
