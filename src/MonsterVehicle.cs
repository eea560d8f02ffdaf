/*
 * Attaches a vehicle to the monster, seats the driver model on it and registers its animator. On a
 * crash, both are detached to the RaceManager so they stop following the monster.
 */
using UnityEngine;

public class MonsterVehicle : MonsterComponent
{
	public VehicleComponent vehicle = null;
	
	public void SetVehicle( VehicleComponent vc )
	{
		vehicle = vc;
	
		if (vehicle)
		{
			// Falls back to the Animator on the vehicle when none is assigned.
			if (vc.anim==null)
				vc.anim = vc.GetComponent<Animator>();
			
			vehicle.gameObject.transform.parent = main.gameObject.transform;
			vehicle.gameObject.transform.localPosition = Vector3.zero;
			
			if (main.monsterAnimator.targetModel && vehicle.driverAttachPoint)
			{
				main.monsterAnimator.targetModel.transform.parent = vehicle.driverAttachPoint;
				main.monsterAnimator.targetModel.transform.localPosition = Vector3.zero;
				main.monsterAnimator.targetModel.transform.localRotation = Quaternion.identity;
			}
			
			main.monsterAnimator.AddAnimator(vc.anim);
		}
	}
	
	public void DoCrash()
	{
		vehicle.DoCrash(main.monsterMovement.finalHorizontalSpeed);

		// reparent player
		main.monsterAnimator.targetModel.transform.parent = Singleton<RaceManager>.Instance.transform;
		// Setting the parent keeps world positions, so the crashed vehicle and driver stay where
		// they were while the monster moves on.
		vehicle.gameObject.transform.parent = Singleton<RaceManager>.Instance.transform;
	}
	
	public void Cleanup()
	{
		if (vehicle)
		{
			Object.Destroy(vehicle.gameObject);
		}
		
		vehicle = null;
	}

	public override void UpdateComponent()
	{

	}
}
