/*
 * Samples raw action and boost input once per frame into static flags that every MonsterInput
 * reads. Both flags are reset to false at the start of each Update. They stay false outside the
 * race, while paused, while a tutorial window is open or while the game is loading.
 */
using UnityEngine;
using OBRIFEN;

public class MonsterInputManager : Singleton< MonsterInputManager > {
	public static bool boostButtonDown = false;
	public static bool isDesktop = false;

	static public bool inputLock{ get{ return (Singleton<UIManager>.Instance && Singleton<UIManager>.Instance.IsPaused) || Singleton<TutorialManager>.Instance.tutorialWindow ; } }
	static public bool isInGame{ 
		get{ return ( Singleton<MenuMainScript>.Instance.menuState == MenuMainScript.MenuState.InGame ); }
	}

	public KeyCode actionButton = KeyCode.A;
	public KeyCode boostButton = KeyCode.S;
	public static bool pressed = false;

	void Start(){
		// The editor, web player and desktop players use keys and mouse; all other platforms use
		// touch.
		isDesktop = Application.isEditor || 
			Application.isWebPlayer ||
			Application.platform == RuntimePlatform.LinuxPlayer ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.WindowsPlayer;
	}
	
	void Update () {
		pressed = false;
		boostButtonDown = false;

		if( !isInGame || inputLock || GameManager.Instance.IsGameLoading() ){
			return;
		}
		
		boostButtonDown = RaceManager.Instance.CanShowBoost && (
					UIManager.Instance.boostButton.buttonDown || 
					(
						isDesktop && ( Input.GetKey( boostButton ) || Input.GetMouseButton(1) )
					)
				);
		// Boost takes priority: a press that coincides with boost is dropped.
		pressed = 
				(	!isDesktop ? 
							(Input.touchCount > 0) :
							( Input.GetKey( actionButton ) || Input.GetMouseButton(0) )
				) && !boostButtonDown;
		if( UIManager.Instance.IsPaused )
			pressed = false;
		else{
			GameObject hoveredObject = UICamera.hoveredObject;
			// A press counts only when the UI camera's hovered object is the UI root, so touches
			// on other UI widgets do not register as actions.
			if( hoveredObject != GameManager.Instance.uiroot.gameObject ){
				pressed = false;
			}
		}
	}
}
