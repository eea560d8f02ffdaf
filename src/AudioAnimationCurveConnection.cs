using UnityEngine;
using System.Collections.Generic;

/* 
 * AUDIO ANIMATION CURVE CONENCTION
 * ------------------------------------
 * Connect audioevents to animation curves to synchronize to animated parameters
 * 
 *  Examples:
 * 		foot step sounds - link to float parameter "Footstep"
 * 		wall hit sounds - link to float parameter "WallHit"
 * 
 * 	Animation Curves connects to anmation parameters.
 * 
 */
public class AudioAnimationCurveConnection : MonoBehaviour
{
	// Audio event type to be played based on animated parameter
	public List<CurveDrivenAudioEvent>  eventList = new List<CurveDrivenAudioEvent>();
	
	[System.Serializable]
	public class CurveDrivenAudioEvent
	{
		public AudioEvent audioEvent;
		
		// Is the volume bound to an animated float parameter
		public bool animatedVolume = true;
		
		// Is the pitch bound to an animated float paramter
		public bool animatedPitch = false;
		
		// Set to false if you want the sound to stop when the parameter goes under a certain value
		public bool keepAlive = true;
		
		// Animation parameter scaling factors
		[HideInInspector]
		public float initialVolume = -1.0f;			// Internal
		[HideInInspector]
		public float initialPitch = -1.0f;				// Internal
		
		// Link to the animated parameter using ID's for optimization
		[HideInInspector]
		public int paramId = 0;
		[HideInInspector]
		public int paramIdPitch = 0;
		
	}

    public delegate void OnCurveEventProcessedDelegate(CurveDrivenAudioEvent cdae);
    public OnCurveEventProcessedDelegate onCurveEventProcessedDelegate;

    public Animator animator;
	
	static float activateThreshold = 0.0001f;
	
	private void Start() 
	{
		// Attempt to get the animator for the current object
		// if it is not already assigned in the inspector.
		if(!animator)
		{
			animator = gameObject.GetComponent<Animator>();
		}
		
	}
	
	private void Update() 
	{
		// Update all animation based AudioEvents
		for(int i = 0; i < eventList.Count; ++i)
		{
			// animator is read with no null check, so an object with no Animator throws here every
			// frame.
			CurveDrivenAudioEvent be = eventList[i];
			
			// Pitch
			if(be.animatedPitch)
			{
				float pitch = animator.GetFloat(be.paramIdPitch);		
				be.audioEvent.Pitch = pitch;
			}
			else if(be.initialPitch < 0)
				be.initialPitch = (float)be.audioEvent.Pitch;
			
			// Retrieve parameter
			float param = (float)animator.GetFloat (be.paramId);
				
			// Volume Curve connection
			if(be.animatedVolume)
			{
				// The volume parameter also drives activation below, so a volume of 0 stops
				// playback as well.
				be.audioEvent.Volume = param;
			}
			else if(be.initialVolume <  0)
				be.initialVolume = (float)be.audioEvent.Volume;
			
			// Activation
			if(param >= activateThreshold)
			{	
				if(!be.audioEvent.IsPlaying())
				{
					be.audioEvent.Play();
				}
			}
			else
			{
				if(!be.audioEvent.IsStopping() )
				{
					if(!be.keepAlive || param <= -1.0f)
					{						
						// Stop(false) fades out instead of cutting, and IsStopping keeps it from
						// restarting the fade every frame.
						be.audioEvent.Stop(false);
					}	
				}
			}
			
			if(onCurveEventProcessedDelegate != null) {
				onCurveEventProcessedDelegate(be);
			}
			
		}
	}
}
