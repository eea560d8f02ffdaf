/*
 * One race-type button in a tier group. MonsterMenuTierGroup matches it by type, shows or hides
 * it, and sets its completion mark and progress bar. CopyInfo takes another button's sprite and
 * localization term.
 */
using UnityEngine;

public class MonsterMenuRaceSelectButton : MonoBehaviour {
	
	public string type;
	
	public Transform completed;
	
	public RaceArrow arrow; //there isn't an arrow for each track
	
	public UISprite sprite;
	public I2.Loc.Localize label;

	public UISprite totalProgress;
	public UISprite currentProgress;
	
	public void CopyInfo( MonsterMenuRaceSelectButton b ) {
		sprite.spriteName = b.sprite.spriteName;
		label.Term = b.label.Term;
	}
	
	public void Activate() {
		gameObject.SetActive(true);
		if(currentProgress == null || totalProgress == null){
			Debug.LogWarning("progress bar missing on this race");
		}
	}

	public void SetCompleted( bool c ) {
		if(completed == null) {
			// Looks up a child named Completed lazily, so this also works if SetCompleted runs
			// before Start.
			completed = Utility.FindChild(transform,"Completed");
		}
		if(completed) {
			completed.gameObject.SetActive( c ); 
		}
	}

	public void SetProgress( float p ){
		if( currentProgress != null && totalProgress != null ){
			// The fill width is (total − 6) × p, truncated: a total width of 106 with p 0.5 gives
			// 50.
			currentProgress.width = (int) ( ( totalProgress.width - 6 ) * p );
		}
	}

	public void Deactivate(){
		gameObject.SetActive(false);
	}
	
	public void OnButtonPress() {
	}
	
	private void Start() {
		if(completed == null) {
			completed = Utility.FindChild(transform,"Completed");
		}
	}
	
	private void Update() {
	}
}
