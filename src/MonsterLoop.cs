/*
 * Handles loop challenges: an input area where a press is scored for accuracy, and a loop sequence
 * area that switches the camera. The first fixed-step press inside the input area settles the
 * loop, and so does leaving that area without pressing. Settling happens once per loop, and the
 * result is reported to RaceManager as a jump event and passed to the input root.
 */
using UnityEngine;
using OBRIFEN;

public class MonsterLoop : MonsterComponent {


	// =============================================	
	// Loop ========================================
	// =============================================
	public bool inLoopInputArea = false;
	public float loopAcc = 0f;
	public bool loopInitialized = false;
	public ChallengeLoopAreaInputRoot currentLoopInputRoot;
	public ChallengeLoopAreaInputChild currentLoopInputChild;
	public ChallengeLoopArea currentLoopSequenceArea;

	// Use this for initialization
	void Start () {

	}
	
	//=====
	// Loops


	// CHALLENGE LOOP =========================================================
	public void OnChallengeLoopInputAreaEnter( ChallengeLoopAreaInputChild claic ){
		inLoopInputArea = true;
		currentLoopInputChild = claic;
		currentLoopInputRoot = claic.parent;
	}
	
	public void OnChallengeLoopInputAreaExit( ChallengeLoopAreaInputChild claic ){
		
		DoLoopInit( true );
		inLoopInputArea = false;
		
	}
	
	public void OnChallengeLoopAreaEnter( ChallengeLoopArea cla ){
		currentLoopSequenceArea = cla;
		// change to loop camera
		main.ActivateLoopCamera();
		if(currentLoopSequenceArea.m_LoopStartPosition)
		{
			Vector3 newpos = main.transform.position;
			// Keeps the monster's x but snaps y and z to the loop start marker.
			newpos = new Vector3(newpos.x, currentLoopSequenceArea.m_LoopStartPosition.transform.position.y, currentLoopSequenceArea.m_LoopStartPosition.transform.position.z);
			main.transform.position = newpos;
		}
	}
	
	public void OnChallengeLoopAreaExit( ChallengeLoopArea cla ){
		
		// Repeated exits do nothing once the area has been cleared.
		if( currentLoopSequenceArea == null ) return;
		currentLoopSequenceArea = null;
		main.DeactivateLoopCamera();

		// Clearing the flag lets the next loop be settled again.
		loopInitialized = false;
		
	}
	
	void DoLoopInit( bool exited ){
		if( loopInitialized ) return;
		
		loopInitialized = true;
		if( exited ){
			// Leaving without a press records an accuracy of -1.
			loopAcc = -1;
		}
		else{
			loopAcc = currentLoopInputRoot.GetAccuracy( main );
		}
		RaceManager.Instance.OnPlayerActionEvent( main, RaceManager.EPlayerActionEvent.eJump, loopAcc );
		currentLoopInputRoot.OnPress( loopAcc );
	}
	
	public override void UpdateComponent () {
		
		if( inLoopInputArea ){
			
			if( main.monsterCollision.inJumpArea && main.controllerType == MonsterMain.ControllerType.Player && currentLoopInputRoot != null ){
				MonsterTrackUIManager.Instance.SetCurrentAccuracy( currentLoopInputRoot.GetAccuracy( main ) );
			}
			
			// The press flag is latched in Update, so a press made between fixed steps is still
			// seen here.
			if( main.monsterInput.inputActionDownFixed ){
				DoLoopInit(false);
			}
		}
		
	}
}
