/*
 * Shows the slot machine button only while this menu state is active and, each frame, pins it over
 * the 3D slot machine on screen and toggles its tutorial hint and free-spin badge from the active
 * profile.
 */
using UnityEngine;



public class MenuMonsterSelectedStateScript : MenuStateBaseScript
{
	public GameObject m_SlotMachineButton;
	public GameObject m_SlotMachineTutorial;
	public GameObject m_SlotMachineFreeSpins;


	public override void Activate()
	{
		base.Activate();

		if (m_SlotMachineButton != null)
		{
			m_SlotMachineButton.gameObject.SetActive(true);
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();

		if (m_SlotMachineButton != null)
		{
			m_SlotMachineButton.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Opens the slot machine only when it is not already shown and marks SlotTutorial completed,
    /// so Update hides the hint.
    /// </summary>
    public void OnClickSlotMachine()
    {
        if (Singleton<GameManager>.Instance.m_SlotMachine != null &&
            !Singleton<GameManager>.Instance.m_SlotMachine.gameObject.activeInHierarchy)
        {
            Singleton<GameManager>.Instance.m_SlotMachine.Open();

            Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.SetTutorialCompleted("SlotTutorial");
        }
    }

	void Update()
	{

		if (m_SlotMachineButton != null && m_SlotMachineButton.gameObject.activeInHierarchy)
		{
			// Projects the 3D machine's position through the menu camera into the button's UI
			// space; z is zeroed to keep it on the UI plane.
			Vector3 screenPoint = NGUIMath.WorldToLocalPoint(Singleton<GameManager>.Instance.m_SlotMachine3D.transform.position, Singleton<GameManager>.Instance.menuCamera, UICamera.mainCamera, this.m_SlotMachineButton.transform);
			screenPoint.z = 0f;
			this.m_SlotMachineButton.transform.localPosition = screenPoint;

			MainSlotMachine.UpdateFreeSpinRefill();
			
			if (m_SlotMachineTutorial)
			{
				if (Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.IsTutorialCompleted("SlotTutorial"))
				{
					this.m_SlotMachineTutorial.SetActive(false);
				}
				else
				{
					this.m_SlotMachineTutorial.SetActive(true);
				}
			}
			
			if (m_SlotMachineFreeSpins)
			{
				// The badge shows only when free spins remain and the tutorial hint exists but is
				// hidden.
				bool enabled = false;
				if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotFreeCoin > 0)
				{
					if (this.m_SlotMachineTutorial && !this.m_SlotMachineTutorial.activeSelf)
					{
						enabled = true;
					}				
				}
				else
				{
					enabled = false;
				}
				this.m_SlotMachineFreeSpins.SetActive(enabled);
			}
			
		}
		
	}
	
}
