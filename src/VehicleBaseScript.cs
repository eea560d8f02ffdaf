/*
 * Each frame, rebuilds a vehicle's rating and combined stats by adding the active stats of every
 * VehicleUpgradePath among its children to its base stats. On a crash, it turns its first child
 * Rigidbody from kinematic into a moving body.
 */
using UnityEngine;

public class VehicleBaseScript : MonoBehaviour
{
	public string vehicleName = "Default Vehicle";
	public int rating = 0;
	private Rigidbody vehicleMainRigidBody;
	
	public VehicleStats vehicleBaseStats = null;
	public VehicleUpgradePath[] upgradePaths = null;
	public VehicleStats vehicleCombinedStats = null;
	
	public Transform driverAttachPoint = null;

	public bool crashed = false;

	/// <summary>
	/// Puts fields back to starting values; vehicleCombinedStats is kept, and the upgrade paths are
	/// found again in Start or Update.
	/// </summary>
	public void InitComponent()
	{
		rating = 0;
		vehicleMainRigidBody = null;
		vehicleBaseStats = new VehicleStats();
		upgradePaths = null;
		driverAttachPoint = null;
		crashed = false;
	}
	
	public void DoCrash(float speed)
	{
		crashed = true;
		if( vehicleMainRigidBody )
		{
			vehicleMainRigidBody.isKinematic = false;
			// Launches the body along its facing at the given speed and spins it about its right
			// axis at 10 radians per second.
			vehicleMainRigidBody.velocity = gameObject.transform.forward * speed;
			vehicleMainRigidBody.angularVelocity = gameObject.transform.right * 10.0f;
		}
	}
	
	private void CombineStats()
	{
		vehicleCombinedStats.CopyOther(vehicleBaseStats);
		upgradePaths = GetComponentsInChildren<VehicleUpgradePath>();
		for(int i=0;i<upgradePaths.Length;i++)
		{
			VehicleStats stat = upgradePaths[i].getActiveStats();
			vehicleCombinedStats.Add(stat);
		}
	}
	
	private void FindUpgrades(){
	}
	
	private void Start() {
	
		upgradePaths = GetComponentsInChildren<VehicleUpgradePath>();
		// Kept kinematic so physics does not move it until DoCrash makes it dynamic.
		vehicleMainRigidBody = gameObject.GetComponentInChildren<Rigidbody>();
		if( vehicleMainRigidBody )
		{
			vehicleMainRigidBody.isKinematic = true;
		}
	}

	public int CalculateRating()
	{
		VehicleStats newTotal = new VehicleStats(vehicleBaseStats);
		upgradePaths = GetComponentsInChildren<VehicleUpgradePath>();
		for(int i=0;i<upgradePaths.Length;i++)
		{
			newTotal.Add(upgradePaths[i].getActiveStats());
		}
		// The cast truncates toward zero, so a summed rating of 12.9 gives 12.
		rating = (int)newTotal.rating.value;

		return rating;
	}
	
	private void Update() {
		// Both calls rescan the children, so upgrade paths added or removed at runtime count in
		// the same frame.
		rating = CalculateRating();
		CombineStats();
	}
}
