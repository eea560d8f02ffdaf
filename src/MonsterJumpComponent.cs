/*
 * Holds a normal jump curve and a low-speed jump curve, and picks one by speed. At Start, it pins
 * the first key of every curve in both to (0,0).
 */
using UnityEngine;

public class MonsterJumpComponent : MonoBehaviour {

	public MonsterJump jumpCurve;
	public MonsterJump jumpCurveLowSpeed;
	
	MonsterJump _GetJumpCurve( float speed ){
		float lowSpeed = jumpCurveLowSpeed.GetLowSpeed();
		float highSpeed = jumpCurveLowSpeed.GetHighSpeed();
		// Both thresholds come from the low-speed curve, and a low speed of -1 disables it.
		// Example: with a high speed of 20, speed 15 picks the low-speed curve and speed 25 picks
		// the normal one.
		if( lowSpeed>-1 && speed < highSpeed ){
			return jumpCurveLowSpeed;
		}
		else{
			return jumpCurve;
		}
	}
	public MonsterJump GetJumpCurve(float speed){
		return _GetJumpCurve(speed);
	}
	
	[HideInInspector]
	public bool debugRenderT = true;


	
	public void _RenderCurve(Vector3 startpos, Vector3 forward, bool forcefail){

	}

	public void RenderCurve(Vector3 startpos, Vector3 forward, bool fail){
		if( debugRenderT )
			_RenderCurve(startpos, forward, fail);
	}
	public void SortCurves(){
		if( jumpCurve != null )
			jumpCurve.Setup(-1f);
	}
	
	public void FixStartKey( MonsterJump mj ){
		for( int i=0; i<mj.jumpCurveField.list.Count; ++i ){
			if( mj.jumpCurveField.list[i].curve.keys.Length > 0 ){
				mj.jumpCurveField.list[i].curve.MoveKey(0, new Keyframe(0, 0));
			}
		}
	}
	
	// Use this for initialization
	void Start () {

		FixStartKey( jumpCurve );
		FixStartKey( jumpCurveLowSpeed );

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
