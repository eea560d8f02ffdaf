using UnityEngine;

// This script turns the movement and volume of the animator into sound.
public class MonsterAudio : MonsterComponent
{
    private AudioAnimationCurveConnection audioAnimationCurveConnection;
    
	private MonsterAnimator.AnimatorParam pIndex = new MonsterAnimator.AnimatorParam("Index");
	public static float aiVolumeMultiplier = 0.5f;
	public static float aiPitchDifference = 0.1f;
	
	public override void Initialize(MonsterMain mm)
	{
		base.Initialize(mm);
		// This static is shared by all racers, so every Initialize sets it to 0.2 for all AI.
		aiVolumeMultiplier = 0.2f;
	}
	
    public void Connect( GameObject model )
    {
        AudioAnimationCurveConnection audioAnimationCurveConnection = GetComponentInChildren<AudioAnimationCurveConnection>();

        if( audioAnimationCurveConnection )
        {
            // Each Connect call adds another subscription to the same delegate.
            audioAnimationCurveConnection.onCurveEventProcessedDelegate += OnCurveEventProcessedDelegate;
            this.audioAnimationCurveConnection = audioAnimationCurveConnection;
        }
    }
    
    // The animator audio curves will call here after they've processed their data.  This allows
    // the audio to be cusomized for monster instance, such as drone/player/ai etc...
    public void OnCurveEventProcessedDelegate( AudioAnimationCurveConnection.CurveDrivenAudioEvent cdae )
    {
    	// Index is read from the first animator, so at least one is needed.
    	if( main.monsterAnimator.animators.Length <= 0 || audioAnimationCurveConnection == null )
    	{
    		return;
    	}
    	
        int index = main.monsterAnimator.animators[ 0 ].GetInteger( pIndex.id );

        bool ai = ( main.controllerType == MonsterMain.ControllerType.Bot );

        if( ai )
        {
            // alter the volume of the AI racer, all AI will have the same volume multiplier
			if (cdae.animatedVolume)
				cdae.audioEvent.Volume = cdae.audioEvent.Volume * aiVolumeMultiplier;
			else
				cdae.audioEvent.Volume = cdae.initialVolume * aiVolumeMultiplier;
			
            float pitchToUse = 1.0f;
            
            // With a difference of 0.1, racers with Index above 1 play at 1.1 × pitch and the
            // others at 0.9 ×. For example, 1.0 becomes 1.1 or 0.9.
            float higherP = 1f + aiPitchDifference;
            float lowerP = 1f - aiPitchDifference;
                
            if( cdae.animatedPitch )
            {
            	if( index > 1 )
            	{
            		pitchToUse = cdae.audioEvent.Pitch * higherP;
            	}
            	else
            	{
            		pitchToUse = cdae.audioEvent.Pitch * lowerP;
            	}
            }
            else
            {
            	if( index > 1 )
            	{
            		pitchToUse = cdae.initialPitch * higherP;
            	}
            	else
            	{
            		pitchToUse = cdae.initialPitch * lowerP;
            	}
            }

            cdae.audioEvent.Pitch = pitchToUse;
        }
    }
    
    public override void UpdateComponent ()
    {
    	
    }
}
