/*
 * Central controller of a monster object. It caches its components, initializes every
 * MonsterComponent with itself, and drives them only after SpawnFinalize sets the spawned flag.
 * Input and animation update every frame, while loop, AI, stunt, movement and stats update in the
 * fixed step, which ends by clearing the latched press. Race state changes map to monster states,
 * and crash, stunt, item and camera requests are routed to the matching components. The camera
 * target comes from the movement position, the head during a crash or the bike joint during a
 * loop, plus a loop offset.
 */
using System;
using OBRIFEN;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(MonsterCollision))]
[RequireComponent(typeof(MonsterRaceResult))]
[RequireComponent(typeof(MonsterWaypoint))]
[RequireComponent(typeof(MonsterInput))]
[RequireComponent(typeof(MonsterAnimator))]
[RequireComponent(typeof(MonsterAI))]
[RequireComponent(typeof(MonsterMovement))]
[RequireComponent(typeof(MonsterVehicle))]
public class MonsterMain : MonoBehaviour {
	
	public enum ControllerType{
		Bot, // client should do nothing
		Player, // client does EVERYTHING
		Playback,
	}
	
	public enum MonsterState{
		Inactive,
		Menu,
		RaceWait,
		RaceRunning,
		RaceFinished,
		RaceCrashed
	}
	
	//============
	// COMPONENTS
	[HideInInspector]
	public MonsterMovement monsterMovement;
	[HideInInspector]
	public MonsterLoop monsterLoop;
	[HideInInspector]
	public MonsterStunt monsterStunt;
	[HideInInspector]
	public MonsterWaypoint monsterWaypoint;
	[HideInInspector]
	public MonsterInput monsterInput;
	[HideInInspector]
	public MonsterAnimator monsterAnimator;
	[HideInInspector]
	public MonsterCollision monsterCollision;
	[HideInInspector]
	public MonsterAI monsterAI;
	[HideInInspector]
	public MonsterRaceResult monsterRaceResult;
	[HideInInspector]
	public MonsterVehicle monsterVehicle;
	[HideInInspector]
	public MonsterAudio monsterAudio;
	[HideInInspector]
	public MonsterModifiers monsterModifiers;
	[HideInInspector]
	public MonsterStatsEngine monsterStats;
	
	/// <summary>
	/// Filled in Initialize with every MonsterComponent on this object, each given this object as
	/// owner.
	/// </summary>
	MonsterComponent[] components;
	
	public string UserID;
	
	//================
	
	[HideInInspector]
	public string iconName = "IcoMonster01";
	
	public MonsterState monsterState = MonsterState.Menu;
	public ControllerType controllerType = ControllerType.Player;
	
	public bool LoadStatsData = true;
	public bool StatsLoaded = false;
	
	[HideInInspector]
	public float deltaTime;
	
	bool initialized;
	/// <summary>
	/// Gates Update and FixedUpdate; it is true only between SpawnFinalize and Cleanup.
	/// </summary>
	bool spawned;
	
	public int laneIndex;
	
	[HideInInspector]
	public float timeCrashed;
	
	public Vector3 cameraTargetPosition;
	public Vector3 previous;
	public Vector3 loopCameraOffset;
	
	public void Initialize( int l ){
		// Runs once, so later calls, including the one from Start, keep the first lane index.
		if(initialized) return;
		
		laneIndex = l;
		
		spawned = false;
		
		monsterMovement = gameObject.GetComponent<MonsterMovement>();
		monsterWaypoint = gameObject.GetComponent<MonsterWaypoint>();
		monsterInput = gameObject.GetComponent<MonsterInput>();
		monsterAnimator = gameObject.GetComponent<MonsterAnimator>();
		monsterCollision = gameObject.GetComponent<MonsterCollision>();
		monsterAI = gameObject.GetComponent<MonsterAI>();
		monsterStats = gameObject.GetComponent<MonsterStatsEngine>();
		monsterRaceResult = gameObject.GetComponent<MonsterRaceResult>();
		monsterVehicle = gameObject.GetComponent<MonsterVehicle>();
		monsterAudio = gameObject.GetComponent<MonsterAudio>();
		monsterStunt = gameObject.GetComponent<MonsterStunt>();
		monsterLoop = gameObject.GetComponent<MonsterLoop>();
		monsterModifiers = gameObject.GetComponent<MonsterModifiers>();
		
		// The named fields are assigned first, so each component's Initialize can already reach
		// its siblings through main.
		components = GetComponents<MonsterComponent>();
		for(int i=0; i<components.Length; i++){
			components[i].Initialize(this);
		}
		
		timeCrashed = 0;
		
		initialized = true;
		
		
	}
	
	// Use this for initialization
	void Start () {
		// Covers objects that were not initialized earlier, using lane 0.
		Initialize(0);	
	}
	
	public void SpawnFinalize(){
		monsterStats.OnSpawnFinalize();
		monsterCollision.OnSpawnFinalize();
		monsterAnimator.OnSpawnFinalize();
		// Set last, so the per-frame and fixed updates begin only after stats, collision audio and
		// the animator are finalized.
		spawned = true;
	}

	
	public void Cleanup(){
		monsterAnimator.Cleanup();
		monsterVehicle.Cleanup();
		spawned = false;
	}
	
	GameObject FindObjectWithTag( GameObject go, ref string tag ){
		// Searches depth-first with the parent before its children, and returns the first match or
		// null.
		if( go.tag == tag ) return go;
		for( int i=0; i<go.transform.childCount; ++i ){
			GameObject goRet= FindObjectWithTag(go.transform.GetChild(i).gameObject, ref tag);
			if( goRet )
				return goRet;
		}
		return null;
	}

	public void Teleport( Transform t ){
		// The collider is disabled and the stored obstacle root and child are cleared. Setting
		// jumpSettingsReady to false makes the next jumpOnEnd obstacle exit call DoJumpInit before
		// launching.
		collider.enabled = false;
		monsterMovement.Teleport( t );
		monsterCollision.currentObstacleRoot = null;
		monsterCollision.currentObstacleChild = null;
		monsterMovement.jumpSettingsReady = false;
	}
	
	public void AttachVehicle( VehicleComponent vc ){
		monsterVehicle.SetVehicle( vc );
	}
	
	public void OnMonsterObjectBuilderDone(){
		monsterModifiers.OnMonsterObjectBuilderDone();
	}

	// Update is called once per frame
	void Update () {
		if( !spawned ) return;
		
		monsterInput.UpdateComponent();
		monsterAnimator.UpdateComponent();
		
		if( Input.GetKeyDown(KeyCode.Q) ) {
			
		}

		
	}
	
	// =============================================
	// FIXED UPDATE ================================
	// =============================================
	
	void FixedUpdate(){
		
		if( !spawned ) return;

		deltaTime = AdvancedTime.dtGame1;
		
		
		// timeCrashed grows on every fixed step and is zeroed by DoCrash, so after a crash it
		// measures the time since that crash.
		timeCrashed += AdvancedTime.dtGame1;

		monsterLoop.UpdateComponent();//Update all the specific monster controllers
		monsterAI.UpdateComponent();
		monsterStunt.UpdateComponent();
		monsterMovement.UpdateComponent();
		monsterStats.UpdateComponent();

		// Cleared last, so every component above sees a press latched since the previous fixed
		// step.
		monsterInput.FixedUpdateClear();
	}


	// =============================================
	// RACE ========================================
	// =============================================
	void OnRaceReset(){
		monsterMovement.ResetRace();
		monsterRaceResult.OnRaceReset();
		monsterState = MonsterState.RaceWait;
	}
	void OnStartIntro(){
		OnRaceReset();
		SetMonsterState ( MonsterState.RaceWait );
	}
	void OnStartCountdown(){
		SetMonsterState ( MonsterState.RaceWait );
	}
	void OnStartRace(){
		RacePlayback.Instance.OnRaceStartMultiplier();
		monsterMovement.SetStartMultiplier(0f);
		SetMonsterState ( MonsterState.RaceRunning );
	}
	void OnStartOutro(){
		SetMonsterState( MonsterState.RaceFinished );
		monsterAnimator.OnStartOutro();
	}
	public void OnRaceState( RaceManager.RaceState newstate ){
		// Race states not listed here leave the monster unchanged.
		switch(newstate){
		case RaceManager.RaceState.Inactive:
			OnRaceReset();
			break;
		case RaceManager.RaceState.Intro:
			OnStartIntro();
			break;
		case RaceManager.RaceState.Countdown:
			OnStartCountdown();
			break;
		case RaceManager.RaceState.Race:
			OnStartRace();
			break;
		case RaceManager.RaceState.Outro:
			OnStartOutro();
			break;
		};
	}


	// =============================================
	// MONSTER STATE ===============================
	// =============================================
	public void SetMonsterState( MonsterState ms ){
		monsterState = ms;
	}

	// =============================================
	// INTERFACE ===================================
	// =============================================
	public void OnFinishLineReached( int position ){
		monsterRaceResult.raceFinalPosition = position;
	}
	
	public void OnAnimatorMove(){
	
	}

	public Vector3 GetPlayerMonsterPosition(){
		if(monsterAnimator.targetModel)
			return monsterAnimator.targetModel.transform.position;
		return Vector3.zero;
	}
	
	public Vector3 GetPlayerVehicleFrontTirePosition(){
		if(monsterVehicle.vehicle.frontTireCenterTransform)
			return monsterVehicle.vehicle.frontTireCenterTransform.position;
		return Vector3.zero;
	}

	public Vector3 GetPlayerMonsterHeadPosition(){
		if(monsterAnimator.monsterComponent.head)
			return monsterAnimator.monsterComponent.head.transform.position;
		return Vector3.zero;
	}
	
	public void DeactivateLoopCamera(){
		// On leaving the loop, previous takes the offset-adjusted bike position, and the offset is
		// then zeroed so later targets follow the movement position directly.
		previous = monsterVehicle.vehicle.jointBikeMain.position + loopCameraOffset;
		loopCameraOffset = Vector3.zero;
	}
	public void ActivateLoopCamera(){
		previous = monsterMovement.newPosition;
		// Stores the offset from the bike joint to the movement position at loop entry. Example:
		// newPosition (0,5,10) and joint (0,4,10) give an offset of (0,1,0), so the loop target
		// joint plus offset starts at (0,5,10) with no jump.
		loopCameraOffset = previous - monsterVehicle.vehicle.jointBikeMain.position;
	}
	
	public Vector3 GetCameraTargetPosition(){
		// The movement position is the default target; crash and loop states override it.
		cameraTargetPosition = monsterMovement.newPosition;
		
		// during crash position
		if( monsterState == MonsterState.RaceCrashed ){
			cameraTargetPosition = monsterAnimator.monsterComponent.head.transform.position;
		}// during loop
		else if( monsterLoop.currentLoopSequenceArea != null ){
			cameraTargetPosition = monsterVehicle.vehicle.jointBikeMain.position;
		}
		
		// The offset also applies to the crash head target, and it is zero after
		// DeactivateLoopCamera.
		cameraTargetPosition += loopCameraOffset;
		
		return cameraTargetPosition;
	}
	
	// =============================================
	// CRASH =======================================
	// =============================================
	
	
	public void DoCrash(){
		// The state is set first, so GetCameraTargetPosition switches to the head right away.
		monsterState = MonsterState.RaceCrashed;
		
		timeCrashed = 0;
		collider.enabled = false;
		monsterAnimator.EnableRagdoll();
		monsterVehicle.DoCrash();
		monsterMovement.DoCrash();

		if( controllerType == ControllerType.Player ){
			GameObject go = monsterAnimator.targetModel;
			if( go != null ){
				// The camera follows the first Rigidbody found under the model, or the model
				// itself if there is none.
				Rigidbody rb = go.GetComponentInChildren<Rigidbody>();
				if( rb )
					go = rb.gameObject;
				MonsterCameraManager.Instance.SetCameraFollowTarget( go );
			}
		}
		
		// Turns collision sounds on from this point.
		monsterCollision.OnCrash();
		
		RaceManager.Instance.OnRacerCrash( this );
	}
	
	
	// =============================================
	// STUNTS ======================================
	// =============================================
	public void StuntStartAreaEnter( MonsterStuntAreaRoot msar ){
		monsterStunt.StartAreaEnter( msar );
	}
	public void StuntStartAreaExit( MonsterStuntAreaRoot msar ){
		monsterStunt.StartAreaExit( msar );
	}
	public void StuntEndAreaEnter( MonsterStuntAreaRoot msar ){
		monsterStunt.EndAreaEnter( msar );
	}
	public void StuntEndAreaExit( MonsterStuntAreaRoot msar ){
		monsterStunt.EndAreaExit( msar );
	}
	
	public void ToggleConsumableAbility(PlayerInventory.Item.Type type){
		//Hacky but boost cannot be toggled manually, it always resets to full boost if less than full
		if(type == PlayerInventory.Item.Type.BoostRefill){
			// Consume is last in the && chain, so an item is spent only when boost is neither
			// fully charged nor active.
			if(!monsterMovement.boost.isCharged() && 
				!monsterMovement.boost.isActive() && //Not currently boosting
				monsterModifiers.Consume(type)){
				monsterMovement.boost.FullyCharge();				
			}
		}else{
			monsterModifiers.Toggle(type);
		}
	}
	public void OnItemUsed(PlayerInventory.Item.Type type){
		if(type == PlayerInventory.Item.Type.BoostRefill){
			// This path refills boost without calling Consume.
			monsterMovement.boost.FullyCharge();
		}else if(type == PlayerInventory.Item.Type.SuperPerfect){
			monsterModifiers.m_SuperPerfectActive = true;
		}else if(type == PlayerInventory.Item.Type.RocketJump){
			monsterModifiers.m_RocketJumpActive = true;
		}
	}
	public bool IsItemActive(PlayerInventory.Item.Type type){
		if(type == PlayerInventory.Item.Type.SuperPerfect){
			return monsterModifiers.m_SuperPerfectActive;
		}
		if(type == PlayerInventory.Item.Type.RocketJump){
			return monsterModifiers.m_RocketJumpActive;
		}
		// Item types other than these two are never reported as active.
		return false;
	}

	public bool TakeRandomScreenshot(){
		// Random.Range with int arguments excludes the maximum, so the index stays below the list
		// count.
		int index = UnityEngine.Random.Range(0, MonsterCameraManager.Instance.screenshotCameraList.Count);
		ScreenshotManager.Instance.TakeScreenshot(MonsterCameraManager.Instance.screenshotCameraList[index],true,true);
		return true;
	}
}//Class
