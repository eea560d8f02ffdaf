using UnityEngine;

// This manages the state of a monsters 'boost' effect which is the power up given after jumping.
// The main points of this class are:
// 1. State stored here
// 2. Keep track of the progress of the boost acuumulation

public class MonsterBoost : MonsterComponent
{
    public AnimationCurve boostCurve;
    public float displayValue = 0f;
    public float boostTopSpeedMul = 1.2f;/* 20% more*/
    
    private float currentCharge = 0;
    private float currentTime = 0;
    public float currentBoostSpeed = 0;
    private float currentCurveValue = 0;
    
    private bool monsterComponentActive = false;
	
	private static float m_FullCharge = 100.0f;
	
	public override void Initialize(MonsterMain mm)
	{
		base.Initialize(mm);
		
		displayValue = 0;
		currentCharge = 0;
		currentTime = 0;
		currentBoostSpeed = 0;
		currentCurveValue = 0;
		monsterComponentActive = false;
	}
    
    // Used for cheats, sets is charged to max. If the cheat is activated durring a boost it 'resets' the boost
    public bool FullyCharge()
    {
        // During an active boost this also restarts its timer, so the boost runs its full length
        // again.
        if( isActive() )
        {
            currentTime = 0f;
        }
        
        currentCharge = m_FullCharge;
        
        return true;
    }
    
    // Used to check if state of this class is currently being applied to the monster
    public bool isActive()
    {
        return monsterComponentActive;
    }
    
    // Used to check to see if you can use the boost state
    public bool isCharged()
    {
        return currentCharge >= m_FullCharge;
    }
    
    // Called by the input handler to apply the boost to the monster instance attached to this object
    public void Activate()
    {
        if( isActive() )
        {
            return;
        }
        
        if( Singleton<RaceManager>.Instance.raceState < RaceManager.RaceState.Race )
        {
            return;
        }
        
        if (main.controllerType == MonsterMain.ControllerType.Player)
        {
            // Players need a full charge and no failed jump; AI racers skip both checks.
            if (!isCharged() || main.monsterMovement.wasFailJump())
            {
                return;
            }
            Singleton<RaceRecorder>.Instance.RecordMonsterEvent(RaceRecorder.RaceEventType.Boost, Singleton<RaceManager>.Instance.raceTimer);
        }

        currentTime = 0;
        monsterComponentActive = true;
        currentBoostSpeed = 0;
        
        if( main.controllerType == MonsterMain.ControllerType.Player )
        {
            if( Singleton<RaceManager>.Instance.commonRaceAudio.AudPlayerBoostActivate )
            {
                Singleton<RaceManager>.Instance.commonRaceAudio.AudPlayerBoostActivate.Play();
            }
        }
    }
    
    // Called by this class to turn off boost effect
    public void Deactivate()
    {
        // Ending a boost empties the charge, so it must refill before the next one.
        currentTime = 0f;
        currentCharge = 0f;
        monsterComponentActive = false;
    }

    // Called by the monster update cycle when this component is initialized in the monster
    // The important things happening here are:
    // 1. track acquiacion of the charge state while time is running
    // 2. track the result of the boost curve which is the amount of extra or less speed to apply
    // 3. Deactivate the effect at the end of the boost cycle
    public override void UpdateComponent()
    {
        // The curve needs at least two keys; its last key's time is the boost duration.
        if( boostCurve.length < 2 )
        {
            return;
        }
        
		MonsterStats combinedStats = main.monsterStats.combinedStats;
        
        if( monsterComponentActive == true )
        {
            currentTime += main.deltaTime;
            
			//deactivate the boost as soon as the time is up
            float boostDuration = boostCurve.keys[ boostCurve.length - 1 ].time;
            
            if( currentTime >= boostDuration )
            {
                Deactivate();
                
                return;
            }
            
            // The display counts down from 100 to 0 over the boost. For example, with a 4 s
            // duration, it shows 75 at 1 s.
            displayValue = Mathf.Round( m_FullCharge - ( currentTime / boostDuration ) * m_FullCharge );
            displayValue = Mathf.Clamp( displayValue, 0f, m_FullCharge );
            
            currentCurveValue = boostCurve.Evaluate( currentTime );

            // Extra speed is (mul − 1) × max run speed. For example, 1.2 with a max of 50 gives
            // 10, scaled by the curve value.
            float maxExtraSpeed = boostTopSpeedMul * combinedStats.maxRunSpeed.value - combinedStats.maxRunSpeed.value;
            
            currentBoostSpeed = currentCurveValue * maxExtraSpeed;
        }
        else
        {
            currentBoostSpeed = 0;
            currentCurveValue = 0;
			
			//Don't charge the boost while not in a race, OptimizeSlotStats and other boosts will charge the meter while not in a race.
			if(main.monsterState == MonsterMain.MonsterState.RaceRunning && currentCharge < m_FullCharge)
			{
				//this affects more when you get faster stats
				currentCharge += combinedStats.boostChargeRate.value * main.deltaTime;
			}
			
            // Charge stays within 0 to 100, and the display shows it rounded.
            currentCharge = Mathf.Clamp( currentCharge, 0f, m_FullCharge );
            displayValue = Mathf.Round( currentCharge );
        }
    }
}
