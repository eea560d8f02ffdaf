/*
 * Keeps a monster's character model and its Animator components in step with the race simulation.
 * SetModel gathers the model's animators and rigidbodies, links the animation-event, callback and
 * audio helpers to main, and turns the ragdoll off. Initialize calls SetModel when a model is
 * already assigned. Every UpdateComponent writes movement, boost, jump, stunt, loop-challenge and
 * race-result values into each animator and scales playback by game speed, and its loop code can
 * also move the monster or make it crash. EnableRagdoll and DisableRagdoll pass the body between
 * the animators and physics, and Cleanup destroys the model.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Monster animator class manages the character model and animator.
/// </summary>
[RequireComponent(typeof(MonsterMain))]
public class MonsterAnimator : MonsterComponent
{
       
    /// <summary>
    /// Index 0 is flagged as this monster's own animator. Inside a loop area, UpdateComponent reads
    /// index 1, so at least two entries are needed there.
    /// </summary>
    public Animator[] animators;
    public AnimatorStateInfo lastStateInfo;
    public GameObject targetModel;
    public MonsterCharacterAnimationComponent monsterComponent;

    [HideInInspector]
    public List<Rigidbody> ragdollComponents = new List<Rigidbody>();
    public AnimationBlendShapeConnection blendShapeConnection;
    /// <summary>
    /// Prefix of the intro state. The lane index is appended, so lane 2 plays "RaceIntro2".
    /// </summary>
    public string raceStartState = "RaceIntro";
	
	/// <summary>
	/// The front tire position, recorded each frame outside the loop-end state. The loop-end branch
	/// places the monster relative to it.
	/// </summary>
	public Vector3 looppos = Vector3.zero;

    // parameters per animator
    public class AnimatorParam
    {
        /// <summary>
        /// Hash from Animator.StringToHash, so the setters can take the int instead of hashing the
        /// string on every call.
        /// </summary>
        public int id;
        public string name;

        public AnimatorParam( string n )
        {
            name = n;
            id = Animator.StringToHash( n );
        }
    }

    /// <summary>
    /// Hashed once and shared by every instance. The names must match the parameters in the
    /// animator controllers for the values to take effect.
    /// </summary>
    static AnimatorParam pRacerIndex = new AnimatorParam("RacerIndex");
    static AnimatorParam pStartAccuracy = new AnimatorParam("StartAccuracy");
    static AnimatorParam pJumpAccuracy = new AnimatorParam("JumpAccuracy");
    static AnimatorParam pRaceStarted = new AnimatorParam("RaceStarted");
    static AnimatorParam pJumpReady = new AnimatorParam("JumpReady");
    static AnimatorParam pBoosting = new AnimatorParam("Boosting");
    static AnimatorParam pJumpState = new AnimatorParam("JumpState");
    static AnimatorParam pJumpData = new AnimatorParam("JumpData");
    static AnimatorParam pStuntValue = new AnimatorParam("StuntValue");
	static AnimatorParam pStuntIndex = new AnimatorParam("StuntIndex");
    static AnimatorParam pEndRacePosition = new AnimatorParam("EndRacePosition");
    static AnimatorParam pIsThisMonster = new AnimatorParam("IsThisMonster");
    static AnimatorParam pStartEndState = new AnimatorParam("StartEndState");
	
	static AnimatorParam pChallengeLoopType = new AnimatorParam("ChallengeLoopType");
	static AnimatorParam pChallengeLoopContinue = new AnimatorParam("ChallengeLoopContinue");
	static AnimatorParam pChallengeLoopFail = new AnimatorParam("ChallengeLoopFail");
	
	static AnimatorParam pBigJump = new AnimatorParam("BigJump");
	
	/// <summary>
	/// Tags checked on layer 0 of animators[1] to detect the loop-end and loop-fail states.
	/// </summary>
	private const string m_ChallengeLoopTag = "ChallengeLoop";
	private const string m_ChallengeLoopEndTag = "ChallengeLoopEnd";
	private const string m_ChallengeLoopFailTag = "ChallengeLoopFail";
	
    /// <summary>
    /// Called by the behaviour when it starts up.  The monster is about to be races so get ready for that.
    /// </summary>
    /// <param name="pm">
    /// A <see cref="MonsterMain"/>
    /// </param>
    public override void Initialize( MonsterMain pm )
    {
        base.Initialize( pm );

        // we might not have a model yet
        if( targetModel != null )
        {

            // it's time to allow the animator to take control of items in the model
            animators = targetModel.GetComponents<Animator>();

            // SetModel fetches the same Animator components again. It also wires the callbacks and
            // audio and collects the ragdoll bodies.
            SetModel( targetModel );
        }
    }

    /// <summary>
    /// End of race.  Cleanup the monster, remove the model, we don't need it anymore since the race is over.
    /// </summary>
    public void Cleanup()
    {
        if( targetModel )
        {
            // Unity defers Destroy to the end of the frame, but the reference is cleared at once
            // so later calls see no model.
            Destroy( targetModel );
        }
        
        targetModel = null;
    }
	
	public void OnSpawnFinalize()
	{
		//needed, this forces the animators to start the proper states
		for( int i = 0; i < animators.Length; ++i )
		{
			// Runs on every animator, so each one enters its own lane-specific intro state.
			ForceInitialRaceStateBasedOnIndex( animators[ i ] );
		}
	}
	
	public void ForceInitialRaceStateBasedOnIndex( Animator anim )
	{
		//force the state: time 0, not based on input, to avoid any jitter
		string initialState = raceStartState + main.laneIndex.ToString();	
		// The controller needs a state with exactly this name, for example "RaceIntro0" for lane
		// 0.
		anim.Play( initialState );
	}	

    private void FindAndSetCallback()
    {
        // Takes the first MonsterAnimatorCallback in the model's hierarchy. Giving it main lets
        // its OnAnimatorMove reach MonsterMain.OnAnimatorMove.
        MonsterAnimatorCallback callback = targetModel.gameObject.GetComponentInChildren<MonsterAnimatorCallback>();

        if( callback )
        {
            callback.main = main;
        }
    }

    public void AddAnimator( Animator anim )
    {
        // Arrays cannot grow, so a copy one element longer is built. With 2 animators, the new one
        // lands at index 2.
        Animator[] array = new Animator[animators.Length + 1];
        animators.CopyTo( array, 0 );
        array[animators.Length] = anim;
        animators = array;

        // Only a MonsterAnimationEvent on the animator's own GameObject is linked, not one in its
        // children.
        MonsterAnimationEvent e = anim.gameObject.GetComponent<MonsterAnimationEvent>();

        if( e )
        {
            e.monster = main;
        }
    }

    public void SetModel( GameObject model )
    {
        monsterComponent = model.GetComponent<MonsterCharacterAnimationComponent>();
        targetModel = model;

        if( targetModel != null )
        {
            //Monster visual changes
            animators = targetModel.GetComponents<Animator>();

            MonsterAnimationEvent component = targetModel.GetComponent<MonsterAnimationEvent>();

            if( component )
            {
                component.monster = main;
            }

            FindAndSetCallback();
            // MonsterAudio.Connect subscribes to the first AudioAnimationCurveConnection under its
            // own GameObject.
            main.monsterAudio.Connect( targetModel );
        }
        else
        {
            animators = null;
        }

        // find all the rigid bodies for use during ragdolling
        if( targetModel )
        {
            Rigidbody[] rigidBodies = targetModel.GetComponentsInChildren<Rigidbody>();

            if( rigidBodies != null && rigidBodies.Length > 0 )
            {
                // AddRange appends, so each SetModel call adds to any bodies already in the list.
                ragdollComponents.AddRange( rigidBodies );
            }
        }

        // Re-enables the animators and returns every listed body to kinematic with its collider
        // off, so a newly set model starts out animated.
        DisableRagdoll();
    }

    /// <summary>
    /// Turn on the animator and turn off the ragdoll helper components
    /// </summary>
    public void DisableRagdoll()
    {
        for( int i = 0; i < animators.Length; ++i )
        {
            animators[i].enabled = true;
        }

        for( int rbId = 0; rbId < ragdollComponents.Count; ++rbId )
        {
            // Kinematic bodies follow the animated bones instead of being moved by physics, and
            // with their colliders disabled they take no part in collisions.
            ragdollComponents[rbId].isKinematic = true;
            ragdollComponents[rbId].collider.enabled = false;
        }
    }

    public void SetRagdollVelocity( Vector3 vel )
    {
    }

    private void _enableRagdoll()
    {
        // The animators are switched off first so they stop writing the bone transforms that
        // physics now drives.
        for( int anim = 0; anim < animators.Length; ++anim )
        {
            animators[anim].enabled = false;
        }

        for( int rbId = 0; rbId < ragdollComponents.Count; ++rbId )
        {
            ragdollComponents[rbId].collider.enabled = true;
            ragdollComponents[rbId].isKinematic = false;

            // For example, forward speed 30 with crashForceMultiplier 2 gives 60 units/s along the
            // monster's forward axis.
            Vector3 velocity = main.transform.forward * main.monsterMovement.finalHorizontalSpeed * Singleton<RaceManager>.Instance.crashForceMultiplier;

            if( rbId == 0 )
            {//only modify the first rigidbody
                ragdollComponents[rbId].velocity = velocity;
            }
        }
    }

    public void EnableRagdoll()
    {
        _enableRagdoll();
    }

    /// <summary>
    /// Playing infinitely looping outro animation - so don't care about how long it might loop.
    /// </summary>
    public void OnStartOutro()
    {
        for( int i = 0; i < animators.Length; ++i )
        {
            Animator e = animators[i];
            // A trigger stays set until a transition consumes it, so each controller moves to its
            // outro on its own next evaluation.
            e.SetTrigger( pStartEndState.id );
        }
        
        
        // For the player with a final position above zero, the model is reparented to the monster
        // root with a zero local offset and rotation, so the outro plays at the monster's origin.
        if( main.controllerType == MonsterMain.ControllerType.Player && main.monsterRaceResult.raceFinalPosition > 0 )
        {
            main.monsterAnimator.targetModel.transform.parent = main.transform;
            main.monsterAnimator.targetModel.transform.localPosition = Vector3.zero;
            main.monsterAnimator.targetModel.transform.localRotation = Quaternion.identity;
        }
    }
    
	public override void UpdateComponent()
	{
		// With no model, or a model without animators, there is nothing to drive.
		if( animators == null || animators.Length == 0 )
		{
			return;
		}
		
		float animatorSpeed = 1f;

        // Playback follows game speed. For example, a scaleGame1 of 0.5 halves every animator's
        // speed before any loop factor is applied.
        float gameSpeed = AdvancedTime.scaleGame1;
        animatorSpeed *= gameSpeed;
        
		bool loopContinue = false;
		bool loopFail = false;
		
		
		// The null check comes first, so animators[1] is only read inside a loop area. This branch
		// runs once that animator reaches a ChallengeLoopEnd-tagged state.
		if(	main.monsterLoop.currentLoopSequenceArea != null && animators[ 1 ].GetCurrentAnimatorStateInfo( 0 ).IsTag( m_ChallengeLoopEndTag ) )
		{
			loopContinue = true;
			
			//keep updating position
			Vector3 offv = Vector3.zero;
			// Puts the monster 1.5 units plus one fixed step of travel ahead of looppos along
			// world Z. At speed 40 and fixedDeltaTime 0.02 that is 1.5 + 0.8 = 2.3 units.
			offv.z = 1.5f + main.monsterMovement.finalHorizontalSpeed * Time.fixedDeltaTime;
			
			Vector3 newpos = looppos + offv;	
			
			RaycastHit hit = new RaycastHit();
			// On a miss, neither the transform nor newPosition changes, but the loop area is still
			// exited below.
			if( MonsterUtility.RayCastTerrainGround( newpos, 100, ref hit ) )
			{
				newpos = hit.point;
				main.transform.position = newpos;
				main.monsterMovement.newPosition = newpos;
			}
			
			if( main.monsterLoop.currentLoopSequenceArea )
			{
				main.monsterLoop.OnChallengeLoopAreaExit( main.monsterLoop.currentLoopSequenceArea );
			}
			
		}
		else
		{
			//log this position every frame, if the monster finishes the loop, we need it to move to an expected place
			looppos = main.monsterVehicle.vehicle.frontTireCenterTransform.position;
			
			//fail state is based on speed
			if( main.monsterLoop.currentLoopSequenceArea )
			{
				//40 is the intended average speed 
				float baseSpeed = 40f;
				float currentSpeed = main.monsterMovement.finalHorizontalSpeed;
				float failspeedMul = currentSpeed / baseSpeed;
				// For example, at speed 20 the factor is 20/40 = 0.5, so the loop animation plays
				// at half rate. At speed 60 it plays at 1.5x.
				animatorSpeed *= failspeedMul;
				
				// requiredPassSpeed is scaled by the global speed modifier. For example, 30 with a
				// modifier of 1.2 fails any speed under 36.
				float failThreshold = main.monsterLoop.currentLoopSequenceArea.requiredPassSpeed * Singleton<GameManager>.Instance.globalModifiers.speedModifier;
				
				if( currentSpeed < failThreshold )
				{
					loopFail = true;
				}
				
				//special adjust, start diving as soon as the state starts
				if( animators[ 1 ].GetCurrentAnimatorStateInfo( 0 ).IsTag( m_ChallengeLoopFailTag ) )
				{
					// normalizedTime carries completed loops in its integer part. It first reaches
					// 0.99 near the end of the first pass, and from then on the crash and the area
					// exit fire.
					float animStartDivePoint = 0.99f;
					
					if( animators[ 1 ].GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= animStartDivePoint )
					{
						main.DoCrash();
						main.monsterLoop.OnChallengeLoopAreaExit( main.monsterLoop.currentLoopSequenceArea );
					}
				}
			}
		}
		
		
		// Read once, outside the per-animator loop, so every animator gets the same values this
		// frame.
		bool isBoosting = main.monsterMovement.boost.isActive();
		
		int jumpData = main.monsterMovement.GetJumpData();
		
		for( int i = 0; i < animators.Length; ++i )
		{
			Animator anim = animators[i];
			
			anim.speed = animatorSpeed;
			
			int monsterState = ( int )main.monsterState;
			
			// Used only when no RaceManager instance exists. The value is then compared with
			// RaceState.Race below like a real state.
			int raceState = 3;
			
			if( Singleton<RaceManager>.Instance )
			{
				raceState = ( int )Singleton<RaceManager>.Instance.raceState;
			}
			
			// Written on every update, so the flag drops back to false once speed meets the
			// threshold or the area is left.
			anim.SetBool( pChallengeLoopFail.id, loopFail );
			
			if( loopContinue )
			{
				anim.SetBool( pChallengeLoopContinue.id, true );
			}
			else
			{
				anim.SetBool( pChallengeLoopContinue.id, false );
			}
			
			if( main.monsterLoop.currentLoopSequenceArea )
			{
				// Type 0 is sent whenever the monster is outside a loop area.
				anim.SetInteger( pChallengeLoopType.id, main.monsterLoop.currentLoopSequenceArea.loopType );
			}
			else
			{
				anim.SetInteger( pChallengeLoopType.id, 0 );
			}
			
			//get big jump type
			if( Singleton<RaceManager>.Instance && Singleton<RaceManager>.Instance.currentRaceSetupData.track != null )
			{
				if( Singleton<RaceManager>.Instance.currentRaceSetupData.track.Type == "BigJump" )
				{
					anim.SetBool( pBigJump.id, true );
				}
				else
				{
					anim.SetBool( pBigJump.id, false );
				}
			}
			else
			{
				if( Settings.current != null )
				{
					if( Settings.current.bigJumpTrack == true )
					{
						anim.SetBool( pBigJump.id, true );
					}
					else
					{
						anim.SetBool( pBigJump.id, false );
					}
				
				}
			}
			
			// Only the first animator is flagged as this monster.
			anim.SetBool( pIsThisMonster.id, ( i == 0 ) );
			anim.SetInteger( pRacerIndex.id, main.laneIndex );
			anim.SetInteger( pJumpState.id, ( int )main.monsterMovement.heightState );
			anim.SetFloat( pJumpAccuracy.id, main.monsterMovement.lastJumpAccuracy );
			anim.SetFloat( pStartAccuracy.id, main.monsterMovement.monsterStartRace.Multiplier );
			anim.SetBool( pBoosting.id, isBoosting );
			anim.SetInteger( pEndRacePosition.id, main.monsterRaceResult.raceFinalPosition );
			
			// Any state at or after Race counts as started.
			bool raceStarted = ( raceState >= ( int )RaceManager.RaceState.Race );
			anim.SetBool( pRaceStarted.id, raceStarted );
			anim.SetInteger( pJumpData.id, jumpData );
			
			// JumpReady mirrors jumpSettingsReady only while jumpOnEnd is set, and is forced false
			// otherwise.
			if(main.monsterMovement.jumpOnEnd)
			{
				anim.SetBool( pJumpReady.id, main.monsterMovement.jumpSettingsReady );
			}
			else
			{
				anim.SetBool( pJumpReady.id, false );
			}

			anim.SetFloat( pStuntValue.id, main.monsterStunt.stuntValue );
			anim.SetInteger( pStuntIndex.id, main.monsterStunt.stuntIndex );
		}
	}
}
