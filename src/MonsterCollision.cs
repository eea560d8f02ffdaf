/*
 * Tracks which jump-obstacle and generic input areas the monster is inside, driven by enter and
 * exit callbacks from area child objects. Entering a child of a new obstacle root stores that root
 * and raises inJumpArea. Leaving an obstacle area launches the jump through main.monsterMovement
 * and then clears both area flags via DisableAction. Generic areas are tracked the same way, but
 * leaving one fires a generic press. At spawn it also gathers the monster's collision-audio
 * components and keeps them silent until a crash.
 */
using UnityEngine;
using System.Collections.Generic;
using OBRIFEN;

public class MonsterCollision : MonsterComponent {


	// =============================================
	// Jump Area ===================================
	// =============================================
	public bool inJumpArea;
	public ObstacleRootScript currentObstacleRoot;
	public ObstacleChildScript currentObstacleChild;
	// =============================================
	// Generic Area ================================
	// =============================================
	public bool inGenericArea;
	public GenericInputAreaChild currentGenericChild;
	public GenericInputAreaRoot currentGenericRoot;


	// =============================================
	// Collision audio =============================
	// =============================================
	List<MonsterCollisionAudio> collisionAudioList = new List<MonsterCollisionAudio>();



	public override void Initialize( MonsterMain m ){
		base.Initialize(m);
		currentObstacleRoot = null;
		currentObstacleChild = null;
		inGenericArea = false;
		currentGenericChild = null;
		currentGenericRoot = null;
	}

	// =============================================
	// SPAWN FINALIZE ==============================
	// =============================================
	public void OnSpawnFinalize(){
		// The true argument includes inactive children, so sound components on disabled parts are
		// collected too.
		MonsterCollisionAudio[] monsterCollisionAudioList = this.GetComponentsInChildren<MonsterCollisionAudio>(true);
		collisionAudioList.AddRange(monsterCollisionAudioList);
		for(int i=0; i<collisionAudioList.Count; ++i){
			// Contact sounds stay off during the race; OnCrash is what turns them on.
			collisionAudioList[i].spawnSound = false;
		}
	}


	public void OnCrash(){
		for(int i=0; i<collisionAudioList.Count; ++i){
			collisionAudioList[i].spawnSound = true;
		}
	}


	// =============================================
	// Jump Area ===================================
	// =============================================
	public void DisableAction(){
		inJumpArea = false;
		inGenericArea = false;
	}


	void EnteredNewObstacleRoot( ObstacleRootScript r ){

		// A null root is still stored and still sets inJumpArea; only the UI jump curve is
		// skipped.
		currentObstacleRoot = r;
		inJumpArea = true;
		if( r != null && main.controllerType == MonsterMain.ControllerType.Player )
			MonsterTrackUIManager.Instance.ActivateJumpCurve( r.uiCurve );
	}
	void ExitedObstacleRoot(){
		// With jumpOnEnd, the launch distance is how far the monster is from the root's end edge;
		// otherwise the jump is reinitialized and launched at distance zero.
		if( main.monsterMovement.jumpOnEnd ){
			if( !main.monsterMovement.jumpSettingsReady )
				main.monsterMovement.DoJumpInit();
			// Reads currentObstacleRoot; with no root the jump launches with zero distance.
			ObstacleRootScript root = main.monsterCollision.currentObstacleRoot;
			float distFrom = root != null ? root.GetDistanceFromEndEdge(main.transform.position) : 0f;
			main.monsterMovement.DoJumpActivate( distFrom );
		}
		else{
			main.monsterMovement.DoJumpInit();
			main.monsterMovement.DoJumpActivate( 0 );
		}
		// disable flag after deactivation
		DisableAction();
	}
	public void OnObstacleAreaEnter( ObstacleChildScript os ){
		ObstacleRootScript otherRoot = os.obstacleParent;
		// Comparing against the stored root makes sibling children of one root count as a single
		// area. The root stays stored after exit, so EnteredNewObstacleRoot runs again only for a
		// different root or after Teleport clears it.
		if( otherRoot != currentObstacleRoot )
			EnteredNewObstacleRoot(otherRoot);
		currentObstacleChild = os;
	}
	public void OnObstacleAreaExit( ObstacleChildScript os ){
		ExitedObstacleRoot();
	}

	// =============================================
	// Generic Area ================================
	// =============================================
	public void OnGenericAreaEnter( GenericInputAreaChild giac ){
		
		// Moving to a different generic root clears the pressed flag, so a press from the previous
		// area does not carry over.
		if( giac.parent != currentGenericRoot ){
			main.monsterMovement.genericpressed = false;
		}
		currentGenericRoot = giac.parent;
		currentGenericChild = giac;
		inGenericArea = true;
		
	}
	public void OnGenericAreaExit( GenericInputAreaChild giac ){
		
		main.monsterMovement.GenericAreaPress( true );
		DisableAction();
		currentGenericRoot = null;
		currentGenericChild = null;
		
	}
	
	public override void UpdateComponent () {
		
	}
}
