/*
 * Turns MonsterInputManager's shared flags into per-monster action states each frame, for
 * player-controlled monsters only. Outside the game every state resets, and a boost press
 * suppresses the jump states.
 */
using OBRIFEN;
using UnityEngine;

[RequireComponent(typeof(MonsterMain))]
public class MonsterInput : MonsterComponent {

	bool inputActionUp = false;
	bool inputActionDown = false;
	public bool inputActionHold = false;
	public float inputActionHoldTime = 0;

	public bool inputActionDownFixed;
	
	public bool inputBoost = false;
	
	float touchTime = 0;
	
	public override void Initialize( MonsterMain mm ){
		base.Initialize(mm);
	}

	public bool isInputBoost(){ return inputBoost; }
	public void ResetInput(){
		inputBoost = false;
		inputActionDown = false;
		inputActionHold = false;
		inputActionUp = false;
		touchTime = 0;
	}

	public void FixedUpdateClear(){
		inputActionDownFixed = false;
	}

	public override void UpdateComponent () {
		if( !MonsterInputManager.isInGame ){
			ResetInput();
			return;
		}
		
		if( main.controllerType == MonsterMain.ControllerType.Player ){

			
			//  MANUAL JUMP KEYS
			main.monsterModifiers.UpdateKeyboardControls();
			
			// Pause or a failed jump clears every action state and the press time.
			if( UIManager.Instance.IsPaused || main.monsterMovement.wasFailJump() ){
				inputBoost = false;
				inputActionDown = false;
				inputActionHold = false;
				inputActionUp = false;
				touchTime = 0;
			}
			else if( MonsterInputManager.boostButtonDown ){
				inputBoost = true;
				
				// disable jump
				inputActionDown = false;
				inputActionHold = false;
				inputActionUp = false;
				touchTime = 0;
			}
			else if( MonsterInputManager.pressed ){
				inputBoost = false;
				// Press trace: the first pressed frame sets hold and down, and the next pressed
				// frame clears down. The first released frame sets up and clears hold, and the
				// frame after that resets everything.
				if( !inputActionHold ){
					inputActionHold = true;
					inputActionDown = true;
				}
				else if( inputActionDown ){
					inputActionDown = false;
				}
				// Press duration accumulates main.deltaTime, the value MonsterMain last set in its
				// fixed step.
				touchTime += main.deltaTime;
			} 
			else if( inputActionHold ) {
				inputBoost = false;
				inputActionUp = true;
				inputActionDown = false;
				inputActionHold = false;
				touchTime = 0;
			}
			else{
				ResetInput();
			}
			
			// Down lasts only one frame, so it is latched here and cleared by FixedUpdateClear
			// after the fixed step. This lets fixed-step readers such as MonsterLoop see it.
			if( inputActionDown )
				inputActionDownFixed = true;

		}

	}
}
