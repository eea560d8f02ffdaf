/*
 * Debug hotkeys that set Time.timeScale: F3 gives 0.1, F4 gives 0.2, F5 gives 1 and F6 gives 2.
 */
using UnityEngine;

public class SlowDownGame : MonoBehaviour 
{
	public float gameSpeed = 1f;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void FixedUpdate () 
	{
		// The keys are checked in order, so with several held the lowest F key wins. The scale
		// stays after the key is released.
		if( Input.GetKey( KeyCode.F3 ) )
		{
		
			SetGameSpeed( 0.1f );
		}
		else if( Input.GetKey( KeyCode.F4 ) )
		{
			SetGameSpeed( 0.2f );
		}
		else if( Input.GetKey( KeyCode.F5 ) )
		{
			SetGameSpeed( 1f );
		}
		else if( Input.GetKey( KeyCode.F6 ) )
		{
			SetGameSpeed( 2f );
		}
	}
	
	private void SetGameSpeed( float speed )
	{
		gameSpeed = speed;
		Time.timeScale = gameSpeed;
		
	}
}
