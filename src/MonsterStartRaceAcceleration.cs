/*
 * Produces a temporary acceleration boost after Activate. While the monster is RaceRunning, time
 * advances by main.deltaTime, and the boost is the curve value at that time multiplied by the
 * start multiplier.
 */
using UnityEngine;

public class MonsterStartRaceAcceleration : MonsterComponent 
{
	public AnimationCurve accCurve = null;
	
	[HideInInspector] public bool monsterComponentActive = false;
	[HideInInspector] public float startMultiplier = 1.0f;
	[HideInInspector] public float boostedAcceleration = 0.0f;
	[HideInInspector] float time = 0.0f;

	public override void Initialize( MonsterMain mm )
	{
		base.Initialize( mm );
		monsterComponentActive = false;
		time = 0.0f;
	}
	
	public void Activate(float multiplier)
	{
		startMultiplier = multiplier;
		monsterComponentActive = true;
		time = 0.0f;
	}
	
	public void Deactivate()
	{
		monsterComponentActive = false;
		time = 0.0f;
		boostedAcceleration = 0.0f;
	}	
	
	public float GetBoostedAccelerationMultiplier()
	{
		return boostedAcceleration;
	}
	
	public override void UpdateComponent()
	{
		if (accCurve.length<2)
			return;

		if ( monsterComponentActive )
		{
			// Outside RaceRunning the boost is zero, but the component stays active and time is
			// frozen, so the curve resumes where it stopped.
			if ( main.monsterState != MonsterMain.MonsterState.RaceRunning )
			{
				boostedAcceleration = 0.0f;
				return;
			}
			
			Keyframe lastKey = accCurve.keys[accCurve.length-1];
			float lastKeyTime = lastKey.time;
			
			time += main.deltaTime;
			
			boostedAcceleration = accCurve.Evaluate(time);
			boostedAcceleration *= startMultiplier;
			
			// Reaching the last key zeroes the boost through Deactivate; with a last key at 2
			// seconds, the boost lasts about 2 seconds of running time.
			if ( time>= lastKeyTime )
			{
				Deactivate();
			}
		}
	}

}
