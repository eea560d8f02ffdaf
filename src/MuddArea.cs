/*
 * Shows mud particles on the player's vehicle while it is inside this area. On entry, the two
 * systems are parented to the vehicle's particle joint, one behind and one ahead. On leave, they
 * return under the area, paused and cleared. While a player has been tracked and is stunting,
 * Update turns the back spray toward a fixed angle and stops the front one.
 */
using UnityEngine;

public class MuddArea : MonsterArea
{
	public ParticleSystem muddParticlesBack;
	public ParticleSystem muddParticlesFront;
	
	private Quaternion lookRotation;
	
	private MonsterMain monster;
	public float speed = 2f;

	public override void OnMonsterEnterArea(MonsterMain mm)
	{	
		if( mm == Singleton<RaceManager>.Instance.GetPlayerRacer() )
		{
			monster = mm;
			
			muddParticlesBack.Play();
			muddParticlesBack.transform.parent = mm.monsterVehicle.vehicle.particleJoint;
			muddParticlesBack.transform.localPosition = new Vector3(0f, 0f, -0.3f);
			
			muddParticlesFront.Play();
			muddParticlesFront.transform.parent = mm.monsterVehicle.vehicle.particleJoint;
			muddParticlesFront.transform.localPosition = new Vector3(0f, 0f, 2.5f);
		}
	}
	
	public override void OnMonsterLeaveArea(MonsterMain mm)
	{
		// Only the player's exit moves the particles, which matches the player-only check on
		// entry.
		if( mm != Singleton<RaceManager>.Instance.GetPlayerRacer() ) return;
		muddParticlesBack.transform.parent = transform;
		muddParticlesBack.Pause();
		muddParticlesBack.Clear();
		
		muddParticlesFront.transform.parent = transform;
		muddParticlesFront.Pause();
		muddParticlesFront.Clear();
	}
	
	void Start () 
	{
		muddParticlesBack.Pause();
		muddParticlesBack.Clear();
		
		muddParticlesFront.Pause();
		muddParticlesFront.Clear();
	}
	
	void Update () 
	{
		if( monster != null )
		{
			if( monster.monsterStunt.stuntValue > 0.01f )
			{
				Quaternion endRotation = Quaternion.AngleAxis( 230f, new Vector3( 1f, 0f, 0f ) );
				
				// Slerp by 0.05 covers 5% of the remaining angle each frame, so the spray eases
				// toward 230 degrees about X instead of snapping.
				muddParticlesBack.transform.rotation = Quaternion.Slerp( muddParticlesBack.transform.rotation, endRotation, 0.05f );
				
				if( muddParticlesFront.isPlaying )
				{
					muddParticlesFront.Pause();
					muddParticlesFront.Clear();
				}
			}
			else if( muddParticlesFront.isPaused )
			{
			
			}
		}
	}
}
