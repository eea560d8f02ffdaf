/*
 * Shows the player's bikes a page at a time on a fixed set of bike buttons and lets the player
 * equip one. Activate wires the page buttons, sizes a page from the button count, jumps to the
 * page holding the active vehicle and fills the buttons. FillBikeList rebuilds the vehicle list on
 * every page change or selection and redraws every button. Selecting a bike sets m_WasChanged, so
 * the profile is saved once when the screen is deactivated, not on each pick.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuMyBikes : MenuStateBaseScript
{
	public UIButton m_NextButton;
	public UIButton m_PreviousButton;

    public List<MenuMyBikesBikeButton> bikeButtons;
    	
	public int m_CurrentOffset;
	public int m_BikesPerPage;

	public bool m_WasChanged;

	public override void Deactivate()
	{
		// The profile is saved only when the screen was active and a bike was selected since the
		// last Activate, which resets the flag.
		if (isActive && m_WasChanged)
		{
			Singleton<MonsterProfileManager>.Instance.SaveProfile();
		}

		base.Deactivate();
	}

	public override void Activate()
	{
		base.Activate();

		// Each button is looked up by object name only while the field is empty, and its click
		// handler is registered inside the same check.
		if (m_NextButton == null)
		{
			m_NextButton						= Utility.FindObject<UIButton>(transform, "BtnMyBikesNextPage");
			MonsterUtility.RemoveAllAddDelegateOnce(m_NextButton.onClick, this, "OnNextPageButton");
		}

		if (m_PreviousButton == null)
		{
			m_PreviousButton					= Utility.FindObject<UIButton>(transform, "BtnMyBikesPreviousPage");
			MonsterUtility.RemoveAllAddDelegateOnce(m_PreviousButton.onClick, this, "OnPreviousPageButton");
		}

		// A page holds as many bikes as there are bike buttons. With no buttons, the value already
		// in the field is kept.
		if (bikeButtons.Count > 0)
		{
			m_BikesPerPage						= bikeButtons.Count;
		}

		// Obtain the current offset
		OBRIFEN.VehicleProfile vehicleProfile					= Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
		if (vehicleProfile != null && m_BikesPerPage > 0)
		{
			List<OBRIFEN.VehicleProfile> availableVehicles		= GetAvailableVehicles();
			
			for (int i = 0; i < availableVehicles.Count; i++)
			{
				if (availableVehicles[i].vehicleName == vehicleProfile.vehicleName)
				{
					// With 3 buttons and the active bike at list index 7, the offset becomes 7 / 3
					// = 2, the third page. If the active bike is not in the list, the offset keeps
					// its earlier value.
					m_CurrentOffset					= i / m_BikesPerPage;
					break;
				}
			}
		}
		else
		{
			m_CurrentOffset						= 0;
		}

		FillBikeList(m_CurrentOffset);

		m_WasChanged							= false;
	}

	public void OnNextPageButton()
	{	
		m_CurrentOffset++;
		FillBikeList(m_CurrentOffset);
	}

	public void OnPreviousPageButton()
	{
		m_CurrentOffset--;
		FillBikeList(m_CurrentOffset);
	}

	private List<OBRIFEN.VehicleProfile> GetAvailableVehicles()
	{
		List<OBRIFEN.VehicleProfile> availableVehicles			= new List<OBRIFEN.VehicleProfile>();
		for (int i = 0; i < Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.unlockedVehicles.Count; i++)
		{
			OBRIFEN.VehicleProfile vehicle						= Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.unlockedVehicles[i];

			// An unlocked vehicle counts as available when its status is eDelivery or any later
			// value in the enum's order.
			if (vehicle.status >= OBRIFEN.VehicleProfile.eStatus.eDelivery)
			{
				availableVehicles.Add(vehicle);
			}
		}

		return availableVehicles;
	}

	public void FillBikeList(int offset)
	{
		List<OBRIFEN.VehicleProfile> vehiclesList				= GetAvailableVehicles();
		
		if (offset <= 0)
		{
			m_PreviousButton.gameObject.SetActive(false);
		}
		else
		{
			m_PreviousButton.gameObject.SetActive(true);
		}

		// Next is shown only when vehicles remain past this page. With 7 vehicles and 3 per page,
		// offset 1 gives 7 > 6 and shows it, while offset 2 gives 7 > 9 and hides it.
		if (vehiclesList.Count > ((offset * m_BikesPerPage) + m_BikesPerPage))
		{
			m_NextButton.gameObject.SetActive(true);
		}
		else
		{
			m_NextButton.gameObject.SetActive(false);
		}

		for (int i = 0; i < bikeButtons.Count; i++)
		{
			// Every button is reset first, so buttons past the end of the list stay empty.
			bikeButtons[i].Reset();
			
			int displayListIndex							= (offset * m_BikesPerPage) + i;

            if (displayListIndex >= 0 && displayListIndex < vehiclesList.Count)
            {
				OBRIFEN.VehicleProfile vehicle					= vehiclesList[displayListIndex];

	            if (vehicle.status >= OBRIFEN.VehicleProfile.eStatus.eDelivery)
	            {
					MenuMyBikesBikeButton myBikesButton				= bikeButtons[i];
					Entity_Bike_Basic_Info.BikeElement element      = Singleton<GameManager>.Instance.playerBikeData.GetBikeByName(vehicle.vehicleName);
					
					myBikesButton.Initialize(element);
	            }
            }
		} // end for loop
	} // end function

    public void OnBikeSelect(Entity_Bike_Basic_Info.BikeElement bike)
    {
		if (bike != null && bike.Prefab_Name.Length > 0) 
		{
			OBRIFEN.VehicleProfile.eStatus vehicleStatus					= Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetVehicleStatus(bike.Prefab_Name);
           	
			// Only a vehicle in the eAvailable status is equipped. The list is redrawn and the
			// change flag is set even when nothing was equipped.
			if (vehicleStatus == OBRIFEN.VehicleProfile.eStatus.eAvailable)
			{
                Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.EquipVehicle(bike.Prefab_Name);
			}
		}

        FillBikeList(m_CurrentOffset);
		m_WasChanged											= true;
	}
} // end class
