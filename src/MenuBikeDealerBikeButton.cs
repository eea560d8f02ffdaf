/*
 * A button bound to one bike entry: Initialize shows the bike's name and icon, Reset clears them,
 * and a press hands the bound bike to the BikeDealerStart menu state.
 */
using UnityEngine;

public class MenuBikeDealerBikeButton : MenuButtonBaseScript 
{
	public Entity_Bike_Basic_Info.BikeElement bikeLink;
	public UISprite displayBikeSprite;
	public UILabel bikeName;

	public void Reset()
	{
		bikeLink = null;
		if(displayBikeSprite != null)
			displayBikeSprite.spriteName = string.Empty;
		if(bikeName != null)
			bikeName.text = string.Empty;			
	}

	public void Initialize(Entity_Bike_Basic_Info.BikeElement bike)
	{
		bikeLink = bike;

		if(bikeName != null)
		{
			// An empty name shows placeholder text instead of a blank label; a null name throws
			// here when its Length is read.
			if(bike.Bike_Name_UI.Length == 0)
			{
				bikeName.text = "BIKE NAME NOT SET";
			}
			else
			{
				bikeName.text = bike.Bike_Name_UI;
			}		
		}
		
		if(displayBikeSprite != null)
		{
			displayBikeSprite.spriteName = bike.Icon;
		}
	}

	public override void OnPressed ()
	{
		// A press does nothing, not even the base press handling, when no bike is bound or the
		// bike has an empty Vehicle_Model.
		if(bikeLink == null || bikeLink.Vehicle_Model.Length == 0)
			return;
		
		base.OnPressed ();
		// The lookup assumes the BikeDealerStart entry exists and is a MenuBikeDealerStart.
		MenuBikeDealerStart mdbs = Singleton<MenuMainScript>.Instance.menuScript[MenuMainScript.MenuState.BikeDealerStart] as MenuBikeDealerStart;
		mdbs.OnBikeSelect(bikeLink);
	}
	
	void OnClick()
	{
		Debug.Log(transform.name + " Click");
	}
	
	/// <summary>
	/// Sends OnClick to this object's components, which reaches the logging handler above.
	/// </summary>
	void InvokeClick()
	{
		transform.SendMessage("OnClick");
	}
}
