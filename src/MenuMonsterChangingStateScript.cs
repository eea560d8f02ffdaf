/*
 * Menu state that overrides OnButtonPressed with an empty body, so button presses are ignored
 * here.
 */
using UnityEngine;

public class MenuMonsterChangingStateScript : MenuStateBaseScript
{   
	public override void OnButtonPressed(GameObject button)
	{
		 
	}
}
