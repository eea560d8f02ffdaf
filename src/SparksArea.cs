/*
 * Shows a sparks particle system on the player's vehicle while it is inside this area. On entry,
 * it plays the sparks and parents them to the vehicle's particle joint at an offset chosen by the
 * player bike's prefab path. On leave, it returns them under the area, paused and cleared.
 */
using UnityEngine;

public class SparksArea : MonsterArea
{
	public ParticleSystem sparks;
	
	string bikeName;
	
	public override void OnMonsterEnterArea(MonsterMain mm)
	{	
		if( mm == Singleton<RaceManager>.Instance.GetPlayerRacer() )
		{
			bikeName = Singleton<RaceManager>.Instance.currentRaceSetupData.playerBikeName;
			
			// The cases differ only in local offset. PreMotobike01 and PreMotobike06 use the same
			// offset as the default, (0, 0.6, -0.1).
			switch( bikeName ) 
			{
				case "Prefabs/Vehicles/PreMotobike05" :
				{
					sparks.Play();
					sparks.transform.parent = mm.monsterVehicle.vehicle.particleJoint;
					sparks.transform.localPosition = new Vector3( 0f, 0.047f, 0.85f );
				}
				break;
				
				case "Prefabs/Vehicles/PreMotobike07" :
				{
					sparks.Play();
					sparks.transform.parent = mm.monsterVehicle.vehicle.particleJoint;
					sparks.transform.localPosition = new Vector3( 0f, -0.3f, 0.25f );
				}
				break;
				
				case "Prefabs/Vehicles/PreMotobike01" :
				{
					sparks.Play();
					sparks.transform.parent = mm.monsterVehicle.vehicle.particleJoint;
					sparks.transform.localPosition = new Vector3( 0f, 0.6f, -0.1f );
				}
				break;
				
				case "Prefabs/Vehicles/PreMotobike06" :
				{
					sparks.Play();
					sparks.transform.parent = mm.monsterVehicle.vehicle.particleJoint;
					sparks.transform.localPosition = new Vector3( 0f, 0.6f, -0.1f );
				}
				break;
				
				case "Prefabs/Vehicles/PreMotobike04" :
				{
					sparks.Play();
					sparks.transform.parent = mm.monsterVehicle.vehicle.particleJoint;
					sparks.transform.localPosition = new Vector3( 0f, 0.77f, 0.19f );
				}
				break;
				
				case "Prefabs/Vehicles/PreMotobike08" :
				{
					sparks.Play();
					sparks.transform.parent = mm.monsterVehicle.vehicle.particleJoint;
					sparks.transform.localPosition = new Vector3( 0f, 1f, -0.15f );
				}
				break;
				
				default:
				{
					sparks.Play();
					sparks.transform.parent = mm.monsterVehicle.vehicle.particleJoint;
					sparks.transform.localPosition = new Vector3( 0f, 0.6f, -0.1f );
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// There is no player check here: any monster leaving the area detaches, pauses and clears the
	/// sparks.
	/// </summary>
	public override void OnMonsterLeaveArea(MonsterMain mm)
	{
		sparks.transform.parent = transform;
		sparks.Pause();
		sparks.Clear();
	}
	
	void Start () 
	{
		// Pausing and clearing at start keeps the sparks hidden until the player enters.
		sparks.Pause();
		sparks.Clear();
	}
	
	void Update () 
	{
	
	}
}
