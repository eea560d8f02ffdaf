/*
 * Menu state for the profile screen. It takes the first MonsterMenuMyProfileScreen among its
 * children, inactive ones included, activates it after the base state and deactivates it before
 * the base state.
 */
using UnityEngine;


public class MenuMyProfile : MenuStateBaseScript
{
	public MonsterMenuMyProfileScreen		screen;
	
	public override void Initialize(MenuMainScript.MenuState ms)
	{
		base.Initialize(ms);


		MonsterMenuMyProfileScreen[] components		= gameObject.GetComponentsInChildren<MonsterMenuMyProfileScreen>(true);
		
		if (components.Length > 0)
		{
			screen									= components[0];
		}
		else
		{
			Utility.EditorMessage(gameObject, "MonsterMenuMyProfileScreen not found", "Check if MonsterMenuMyProfileScreen script exists", true);
		}
	}

	public override void Activate()
	{
		base.Activate();
		screen.Activate();
	}

	public override void Deactivate()
	{
		screen.Deactivate();
		base.Deactivate();
	}
}
