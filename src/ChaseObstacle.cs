/*
 * Moves a chasing obstacle forward along z during a race as a small state machine: Inactive,
 * Intro, Race, Jump, then Stop. Each FixedUpdate first applies any pending `nextState` through
 * `SwitchState`, then does the work for the current state. Speed comes from the player racer each
 * step. `OnObstacleEnter` is called from outside to arm a jump. The Race state turns into Jump on
 * reaching the jump-off z, `UpdateJump` follows the jump curve until landing, and `PutOnGround`
 * returns to Race. Reaching `endPoint` sets Stop, and entering Stop runs `DoCrash`.
 */
using UnityEngine;

public class ChaseObstacle : MonoBehaviour
{
	/// <summary>
	/// Pairs an animator parameter name with its hash, so `SetBool` calls use the id and don't hash
	/// the string each time.
	/// </summary>
	public class AnimatorParam
	{
		public int id;
		public string name;
		
		public AnimatorParam(string n)
		{
			name = n;
			id = Animator.StringToHash(n);
		}
	}

	public enum ChaseObstacleState
	{
		Inactive = 0,
		Intro,
		Race,
		Stop,
		Jump,
	}
	/// <summary>
	/// `currentState` changes only inside `SwitchState`. Other code requests a change by writing
	/// `nextState`, which is applied at the start of the next FixedUpdate.
	/// </summary>
	private ChaseObstacleState			currentState;
	public ChaseObstacleState			nextState;
	private ChaseObstacleState			previousState;
	/// <summary>
	/// Multiplies the forward step in `MoveObject`, so 1.01 moves the obstacle 1% faster than the
	/// player's speed.
	/// </summary>
	public float speedFactor = 1.01f;
	public float spinSpeedFactor = 5.0f;
	/// <summary>
	/// Target tilt of 10 degrees about x. Its quaternion x component is sin(5°) ≈ 0.087, which is
	/// above the 0.08 threshold FixedUpdate checks. Slerping toward it therefore stops once x
	/// passes 0.08.
	/// </summary>
	public Quaternion newRotation = Quaternion.AngleAxis(10,new Vector3(1,0,0));
	public bool rotate = true;
	
	public enum EHeightState {
		grounded,
		jumping,
		gliding,
		falling,		
	};
	public EHeightState	heightState;
	
	public AudioEvent	audioEventRace;
	public AudioEvent	audioEventLand;			
	public AudioEvent	audioEventIntro;			
	public AudioEvent	audioEventImpact;

	private bool playedIntro;
	
	public Transform chaseObstacle;
	private static AnimatorParam pIdle = new AnimatorParam("Idle");
	private static AnimatorParam pIdleRace = new AnimatorParam("IdleRace");
	private static AnimatorParam pStop = new AnimatorParam("Stop");
	
	public Animator animator;
	private float rayLength = 100;
	public Transform endPoint;
	public GameObject child;
	private Vector3 groundPoint = new Vector3(0,0,0);
	private RaycastHit hit = new RaycastHit();
	/// <summary>
	/// Ground clearance measured at Start. `MoveObject` shifts y each step to keep the ray distance
	/// equal to this value.
	/// </summary>
	private float distance;
	/// <summary>
	/// Lazily cached player max run speed. It stays 0 until `MoveObject` first reads it, and it
	/// divides the animator speed.
	/// </summary>
	private float bikeMaxSpeed = 0.0f;
	private float heighttolandonground = 0.1f;
	private float previousDist;
	public MonsterJump activeJumpSettings;
	private float currentHeight;
	/// <summary>
	/// Set by `OnObstacleEnter`. It lets Race switch to Jump, and it makes the first Jump step skip
	/// curve motion before `UpdateJump` clears it.
	/// </summary>
	private bool jumpJustActivated;
	private bool justActivated;
	private bool inJumpArea;
	
	public ObstacleChildScript currentObstacleChild;
	public Vector3 jumpOff;
	private RaycastHit rayhit = new RaycastHit();
	public bool fallIfNoGround = true;
	public float jumpFactor = 0.98f;
	
	public bool kinematic;
	public bool trigger;
	public Vector3 ballGroundPoint;
	public bool groundFound;
	
	// Use this for initialization
	void Start () 
	{
		currentState = ChaseObstacleState.Inactive;
		nextState = ChaseObstacleState.Intro;
		// Records the starting height above terrain that `MoveObject` later holds constant.
		MonsterUtility.RayCastTerrainGround(transform.position, rayLength, ref hit);
		distance = hit.distance;
	}
	
	void FixedUpdate () 
	{		
		// Pending state changes are applied before the RaceManager check, so they take effect even
		// when no race manager exists.
		if (currentState != nextState)
		{
			SwitchState();
		}		

		if(Singleton<RaceManager>.Instance == false)
		{
			return;
		}
		
		
		if (currentState == ChaseObstacleState.Intro && !playedIntro)
		{
			// The intro sound starts once, only after the intro animation is past 5% of its
			// normalized time.
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.05f && audioEventIntro && !audioEventIntro.IsPlaying())
			{
				playedIntro = true;
				audioEventIntro.Play();
			}
		}

		if (Singleton<RaceManager>.Instance.raceState != RaceManager.RaceState.Race)
		{
			return;
		}

		float raceSpeed = 0;
		// While the player is actively running, the chase speed follows the player's accumulated
		// speed without bonuses. Otherwise it uses the player's max run speed.
		if(Singleton<RaceManager>.Instance.GetPlayerRacer().monsterState == MonsterMain.MonsterState.RaceRunning)
		{
			raceSpeed = Singleton<RaceManager>.Instance.GetPlayerRacer().monsterMovement.accumulatedHorizontalSpeedWoBonuses;
		}
		else
		{
			raceSpeed = Singleton<RaceManager>.Instance.GetPlayerRacer().monsterStats.combinedStats.maxRunSpeed.value;
		}

		// Intro lasts only until the race state becomes Race. The switch then happens at the start
		// of the next FixedUpdate.
		if (currentState == ChaseObstacleState.Intro)
		{
			nextState = ChaseObstacleState.Race;
		}
		else if (currentState == ChaseObstacleState.Race)
		{
			// Compares the quaternion's x component, not an angle. With the default `newRotation`
			// the tilt eases in 5% per step until x reaches 0.08.
			if(transform.rotation.x < 0.08f)
			{
				RotateObject(newRotation);
			}
			MoveObject(raceSpeed);

			// Fires half a unit before the jump-off point, and only when `OnObstacleEnter` has
			// armed a jump.
			if(transform.position.z >= jumpOff.z-0.5f && jumpJustActivated)
			{
				nextState = ChaseObstacleState.Jump;
			}
		}
		else if (currentState == ChaseObstacleState.Jump)
		{
			// Builds the ground probe from the current position. `newpos` has y zeroed, so it also
			// serves as the fallback ground below the world origin level.
			Vector3 newpos = this.gameObject.transform.position;
			newpos.y = 0;
			
			Vector3 rayPosition = newpos;
			rayPosition.y = this.transform.position.y;
			
			if(MonsterUtility.RayCastTerrainGround(rayPosition, 1000, ref rayhit))
			{
				groundPoint = rayhit.point;
			}
			else if(fallIfNoGround)
			{
				// With no terrain hit, the ground is placed at y = -100. The obstacle keeps
				// falling until `UpdateJump` clamps it there.
				groundPoint = newpos;
				groundPoint.y -= 100;
			}
			else
			{
				// Using its own position as the ground makes `currentHeight` 0, so the obstacle
				// lands as soon as it starts descending.
				groundPoint = this.gameObject.transform.position;
			}
	
			UpdateJump(ref newpos, raceSpeed);
			
			transform.position = newpos;
		}
		else if (currentState == ChaseObstacleState.Stop)
		{
			// Once the Stop clip is playing, the animator is turned off so the pose freezes.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Stop"))
			{
				animator.enabled = false;
			}
		}
		
		// Checked in every racing state, so the obstacle stops wherever it is when its z passes
		// the end point.
		if(endPoint)
		{
			if(transform.position.z >= endPoint.position.z)
			{
				nextState = ChaseObstacleState.Stop;
			}
		}
		else
		{
			Debug.Log("MISSING END POINT!");
		}
	}
	
	/// <summary>
	/// Applies `nextState`: sets the animator flags and starts or stops sounds for the new state.
	/// Stop also runs `DoCrash`, and Jump places the obstacle at the start of the jump curve.
	/// </summary>
	public void SwitchState()
	{
		previousState = currentState;
		currentState = nextState;
		
		if (currentState == ChaseObstacleState.Intro)
		{
			animator.SetBool(pIdleRace.id, false);
			animator.SetBool(pIdle.id, true);
		}
		else if (currentState == ChaseObstacleState.Race)
		{
			animator.SetBool(pIdle.id, false);
			animator.SetBool(pIdleRace.id, true);
			
			if (audioEventRace && !audioEventRace.IsPlaying())
			{	
				audioEventRace.Play();
			}
			
			if (audioEventIntro && audioEventIntro.IsPlaying())
			{
				audioEventIntro.Stop(true);
			}
		}
		else if (currentState == ChaseObstacleState.Stop)
		{
			animator.SetBool(pStop.id, true);
			// `DoCrash` sets `nextState` to Stop again, which matches `currentState`, so no
			// further switch follows.
			DoCrash();
			
			if (audioEventRace && audioEventRace.IsPlaying())
			{
				audioEventRace.Stop(true);
			}
		}
		else if (currentState == ChaseObstacleState.Inactive)
		{
			animator.SetBool(pStop.id, true);
		}
		else if (currentState == ChaseObstacleState.Jump)
		{
			if (audioEventRace)
			{
				audioEventRace.Stop(false);
			}
			// Starts the jump curve at distance 0 from the jump-off point that `OnObstacleEnter`
			// recorded.
			DoJumpActivate(0);
		}
	}
	
	public void MoveObject(float speed)
	{
		Vector3 newpos = transform.position;
		
		// Terrain-following step. For example, with `distance` 2 and a hit at 2.5, y drops by 0.5
		// to restore the clearance.
		if (MonsterUtility.RayCastTerrainGround(transform.position, rayLength, ref hit))
		{
			if (hit.distance != distance)
			{
				newpos.y += (distance - hit.distance);
			}
		}
		
		
		// Frame-rate independent advance along z by speed × game delta × `speedFactor`.
		newpos.z += speed * AdvancedTime.dtGame1 * speedFactor;
		
		if (bikeMaxSpeed == 0)
		{
			bikeMaxSpeed = Singleton<RaceManager>.Instance.GetPlayerRacer().monsterStats.combinedStats.maxRunSpeed.value;
		}
		
		// Scales animation playback with speed. For example, a player at 8 with max 10 plays at
		// 0.8.
		animator.speed = speed / bikeMaxSpeed;
		
		transform.position = newpos;
		
		previousDist = hit.distance;
	}	
	
	public void RotateObject(Quaternion rotation)
	{
		if(rotate == false)
		{
			return;		
		}
		
		// Moves 5% of the remaining way toward the target each call, so the approach slows as it
		// nears the target.
		transform.rotation = Quaternion.Slerp(transform.rotation, rotation, 0.05f);
	}
	
	public void DoJumpActivate(float startdistance)
	{
		// A jump that is still running is not restarted.
		if (activeJumpSettings != null && activeJumpSettings.active)
		{
			return; 
		}
		
		float raceSpeed = 0;
		if(Singleton<RaceManager>.Instance.GetPlayerRacer().monsterState == MonsterMain.MonsterState.RaceRunning)
		{
			raceSpeed = Singleton<RaceManager>.Instance.GetPlayerRacer().monsterMovement.accumulatedHorizontalSpeedWoBonuses;
		}
		else
		{
			raceSpeed = Singleton<RaceManager>.Instance.GetPlayerRacer().monsterStats.combinedStats.maxRunSpeed.value;
		}
		
		activeJumpSettings.Setup(raceSpeed);
		heightState = EHeightState.jumping;
		// The curve's start point uses x for forward distance. The next lines move it into z and
		// clear x, so the jump stays in the obstacle's own lane.
		Vector3 startpos = activeJumpSettings.Start(startdistance);
		
		startpos.z = startpos.x;
		startpos.x = 0;
		
		
		
		Vector3 jumpoff = jumpOff;
		jumpoff.x = 0;
		
		Vector3 newpos = jumpoff + startpos; 
		
		// Keeps the obstacle's current x instead of the jump-off point's x.
		newpos.x = this.transform.position.x;
		transform.position = newpos;
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Advances one jump step. It moves `newpos` by the jump curve delta, sets `heightState` by
	/// vertical direction, and lands through `PutOnGround` when descending within 0.1 of the
	/// ground.
	/// </summary>
	private void UpdateJump(ref Vector3 newpos, float speed)
	{	
		newpos.y = this.transform.position.y;
		
		currentHeight = this.transform.position.y - groundPoint.y;
	
		
		// On the step when a jump was just armed, no motion is applied. Only the flag is cleared
		// below.
		if (!jumpJustActivated)
		{
			Vector2 deltaVect = new Vector2();
			if (activeJumpSettings != null)
			{
				activeJumpSettings.Update(ref deltaVect, AdvancedTime.dtGame1, speed);

				if (!activeJumpSettings.active)
				{
					// After the curve ends, the last delta keeps being applied, so the obstacle
					// continues on its final trajectory until it lands.
					deltaVect = activeJumpSettings.lastValidDelta;
				}				
			}
			else
			{
				// Without jump settings, the obstacle only falls, 10 units per second, with no
				// forward motion.
				deltaVect.x = 0; 
				deltaVect.y = 1.0f * -10 * AdvancedTime.dtGame1;
			}
			
			// `jumpFactor` 0.98 shortens the forward travel of each curve step by 2%.
			newpos.z += deltaVect.x * jumpFactor;
			newpos.y += deltaVect.y;
			currentHeight = this.transform.position.y - groundPoint.y;

	
			bool fallingToGround = false;
			if (deltaVect.y < 0)
			{
				heightState = EHeightState.falling;
				// A second landing test uses a fresh downward ray from the current position. This
				// catches ground that is higher than `groundPoint`.
				if (GetObstacleHeight() <= heighttolandonground)
				{
					fallingToGround = true;
				}
			}
			else
			{
				heightState = EHeightState.jumping;
			}
			
			if (currentHeight <= heighttolandonground || fallingToGround)
			{
	
				// Landing is accepted only while descending, so a jump that starts near the ground
				// is not cut short on its way up.
				if (deltaVect.y < 0)
				{
					if (activeJumpSettings != null)
					{
						activeJumpSettings.End();
					}
			
									
					PutOnGround();				
				}
	
			}		
		}
		
		jumpJustActivated = false;		
		
		// Floors the fall at y = -100, the same level used for the no-ground fallback.
		if(newpos.y < -100)
		{
			newpos.y = -100;
		}
			
	}
	
	/// <summary>
	/// Returns the height above terrain found within 100 units below. It returns 100 when nothing
	/// is hit, which is always above the 0.1 landing threshold.
	/// </summary>
	private float GetObstacleHeight()
	{
		Vector3 raypos = transform.position;
		if (MonsterUtility.RayCastTerrainGround(raypos, 100, ref rayhit))
		{
			ballGroundPoint = rayhit.point;
			groundFound = true;
		}
		else
		{
			groundFound = false;
			return 100; 
		}
		
		float height = raypos.y - ballGroundPoint.y;
		
		return height;
	}
	
	private void PutOnGround()
	{	
		heightState = EHeightState.grounded;

			
		// Landing returns to Race. Race motion and the end-point check then resume on the next
		// step.
		nextState = ChaseObstacleState.Race;


		// The land sound plays only when its event data defines at least one sound.
		if (audioEventLand && audioEventLand.EventData.GetComponent<AudioEventData>().SoundDefinitions.Length > 0)
		{
			audioEventLand.Play();
		}	
	}
	

	
	/// <summary>
	/// Arms a jump from the obstacle area's jump curve. It does not switch state by itself; Race
	/// switches to Jump once z reaches the stored jump-off point.
	/// </summary>
	public void OnObstacleEnter(ObstacleChildScript os)
	{
		MonsterJump newjump = new MonsterJump(os.obstacleParent.winJumpArea.jumpPrefab.jumpCurve);
		activeJumpSettings = newjump;	
		jumpJustActivated = true;
		jumpOff = os.obstacleParent.GetJumpOffPointOnGround();
	
	}
	
	public void DoCrash()
	{
		nextState = ChaseObstacleState.Stop;
		// Applies the inspector `kinematic` and `trigger` settings to the first Rigidbody and
		// Collider found on this object or its children.
		GetComponentInChildren<Rigidbody>().isKinematic = kinematic;
		GetComponentInChildren<Collider>().isTrigger = trigger;
		
		// A kinematic, non-trigger crash also turns off collision detection on `child`'s
		// rigidbody.
		if(!trigger && kinematic)
		{
			child.rigidbody.detectCollisions = false;
		}
		
	}
	
}
